namespace RouteCreator
{
    /// <summary>
    /// The editor of a finished route, handed in by the route's owner and opened in the edit
    /// panel.
    /// </summary>
    public interface IRouteEditor
    {
    }
}
