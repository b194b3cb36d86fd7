using TellaDor.Services;
using TellaDor.Services.TrainingManager;
using TellaDor.SimulatorModes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using UnityEngine;
using Zenject;
using BraveTia.SmartObjects;
using BraveTia.Common.TrafficManager;

namespace RouteCreator
{
    public partial class FreeRouteController : IXmlSerializable, IInitializable
    {
        #region DEPENDENCY_INJECTION
        [InjectOptional]
        private TrainingManagerEditorFreeRouteManager _frManager;

        [InjectOptional]
        private FreeRouteLineRenderer.FreeRouteLineRendererFactory _lineRenderFactory;

        [InjectOptional]
        private IAWSCameraService _logicCamera;

        [InjectOptional]
        private FreeRouteRuntimeManager _frRuntimeManager;

        [Inject]
        private FreeRoutesInstaller.FreeRouteSettings _settings;

        [Inject] public IGameObjectCreationService _goCreationService;

        #endregion
        [Inject]
        private ISimulatorModes simMode;

        #region FIELDS

        private readonly float rayLength = 32f;
        private readonly float brakingDecelerationInms2 = -1f;
        private TMFreeRouteData _routeData;
        private float distance = 0.05f;
        private float angle = 3f;
        public FreeRouteCharacter _character;
        public enum Direction
        {
            Forward,    // value 0
            Reverse     // value 1
        }
        public Direction characterDirection = Direction.Forward;
        private float pathPosition;
        private RaycastHit hit;
        private RaycastHit hit2;
        private float pathLength;
        private float pathStraightRouteLength;
        private bool _nodesInserted;
        private float _deltaPath;
        private bool _editionStatus;
        private bool _playRoute;
        private float[] _routePartialPaths;
        private float[] _routePartialPercents;
        private bool _rotationSet = false;
        private bool _initialSpeedSet;
        private int _groundLayerMask;
        public bool _isClosed;
        public float _rayCastStartHeight;
        
        #endregion
        #region PROPERTIES
        public TMFreeRouteData routeData
        {
            get { return _routeData; }
            private set { _routeData = value; }
        }

        public bool editionStatus
        {
            get { return _editionStatus; }
            set
            {
                _editionStatus = value;
                if (!_editionStatus)
                {
                    OnRouteClosed();
                }
            }
        }

        public bool playRoute
        {
            get { return _playRoute; }
            private set
            {
                _playRoute = value;
                if (_playRoute && (_character.isPedestrian && (!_character.animator.enabled)))
                {
                    _character.animator.enabled = true;
                }
            }
        }
        #endregion
        #region AUXILIAR METHODS 
        
        /// <summary>
        /// Calculates maximum raycast start height for each floor calculation, needed when dealing with paths with
        /// different Y values
        /// </summary>
        private void setRayCastStartHeight()
        {
            Vector3[] nodePath = iTween.getPathPoints(routeData.lineRendererPath);

            List<float> floorDistances = new List<float>();
            int i = 1; //used for extending raycast lenght from starting point
            RaycastHit hit;
            Vector3 hitPoint = Vector3.zero;
            foreach (Vector3 node in nodePath)
            {
                //checks if node is too high, if so, extends the original start point 
                bool rayCastSuccess = false;
                // The ray starts i units above the node; i carries over between nodes, so once
                // raised for a high node it stays raised for the rest.
                if (Physics.Raycast(node + Vector3.up * i, -Vector3.up, out hit, rayLength, _groundLayerMask))
                {
                    hitPoint = hit.point;
                    rayCastSuccess = true;
                }
                if (!rayCastSuccess)
                {
                    do
                    {
                        // Doubles the start height until ground is hit or i reaches rayLength; if
                        // it never hits, hit keeps its last value and the distance may be
                        // meaningless.
                        i *= 2;
                        rayCastSuccess = Physics.Raycast(node + Vector3.up * i, -Vector3.up, out hit, rayLength, _groundLayerMask);
                    }
                    while (!rayCastSuccess & i < rayLength);
                    
                    hitPoint = hit.point;
                }
                float currFloorDistance = Vector3.Magnitude(node - hitPoint);
                floorDistances.Add(currFloorDistance);
            }
            // The extra i ensures the per-frame floor ray starts above the highest node's distance
            // from the floor.
            _rayCastStartHeight = floorDistances.Max() + i;
        }

        public void setCharacterInitRotation()
        {
            // Needs at least two nodes; called only once a second node exists.
            Vector3 lookTarget = Vector3.Normalize(routeData.nodes[1].nodePos - routeData.nodes[0].nodePos);
            _character.transform.rotation = Quaternion.LookRotation(lookTarget);
            routeData.characterRotation = _character.eulerAngles;
            _character.transform.position = routeData.nodes.controlPath[0].position;
            switch (_character.type)
            {
                case AssetType.vehicle:
                    MeshRenderer vehicleMesh = _character.gameObject.transform.GetComponentInChildren<MeshRenderer>();
                    // Places the vehicle half its length plus 1 m behind the first node so its
                    // front starts at the node.
                    _character.transform.position = routeData.nodes.controlPath[0].position - lookTarget * (vehicleMesh.bounds.size.z / 2f + 1f);
                    break;
                case AssetType.pedrestrian:
                    SkinnedMeshRenderer[] skinnedMeshes = _character.gameObject.transform.GetComponentsInChildren<SkinnedMeshRenderer>();
                    // Uses the child mesh named "Body"; if no mesh has that name bodyMesh is null and
                    // this throws.
                    SkinnedMeshRenderer bodyMesh = skinnedMeshes.ToList().Find(foundMesh => foundMesh.gameObject.name == "Body");
                    _character.transform.position = routeData.nodes.controlPath[0].position - lookTarget * (bodyMesh.bounds.size.z / 2f + 1f);
                    break;
                case AssetType.ball:
                    _character.transform.position = routeData.nodes.controlPath[0].position - lookTarget * 3f;
                    break;
            }
            int i = 1;
            // -1 matches all layers, unlike the ground mask used elsewhere.
            int mask = -1; // ignoring mask for backwards movement
            RaycastHit floorHit;
            //If not yet above the ground, increases ray length more until he is above the ground
            while (!Physics.Raycast(_character.transform.position + new Vector3(0f, 0.5f, 0f), (Vector3.down), out floorHit, i, mask) && i < 500)
            {
                i *= 2;
            }
            _character.transform.position = floorHit.point;
            _rotationSet = true;
        }

        /// <summary>
        /// debug logs, on debug mode, if character path is wrong (meaning the character might not get flat)
        /// </summary>
        private bool iTweenMethodsDebug()
        {
            List<float> distBetweenNodes = new List<float>();

            bool monotonicalIncreasing = true;
            for (int i = 1; i < routeData.controlPath.Length; i++)
            {
                float tweenedPathP1 = iTween.getPartialPathLength(routeData.lineRendererPath, routeData.controlPath[i].position);
                float tweenedPathP0 = iTween.getPartialPathLength(routeData.lineRendererPath, routeData.controlPath[i - 1].position);
                distBetweenNodes.Add(tweenedPathP1 - tweenedPathP0);
                if ((tweenedPathP0 > tweenedPathP1) & monotonicalIncreasing)
                {
                    monotonicalIncreasing = false;
                }
            }

            //sum all partial percentages and compares with 1f, with tolerance of 0.001
            bool tweenedPercentageOk = Mathf.Abs(_routePartialPercents.ToList().Sum() - 1f) < 0.001f;
            //sum of all partial paths should be equal to total path lenght
            bool tweenedPathsOk = _nodesInserted || iTween.PathLength(routeData.controlPath) == iTween.PathLength(routeData.lineRendererPath);
            //check if sum of partial paths equal to path lenght
            bool partialTotalOk = _routePartialPaths.ToList().Sum() == pathLength;

            bool equalPartialsCheck = false;
            int ii = 0;
            foreach (float currDist in distBetweenNodes)
            {
                if (currDist != _routePartialPaths[ii])
                {
                    equalPartialsCheck = false;
                    break;
                }
                else
                {
                    equalPartialsCheck = true;
                }
                ii++;
            }

            List<bool> debugTests = new List<bool> { tweenedPercentageOk, equalPartialsCheck, partialTotalOk, tweenedPathsOk, monotonicalIncreasing };

            return !debugTests.Contains(false);
        }

        #endregion
        #region FREE_ROUTE_FUNCTIONS
        /// <summary>
        /// Called when a route is closed after beeing fully edited, so that character data is fully copied to routeData 
        /// and routes are fully set.
        /// </summary>
        public void OnRouteClosed()
        {
            // Path lengths and percents need at least two nodes; with fewer, the route is left
            // unprocessed and not marked closed.
            if (routeData.nodes.Count() < 2)
            {
                return;
            }
            ///updates copy fields of routeData
            pathLength = iTween.PathLength(routeData.lineRendererPath);
            pathStraightRouteLength = iTween.PathStraightRouteLength(routeData.controlPath);
            _nodesInserted = routeData.nodes.nodesInserted();
            // Inserted nodes lie on the rendered curve, so partial lengths are measured against
            // lineRendererPath rather than the control path alone.
            _routePartialPaths = _nodesInserted ?
                iTween.PathPartialLengths(routeData.controlPath, routeData.lineRendererPath)
                : iTween.PathPartialLengths(routeData.controlPath);
            _routePartialPercents = _nodesInserted ?
                iTween.PathPartialPercents(routeData.controlPath, routeData.lineRendererPath)
                : iTween.PathPartialPercents(routeData.controlPath);
            routeData.characterPosition = _character.transform.position;
            // Must follow the path-length updates because the per-frame floor raycast relies on
            // this height.
            setRayCastStartHeight();//all rendered nodes need reset (in case of new node insertion)
            if (simMode.IsTrainingManagerMode())
            {             
                routeData.nodes.ForEach(node => node.setNodeUITransform());
                routeData.nodes.ForEach(node => node.setNodeSprites());
                routeLineRendererSet();                
            }
            
            // Turning state from the previous run would otherwise carry over into the edited
            // route.
            rotControlVariablesReset();
            _isClosed = true;
            if (!iTweenMethodsDebug())
            {
                // iTweenMethodsDebug is called again here, so it always logs false.
                Debug.LogError("Partial path calculus OK: " + iTweenMethodsDebug());
            }

        }
        
        /// <summary>
        /// Experimental private method
        /// Resets all 'rotation' control variables, to solve problems in transitions from node with backwards type change
        /// </summary>
        private void rotControlVariablesReset()
        {
            _turnHoldingPoint = Vector3.zero;
            _isHoldingToTurn = false;
            _lastBackwards = false;
            _backwardsToggle = 1;
        }
        
        /// <summary>
        /// Instantiatiates a character with the hash argument
        /// GetEntity queries the Prefab database with the hash and if it exists, loads it
        /// </summary>
        /// <param name="name">The hash name of the Prefab (character)</param>
        /// <param name="onCreated">Runs once the new character is set</param>
        public void instantiateByName(string name, Action onCreated = null)
        {
            try
            {
                // Loading and spawning are asynchronous; _character is set only when the callback
                // runs, so code right after this call may still see the previous character.
                _goCreationService.GetEntity(name,
                    (loadedObject) =>
                    {
                        // The catch covers only synchronous exceptions; errors inside the
                        // callbacks are not caught here.
                        _goCreationService.NetCreate(loadedObject, 
                            (GameObject spawned) =>                         
                            {
                                spawned.transform.position = routeData.nodes[0].nodePos;
                                CreatorTemplates.Instantiate(spawned, Mode.Simulation);
                                _character = new FreeRouteCharacter(
                                        characterTransform: spawned.transform,
                                        settings: _settings);
                                onCreated?.Invoke();
                            });
                    });
            }
            catch (Exception e)
            {
                Debug.LogError("Unable to instantantiate free route's character!");
                Debug.LogError(e.ToString());
            }
        }

        public void Initialize()
        {
            // Only the manager for the current mode is expected to be injected; the other may be
            // null.
            if (simMode.IsTrainingManagerMode()) 
                _groundLayerMask = _frManager.groundLayerMask;
            else
                _groundLayerMask = _frRuntimeManager.groundLayerMask;
        }

        /// <summary>
        /// Updates character position
        /// </summary>
        private void updateMovement()
        {
            updateCharacterMovement();
            updateDeltaPath();

            pathPosition += _deltaPath;
        }
        /// <summary>
        /// Calculates element sum of array until it matches the node id argument, including the node position
        /// </summary>
        /// <param name="array">The input array</param>
        /// <param name="node">Node id</param>
        /// <returns>Element summation until parameter node</returns>
        private float sumOfElementsUntilSelfNodeIncluded(float[] array, int node)
        {
            float sum = 0;
            // Includes the element at 'node', so node 0 returns the first segment's percent.
            for (int i = 0; i <= node; i++)
            {
                sum += array[i];
            }

            return sum;
        }
        private int _lastNode;
        public int _currentNode
        {
            get;
            private set;
        }
        private bool _isZeroNodeError;

        /// <summary>
        /// Calculates current node of character after 
        /// 'node' is the first node for which the current percentage
        /// </summary>
        /// <param name="pathPos">Character's currrent position on path</param>
        /// <returns></returns>
        private int getCurrentNode(float pathPos)
        {
            int node = 0;
            //sums each path while ( Xn > x ), up to the last segment whatever the sum's rounding
            while (node < _routePartialPercents.Length - 1 && pathPos > sumOfElementsUntilSelfNodeIncluded(_routePartialPercents, node))
            {
                node++;
            }

            return node;
        }
        private void updateCharacterMovement() 
        {
            //whilch node the character is currently passing
            //k = (tmpPathPos/pathLength) % 1.
            //             
            //  | 0 = (pathPos/pathLength) % 1 > 1f   means   pathPos > pathLength b.c. pathLenght for ex: 12839790,
            //and pathPos can be any float in tht range

            //verifies if next node error is true and if so, changes _isZeroNodeError to true

            _isZeroNodeError = (_lastNode > getCurrentNode(_character.distanceTraveled / pathLength % 1f)) ? true : false;
            //if the node is error, set the character node to last,
            _currentNode = !_isZeroNodeError ? getCurrentNode(_character.distanceTraveled / pathLength % 1f) : routeData.nodes.Count() - 2;

            //Here:
            //If the speed is greater than Zero
            //          or
            // PathPos is "just" entering the route (<0.01 path percentage)

            //character is allowed to move since he has some speed
            //or the character did not saw any forward "direction" yet, so it cannot break (it does not knows the path)
            if (!routeData.nodes[_currentNode].forceVehicleSpeed)
            {
                // Braking is allowed only while moving or right at the start; otherwise a braking
                // node would push the speed negative from rest, so it is clamped to zero instead.
                if (_character.speed.magnitude > 0.1f || iTween.nearlyEqualFloats(pathPosition, 0, 0.01f))
                {
                    // Net acceleration is brakeIntensity times -1 m/s² plus the node acceleration,
                    // e.g. brake 2 and accel 1 give -1 m/s² along forward.
                    _character.accel = _character.transform.forward *
                        (brakingDecelerationInms2 * routeData.nodes[_currentNode].brakeIntensity + routeData.nodes[_currentNode].accelerationInms2);
                }
                //else character did not learn about his environment and cannot break
                else
                {
                    _character.accel = Vector3.zero;
                    _character.speed = Vector3.zero;
                }
            }

            // Keeps the speed aligned with the current facing so turns do not leave velocity
            // pointing along the old heading.
            _character.speed = _character.transform.forward * _character.speed.magnitude;
            //this "if" exists b.c. the speed cannot be defined as 0 in the construction of 'routeData'.
            if (pathPosition == 0f)
            {
                _character.speed = _character.transform.forward * routeData.initialSpeed;
            }

            if (routeData.nodes[_currentNode].forceVehicleSpeed)
            {
                _character.speed = _character.transform.forward * routeData.nodes[_currentNode].forcedSpeed;
            }
            // Acceleration is applied only at or below the node limit; above it, unless speed is
            // forced, speed drops to 0.1 below maxSpeed so the next frame can accelerate again.
            if (_character.speed.magnitude <= routeData.nodes[_currentNode].maxSpeed)
            {
                _character.speed += _character.accel * Time.deltaTime;
            }
            else if (_character.speed.magnitude > routeData.nodes[_currentNode].maxSpeed & !routeData.nodes[_currentNode].forceVehicleSpeed)
            {
                _character.speed = Vector3.Normalize(_character.speed) * (routeData.nodes[_currentNode].maxSpeed - 0.1f);
            }

        }

        private void updateDeltaPath()
        {
            // Speed is divided by pathLength to work in path percent; a zero pathLength gives
            // infinity or NaN here.
            float normalizedSpeed = !routeData.nodes[_currentNode].forceVehicleSpeed ?
                _character.speed.magnitude / pathLength : routeData.nodes[_currentNode].forcedSpeed / pathLength;

            if (normalizedSpeed != 0f) // speed != 0
            {
                float pathSpeed = pathLength * normalizedSpeed; //scalar
                float deltaP = normalizedSpeed * Time.deltaTime; //scalar

                Vector3 p1 = getPointOnPath(routeData.lineRendererPath, pathPosition + deltaP, routeData.straightOrCurved);
                Vector3 p0 = getPointOnPath(routeData.lineRendererPath, pathPosition, routeData.straightOrCurved);
                // If p1 equals p0 this is zero and mul becomes infinite, so a degenerate path
                // segment turns _deltaPath into infinity or NaN.
                float deltaXd = Vector3.Magnitude(p1 - p0) / Time.deltaTime; //scalar
                // Scales the step so the world-space distance covered per frame matches the speed
                // even where the curve's percent-to-distance mapping is uneven. Example: if a 0.01
                // step moves only 0.5 m on a 1 m-per-percent path, mul is 2 and the step doubles.
                float mul = pathSpeed / deltaXd;

                _deltaPath = deltaP * (mul);
            }
            else // speed == 0
            {
                _deltaPath = 0f;
            }
        }

        #endregion
        #region ITWEEN_METHODS
        private Vector3 getPointOnPath(Transform[] path, float percent, TMFreeRouteData.FreeRouteType straightOrCurved)
        {
            Vector3 point = new Vector3();
            if (straightOrCurved == TMFreeRouteData.FreeRouteType.straight)
            {
                point = iTween.PointOnStraightPath(path, percent);
            }
            else if (straightOrCurved == TMFreeRouteData.FreeRouteType.curved)
            {
                point = iTween.PointOnPath(path, percent);
            }
            return point;
        }
        #endregion
        #region FLOOR_METHODS
        private int _backwardsToggle = 1;
        /// <summary>
        /// Uses Raycast to find the floor and calculates the rotation of the character during his movement
        /// </summary>
        private void findFloorAndRotation()
        {

            ///percent of characters current position relative to the total path
            float percent = (pathPosition == 1) ? 1f : pathPosition % 1;// just 1 after pathPos changes to 1f
            if (percent > 1f)
            {
                Debug.LogError(percent.ToString());
            }
            if (Physics.Raycast(
                //gets initial raycast position
                getPointOnPath(routeData.lineRendererPath, percent, routeData.straightOrCurved)
                //lift the ray by this amount
                + (Vector3.up) * _rayCastStartHeight, -Vector3.up, out hit, rayLength, _groundLayerMask))
            {
                //found hit
                floorPosition = hit.point;
                
                float currHitDist = Vector3.Distance(_character.transform.position, floorPosition);                
                // Once the character is within 'distance' of the floor point, its position is
                // frozen as the pivot for turning, so the heading stays stable instead of flipping
                // from a near-zero vector.
                if (currHitDist < distance & !_isHoldingToTurn)
                {
                    _turnHoldingPoint = _character.transform.position;
                    _isHoldingToTurn = true;
                }

                _backwardsToggle = routeData.nodes[_currentNode].backwards ? -1 : 1;

                Vector3 fixedDirection = Vector3.Normalize(floorPosition - _character.transform.position);
                fixedDirection = _isHoldingToTurn ? Vector3.Normalize(floorPosition - _turnHoldingPoint) : Vector3.Normalize(floorPosition - _character.transform.position);
                // Backward nodes invert the direction so the character faces away from its motion.
                fixedDirection *= _backwardsToggle; //forward

                //angle between characters current rot and floor normal at characters current position
                float angleBetweenTwoQuaternion = Quaternion.Angle(_character.transform.rotation, Quaternion.LookRotation(fixedDirection, _character.transform.up));

                //if operation to turn is not yet to be done
                if (currHitDist < distance && angleBetweenTwoQuaternion < angle)
                {
                    // Kept current here too, or a slow character's wrap at the end goes unseen.
                    _lastBackwards = routeData.nodes[_currentNode].backwards;
                    _lastNode = _currentNode;
                    return;
                }

                _isHoldingToTurn = false; //turn is to be done, so charanter is not holding his rotation angle anymore                                          

                if (pathPosition < 1f & !_isZeroNodeError) //if pathPosition is < 1 and node is not error
                {
                    //the constant 0.05 makes sure the character is always turning before going to the floor
                    float rotatingSpeedFactor = _character.speed.magnitude * 0.05f;
                    
                    //if this node is forward and last was backwards
                    Vector3 fwdToggle = routeData.nodes[_currentNode].backwards == _lastBackwards ?
                        Vector3.RotateTowards(_character.transform.forward, fixedDirection, rotatingSpeedFactor, 0.0f) : 
                        _character.transform.forward * -1;

                    _character.transform.rotation = Quaternion.LookRotation(fwdToggle, _character.transform.up);
                }
            }
            
            // These must be saved after the rotation step because the next frame compares against
            // them to detect direction changes and wraparound.
            _lastBackwards = routeData.nodes[_currentNode].backwards;
            _lastNode = _currentNode;
        }
        #endregion
        public void Update()
        {
            if (_playRoute)
            {
                updateMovement();
                findFloorAndRotation();

                if (_character.isVehicle)
                {
                    _character.lights = routeData.nodes[_currentNode].lights;
                    
                    if (routeData.nodes[_currentNode].brakeIntensity > 0)
                    {
                        _character.brakingLightsOn(); 
                    }
                    else
                    {
                        _character.brakingLightsOff();
                    }
                }
                if (routeData.loop)
                {
                    if (pathPosition > 1f)
                    {
                        // Restarting resets the node tracking too, otherwise the wrap would look
                        // like a node error.
                        pathPosition = 0f;
                        _character.distanceTraveled = 0f;
                        _isZeroNodeError = false;
                        _lastNode = 0;
                        setCharacterInitRotation();
                    }
                    else if (pathPosition < 0f)
                    {
                        // Moving backward past the start wraps to the end of the loop.
                        pathPosition++;
                    }
                }
                else
                {
                    if (pathPosition > 1f)
                    {
                        pathPosition = 1f;
                        // Clamped to 1 so the final floor position and rotation are taken at the
                        // exact end before stopping.
                        findFloorAndRotation();
                        stop();
                    }
                }
                // Moves every playing frame, including the one where stop() ran.
                _character.move(floorPosition, routeData.nodes[_currentNode].backwards);
            }
        }

        /// <summary>
        /// Reads rout from xml file
        /// </summary>
        /// <param name="reader">reader</param>
        public void ReadXml(XmlReader reader)
        {
            // Skips the wrapper element written by the outer serializer; the route is a child
            // named FreeRouteData.
            reader.ReadStartElement();
            XmlRootAttribute xRoot = new XmlRootAttribute();
            xRoot.ElementName = "FreeRouteData";
            XmlSerializer serializer = new XmlSerializer(typeof(TMFreeRouteData),xRoot);
            routeData = (TMFreeRouteData)serializer.Deserialize(reader);
            reader.ReadEndElement();
        }
        private bool _isHoldingToTurn;
        private bool _lastBackwards;
        /// <summary>
        /// Serializes route to xml
        /// </summary>
        /// <param name="writer">Writer</param>
        public void WriteXml(XmlWriter writer)
        {
            XmlRootAttribute xRoot = new XmlRootAttribute();
            xRoot.ElementName = "FreeRouteData";
            XmlSerializer serializer = new XmlSerializer(typeof(TMFreeRouteData), xRoot);
            serializer.Serialize(writer, routeData);
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Play route toggle, if stoped, begins where left off, if playing, stops
        /// </summary>
        public void playRouteToggle()
        {
            _character.gameObject.SetActive(true);
            // Unlike play(), this does not reset the route or enable the pedestrian animator.
            _playRoute = !_playRoute;
        }

        /// <summary>
        /// Resets route and play it from beggining
        /// </summary>
        public void play()
        {
            resetRoute();
            _character.gameObject.SetActive(true);
            playRoute = true;
        }
        /// <summary>
        /// Stops simulator, can be restored with resume()
        /// </summary>
        public void stop()
        {
            _playRoute = false;
            _character.stopAnimation();
        }

        /// <summary>
        /// Resumes simultator after a stop()
        /// </summary>
        public void resume()
        {
            // Through the property, so a pedestrian whose animation stop() ended walks again.
            playRoute = true;
        }
        public void setRoutePlay(bool value)
        {
            // Through stop() and resume(), so a pedestrian's animation follows the route.
            if (value)
            {
                resume();
            }
            else
            {
                stop();
            }
        }
        
        /// <summary>
        /// Resets character's position and speed (would restart Free Route from the beginning)
        /// </summary>
        public void resetRoute()
        {
            _character.speed = Vector3.zero;
            // Shown while it is placed: a hidden character's renderers are not found, so a reset
            // route could not be played.
            _character.gameObject.SetActive(true);
            setCharacterInitRotation();
            // The character stays hidden until play() or playRouteToggle() shows it.
            _character.gameObject.SetActive(false);
            _character.distanceTraveled = 0;
            pathPosition = 0f;
            _lastNode = 0;
            _isZeroNodeError = false;
        }


        /// <summary>
        /// Resets node Ids (used after deleting any node, specialy node 0).
        /// </summary>
        public void nodeIdsReset()
        {
            for (int i = 0; i < routeData.nodes.Count(); i++)
            {
                routeData.nodes[i].id = i;
                routeData.nodes[i].gameObject.name =
                    routeData.nodes[i].isPartOfLineRenderPath ?
                    String.Format("tmFreeRouteNode_{0}_fromRoute_{1}", i, routeData.id)
                    : String.Format("InsertedNode_{0}_fromRoute_{1}", i, routeData.id);
            }
        }
        public void deleteNode(FreeRouteNode node)
        {
            routeData.nodes.Remove(node);
            nodeIdsReset();
        }

        public void deleteNode(int nodeId)
        {
            FreeRouteNode nodeToBeDeleted = routeData.nodes.Find(node => node.id == nodeId);
            routeData.nodes.Remove(nodeToBeDeleted);
            nodeIdsReset();
        }
        public void setRouteName(string name)
        {
            routeData.name = name;
            routeData.nodes.setDirty();
        }
        public void setEntity(string entity)
        {
            // _character is replaced only in the async callback, so the new character is placed
            // and tagged once it exists.
            UnityEngine.Object.Destroy(_character.gameObject);
            routeData.prefab = entity;
            instantiateByName(entity, () =>
            {
                if (routeData.nodes.Count() >= 2)
                {
                    setCharacterInitRotation();
                }
                _character.gameObject.AddComponent<SmartFreeRoute>();
            });
            routeData.nodes.setDirty();
        }
        public void setLights(int node, bool value)
        {
            routeData.nodes[node].lights = value;
            routeData.nodes.setDirty();
        }
        public void setBackwards(int node, bool value)
        {
            routeData.nodes[node].backwards = value;
            routeData.nodes.setDirty();
        }

        public void setForceSpeedBool(int node, bool value)
        {
            routeData.nodes[node].forceVehicleSpeed = value;
            routeData.nodes.setDirty();
        }
        public void setForcedSpeed(int node, float value)
        {
            routeData.nodes[node].forcedSpeed = value;
            routeData.nodes.setDirty();
        }
        public void setMaxSpeed(int node, float value)
        {
            routeData.nodes[node].maxSpeed = value;
            routeData.nodes.setDirty();
        }
        public void setAcceleration(int node, float value)
        {
            routeData.nodes[node].accelerationInms2 = value;
            routeData.nodes.setDirty();
        }
        public void setBrakeIntensity(int node, float value)
        {
            routeData.nodes[node].brakeIntensity = value;
            routeData.nodes.setDirty();
        }
        public void setPassive(int node, bool value)
        {
            routeData.nodes[node].isPasiveNode = value;
            routeData.nodes.setDirty();
        }
        private void ResetAllNodes()
        {
            for (int i = 0; i < routeData.nodes.Count(); i++)
            {
                UnityEngine.Object.Destroy(routeData.nodes[i].gameObject);
            }
            routeData.nodes.Clear();
        }

        private void routeLineRendererSet()
        {
            //lazy load line renderers
            if (!_frManager._lineRenderers.ContainsKey(routeData.id))
            {
                // Line renderers are kept per route id in the manager and created once.
                _frManager._lineRenderers[routeData.id] = _lineRenderFactory.Create();

                GameObject lineRendGO = _frManager._lineRenderers[routeData.id].gameObject;
                lineRendGO.name = lineRendGO.name + "_Route_" + routeData.id;
            }

            var lineRenderer = _frManager._lineRenderers[routeData.id]._unityEngineLineRender;
            var meshCollider = _frManager._lineRenderers[routeData.id]._meshCollider;

            Vector3[] points = iTween.getPathPoints(routeData.lineRendererPath);
            lineRenderer.positionCount = points.Length;
            lineRenderer.SetPositions(points);

            // The mesh baked at the last close is released before a new one replaces it.
            if (meshCollider.sharedMesh != null)
            {
                UnityEngine.Object.Destroy(meshCollider.sharedMesh);
            }
            Mesh meshLineRendererBaked = new Mesh();
            var camera = _logicCamera.MainCamera.GetComponentInChildren<Camera>();
            // Baking the line into a mesh lets the collider receive clicks on the route line.
            lineRenderer.BakeMesh(meshLineRendererBaked, camera, true);
            meshCollider.sharedMesh = meshLineRendererBaked;
        }


        /// <summary>
        /// Finds nearest path point, given a raycast hit (clicked node) coordinate as argumento
        /// </summary>
        /// <param name="rayCastHitPoint">Raycast hit point</param>
        /// <returns>Returns the nearest point in path</returns>
        private Vector3 getNearestPathPoint(Vector3 rayCastHitPoint)
        {
            Dictionary<Vector3, float> distancesToPoint = new Dictionary<Vector3, float>();

            iTween.getPathPoints(routeData.lineRendererPath).ToList().ForEach(point =>
               distancesToPoint[point] = Vector3.Magnitude(point - rayCastHitPoint));

            // Returns the sampled path point closest to the hit; duplicate points collapse to one
            // key.
            return distancesToPoint.Aggregate((l, r) => l.Value < r.Value ? l : r).Key;
        }

        /// <summary>
        /// Gets neighbor node indexes of a given point coordinate
        /// </summary>
        /// <param name="clickedPoint">Point coordinate</param>
        /// <returns>Returns a tuple with 2 indexes</returns>
        private Tuple<int, int> getNeighborNodeIndexes(Vector3 clickedPoint)
        {
            // gets nearest point in path (flat lineRenderer path)
            Vector3 nearestPathPoint = getNearestPathPoint(clickedPoint);

            // returns percent of found nearest point
            float percent = iTween.getPathPointPercent(routeData.lineRendererPath, nearestPathPoint);

            float runningSum = 0f;
            List<float> prctRunningSum = new List<float>(); //running sum of all nodes percentages

            _routePartialPercents.ToList().ForEach(percentage =>
            {
                runningSum += percentage;
                prctRunningSum.Add(runningSum);
            });
            //calculates the neighbor nodes of a point (2 nodes of control path, inside of which the clciked point is)

            //default values
            int firstNodeId = -1;
            int secondNodeId = -1;

            //if below first node
            if (percent > 0f & percent < prctRunningSum.ElementAt<float>(0))
            {
                firstNodeId = 1;
                secondNodeId = 2;
            }
            else
            {
                for (int j = 0; j < prctRunningSum.Count<float>() - 1; j++)
                {
                    // Strict comparisons mean a point exactly on a node boundary matches nothing
                    // and yields (-2, -2).
                    if (prctRunningSum.ElementAt<float>(j) < percent & percent < prctRunningSum.ElementAt<float>(j + 1))
                    {
                        firstNodeId = j + 2;
                        secondNodeId = j + 3;
                        break;
                    }
                }
            }
            if (firstNodeId == -1 | secondNodeId == -1)
            {
                Debug.LogError("Neighbor index find in path error");
            }
            //reduces 1 because node counting starts at zero
            return Tuple.Create(firstNodeId - 1, secondNodeId - 1);
        }

        /// <summary>
        /// Correlates the revieved Vector to the estimated path percentage. 
        /// For debug purposes to see how accurate it is.
        /// </summary>
        /// <param name="point"></param>
        public void debugLogNearestPointAndPercentage(Vector3 point)
        {
            Vector3 pathPoint = getNearestPathPoint(point);
            Debug.LogError(iTween.getPathPointPercent(routeData.controlPath, pathPoint));
        }

        /// <summary>
        /// Puts a new node created in a position given by a Vector.
        /// Also characterizes the node as passive
        /// </summary>
        /// <param name="clickedPoint">Clicked position</param>
        public void insertNodeInPoint(Vector3 clickedPoint)
        {
            if (!editionStatus)
            {
                return;
            }

            // as we can see we are only accessing the next node
            var nextNode = getNeighborNodeIndexes(clickedPoint);
            // A point on a node's own spot lies between no two nodes, so nothing is inserted.
            if (nextNode.Item2 < 0)
            {
                return;
            }
            // The new node takes the second neighbour's index so it sits between the two.
            int nodeId = nextNode.Item2;
            int routeId = routeData.id;

            Vector3 insertedNodePos = getNearestPathPoint(clickedPoint);

            FreeRouteNode insertedNode = _nodeFactory.Create(insertedNodePos, nodeId, routeId);
            insertedNode.transform.position = insertedNodePos;

            // insert code
            insertedNode.isPasiveNode = true;
            if (routeData.nodes.Count() == 2)
            {
                setCharacterInitRotation();
            }
            // Copies the previous node's settings so the inserted node keeps the segment's speeds
            // and lights.
            insertedNode.clone(routeData.nodes[insertedNode.id - 1], insertedNodePos);
            insertedNode.isPartOfLineRenderPath = false;
            routeData.nodes.Insert(nextNode.Item2, insertedNode);
            nodeIdsReset();
        }
        
        /// <summary>
        /// Makes all lights and backlights of all nodes to false, effectivelly turning off lights
        /// of the character. 
        /// turns future lighting set false
        /// </summary>
        public void allNodesLightsAndBackwardsFalse()
        {
            routeData.nodes.ForEach(node =>
            {
                node.lights = false;
                node.backwards = false;
            });
        }
        
        [Inject] 
        public FreeRouteController(Vector3 initPos)
        {
        }

        public FreeRouteController()
        {
        }

        public void InitCreatedFromFactoryFreeRoute(Vector3 initPos)
        {

            editionStatus = true;

            int newRouteId = _frManager.getAvailableRouteId();
            routeData = new TMFreeRouteData(initPos, newRouteId);
            //Initial node
            createFreeRouteNode(initPos);

            //Set character
            string vehicleHash = _settings.characterOptions.FirstOrDefault(
                entity => entity.Value.Item2 == AssetType.vehicle).Value.Item1; //Hash for the first route
            routeData.prefab = vehicleHash;
            instantiateByName(vehicleHash);

            _frManager._selectedNode = routeData.nodes[0];
            Initialize();
        }

        public void createFreeRouteNode(Vector3 pos)
        {
            if (!editionStatus)
            {
                return;
            }

            int newNodeId = routeData.nodes.Count();
            int currRouteId = routeData.id;
            FreeRouteNode instantiatedNode = _nodeFactory.Create(pos, newNodeId, currRouteId);
            instantiatedNode.transform.position = pos;
            instantiatedNode.name = String.Format("tmFreeRouteNode_{0}_fromRoute_{1}", newNodeId, currRouteId);
           
            routeData.nodes.Add(instantiatedNode);
            // The first time two nodes exist there is a direction, so the character can be
            // oriented.
            if (routeData.nodes.Count() == 2)
            {
                setCharacterInitRotation();
            }
        }

        /// <summary>
        /// Used when rebuilding from saved data; ids and names come from the serialized settings
        /// instead of the list count.
        /// </summary>
        public void initializeFreeRouteNode(Vector3 pos, int nodeId, int routeId, FreeRouteNode.Settings serializedNode)
        {
            if (!editionStatus)
            {
                return;
            }

            FreeRouteNode instantiatedNode = _nodeFactory.Create(pos, nodeId, routeId);
            instantiatedNode.transform.position = pos;
            instantiatedNode.name = serializedNode.isPartOfLineRenderPath ?
                 String.Format("tmFreeRouteNode_{0}_fromRoute_{1}", serializedNode.id, routeData.id) :
                    String.Format("InsertedNode_{0}_fromRoute_{1}", serializedNode.id, routeData.id);
            instantiatedNode.settings = serializedNode;

            routeData.nodes.Add(instantiatedNode);            
        }

        public void OnDrawGizmos()
        {
            if (ObjectUtil.IsNotNull(routeData.controlPath))
            {
                if (routeData.straightOrCurved == TMFreeRouteData.FreeRouteType.curved)
                {
                    iTween.DrawPath(routeData.lineRendererPath, Color.blue);
                }
                else if (routeData.straightOrCurved == TMFreeRouteData.FreeRouteType.straight)
                {
                    iTween.DrawStraightPath(routeData.controlPath, Color.blue);
                }
            }
        }
    }
}
