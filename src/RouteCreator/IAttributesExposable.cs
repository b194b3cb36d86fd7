namespace RouteCreator
{
    /// <summary>
    /// An object that exposes its attributes to the route's runtime.
    /// </summary>
    public interface IAttributesExposable
    {
    }
}
