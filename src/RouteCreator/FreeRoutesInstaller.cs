using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace RouteCreator
{
    /// <summary>
    /// Binds the free routes' settings and the factories of routes and nodes.
    /// </summary>
    public class FreeRoutesInstaller : MonoInstaller
    {
        [SerializeField]
        private GameObject _freeRouteNodePrefab;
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
