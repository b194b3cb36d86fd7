namespace RouteCreator
{
    /// <summary>
    /// Route data that provides its nodes' arrays (control path, line path, settings).
    /// </summary>
    public interface ICustomArrayProvidable
    {
    }
}
