namespace TellaDor.Services
{
    /// <summary>
    /// What may cross in front of the user's vehicle.
    /// </summary>
    public enum TCrossingEntityType
    {
        Pedestrian,
        Animal,
        Bicycle,
        Tornado,
        Dog,
        Horse,
        Cow,
        Pig
    }
}
