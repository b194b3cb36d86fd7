using UnityEngine;

namespace RouteCreator
{
    /// <summary>
    /// Makes the route tree's nodes and hands them what they depend on.
    /// </summary>
    public interface IDependencySolver
    {
        T Create<T>(Node parent) where T : Node;

        Canvas GetCanvas();
    }
}
