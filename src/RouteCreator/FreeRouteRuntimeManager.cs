/*
 * Runs the free routes at play time. Start injects, initializes and rebuilds each controller from
 * the serialized list and indexes it by its route data name. Update then steps only the routes
 * flagged to play. The other methods look up a controller by name. Most per-node settings use the
 * node the route is at now, so the same call reaches a different node as the route advances. An
 * unknown name throws KeyNotFoundException, and any call before Start fails because the dictionary
 * is still null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace RouteCreator
{
    public class FreeRouteRuntimeManager : MonoBehaviour
    {
        private bool _startFreeRoutes;
        /// <summary>
        /// Filled in Start from four named layers; it is zero until then.
        /// </summary>
        public int groundLayerMask;

        /// <summary>
        /// Read only once, in Start; controllers added to this list later are never registered or
        /// updated.
        /// </summary>
        public List<FreeRouteController> _freeRoutesList;
        /// <summary>
        /// Keyed by routeData.name. Start assigns through the indexer, so two routes with the same
        /// name leave only the later one, with no exception.
        /// </summary>
        public Dictionary<string,FreeRouteController> _freeRoutes;

        [Inject]
        private DiContainer _container;

        [Inject]
        private FreeRoutesInstaller.FreeRouteSettings _settings;

        public bool startFreeRoutes
        {
            get { return _startFreeRoutes; }
            set { _startFreeRoutes = value; }
        }

        private void Start()
        {
            _freeRoutes = new Dictionary<string, FreeRouteController>();

            // Each mask is a single bit for one named layer.
            int onTrainLayer = 1 << LayerMask.NameToLayer("P_Ground");
            int onTrainInsideLayer = 1 << LayerMask.NameToLayer("P_Ground");
            int onTrainSandInsideLayer = 1 << LayerMask.NameToLayer("P_SandTerrain");
            int onGroundTerrainLayer = 1 << LayerMask.NameToLayer("P_GroundTerrain");
            // OR-ing the four masks sets one bit per distinct layer. A layer name that does not
            // exist makes NameToLayer return -1, and in C# 1 << -1 equals 1 << 31, which sets the
            // top bit.
            groundLayerMask = onTrainLayer | onTrainInsideLayer | onTrainSandInsideLayer | onGroundTerrainLayer;

            // The exercise's routes are rebuilt as the editor rebuilds them and registered by name.
            foreach (FreeRouteController route in _freeRoutesList)
            {
                // Injection comes first so that the controller's injected members are already set
                // when Initialize and rebuild run.
                _container.Inject(route);
                route.Initialize();
                route.rebuild();
                _freeRoutes[route.routeData.name] = route;
            }
        }

        void Update()
        {
            foreach (var route in _freeRoutes)
            {
                // Controllers are stepped here each frame only while playRoute is true; a route
                // with playRoute false gets no Update call.
                if (route.Value.playRoute)
                {
                    route.Value.Update();
                }

            }       
        }

        /// <summary>
        /// Two passes: every route is first taken out of edition, and only then is each route
        /// played. As a result, play always runs with editionStatus already false on all routes,
        /// including routes that were never in edition.
        /// </summary>
        public void setAllFreeRoutesReady()
        {

            
            foreach (var route in _freeRoutes)
            {
                if (route.Value.editionStatus == true)
                {
                    route.Value.editionStatus = false;
                }
            }

            foreach (var route in _freeRoutes)
            {
                route.Value.play();
            }
            
        }

        public void playRoute(string routeName)
        {
            _freeRoutes[routeName].play();
        }

        public void stopRoute(string routeName)
        {
            _freeRoutes[routeName].stop();
        }

        public void resumeRoute(string routeName)
        {
            _freeRoutes[routeName].resume();
        }

        public void StopRouteOnHit(Transform character)
        {
            // FirstOrDefault over the dictionary returns a default KeyValuePair when no character
            // matches, and its Value is null. So a transform with no route leads to no stop.
            FreeRouteController currentRoute = _freeRoutes.FirstOrDefault(route => route.Value._character.transform == character).Value;
            if (ObjectUtil.IsNotNull(currentRoute))
            {
                currentRoute.stop();
            }
        }

        public string getEntity(string routeName)
        {
            return _freeRoutes[routeName].routeData.prefab;
        }

        public void setEntity(string routeName, string prefabName)
        {
            _freeRoutes[routeName].setEntity(prefabName);
        }

        public bool entityHasLights(string prefabName)
        {
            // Only vehicles other than bicycles carry lights, as the entity's option says; an unknown
            // name has none.
            return _settings.characterOptions.Any(option => option.Value.Item1 == prefabName
                && option.Value.Item2 == AssetType.vehicle && option.Key != nameof(VehicleFactory.TrafficVehicleInfo.Id.Bicycle));
        }

        public void setLights(string routeName, bool lights)
        {
            // The node the route is at keeps the value, so a playing route keeps it until the next
            // node; a character with lights shows it at once.
            int nodeNumber = _freeRoutes[routeName]._currentNode;
            // A _currentNode outside the nodes list throws here, before the character is touched.
            _freeRoutes[routeName].routeData.nodes[nodeNumber].lights = lights;
            if (_freeRoutes[routeName]._character.isVehicle)
            {
                _freeRoutes[routeName]._character.lights = lights;
            }
        }

        public bool getLights(string routeName)
        {
            // Reports false for a non-vehicle character, whatever the node stores. For a vehicle
            // it reads the character's lights, not the node's value.
            return _freeRoutes[routeName]._character.isVehicle && _freeRoutes[routeName]._character.lights;
        }

        public bool getBackwards(string routeName)
        {
            // Reads only the node the route is at now, so the result can change as the route
            // moves.
            int nodeNumber = _freeRoutes[routeName]._currentNode;
            return _freeRoutes[routeName].routeData.nodes[nodeNumber].backwards;
        }

        public void setBackwards(string routeName)
        {
            // This setter can only switch the current node to backwards; nothing here sets it back.
            int nodeNumber = _freeRoutes[routeName]._currentNode;
            _freeRoutes[routeName].routeData.nodes[nodeNumber].backwards = true;
        }

        public float getInitialSpeed(string routeName)
        {
            // Initial speed belongs to the whole route, not to one node; TMFreeRouteData writes it
            // to XML as initialSpeedInKmh.
            return _freeRoutes[routeName].routeData.initialSpeed;
        }

        public void setInitialSpeed(string routeName, float initSpeed)
        {
            _freeRoutes[routeName].routeData.initialSpeed = initSpeed;
        }

        /// <summary>
        /// The max speed, acceleration, forced speed and brake intensity getters and setters all
        /// index nodes with _currentNode. Setting one of them while the route runs therefore
        /// changes only the node it is at.
        /// </summary>
        public float getMaxSpeed(string routeName)
        {
            int nodeNumber = _freeRoutes[routeName]._currentNode;
            return _freeRoutes[routeName].routeData.nodes[nodeNumber].maxSpeed;
        }

        public void setMaxSpeed(string routeName, float speed)
        {
            int nodeNumber = _freeRoutes[routeName]._currentNode;
            _freeRoutes[routeName].routeData.nodes[nodeNumber].maxSpeed = speed;
        }

        public float getAcceleration(string routeName)
        {
            int nodeNumber = _freeRoutes[routeName]._currentNode;
            return _freeRoutes[routeName].routeData.nodes[nodeNumber].accelerationInms2;
        }

        public void setAcceleration(string routeName, float accel)
        {
            int nodeNumber = _freeRoutes[routeName]._currentNode;
            _freeRoutes[routeName].routeData.nodes[nodeNumber].accelerationInms2 = accel;
        }

        public float getForcedSpeed(string routeName)
        {
            int nodeNumber = _freeRoutes[routeName]._currentNode;
            return _freeRoutes[routeName].routeData.nodes[nodeNumber].forcedSpeed;
        }

        public void setForcedSpeed(string routeName, float forcedSpeed)
        {
            int nodeNumber = _freeRoutes[routeName]._currentNode;
            _freeRoutes[routeName].routeData.nodes[nodeNumber].forcedSpeed = forcedSpeed;
        }

        public float getBrakeIntensity(string routeName)
        {
            int nodeNumber = _freeRoutes[routeName]._currentNode;
            return _freeRoutes[routeName].routeData.nodes[nodeNumber].brakeIntensity;
        }

        public void setBrakeIntensity(string routeName, float brakeIntensity)
        {
            int nodeNumber = _freeRoutes[routeName]._currentNode;
            _freeRoutes[routeName].routeData.nodes[nodeNumber].brakeIntensity = brakeIntensity;
        }

        public bool getEnabled(string routeName)
        {
            // Enabled is the same playRoute flag that Update checks. The setter goes through
            // setRoutePlay rather than writing the field directly.
            return _freeRoutes[routeName].playRoute;
        }

        public void setEnabled(string routeName, bool enabled)
        {
            _freeRoutes[routeName].setRoutePlay(enabled);
        }

        public bool getLoop(string routeName)
        {
            // Loop belongs to the whole route and is stored in its data.
            return _freeRoutes[routeName].routeData.loop;
        }

        public void setLoop(string routeName, bool loop)
        {
            _freeRoutes[routeName].routeData.loop = loop;      
        }

        public void resetRoute(string routeName)
        {
            _freeRoutes[routeName].resetRoute();
        }

    }
}
