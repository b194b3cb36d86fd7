/*
 * Creates and holds the editor's main camera. InitializeInScene creates the logic camera through
 * the factory, caches its PlayMaker FSM and its FlyCamera, OrthoCamera and Camera components, then
 * marks the service ready and raises OnServiceReady. Start sends "Start" to that FSM, so it must
 * run after InitializeInScene. Layer and vegetation toggles act on the cached Camera, and many
 * interface members are empty here.
 */
using System;
using Zenject;
using UnityEngine;
using TellaDor.Services;
using TellaDor.Services.AWSCamera;
using TellaDor.Configuration;
using TellaDor.Services.TrainingManager;
using TellaDor.Factories;

namespace TellaDor.Services
{
public class TrainingManagerEditorCameraService : IAWSCameraService, ISceneService, IService, ITmEditorCameraService, IDisposable
{
    // ----------------------
    // ----- VARIABLES ------
    // ----------------------       
    [Inject]
    private Zenject.IFactory<LogicCameraSetting, CamParams, ILogicCamera> logicCameraFactory;

    [Inject]
    private IConfiguration configuration;

    [Inject]
    private IVegetationService vegetationService;

    private LogicCameraSetting _cameraSetting;
    private TmCameraModes _cameraMode;

    private FlyCamera _flyCamera;
    private OrthoCamera _orthoCamera;
    private Camera _cam;
    
    private PlayMakerFSM _camFsm;
    private SimpleLogicCamera _mainCamera;

    /// <summary>
    /// Starts true, so the first ToggleVegetation call removes the camera from the vegetation
    /// service, and each later call reverses the previous one.
    /// </summary>
    bool isCameraAdded = true;
    
    public event ServiceReady OnServiceReady;
    public event ServiceInitializationFailed OnServiceFailed;
    public event CameraPivotChanged OnCameraPivotChanged;
    public event LogicCameraCreated OnCameraCreated;
    public event CeilingChanged OnCeilingChanged;

    public string ServiceName
    {
        get { return this.GetType().ToString(); }
    }

    public bool IsServiceReady { get; private set; }

    /// <summary>
    /// Null until InitializeInScene has created the camera.
    /// </summary>
    public Transform MainCamera
    {
        get       
        { 
            if (_mainCamera != null)
            {
                return _mainCamera.transform;
            }
            return null;
        }
    }

    public ILogicCamera MainLogicCamera
    {
        get { return _mainCamera; }
    }

    public GameObject CurrentPivot { get; private set; }
    
    public Camera GetCamera()
    {
        return this._cam;
    }

    public void InitializeInScene(IExerciseConfiguration exerciseConfiguration)
    {
        _mainCamera = (SimpleLogicCamera)logicCameraFactory.Create(_cameraSetting, new CamParams(configuration, exerciseConfiguration));

        _camFsm = _mainCamera.GetComponent<PlayMakerFSM>();

        _flyCamera = _mainCamera.gameObject.GetComponent<FlyCamera>();
        _orthoCamera = _mainCamera.gameObject.GetComponent<OrthoCamera>();
        _cam = _mainCamera.gameObject.GetComponent<Camera>();

        // The ready flag is set before the event is raised, so handlers see IsServiceReady as
        // true.
        this.IsServiceReady = true;

        if (this.OnServiceReady != null)
            this.OnServiceReady.Invoke(this);
    }

    public void Start()
    {
        _camFsm.SendEvent("Start");
    }

    public void FinalizeInScene()
    {
    }

    /// <summary>
    /// Only the ready flag is cleared; the cached camera and components are kept.
    /// </summary>
    public void OnExerciseEndInScene()
    {
        this.IsServiceReady = false;
    }
    
    public Pivot NextPivot(PIVOT_TYPE pType)
    {
        return null;
    }

    public void ChangeBehaviour(CAMERA_BEHAVIOUR behaviour, GameObject target, Pivot pivot)
    {
    }

    public void ChangeBehaviour(ICameraBehaviourData behaviourData, GameObject target, Pivot pivot)
    {
    }

    public void EnableCameras(bool enable)
    {
    }

    public void EnablePassengerCamera(bool enable)
    {
    }

    public void EnableCamerasWithLayer(bool enable, string layer)
    {
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// Only stores the mode.
    /// </summary>
    public void ChangeCameraMode(TmCameraModes cameraMode)
    {
        _cameraMode = cameraMode;
    }

    /// <summary>
    /// Used to show or hide a layer to be rendered in the camera
    /// </summary>
    public void ToggleCameraLayer(string layer)
    {
        if (ObjectUtil.IsNull(_cam)) return;

        // XOR flips one bit of the culling mask. If the layer's index is 8, bit 256 toggles, so a
        // visible layer is hidden and a hidden one shown.
        _cam.cullingMask ^= 1 << LayerMask.NameToLayer(layer);
    }

    public void ToggleVegetation()
    {
        if (isCameraAdded)
        {
            vegetationService.RemoveCamera(this._cam);
        }
        else
        {
            vegetationService.AddCamera(this._cam);
        }

        this.isCameraAdded = !this.isCameraAdded;
    }

    /// <summary>
    /// Requires InitializeInScene to have run, since _mainCamera is dereferenced without a check.
    /// </summary>
    public void UpdateCameraPosition(Vector3 position)
    {
        _mainCamera.transform.position = position;
    }

    public void OnBreathalyzerLevel(BreathalyzerLevel level)
    {
    }

    public void OnTirednessLevel(TirednessLevel level)
    {
    }

    public void OnNextBreathalyzerLevel(bool nextLevel)
    {
    }

    public void OnNextTirednessLevel(bool nextLevel)
    {
    }
}
}
