namespace RouteCreator
{
    /// <summary>
    /// A route node whose settings the route's node list reads.
    /// </summary>
    public interface INodeSettingsAccesible
    {
        FreeRouteNode.Settings settings { get; }

        bool isPartOfLineRenderPath { get; }
    }
}
