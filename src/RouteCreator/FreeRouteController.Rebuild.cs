using UnityEngine;
using Zenject;

namespace RouteCreator
{
    public partial class FreeRouteController
    {
        [Inject]
        private FreeRouteNode.FreeRouteNodeFactory _nodeFactory;

        /// <summary>
        /// The ground point under the character's place on the path, found each frame.
        /// </summary>
        private Vector3 floorPosition;

        /// <summary>
        /// The character's position frozen as the pivot of a turn.
        /// </summary>
        private Vector3 _turnHoldingPoint;

        /// <summary>
        /// Builds a route as it was saved: its nodes from their saved settings and its character
        /// from routeData.prefab, then closes it and places the character at the start.
        /// </summary>
        public void rebuild()
        {
            // Nodes may only be created while the route is in edit mode, so it is enabled for
            // the rebuild and turned off again afterwards.
            editionStatus = true;

            foreach (FreeRouteNode.Settings serializedNode in routeData.nodeSettingsSerializable)
            {
                initializeFreeRouteNode(serializedNode.nodePos, serializedNode.id, serializedNode.belongingRouteId, serializedNode);
            }
            instantiateByName(routeData.prefab);
            // Each rebuilt route's character gets a SmartFreeRoute component, after the
            // character has been instantiated from routeData.prefab.
            _character.gameObject.AddComponent<BraveTia.SmartObjects.SmartFreeRoute>();
            editionStatus = false;
            setCharacterInitRotation();
        }

        public class FreeRouteFactory : Factory<Vector3, FreeRouteController> { }
    }
}
