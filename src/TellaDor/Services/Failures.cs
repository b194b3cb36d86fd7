namespace TellaDor.Services
{
    /// <summary>
    /// Why a service failed to initialize.
    /// </summary>
    public enum Failures
    {
        ALREADY_INSTANCED
    }
}
