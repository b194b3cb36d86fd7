/*
 * Keeps the editor's list of free routes and turns clicks, drags and property edits into calls on
 * the FreeRouteController that owns them. Zenject calls Construct first, which takes the route
 * list from the exercise held by the global service. Initialize then builds the ground layer mask,
 * injects and initializes each route, and creates the two route-id dictionaries. Nodes are tied to
 * their route only through the selected node's GameObject name, which is split on '_' to get the
 * node index and route id. Update commits node drags on mouse release and steps the routes that
 * are playing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using RouteCreator;
using Zenject;
using UnityEngine;
using TrainingManager;
using TellaDor.Services;

namespace TellaDor.Services.TrainingManager
{
    public partial class TrainingManagerEditorFreeRouteManager: MonoBehaviour, IInitializable
    {
        /// <summary>
        /// Optional, but Construct reads the exercise through it, so construction fails when it is
        /// not bound.
        /// </summary>
        [InjectOptional]
        private readonly ITrainingManagerEditorGlobalService trainingManagerGlobalService;

        [InjectOptional]
        private readonly ITrainingManagerEditorSceneService _tmEditorSceneService;
        
        /// <summary>
        /// The node the editor is working on; the name-parsing getters and the per-node setters all
        /// read it.
        /// </summary>
        [HideInInspector]
        public FreeRouteNode _selectedNode;

        public List<FreeRouteController> _freeRoutes;
        public DiContainer _container;
        public int groundLayerMask;

        /// <summary>
        /// Set by Update once the selected node's transform leaves its stored nodePos, and cleared
        /// when the drag is committed.
        /// </summary>
        bool _selectedNodeMoving = false;
        
        private bool _createFreeRouteNodeOnClick = false;
        /// <summary>
        /// Assigning false runs the checks in conditionalCreateNodeOnClickSet and may leave the
        /// value true.
        /// </summary>
        public bool createFreeRouteNodeOnClick{

            get {return _createFreeRouteNodeOnClick;}
            set {conditionalCreateNodeOnClickSet(value);}
        }

        /// <summary>
        /// Turning the mode off needs the route in edit mode to have at least two nodes. With
        /// fewer, a popup is shown, the mode stays on and the route stays in edit mode. When no
        /// single route is in edit mode, frc is null and the mode simply turns off.
        /// </summary>
        private void conditionalCreateNodeOnClickSet(bool value)
        {
            _createFreeRouteNodeOnClick = value;
            if (!_createFreeRouteNodeOnClick)
            {
                FreeRouteController frc = getUnderEditModeRoute();
                if(frc != null) if (frc.routeData.nodes.Count() < 2)
                {
                    string error = " Loc_NOT ENOUGH NODES. NEEDED AT LEAST 2 ";
                    string warning = " Loc_NOT ENOUGH NODES. NEEDED AT LEAST 2 ";
                    showPopUp(error, warning);
                    _createFreeRouteNodeOnClick = true;
                    return;
                }
                // Reached only when the check passed, so the route in edit mode, if any, leaves
                // edit mode.
                _createFreeRouteNodeOnClick = false;
                if (frc != null)
                    frc.editionStatus = false;
            }
        }
        
        [HideInInspector]
        public Dictionary<int, string> routeIdsWithMojoScripts;
        [SerializeField]
        public Dictionary<int, FreeRouteLineRenderer> _lineRenderers;
        
        [Inject]
        private void Construct(DiContainer container, FreeRouteController.FreeRouteFactory freeRouteFactory)
        {
            _container = container;
            _freeRouteFactory = freeRouteFactory;

            _freeRoutes = trainingManagerGlobalService.Exercise.TrainingManagerExercise.FreeRoutes;
        }

        public void Initialize()
        {
            // NameToLayer returns -1 for an unknown name, and C# masks the shift count to 5 bits,
            // so a missing layer sets bit 31 instead of failing.
            int ground = 1 << LayerMask.NameToLayer("P_Ground");
            int sandTerrain = 1 << LayerMask.NameToLayer("P_SandTerrain");
            int groundTerrain = 1 << LayerMask.NameToLayer("P_GroundTerrain");

            groundLayerMask = ground | sandTerrain | groundTerrain;
            
            // Routes from the exercise get their dependencies injected before Initialize is called
            // on each of them.
            for (int i = 0; i < _freeRoutes.Count; i++)
            {
                _container.Inject(_freeRoutes[i]);
                _freeRoutes[i].Initialize();   
            }
            routeIdsWithMojoScripts = new Dictionary<int, string>();
            _lineRenderers = new Dictionary<int, FreeRouteLineRenderer>();
        }
        
        void OnDrawGizmos() 
        {
            // Routes with fewer than two nodes are skipped, since no segment can be drawn.
            if(_freeRoutes == null || _freeRoutes.Count() == 0) return;
                  
            _freeRoutes.ForEach(fr =>
            {
                if (fr.routeData.nodes.Count() >= 2)
                {
                    fr.OnDrawGizmos();
                }
            });
        }
        
        /// <summary>
        /// The factory route is initialized at initPos and added to the list. Its first node then
        /// gets its sprites and is moved up, which requires InitCreatedFromFactoryFreeRoute to have
        /// created at least one node.
        /// </summary>
        public void createFreeRoute(Vector3 initPos)
        {
            FreeRouteController freeRoute = _freeRouteFactory.Create(initPos);
            
            freeRoute.InitCreatedFromFactoryFreeRoute(initPos);

            _freeRoutes.Add(freeRoute);
         
            freeRoute.routeData.nodes[0].setNodeSprites();
            freeRoute.routeData.nodes[0].moveUp();
        }

        public void deleteFreeRouteNode(FreeRouteController fr, FreeRouteNode node)
        {
            // A node that belongs to another route is ignored. Otherwise the node is deleted from
            // the data, its GameObject is destroyed immediately, and OnRouteClosed runs on the
            // shortened route.
            if (fr.routeData.nodes.Contains(node))
            {
                fr.deleteNode(node);
                Destroy(node.gameObject);
                fr.OnRouteClosed();
            }
        }

        /// <summary>
        /// Returns the smallest non-negative id no route uses: with ids {0, 1, 3} it returns 2, and
        /// with no routes it returns 0.
        /// </summary>
        public int getAvailableRouteId()
        {
            List<int> usedIds = new List<int>();
            _freeRoutes.ForEach(route => {usedIds.Add(route.routeData.id);});
            int id = -1;
            do
            {
                id++;
            }
            while (usedIds.Contains(id));
            return id;
        }

        private void deleteConfirm(FreeRouteController frc)
        {
            // The character, the nodes, the list entry, its scripts entry and the line renderer are
            // removed together. The _lineRenderers lookup throws KeyNotFoundException if this route
            // has no renderer registered.
            Destroy(frc._character.gameObject);
            frc.routeData.nodes.ForEach
            (
                node =>
                {
                    // The class's own Destroy overload below also calls DestroyImmediate, so every
                    // object here is gone before this method returns.
                    DestroyImmediate(node.gameObject);
                }
            );

            _freeRoutes.Remove(frc);
            Destroy(_lineRenderers[frc.routeData.id].gameObject);
            _lineRenderers.Remove(frc.routeData.id);            
            routeIdsWithMojoScripts.Remove(frc.routeData.id);
        }

        public void showDialog(string title, string subtitle, string content, Action confirm, Action cancel)
        {
            _tmRuntimeDialog.ShowDialog(title, subtitle, content, confirm, cancel);
        }
        /// <summary>
        /// Only the dialog's confirm action deletes the route; cancel just closes the dialog.
        /// </summary>
        public void deleteFreeRoute(FreeRouteController frc)
        {
            string title = "Confirmation window";
            string subtitle = "Are you sure yo want to delete the route?";
            Action confirm = () => { deleteConfirm(frc); };
            Action cancel = () => { _tmRuntimeDialog.Close(); };

            showDialog(title, subtitle, "", confirm, cancel);
        }

        public void setRouteEditMode(FreeRouteController freeRoute, bool status)
        {
            // Counts the routes in edit mode. With more than one the call aborts. With exactly
            // one, a route taking edit mode switches that route off. The given route then takes
            // the status.
            int count = _freeRoutes.Count(route => route.editionStatus == true);
            if (count > 1)
            {
                Debug.LogError("Only one route can be edited at a time");
                return;
            }
            else if(count == 1 && status)
            {
                if (_freeRoutes.Find(route => route.editionStatus == true) != freeRoute)
                {
                    _freeRoutes.Find(route => route.editionStatus == true).editionStatus = false;
                }
            }
            // Applied even when status is false, which is how a route leaves edit mode.
            freeRoute.editionStatus = status;
        }

        /// <summary>
        /// Nodes are added only to a route in edit mode. When a node is added to a route that
        /// already has one, the new last node's UI transform is set. The first node does not get
        /// this call.
        /// </summary>
        public void createFreeRouteNode(FreeRouteController freeRoute, Vector3 pos)
        {
            if(freeRoute.editionStatus)
            {
                freeRoute.createFreeRouteNode(pos);

                if (freeRoute.routeData.nodes.Count() > 1)
                {
                    freeRoute.routeData.nodes[freeRoute.routeData.nodes.Count() - 1].setNodeUITransform();
                }
            }
            else
            {
                Debug.LogError("Route is not in edition mode");
            }
        }

        /// <summary>
        /// Flags the nodes returned by nextNode and previousNode with 1 and 2, skipping nulls, so
        /// up to four neighbours join the render path after a drag.
        /// </summary>
        void makeNeighborsPartOfRenderPath()
        {
            if(_selectedNode.nextNode(1) != null && !_selectedNode.nextNode(1).isPartOfLineRenderPath)
            {
                _selectedNode.nextNode(1).isPartOfLineRenderPath = true;
            }
            if(_selectedNode.previousNode(1) != null && !_selectedNode.previousNode(1).isPartOfLineRenderPath)
            {
                _selectedNode.previousNode(1).isPartOfLineRenderPath = true;
            }
            if(_selectedNode.nextNode(2) != null && !_selectedNode.nextNode(2).isPartOfLineRenderPath)
            {
                _selectedNode.nextNode(2).isPartOfLineRenderPath = true;
            }
            if(_selectedNode.previousNode(2) != null && !_selectedNode.previousNode(2).isPartOfLineRenderPath)
            {
                _selectedNode.previousNode(2).isPartOfLineRenderPath = true;
            }
        }
        
        public void Update()
        {
            if (_freeRoutes != null)
            {
                // ToList takes a snapshot, so the list can change during a route's Update without
                // breaking the loop.
                _freeRoutes.Where(fr => fr.playRoute).ToList().ForEach(fr => { fr.Update(); });    
            }

            if(_selectedNode != null)
            {
                // A drag is detected when the transform no longer matches the stored nodePos, and
                // committed only when the left mouse button is released.
                if(_selectedNode.gameObject.transform.position != _selectedNode.nodePos)
                {
                    _selectedNodeMoving = true;
                    Debug.LogError("nodeMoving!!");
                }
                if(_selectedNodeMoving && Input.GetMouseButtonUp(0))
                {
                    // The new position is stored first, so the next frame's comparison finds no
                    // movement.
                    _selectedNode.nodePos = _selectedNode.transform.position;
                    if(!_selectedNode.isPartOfLineRenderPath)
                    {
                        _selectedNode.isPartOfLineRenderPath = true;
                    }

                    makeNeighborsPartOfRenderPath();

                    // The route is found by parsing the node's name, so the name must end in a
                    // valid route id.
                    getSelectedRoute().OnRouteClosed();
                    _selectedNodeMoving = false;
                    _selectedNode.setNodeUIClickable(true);
                    Debug.LogError("nodeMoved!!");
                }
            }
        }

        public void setAllFreeRoutesReady()
        {
            // Edit mode is cleared on every route before any of them starts playing.
            _freeRoutes.ForEach(fr => {if(fr.editionStatus) fr.editionStatus = false;});
            _freeRoutes.ForEach( fr => 
            {
                fr.play();
            });
        }

        public void InitializeInScene()
        {
            for (int i = 0; i < _freeRoutes.Count; i++)
            {
                _freeRoutes[i].rebuild();
            }
        }

        /// <summary>
        /// True when the selected node is neither the first nor the last. With 5 nodes, indices 1
        /// to 3 are inner.
        /// </summary>
        public bool isSelectedNodeInner()
        {
            int count = getSelectedRoute().routeData.nodes.Count();
            int id = getNodeIdFromSelectedNode();
            return (id != count - 1 && id != 0);
        }

        public bool isSelectedNodeTheFirst()
        {
            return (getNodeIdFromSelectedNode() == 0);
        }

        /// <summary>
        /// Returns null unless exactly one route is in edit mode.
        /// </summary>
        public FreeRouteController getUnderEditModeRoute()
        {
            if(_freeRoutes.Where(route => route.editionStatus == true).Count() != 1)
            {
                return null;
            }
            return _freeRoutes.Find(route => route.editionStatus == true);
        }

        public FreeRouteController getFrcFromRouteId(int routeId)
        {
            return _freeRoutes.Find(x => x.routeData.id == routeId);
        }

        public FreeRouteController getSelectedRoute()
        {
            return getFrcFromSelectedNodeTransform();
        }

        /// <summary>
        /// Uses the last '_' field of the name, so "a_3_b_7" gives route 7. Int32.Parse throws when
        /// that field is not a number.
        /// </summary>
        public int getRouteIdFromSelectedNode()
        {
            if (_selectedNode == null)
            {
                Debug.LogError("No node selected");
                return -1;
            }
            string[] strings = _selectedNode.gameObject.name.Split('_');

            return Int32.Parse(strings[strings.Length - 1]);
        }

        /// <summary>
        /// Uses the second '_' field of the name, so "a_3_b_7" gives node 3. A name with no '_'
        /// throws IndexOutOfRangeException.
        /// </summary>
        public int getNodeIdFromSelectedNode()
        {
            if (_selectedNode == null)
            {
                Debug.LogError("No node selected");
                return -1;
            }
            string[] strings = _selectedNode.gameObject.name.Split('_');

            return Int32.Parse(strings[1]);
        }
        
        public FreeRouteController getFrcFromSelectedNodeTransform()
        {
            // The predicate parses the name again for each route it checks. When no node is
            // selected, the id is -1, and Find returns null unless a route has that id.
            return _freeRoutes.Find(route => route.routeData.id == getRouteIdFromSelectedNode());
        }

        public void setRouteName(FreeRouteController frc, string name)
        {
            frc.setRouteName(name);
        }

        public void setEntity(FreeRouteController frc, string entity)
        {
            frc.setEntity(entity);
        }

        /// <summary>
        /// The value goes to the selected node and then to each following passive node, stopping at
        /// the first non-passive node or the end. With node 2 selected, 3 and 4 passive and 5 not,
        /// it applies to 2, 3 and 4. The speed, acceleration, brake and backwards setters below
        /// follow the same pattern.
        /// </summary>
        public void setLights(FreeRouteController frc, bool value)
        {
            int id = getNodeIdFromSelectedNode();
            frc.setLights(id, value);
            if(!_selectedNode.isTheLast())
            {
                id++;
                for(; id < frc.routeData.nodes.Count() && frc.routeData.nodes[id].isPasiveNode; id++)
                {
                    frc.setLights(id, value);
                }
            }
        }

        public void setBackwards(FreeRouteController frc, bool value)
        {
            int id = getNodeIdFromSelectedNode();
            frc.setBackwards(id, value);
            if(!_selectedNode.isTheLast())
            {
                id++;
                for(; id < frc.routeData.nodes.Count() && frc.routeData.nodes[id].isPasiveNode; id++)
                {
                    frc.setBackwards(id, value);
                }
            }
        }

        public void setForceSpeedBool(FreeRouteController frc, bool value)
        {
            int id = getNodeIdFromSelectedNode();
            frc.setForceSpeedBool(id, value);
            if(!_selectedNode.isTheLast())
            {
                id++;
                for(; id < frc.routeData.nodes.Count() && frc.routeData.nodes[id].isPasiveNode; id++)
                {
                    frc.setForceSpeedBool(id, value);
                }
            }
        }
        public void setForcedSpeed(FreeRouteController frc, float speed)
        {
            int id = getNodeIdFromSelectedNode();
            frc.setForcedSpeed(id, speed);
            if(!_selectedNode.isTheLast())
            {
                id++;
                for(; id < frc.routeData.nodes.Count() && frc.routeData.nodes[id].isPasiveNode; id++)
                {
                    frc.setForcedSpeed(id, speed);
                }
            }
        }

        /// <summary>
        /// Stored once for the whole route, not per node.
        /// </summary>
        public void setInitialSpeed(FreeRouteController frc, float speed)
        {
            frc.routeData.initialSpeed = speed;
        }

        public void setMaxSpeed(FreeRouteController frc, float speed)
        {
            int id = getNodeIdFromSelectedNode();
            frc.setMaxSpeed(id, speed);
            if(!_selectedNode.isTheLast())
            {
                id++;
                for(; id < frc.routeData.nodes.Count() && frc.routeData.nodes[id].isPasiveNode; id++)
                {
                    frc.setMaxSpeed(id, speed);
                }
            }
        }

        public void setAcceleration(FreeRouteController frc, float accel)
        {
            int id = getNodeIdFromSelectedNode();
            frc.setAcceleration(id, accel);
            if(!_selectedNode.isTheLast())
            {
                id++;
                for(; id < frc.routeData.nodes.Count() && frc.routeData.nodes[id].isPasiveNode; id++)
                {
                    frc.setAcceleration(id, accel);
                }
            }
        }

        public void setBrakeIntensity(FreeRouteController frc, float brake)
        {
            int id = getNodeIdFromSelectedNode();
            frc.setBrakeIntensity(id, brake);
            if(!_selectedNode.isTheLast())
            {
                id++;
                for(; id < frc.routeData.nodes.Count() && frc.routeData.nodes[id].isPasiveNode; id++)
                {
                    frc.setBrakeIntensity(id, brake);
                }
            }
        }

        public void setLoop(FreeRouteController frc, bool value)
        {
            frc.routeData.loop = value;
        }

        /// <summary>
        /// Unlike the other per-node setters, this touches only the selected node.
        /// </summary>
        public void setPassive(FreeRouteController frc, bool value)
        {
            int id = getNodeIdFromSelectedNode();
            frc.setPassive(id, value);
        }
        
       /// <summary>
       /// Calls in this class to Destroy with a GameObject resolve to this method, not
       /// Object.Destroy, so destruction is immediate and null is ignored.
       /// </summary>
       public void Destroy(GameObject go)
       {
           if(go != null)
           {
                DestroyImmediate(go);
           }
       }

        /// <summary>
        /// Copies the previous node's data onto the selected node but keeps the selected node's own
        /// position. The selected node must not be the first, since index id - 1 must exist.
        /// </summary>
        public void setSelectedDataAsPreviousNode()
        {
            int id = getNodeIdFromSelectedNode();
            FreeRouteController frc = getFrcFromSelectedNodeTransform();
            Vector3 nodePos = frc.routeData.nodes[id].nodePos;
            frc.routeData.nodes[id].clone(frc.routeData.nodes[id - 1], nodePos);
        }

        public void SaveFreeRouteScripts()
        {
            if (_freeRoutes.Count > 0)
            {
                // Iterates over a copy of the keys so entries can be removed inside the loop. A
                // route with scripts has each script added to the exercise's runtime scripts and
                // written out. A route with no scripts is dropped from the dictionary.
                foreach(int id in routeIdsWithMojoScripts.Keys.ToList())
                {
                    FreeRouteController frc = getFrcFromRouteId(id);
                    if (frc.routeData.Scripts.Count > 0)
                    {
                        foreach (TMScript script in frc.routeData.Scripts)
                        {
                            trainingManagerGlobalService.Exercise.TrainingManagerExercise.RuntimeScripts
                                .AddWithCheck(script);
                            BraveTia.IO.FileIO.WriteScript(routeIdsWithMojoScripts[id], script.Folder, script.FileName);
                        }
                    }
                    else routeIdsWithMojoScripts.Remove(id);
                }
            }
        }
        
        /// <summary>
        /// Always uses the first route; the list must not be empty.
        /// </summary>
        public void debugLogNearestPointAndPercentage(Vector3 point)
        {
            _freeRoutes[0].debugLogNearestPointAndPercentage(point);
        }

        public void insertNodeInPoint(FreeRouteController frc, Vector3 clickedPoint)
        {
            // Does nothing while an item is selected in the editor scene.
            if (_tmEditorSceneService.IsItemSelected()) return;

            // Edit mode is switched on only for the insertion and is left off afterwards, whatever
            // it was before.
            frc.editionStatus = true;
            frc.insertNodeInPoint(clickedPoint);
            frc.editionStatus = false;
        }

        [InjectOptional]
        private TMRuntimeDialog _tmRuntimeDialog;

        /// <summary>
        /// An information popup: the confirm action does nothing, and only cancel closes the
        /// dialog.
        /// </summary>
        public void showPopUp(string title, string subtitle)
        {
            _tmRuntimeDialog.ShowDialog
            (
                title, 
                subtitle, 
                "", 
                () => { return;  },
                () => { _tmRuntimeDialog.Close(); } 
            );
        }
    }
}
