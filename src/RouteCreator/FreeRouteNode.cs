/*
 * Represents one clickable node of a free route in the route editor. It keeps the node's editable
 * settings, places and orients the node's button over the ground, and opens the node editing panel
 * on click. Zenject first passes position, node id and route id through Constructor. Initialize
 * then wraps them in a TMFRNodeData whose Settings object backs every public property, so those
 * properties must not be used before Initialize. Questions about the node's place in its route
 * (first, last, inner, next, previous) are answered by looking up the owning FreeRouteController
 * through the injected free route manager on every call. setNodeUITransform orients and then
 * raises the button, and setNodeSprites picks start, middle or end art from the node's place in
 * the route.
 */
using TellaDor.Contexts.Controllers;
using TellaDor.Management;
using TellaDor.Services;
using TellaDor.Services.TrainingManager;
using System;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Zenject;

namespace RouteCreator
{
    public partial class FreeRouteNode : MonoBehaviour, INodeSettingsAccesible, IInitializable
    {
        /// <summary>
        /// All injected collaborators are optional, so any of them stays null when the container
        /// has no binding. Initialize dereferences simMode and, for nodes other than 0,
        /// _injectedSprites; OnClick and the route queries use the rest.
        /// </summary>
        [InjectOptional] private TrainingManagerEditorFreeRouteManager _frManager;

        [InjectOptional] private AddItemController _addItemController;

        [InjectOptional] private EditFreeRoutesCanvas.EditFreeRouteCanvasFactory _freeRouteCanvasFactory;

        /// <summary>
        /// Default values copied into a new node's settings, and only in training manager mode.
        /// </summary>
        [InjectOptional] private NodeDefaultSettings _injectedSettings;

        [InjectOptional] private ITrainingManagerEditorSceneService _tmEditorSceneService;

        /// <summary>
        /// Sprites for the node button: a creation sprite plus normal, hover and pressed art for
        /// initial, middle and final nodes.
        /// </summary>
        [InjectOptional] private NodeSprites _injectedSprites;

        [InjectOptional] private TellaDor.SimulatorModes.ISimulatorModes simMode;

        /// <summary>
        /// Height above the node at which the downward ground ray starts, so a node lying exactly
        /// on the surface is still hit.
        /// </summary>
        private float offset = 0.1f;

        /// <summary>
        /// Distance the button is lifted along the ground normal above the node position, in world
        /// units.
        /// </summary>
        private float securityMargin = 1.1f;

        /// <summary>
        /// Holds the Settings behind all public properties; it is null until Initialize runs.
        /// </summary>
        private TMFRNodeData _nodeData;

        [Header("Node UI settings")]
        [SerializeField]
        private GameObject _nodeButtonGO;
        [SerializeField]
        private UnityEngine.UI.Button _button;
        [SerializeField]
        private UnityEngine.UI.Image _targetImage;
        [SerializeField]
        private BoxCollider _nodeButtonCollider;

        /// <summary>
        /// Constructor values kept only until Initialize copies them into the node data; afterwards
        /// id and belongingRouteId read from Settings instead.
        /// </summary>
        private int _nodeId;

        private int _belongingRouteId;

        /// <summary>
        /// Zenject injection method receiving the factory arguments. It only stores them, and
        /// Initialize relies on these fields having been set.
        /// </summary>
        [Zenject.Inject]
        public void Constructor(Vector3 nodePosArg, int nodeId, int belongingRouteIdArg)
        {
            _nodePos = nodePosArg;
            _nodeId = nodeId;
            _belongingRouteId = belongingRouteIdArg;
        }

        /// <summary>
        /// Builds the node data from the stored constructor values and links it back to this node.
        /// Injected defaults are applied only in training manager mode; otherwise the settings keep
        /// the default values of a new Settings, with isPartOfLineRenderPath set true. Node 0 keeps
        /// the sprite it already has, and every other node is switched to the creation sprite.
        /// </summary>
        [Zenject.Inject]
        public void Initialize()
        {
            _nodeData = new TMFRNodeData(_nodePos, _nodeId, _belongingRouteId);
            if (simMode.IsTrainingManagerMode())
            {
                _nodeData.setDefaultValuesFromInjectedSettings(_injectedSettings);
            }
            _nodeData._parentClassRef = this;
            if (_nodeId != 0)
                _targetImage.sprite = _injectedSprites.onNodeCreation;
        }

        /// <summary>
        /// Opens the editor for this node only when nothing is selected in the editor scene and the
        /// owning route is closed; otherwise the click is ignored.
        /// </summary>
        public void OnClick()
        {
            if (!_tmEditorSceneService.IsItemSelected() && belongingRoute()._isClosed)
            {
                // Any open item options panel is hidden and the add-item panel is disabled first,
                // so only the node editor stays active.
                if (ObjectUtil.IsNotNull(_tmEditorSceneService.ItemOptionsPanel))
                    _tmEditorSceneService.HideItemOptionsPanel();
                _addItemController.EnablePanelRecursively(false);
                // Cuando pulsamos sobre la esfera de un nodo, pasamos a la edición de las propiedades de dicho nodo.
                _frManager._selectedNode = this;
                _frManager.getFrcFromSelectedNodeTransform().editionStatus = true;

                // A new edit canvas is created on each accepted click, and its panel is then moved
                // next to the mouse cursor.
                EditFreeRoutesCanvas currentItemEditor = _freeRouteCanvasFactory.Create();

                Transform panel = currentItemEditor.gameObject.transform.GetComponentInChildren<PanelController>().GetPanelTransform();
                // This line and the one above both reach the same PanelController panel transform;
                // the computed position is applied to that panel.
                Vector3 finalPosition = CalculatePanelPosition(currentItemEditor.GetComponentInChildren<PanelController>().GetPanelTransform());
                panel.position = finalPosition;
                this.pixelCoorsMousePosOnClick = UnityEngine.Input.mousePosition;
            }
        }

        /// <summary>
        /// Places the panel at the mouse pointer. It is flipped to the left when it would run past
        /// the right screen edge and shifted up when it would run below the bottom. Example: screen
        /// width 1920, mouse at (1800, 100) and a 300 by 250 panel. Since 1800 + 300 exceeds 1920,
        /// x becomes 1500; since 100 - 250 is negative, y becomes 350.
        /// </summary>
        private Vector3 CalculatePanelPosition(Transform panelTransform)
        {
            Vector3 pos = UnityEngine.Input.mousePosition;
            Rect panelRect = (panelTransform as RectTransform).rect;

            if (pos.x + panelRect.width > UnityEngine.Screen.width)
                pos.x -= panelRect.width;

            // Open it above if it doesn't fit
            if (pos.y - panelRect.height < 0)
                pos.y += panelRect.height;

            return pos;
        }

        /// <summary>
        /// Replaces this node's settings with a deep copy of the source node's settings, then marks
        /// the node passive, gives it id source.id + 1 and moves it to pos. For a source with id 3,
        /// the clone gets id 4.
        /// </summary>
        public void clone(FreeRouteNode source, Vector3 pos)
        {
            _nodeData.clone(source,pos);
        }

        /// <summary>
        /// Builds the button orientation with the ground normal as up. The last node faces world
        /// forward, and other nodes face the next path point. The first node replaces that
        /// direction with its cross product with the normal, so its button faces perpendicular to
        /// both. The method also stores normalDir and forwardDir, which moveUp reads afterwards.
        /// </summary>
        private Quaternion getRotation()
        {
            normalDir = calculateNormal(transform.position);
            forwardDir = isTheLast() ? Vector3.forward : getForward();

            if (isTheFirst())
                forwardDir = Vector3.Cross(forwardDir, normalDir);

            return Quaternion.LookRotation(forwardDir, normalDir);
        }

        /// <summary>
        /// Casts a ray down onto the ground layer from offset above point, doubling the ray length
        /// from 2 until something is hit. The lengths tried are 2, 4, 8 and so on up to 512 (nine
        /// casts), and the loop stops once the length is no longer below 500. If no cast hits, the
        /// hit stays default and its zero normal is logged as an error. The result is both stored
        /// in normalDir and returned.
        /// </summary>
        private Vector3 calculateNormal(Vector3 point)
        {
            int distance = 2;

            RaycastHit raycastHit;
            while (!UnityEngine.Physics.Raycast(point + offset * UnityEngine.Vector3.up,
                                                    UnityEngine.Vector3.down,
                                                    out raycastHit,
                                                    distance,
                                                    _frManager.groundLayerMask) && distance < 500)
            {
                distance *= 2;
            }
            normalDir = raycastHit.normal;

            if (normalDir == Vector3.zero)
                UnityEngine.Debug.LogError("Normaldir dir cannot be Vector3.zero");
            return normalDir;
        }

        /// <summary>
        /// Applies getRotation to the button, which also refreshes normalDir as a side effect.
        /// </summary>
        private void lookToNextNode()
        {
            _nodeButtonGO.transform.rotation = getRotation();
        }

        /// <summary>
        /// Lifts the button by securityMargin along normalDir, which is normally set by a preceding
        /// getRotation. Only the first node recomputes the normal here when it is still zero. Any
        /// other node with a zero normal has its button left at the node position.
        /// </summary>
        public void moveUp()
        {           
            if (normalDir == Vector3.zero && isTheFirst())
            {
                calculateNormal(transform.position);
                if (normalDir == Vector3.zero)
                    UnityEngine.Debug.LogError("Normaldir dir cannot be Vector3.zero");
            }
            _nodeButtonGO.transform.position = transform.position + normalDir * securityMargin;
        }

        /// <summary>
        /// Order matters: lookToNextNode computes normalDir, which moveUp then uses to lift the
        /// button.
        /// </summary>
        public void setNodeUITransform()
        {
            lookToNextNode();
            moveUp();
        }

        /// <summary>
        /// Chooses sprites by the node's place in the route: middle art for inner nodes, initial
        /// art for node 0, and final art otherwise. In a single-node route, node 0 counts as
        /// initial. The same choice is applied to the normal, hover and pressed states.
        /// </summary>
        public void setNodeSprites()
        {
            _targetImage.sprite = this.isInnerNode() ? _injectedSprites.middleNormal : this.isTheFirst() ? _injectedSprites.initialNormal : _injectedSprites.finalNormal;

            UnityEngine.UI.SpriteState spriteState = new UnityEngine.UI.SpriteState();
            spriteState.highlightedSprite = this.isInnerNode() ? _injectedSprites.middleHover : this.isTheFirst() ? _injectedSprites.initialHover : _injectedSprites.finalHover;
            spriteState.pressedSprite = this.isInnerNode() ? _injectedSprites.middlePressed : this.isTheFirst() ? _injectedSprites.initialPressed : _injectedSprites.finalPressed;
            _button.spriteState = spriteState;
        }

        /// <summary>
        /// Looks the owning route up by id through the manager on every call; nothing is cached.
        /// </summary>
        FreeRouteController belongingRoute()
        {
            return _frManager.getFrcFromRouteId(belongingRouteId);
        }

        /// <summary>
        /// Returns the vector from this node to the path point that follows it on the route's line
        /// renderer path, matching the node to a point by nodePos within 0.001. For the last node,
        /// or when no path point matches (logged as an error), nextPoint stays the zero vector.
        /// </summary>
        public Vector3 getForward()
        {
            var pathPoints = iTween.getPathPoints(belongingRoute().routeData.lineRendererPath).ToList();
            int index = pathPoints.IndexOf(pathPoints.Find(point => iTween.nearlyEqualPoints(point, nodePos, 0.001f)));
            Vector3 nextPoint = new Vector3();
            if (index != -1)
            {
                if (!isTheLast())
                    nextPoint = pathPoints[index + 1];
            }
            else
            {
                Debug.LogError("Point not found");
            }

            return nextPoint - this.transform.position;
        }

        public void setNodeUIClickable(bool value)
        {
            _nodeButtonCollider.enabled = value;
        }

        /// <summary>
        /// A node is inner when it is neither node 0 nor the last index; in a 4-node route only ids
        /// 1 and 2 are inner.
        /// </summary>
        public bool isInnerNode()
        {
            int belongingRouteSize = _frManager.getFrcFromRouteId(belongingRouteId).routeData.nodes.Count();
            return id != (belongingRouteSize - 1) && id != 0;
        }

        public bool isTheFirst()
        {
            return id == 0;
        }

        /// <summary>
        /// An empty node list also counts as last, so getRotation then uses world forward for the
        /// node.
        /// </summary>
        public bool isTheLast()
        {
            var routeController = _frManager.getFrcFromRouteId(belongingRouteId);
            return routeController.routeData.nodes.Count() <= 0 || id == routeController.routeData.nodes.Count() - 1;
        }

        /// <summary>
        /// Returns the node nextOrdinal places ahead in the route's node list, which is indexed by
        /// id. It returns null with a logged error when that index reaches the node count: with 5
        /// nodes, id 3 gets id 4, but id 4 gets null.
        /// </summary>
        public FreeRouteNode nextNode(int nextOrdinal = 1)
        {
            FreeRouteNode nextNode = null;
            if (id + nextOrdinal < belongingRoute().routeData.nodes.Count())
                nextNode = belongingRoute().routeData.nodes[id + nextOrdinal];
            else
                UnityEngine.Debug.LogError("Next node to node " + string.Format("{0}", _frManager._selectedNode.id) + " does not exist");
            return nextNode;
        }

        /// <summary>
        /// Returns the node previousOrdinal places back, or null with a logged error when the index
        /// would go below 0.
        /// </summary>
        public FreeRouteNode previousNode(int previousOrdinal = 1)
        {
            FreeRouteNode previousNode = null;
            // Node 0 is the previous node of node 1; before it there is none.
            if (id - previousOrdinal >= 0)
                previousNode = belongingRoute().routeData.nodes[id - previousOrdinal];
            else
                UnityEngine.Debug.LogError("Previous node to node " + string.Format("{0}", _frManager._selectedNode.id) + " does not exist");

            return previousNode;
        }

        /// <summary>
        /// Private holder of the node's Settings plus a back reference to the owning node. It can
        /// be filled from constructor arguments, from injected defaults or by copying another node.
        /// </summary>
        [Serializable]
        private class TMFRNodeData : ICloneable
        {
            public Settings _settings;

            public FreeRouteNode _parentClassRef;

            public TMFRNodeData(Vector3 nodePosArg, int nodeId, int belongingRouteIdArg)
            {
                _settings = new Settings();
                _settings.id = nodeId;
                _settings.belongingRouteId = belongingRouteIdArg;
                _settings.nodePos = nodePosArg;
                _settings.isPartOfLineRenderPath = true;
            }

            public TMFRNodeData() { }

            /// <summary>
            /// MemberwiseClone is shallow, so the copy shares the same Settings object and parent
            /// reference.
            /// </summary>
            public object Clone()
            {
                return MemberwiseClone();
            }

            public void clone(FreeRouteNode source, Vector3 pos)
            {
                // An XmlSerializer round trip through memory yields a new Settings object, so the
                // clone does not share settings with the source node.
                XmlSerializer serializer = new XmlSerializer(typeof(Settings));
                using (var ms = new System.IO.MemoryStream())
                {
                    serializer.Serialize(ms, source.settings);
                    ms.Position = 0;
                    _settings = (Settings)serializer.Deserialize(ms);
                }
                _settings.isPasiveNode = true;
                _settings.id = source.id + 1;
                _settings.nodePos = pos;
            }

            /// <summary>
            /// Copies the injected defaults. The two speed values are multiplied by
            /// FreeRoutesBarContext.VELOCITY_CONVERSION_FROM_KMH_TO_MS, while acceleration and
            /// brake intensity are copied unchanged. injectedSettings must not be null.
            /// </summary>
            public void setDefaultValuesFromInjectedSettings(NodeDefaultSettings injectedSettings)
            {
                _settings.lights = injectedSettings.lights;
                _settings.backwards = injectedSettings.backwards;
                _settings.forceVehicleSpeed = injectedSettings.forceVehicleSpeed;
                _settings.forcedSpeed = injectedSettings.forcedSpeed * FreeRoutesBarContext.VELOCITY_CONVERSION_FROM_KMH_TO_MS;
                _settings.maxSpeed = injectedSettings.maxSpeed * FreeRoutesBarContext.VELOCITY_CONVERSION_FROM_KMH_TO_MS;
                _settings.accelerationInms2 = injectedSettings.accelerationInms2;
                _settings.brakeIntensity = injectedSettings.brakeIntensity;
                _settings.isPasiveNode = injectedSettings.isPasiveNode;
            }
        }

        /// <summary>
        /// Each XmlElement names the element used when clone round-trips the object through
        /// XmlSerializer. XmlSerializer writes public fields as well as read/write properties, so
        /// the field forceVehicleSpeed is copied too.
        /// </summary>
        [Serializable]
        public class Settings
        {

            [System.Xml.Serialization.XmlElement("id")]
            public int id { get; set; }

            [System.Xml.Serialization.XmlElement("belongingRouteId")]
            public int belongingRouteId { get; set; }

            [System.Xml.Serialization.XmlElement("nodePos")]
            public Vector3 nodePos { get; set; }

            [System.Xml.Serialization.XmlElement("lights")]
            public bool lights { get; set; }

            [System.Xml.Serialization.XmlElement("backwards")]
            public bool backwards { get; set; }

            [System.Xml.Serialization.XmlElement("forceVehicleSpeed")]
            public bool forceVehicleSpeed;

            [System.Xml.Serialization.XmlElement("forcedSpeed")]
            public float forcedSpeed { get; set; }

            [System.Xml.Serialization.XmlElement("maxSpeed")]
            public float maxSpeed { get; set; }

            [System.Xml.Serialization.XmlElement("accelerationInms2")]
            public float accelerationInms2 { get; set; }

            [System.Xml.Serialization.XmlElement("brakeIntensity")]
            public float brakeIntensity { get; set; }

            [System.Xml.Serialization.XmlElement("isPasiveNode")]
            public bool isPasiveNode { get; set; }
            [System.Xml.Serialization.XmlElement("isPartOfLineRenderPath")]
            public bool isPartOfLineRenderPath { get; set; }
        }

        /// <summary>
        /// The properties below forward to the current Settings object. They therefore throw
        /// NullReferenceException before Initialize has created the node data, and they follow any
        /// object assigned through settings.
        /// </summary>
        public int id
        {
            get
            {
                return this._nodeData._settings.id;
            }
            set
            {
                this._nodeData._settings.id = value;
            }
        }
        public int belongingRouteId
        {
            get
            {
                return this._nodeData._settings.belongingRouteId;
            }
            set
            {
                this._nodeData._settings.belongingRouteId = value;
            }
        }
        public Vector3 nodePos
        {
            get
            {
                return this._nodeData._settings.nodePos;
            }
            set
            {
                this._nodeData._settings.nodePos = value;
            }
        }

        public bool lights
        {
            get
            {
                return this._nodeData._settings.lights;
            }
            set
            {
                this._nodeData._settings.lights = value;
            }
        }

        public bool backwards
        {
            get
            {
                return this._nodeData._settings.backwards;
            }
            set
            {
                this._nodeData._settings.backwards = value;
            }
        }
        public bool forceVehicleSpeed
        {
            get
            {
                return this._nodeData._settings.forceVehicleSpeed;
            }
            set
            {
                this._nodeData._settings.forceVehicleSpeed = value;
            }
        }
        public float forcedSpeed
        {
            get
            {
                return this._nodeData._settings.forcedSpeed;
            }
            set
            {
                this._nodeData._settings.forcedSpeed = value;
            }
        }
        public float maxSpeed
        {
            get
            {
                return this._nodeData._settings.maxSpeed;
            }
            set
            {
                this._nodeData._settings.maxSpeed = value;
            }
        }
        public float accelerationInms2
        {
            get
            {
                return this._nodeData._settings.accelerationInms2;
            }
            set
            {
                this._nodeData._settings.accelerationInms2 = value;
            }
        }
        public float brakeIntensity
        {
            get
            {
                return this._nodeData._settings.brakeIntensity;
            }
            set
            {
                this._nodeData._settings.brakeIntensity = value;
            }
        }

        public bool isPasiveNode
        {
            get
            {
                return this._nodeData._settings.isPasiveNode;
            }
            set
            {
                this._nodeData._settings.isPasiveNode = value;
            }
        }

        public bool isPartOfLineRenderPath
        {
            get
            {
                return this._nodeData._settings.isPartOfLineRenderPath;
            }
            // The change event fires before the new value is stored, so handlers reading
            // isPartOfLineRenderPath still see the old value; it fires even when the value does
            // not change.
            set
            {
                this.onNodeToRendererPathEvent?.Invoke();
                this._nodeData._settings.isPartOfLineRenderPath = value;
            }
        }

        /// <summary>
        /// Replacing the Settings object also changes the id, route id and position this node
        /// reports, since those are read from it.
        /// </summary>
        public Settings settings
        {
            get
            {
                return this._nodeData._settings;
            }
            set
            {
                this._nodeData._settings = value;
            }
        }

        /// <summary>
        /// Uses the same 0.001 tolerance that getForward uses to match a path point to this node.
        /// </summary>
        private bool isNodePoint(Vector3 point)
        {
            return iTween.nearlyEqualPoints(point, this.nodePos, 0.001f);
        }
        /// <summary>
        /// Raised from the isPartOfLineRenderPath setter.
        /// </summary>
        public delegate void OnNodeToRenderPath();

        public event OnNodeToRenderPath onNodeToRendererPathEvent;
    }
}
