using UnityEngine;
using Zenject;
using UnityEngine.EventSystems;
using TellaDor.Services.TrainingManager;

/* Free route object, created by the edition, contains the line renderer component and
 * handles its clicks.
 ****/

namespace RouteCreator
{
    public class FreeRouteLineRenderer : MonoBehaviour, IPointerClickHandler
    {

        [Inject]
        TrainingManagerEditorFreeRouteManager _frManager;

        [SerializeField]
        public LineRenderer _unityEngineLineRender = null;
        [SerializeField]
        public MeshCollider _meshCollider = null;

        public void OnPointerClick(PointerEventData eventData)
        {
            // Only left clicks insert a node; other buttons are ignored.
            if (eventData.button != PointerEventData.InputButton.Left) return;

            // insert node in point
            int routeId = int.Parse(gameObject.name.Substring((gameObject.name.Length) - 1));
            // The route id is the last character of the object name, so only ids 0 to 9 resolve; a
            // name not ending in a digit throws on int.Parse.
            _frManager.insertNodeInPoint(_frManager.getFrcFromRouteId(routeId), eventData.pointerPressRaycast.worldPosition);
            
        }

        public class FreeRouteLineRendererFactory : Factory<FreeRouteLineRenderer> { }
    }
}
