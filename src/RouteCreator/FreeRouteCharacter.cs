/*
 * Wraps the Transform of one route character and drives how it looks as it moves: pedestrians
 * through an Animator speed parameter, cars through wheel spin and front-wheel steering, bicycles
 * through Animator playback speed, and balls by rolling a child mesh. The constructor finds the
 * character's type in settings.characterOptions by GameObject name, then charConstructSettings
 * prepares the animator, wheel or ball radius, lights and property block. Callers set speed and
 * then call move each frame; move places the transform, updates the visuals and adds to the
 * distance travelled. Head and brake lights write shader floats through one MaterialPropertyBlock
 * that only vehicles create.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using Id = VehicleFactory.TrafficVehicleInfo.Id;
using System.Linq.Expressions;
using Zenject;
using Object = UnityEngine.Object;

namespace RouteCreator {
    public partial class FreeRouteCharacter : ITickable, IAttributesExposable {
        float _wheelRadius;
        float _ballRadius;
        /// <summary>
        /// Replaced in setWheelRadius by the pivots from WheelsPivotDescriptor. Each pivot's first
        /// child is spun, and the pivot itself is steered.
        /// </summary>
        Transform[] vehicleWheelTransforms = new Transform[4];
        /// <summary>
        /// Yaw at the last wheel update. Its difference from the current yaw gives the steering
        /// angle.
        /// </summary>
        public float lastYRot;
        private Animator _charAnimator;
        /// <summary>
        /// Sum of actual displacements over all move calls.
        /// </summary>
        float _distanceTraveled;
        Transform _characterTransf;
        /// <summary>
        /// Keyed by an id string that vehicleCharacterId parses into Id. Item1 is the matching
        /// GameObject name and Item2 is the asset type.
        /// </summary>
        Dictionary<string, Tuple<string, AssetType>> _charOptions;
        /// <summary>
        /// First child of the descriptor's DipLightPivot. It is only assigned for vehicles.
        /// </summary>
        GameObject lightsGO;

        public Transform transform {
            get {
                return _characterTransf;
            }
            set {
                _characterTransf = value;
            }
        }
        public GameObject gameObject => _characterTransf.gameObject;
        public Vector3 eulerAngles {
            get {
                return _characterTransf.eulerAngles;
            }
            set {
                _characterTransf.eulerAngles = value;
            }
        }
        public Vector3 speed { get { return _characterSpeed; } set { _characterSpeed = value; } }
        public Vector3 accel { get { return _characterAccel; } set { _characterAccel = value; } }
        public bool isPedestrian => type == AssetType.pedrestrian;
        public bool isVehicle => _isVehicle;
        public bool isBall => type == AssetType.ball;
        public bool isBicycle => _isBicycle;

        public Animator animator {
            get {
                return _charAnimator;
            }
            set {
                _charAnimator = value;
            }
        }
        public bool lights {
            get { return lightsGO.activeSelf; }
            set { setLights(value); }
        }

        FreeRoutesInstaller.FreeRouteSettings _settings;
        bool _isVehicle;
        bool _isBicycle;
        MaterialPropertyBlock _block;
        public float distanceTraveled {
            get {
                return _distanceTraveled;
            }
            set {
                _distanceTraveled = value;
            }
        }
        private JALTALORTrafficVehicleGraphicsDescriptor _graphicsDescriptor;
        public AssetType type { get; }
        /// <summary>
        /// Both shader floats are written as 8 when on and 0 when off.
        /// </summary>
        const string brakesShaderProperty = "_Brakes";
        const string posDipsShaderProperty = "_PositionDips";
        public FreeRouteCharacter(Transform characterTransform, FreeRoutesInstaller.FreeRouteSettings settings) {
            _characterTransf = characterTransform;
            _charOptions = settings.characterOptions;
            // The character's type is the AssetType of the first characterOptions entry whose name
            // matches this GameObject's name. With no match, FirstOrDefault yields a default pair
            // whose Value is null: the type is reported missing and the character is left unset.
            var option = _charOptions.FirstOrDefault(character => character.Value.Item1 == transform.gameObject.name).Value;
            if (ObjectUtil.IsNull(option)) {
                Debug.LogError("character type not found");
                return;
            }
            type = option.Item2;
            _settings = settings;
            // A vehicle whose id is Bicycle counts only as a bicycle, so it skips wheel setup and
            // uses an animator instead.
            _isVehicle = (type == AssetType.vehicle) && (vehicleCharacterId() != Id.Bicycle);
            _isBicycle = (type == AssetType.vehicle) && (vehicleCharacterId() == Id.Bicycle);
            charConstructSettings();
        }
        /// <summary>
        /// Only zeroes speed and acceleration. The transform stays unset until it is assigned
        /// through the transform property.
        /// </summary>
        [Inject]
        public FreeRouteCharacter() {
            _characterSpeed = Vector3.zero;
            _characterAccel = Vector3.zero;
            vehicleWheelTransforms = new Transform[4];
        }
        void charConstructSettings() {
            if (isPedestrian) {
                animator = transform.GetComponent<Animator>();
                if (ObjectUtil.IsNull(animator)) {
                    Debug.LogError("Pedestrian with no animator");
                }
                else {
                    // The settings controller is assigned only if the animator was disabled, so an
                    // already enabled animator keeps its own controller.
                    if (animator.enabled == false) {
                        animator.enabled = true;
                        animator.runtimeAnimatorController = _settings.pedestrianAnimatorController;
                    }
                    // Root motion is off so that only move positions the character.
                    animator.applyRootMotion = false;
                }
            }
            if (isVehicle) {
                setWheelRadius();
                lastYRot = eulerAngles.y;
                // A missing descriptor or light pivot is logged here. lightsGO then stays null, so
                // the check below logs a second error.
                try {
                    _graphicsDescriptor = transform.GetComponent<JALTALORTrafficVehicleGraphicsDescriptor>();
                    lightsGO = _graphicsDescriptor.DipLightPivot.GetChild(0).gameObject;
                }
                catch(NullReferenceException e) {
                    Debug.LogError($"graphic descriptor and light pivot set nullref exception: \n {e}");
                }
                if (ObjectUtil.IsNull(lightsGO)) {
                    Debug.LogError("No lights pivot found in vehicle");
                }
                else {
                    lightsGO.SetActive(false);
                }
                // Created even when no lights were found, so the brake-light calls still reach the
                // descriptor.
                _block = new MaterialPropertyBlock();
            }
            if (isBall) {
                setBallRadius();
            }
            if (isBicycle) {
                animator = transform.GetComponentInChildren<Animator>();
                if (ObjectUtil.IsNull(animator)) {
                    Debug.LogError("No animator found in bicicle");
                }
            }
        }
        /// <summary>
        /// Nothing in this class enables the animator again after this.
        /// </summary>
        public void stopAnimation() {
            if (isPedestrian) {
                animator.SetFloat("Speed", 0);
                animator.enabled = false;
            }
        }
        public void move(Vector3 floorPosition, bool isBackwards) {
            var previousPosition = transform.position;
            transform.position = floorPosition;
            switch (type) {
                case AssetType.vehicle:
                    if (!isBicycle) {
                        updateWheelsMovement(isBackwards);
                    }
                    else {
                        // Playback speed scales linearly with speed. A magnitude of 3.958407 plays
                        // at 1x, and twice that plays at 2x.
                        animator.speed = _characterSpeed.magnitude / 3.958407f;
                    }
                    break;
                case AssetType.pedrestrian:
                    updatePedestrianAnimation();
                    break;
                case AssetType.ball:
                    updateBallRot();
                    break;
            }
            // Uses the real displacement, so a large jump in floorPosition adds its full length.
            _distanceTraveled += Vector3.Distance(previousPosition, transform.position);
        }

        Id vehicleCharacterId() {
            // The constructor only gets here after it has already found a matching entry, so the
            // key is that entry's id.
            string id = _charOptions.FirstOrDefault(opt => opt.Value.Item1 == transform.gameObject.name).Key;
            return (Id)Enum.Parse(typeof(Id), id);
        }
        /// <summary>
        /// Each wheel's radius is the half-height (bounds.extents.y) of the first MeshRenderer
        /// under its pivot. Radii 0.35, 0.35, 0.4 and 0.4 differ, so the average 0.375 is used.
        /// </summary>
        public void setWheelRadius() {
            if (!isBicycle) {
                var isSMKdescriptor = ObjectUtil.IsNotNull(transform.GetComponent<JALTALORTrafficVehicleGraphicsDescriptor>());
                bool wheelsHaveSameDiameter = true;
                float radius;
                List<float> wheelRadius = new List<float>();
                if (isSMKdescriptor) {
                    var WheelsTransformPivots = transform.GetComponent<WheelsPivotDescriptor>().TransformPivots;
                    List<Transform> wheelTransforms = new List<Transform>();
                    foreach (var wheel in WheelsTransformPivots) {
                        wheelRadius.Add(wheel.TransformPivot.GetComponentInChildren<MeshRenderer>().bounds.extents.y);
                        wheelTransforms.Add(wheel.TransformPivot);
                    }
                    vehicleWheelTransforms = wheelTransforms.ToArray();
                    // Each radius is compared against the first. A single mismatch switches to
                    // averaging.
                    wheelRadius.ForEach(diameter => {
                        if (diameter != wheelRadius[0]) {
                            wheelsHaveSameDiameter = false;
                        }
                    });
                }
                //if wheels have the same diameter take any one of them, if not, takes the average value of them.
                radius =
                    wheelsHaveSameDiameter
                        ? wheelRadius[0]
                        : wheelRadius.Sum(wheel => wheel) / wheelRadius.Count();
                _wheelRadius = radius;
            }
        }

        /// <summary>
        /// Angular speed in radians per second. For example, 10 / 0.5 gives 20.
        /// </summary>
        public float getVehicleWheelAngularSpeed(float vehicleLinearSpeed, float wheelRadius) {
            return vehicleLinearSpeed / wheelRadius;
        }

        public void updateWheelsMovement(bool isBackwards) {
            // The angle rolled this frame in degrees, dt·v/r·180/π. With dt 0.02, v 10 and r 0.5
            // this is 0.4 rad, about 22.9°.
            float rotation = (Time.deltaTime * (_characterSpeed.magnitude / _wheelRadius)) * (180 / Mathf.PI);
            // Yaw change since the previous call, used as the steering input.
            float YdeltaRot = eulerAngles.y - lastYRot;
            for (int i = 0; i < vehicleWheelTransforms.Length; i++) {
                int mult = isBackwards ? -1 : 1;
                // Spin goes on the child so that the pivot's own rotation stays free for steering.
                // Going backwards reverses the direction.
                vehicleWheelTransforms[i].GetChild(0).localRotation *= Quaternion.Euler((rotation * mult), 0, 0);
                // Front wheels are recognised only by "FL" or "FR" in the pivot name.
                if (vehicleWheelTransforms[i].gameObject.name.Contains("FL") || vehicleWheelTransforms[i].gameObject.name.Contains("FR")) {
                    // The steer angle is ten times the yaw change. A 2° change steers 20°. At 6°
                    // or more (60° and up) the previous steer is kept. A wrap from 359° to 1°
                    // gives −358° and is also skipped.
                    if (Mathf.Abs(YdeltaRot * 10) < 60) {
                        vehicleWheelTransforms[i].rotation = transform.rotation * Quaternion.Euler(0, YdeltaRot * 10, 0);
                    }
                }
            }
            // Stored so that the next call measures only this frame's turn.
            lastYRot = eulerAngles.y;
        }
        /// <summary>
        /// Reading the block before writing keeps the other values already stored on it, such as
        /// _Brakes.
        /// </summary>
        void setLights(bool value) {
            if (_block == null) {
                Debug.LogError("MaterialPropertyBlock cannot be null");
                return;
            }
            lightsGO.SetActive(value);
            if (value) {
                _graphicsDescriptor.ChasisRenderer.GetPropertyBlock(_block);
                _block.SetFloat(posDipsShaderProperty, 8);
                _graphicsDescriptor.ChasisRenderer.SetPropertyBlock(_block);
            }
            else {
                _graphicsDescriptor.ChasisRenderer.GetPropertyBlock(_block);
                _block.SetFloat(posDipsShaderProperty, 0);
                _graphicsDescriptor.ChasisRenderer.SetPropertyBlock(_block);
            }
        }
        /// <summary>
        /// Unlike setLights, this returns silently when there is no block, so non-vehicles can call
        /// it.
        /// </summary>
        public void brakingLightsOn() {
            if (_block != null) {
                _graphicsDescriptor.ChasisRenderer.GetPropertyBlock(_block);
                _block.SetFloat(brakesShaderProperty, 8);
                _graphicsDescriptor.ChasisRenderer.SetPropertyBlock(_block);
            }
        }
        public void brakingLightsOff() {
            if (_block != null) {
                _graphicsDescriptor.ChasisRenderer.GetPropertyBlock(_block);
                _block.SetFloat(brakesShaderProperty, 0);
                _graphicsDescriptor.ChasisRenderer.SetPropertyBlock(_block);
            }
        }
        void updatePedestrianAnimation() {
            // Speed is multiplied by 3.6, so a magnitude of 1.5 sets "Speed" to 5.4.
            animator.SetFloat("Speed", _characterSpeed.magnitude * 3.6f);
        }
        /// <summary>
        /// Rolls by arc length over radius, converted to degrees, around the mesh's bounds centre
        /// and about its right axis.
        /// </summary>
        void updateBallRot() {
            float rotation = (Time.deltaTime * (_characterSpeed.magnitude / _ballRadius)) * (180 / Mathf.PI);
            Transform rollingBall = transform.GetChild(0);
            Vector3 roundCent = rollingBall.GetComponent<MeshRenderer>().bounds.center;
            rollingBall.RotateAround(roundCent, rollingBall.right, rotation);
        }

        /// <summary>
        /// The radius is the half-height of the first MeshRenderer under the first child, the same
        /// child that updateBallRot rotates.
        /// </summary>
        void setBallRadius() {
            MeshRenderer ball = transform.GetChild(0).GetComponentInChildren<MeshRenderer>();
            _ballRadius = ball.bounds.extents.y;
        }

        /// <summary>
        /// Empty. All per-frame updates come from callers invoking move.
        /// </summary>
        public void Tick() { }
    }
}
