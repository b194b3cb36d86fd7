using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using TellaDor.Services.TrainingManager;

namespace RouteCreator
{
    /// <summary>
    /// Binds the free routes' settings and the factories of routes, nodes, route lines and edit canvases.
    /// </summary>
    public class FreeRoutesInstaller : MonoInstaller
    {
        [SerializeField]
        private GameObject _freeRouteNodePrefab;
        [SerializeField]
        private GameObject _freeRouteLineRendererPrefab;
        [SerializeField]
        private GameObject _editFreeRoutesCanvasPrefab;
        [SerializeField]
        private FreeRouteSettings _freeRouteSettings = new FreeRouteSettings();
        [SerializeField]
        private NodeDefaultSettings _nodeDefaultSettings = new NodeDefaultSettings();
        [SerializeField]
        private NodeSprites _nodeSprites = new NodeSprites();

        public override void InstallBindings()
        {
            Container.BindInstance(_freeRouteSettings);
            Container.BindInstance(_nodeDefaultSettings);
            Container.BindInstance(_nodeSprites);
            Container.BindFactory<Vector3, FreeRouteController, FreeRouteController.FreeRouteFactory>();
            Container.BindFactory<Vector3, int, int, FreeRouteNode, FreeRouteNode.FreeRouteNodeFactory>().FromComponentInNewPrefab(_freeRouteNodePrefab);
            Container.BindFactory<FreeRouteLineRenderer, FreeRouteLineRenderer.FreeRouteLineRendererFactory>().FromComponentInNewPrefab(_freeRouteLineRendererPrefab);
            Container.BindFactory<EditFreeRoutesCanvas, EditFreeRoutesCanvas.EditFreeRouteCanvasFactory>().FromComponentInNewPrefab(_editFreeRoutesCanvasPrefab);
        }

        [Serializable]
        public class FreeRouteSettings
        {
            /// <summary>
            /// The characters a route can have. Key: the option's id, a TrafficVehicleInfo.Id name
            /// for vehicles; value: the entity's name and its asset type.
            /// </summary>
            public Dictionary<string, Tuple<string, AssetType>> characterOptions = new Dictionary<string, Tuple<string, AssetType>>();

            public RuntimeAnimatorController pedestrianAnimatorController;
        }
    }
}
