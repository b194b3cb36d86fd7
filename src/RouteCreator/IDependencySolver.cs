using UnityEngine;

namespace RouteCreator
{
    public interface IDependencySolver
    {
        T Create<T>(Node parent) where T : Node;

        Canvas GetCanvas();
    }
}
