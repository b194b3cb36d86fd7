using UnityEngine;
using Zenject;
using RouteCreator;

namespace TellaDor.Services.TrainingManager
{
    /// <summary>
    /// The canvas that edits the selected free-route node and its route; opened by a click on a node.
    /// </summary>
    public class EditFreeRoutesCanvas : MonoBehaviour
    {
        [Inject]
        private TrainingManagerEditorFreeRouteManager _frManager;

        [Inject]
        private TellaDor.Contexts.Controllers.AddItemController _addItemController;

        private void OnGUI()
        {
            FreeRouteNode node = _frManager._selectedNode;
            if (node == null) return;

            FreeRouteController frc = _frManager.getSelectedRoute();
            GUILayout.Label(string.Format("{0} ({1}), node {2}", frc.routeData.name, frc.routeData.prefab, node.id));
            GUILayout.Label(string.Format("max speed {0}, acceleration {1}, brake {2}, forced speed {3} ({4})",
                node.maxSpeed, node.accelerationInms2, node.brakeIntensity, node.forcedSpeed, node.forceVehicleSpeed));
            GUILayout.Label(string.Format("lights {0}, backwards {1}, passive {2}, loop {3}, initial speed {4}",
                node.lights, node.backwards, node.isPasiveNode, frc.routeData.loop, frc.routeData.initialSpeed));
            if (GUILayout.Button("Close"))
            {
                Close();
            }
        }

        /// <summary>
        /// Ends the selected route's edit mode, shows the add-item panel again and destroys the canvas.
        /// </summary>
        public void Close()
        {
            _frManager.getSelectedRoute().editionStatus = false;
            _addItemController.EnablePanelRecursively(true);
            Destroy(gameObject);
        }

        public class EditFreeRouteCanvasFactory : Factory<EditFreeRoutesCanvas> { }
    }
}
