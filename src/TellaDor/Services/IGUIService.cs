namespace TellaDor.Services
{
    /// <summary>
    /// The on-screen indications: one message window.
    /// </summary>
    public interface IGUIService
    {
        void ShowMessage(string message);

        void HideMessage();
    }
}
