namespace RouteCreator
{
    /// <summary>
    /// The kind of character a free route moves.
    /// </summary>
    public enum AssetType
    {
        vehicle,
        pedrestrian,
        ball
    }
}
