namespace TellaDor.HUD
{
    /// <summary>
    /// Kind of load that a vehicle's HUD may show
    /// </summary>
    public enum LoadTypeId
    {
    }
}
