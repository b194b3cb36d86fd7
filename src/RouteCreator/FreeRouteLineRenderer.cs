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
            int routeId = int.Parse(gameObject.name.Substring(gameObject.name.LastIndexOf('_') + 1));
            // The route id is what follows the last '_' of the object name ("..._Route_12" gives 12); a
            // name not ending in a number throws on int.Parse.
            _frManager.insertNodeInPoint(_frManager.getFrcFromRouteId(routeId), eventData.pointerPressRaycast.worldPosition);
            
        }

        public class FreeRouteLineRendererFactory : Factory<FreeRouteLineRenderer> { }
    }
}
