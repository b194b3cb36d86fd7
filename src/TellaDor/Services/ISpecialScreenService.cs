namespace TellaDor.Services
{
    /// <summary>
    /// Full screens shown over the exercise (video, gif, results) in a rectangle of the screen.
    /// </summary>
    public interface ISpecialScreenService
    {
        /// <summary>
        /// Shows the screen; data is what that screen needs (the video's name, the results rows).
        /// </summary>
        void ShowScreen(SpecialScreenID id, float xPos, float yPos, float width, float height, object[] data = null);

        void HideScreen(SpecialScreenID id);
    }
}
