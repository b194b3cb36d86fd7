namespace TellaDor.Services
{
    /// <summary>
    /// How much a subscriber matters, from lowest to highest.
    /// </summary>
    public enum Priority
    {
        LOW,
        MID_LOW,
        MID_HIGH,
        HIGH
    }
}
