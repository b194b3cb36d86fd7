/*
 * Wraps vehicle database items in helper objects that fetch an item by id from UserData. The
 * helpers expose typed views of the item's values, which are stored under integer keys. Init must
 * be called before any other member, since every accessor reads through item.
 * UserVehicleHelper.Init also builds a helper for the referenced motor vehicle and one helper per
 * trailer id, in list order.
 */
using System;
using System.Collections.Generic;
using Cross.Extensions;
using UnityEngine;

namespace VehicleDatabase
{
    public static class VehicleDatabaseHelper
    {
        /// <summary>
        /// Returns the string values that the GetAllStaticFields extension collects from MenuKey.
        /// </summary>
        public static List<string> GetAllMenuKeys()
        {
            return typeof(MenuKey).GetAllStaticFields<string>();
        }
    }

    public abstract class VehicleHelper
    {
        /// <summary>
        /// Set by Init in each subclass; null before Init, and also when GetById finds no item for
        /// the id.
        /// </summary>
        protected DataModel.ItemWithVariables item;
        public abstract void Init(DataModel.UserData userData, int id);

        public int Id
        {
            get
            {
                return item.id;
            }
        }

        /// <summary>
        /// The bus check tests the values with ExistsId for key 1, not with Exists.
        /// </summary>
        public bool IsBus()
        {
            return item.values.ExistsId(1);
        }

        /// <summary>
        /// Null when key 2 is absent or holds an object of another type, since as yields null on a
        /// mismatch.
        /// </summary>
        public VehicleDynamics.SerializedSettings SerializedSettings
        {
            get
            {
                if (item.values.Exists(2))
                {
                    return item.values.ReadObject(2) as VehicleDynamics.SerializedSettings;
                }
                else
                {
                    return null;
                }
            }
        }
    }

    public class MotorVehicleHelper : VehicleHelper
    {
        public DataModel.MotorVehicle MotorVehicle { get; private set; }

        /// <summary>
        /// The same object is kept in both MotorVehicle and the base item, so the two views stay in
        /// step.
        /// </summary>
        public override void Init(DataModel.UserData userData, int id)
        {
            MotorVehicle = userData.motorVehicles.GetById(id);
            item = MotorVehicle;
        }
    }

    public class TrailerHelper : VehicleHelper
    {
        public DataModel.Trailer Trailer { get; private set; }

        public override void Init(DataModel.UserData userData, int id)
        {
            Trailer = userData.trailers.GetById(id);
            item = Trailer;
        }
    }

    public class UserVehicleHelper : VehicleHelper
    {
        public DataModel.UserVehicle UserVehicle { get; private set; }
        public MotorVehicleHelper MotorVehicle { get; private set; }
        public List<TrailerHelper> Trailers { get; private set; }
        public string MenuKey { get { return UserVehicle.key; } }

        /// <summary>
        /// Fetches the user vehicle, then resolves its motorVehicleId and each trailersId entry
        /// through the same userData; the trailer helpers keep the order of trailersId.
        /// </summary>
        public override void Init(DataModel.UserData userData, int id)
        {
            UserVehicle = userData.userVehicles.GetById(id);
            item = UserVehicle;

            MotorVehicle = new MotorVehicleHelper();
            MotorVehicle.Init(userData, UserVehicle.motorVehicleId);

            int lenTrailers = UserVehicle.trailersId.Count;
            Trailers = new List<TrailerHelper>();
            for (int i = 0; i < lenTrailers; i++)
            {
                TrailerHelper helper = new TrailerHelper();
                int idThisTrailer = UserVehicle.trailersId[i];
                helper.Init(userData, idThisTrailer);
                Trailers.Add(helper);
            }
        }

        /// <summary>
        /// This and the following HUD flag methods read the value under key 13 on every call, with
        /// no Exists check, and cast it with as. If that value is not a
        /// HUDConfigurationParametersData, the cast gives null and reading the flag throws
        /// NullReferenceException.
        /// </summary>
        public bool AllowableLoad()
        {
            return (item.values.ReadObject(13) as HUDConfigurationParametersData).AllowableLoad;
        }
        /// <summary>
        /// Devuelve una lista con los diferentes tipos de carga permitidos
        /// </summary>
        public List<TellaDor.HUD.LoadTypeId> AllowableLoadTypeList()
        {
            return (item.values.ReadObject(13) as HUDConfigurationParametersData).AllowableLoadTypeList;
        }
        public bool AllowableLoadType()
        {
            return (item.values.ReadObject(13) as HUDConfigurationParametersData).AllowableLoadType;
        }
        public bool AllowableLoadLevel()
        {
            return (item.values.ReadObject(13) as HUDConfigurationParametersData).AllowableLoadLevel;
        }

        public bool Inclinometer()
        {
            return (item.values.ReadObject(13) as HUDConfigurationParametersData).Inclinometer;
        }

        public bool AllowableLoadViscosity()
        {
            return (item.values.ReadObject(13) as HUDConfigurationParametersData).AllowableLoadViscosity;
        }
        public bool SpeedLimiterOnBoard()
        {
            return (item.values.ReadObject(13) as HUDConfigurationParametersData).SpeedLimiterOnBoard;
        }
        public bool ParkingSensorOnBoard()
        {
            return (item.values.ReadObject(13) as HUDConfigurationParametersData).ParkingSensorOnBoard;
        }
        public bool CruiseSpeedOnBoard()
        {
            return (item.values.ReadObject(13) as HUDConfigurationParametersData).CruiseSpeedOnBoard;
        }
        public bool BlindSpotOnBoard()
        {
            return (item.values.ReadObject(13) as HUDConfigurationParametersData).BlindSpotOnBoard;
        }
        public bool HasSnowThickness()
        {
            return (item.values.ReadObject(13) as HUDConfigurationParametersData).SnowThickness;
        }
        public bool HasChainsAvailable()
        {
            return (item.values.ReadObject(13) as HUDConfigurationParametersData).AvailableChains;
        }
        public bool HasWindDirection()
        {
            return (item.values.ReadObject(13) as HUDConfigurationParametersData).WindDirection;
        }
        public bool HasWindIntensity()
        {
            return (item.values.ReadObject(13) as HUDConfigurationParametersData).WindIntensity;
        }
        public bool ABS()
        {
            return (item.values.ReadObject(13) as HUDConfigurationParametersData).ABS;
        }
        public bool ASR()
        {
            return (item.values.ReadObject(13) as HUDConfigurationParametersData).ASR;
        }
        public bool ESP()
        {
            return (item.values.ReadObject(13) as HUDConfigurationParametersData).ESP;
        }

        public bool IsAdaptedForHandicapped()
        {
            return (item.values.ReadObject(13) as HUDConfigurationParametersData).IsAdaptedForHandicapped;
        }

        /// <summary>
        /// Key 8 is read without an Exists check; the result is null when the value is not a
        /// HUDVehicleData.
        /// </summary>
        public HUDVehicleData HudData
        {
            get
            {
                return item.values.ReadObject(8) as HUDVehicleData;
            }
        }

        /// <summary>
        /// Optional values such as this one check Exists first and return null when the key is
        /// missing.
        /// </summary>
        public TellaDor.Services.CustomServicesDefinition CustomServiceImpl
        {
            get
            {
                if (item.values.Exists(14))
                {
                    return item.values.ReadObject(14) as TellaDor.Services.CustomServicesDefinition;
                }
                else
                {
                    return null;
                }
            }
        }
        public CameraVehicleData CameraData
        {
            get
            {
                if (item.values.Exists(0))
                {
                    return item.values.ReadObject(0) as CameraVehicleData;
                }
                else
                {
                    return null;
                }
            }

        }
        public VehicleCameraSettings CameraSettings
        {
            get
            {
                if (item.values.Exists(5))
                {
                    return item.values.ReadObject(5) as VehicleCameraSettings;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Uses the same key 13 as the HUD flag methods, but returns the whole object so callers
        /// can read several flags with one lookup.
        /// </summary>
        public HUDConfigurationParametersData HudConfigurationParameters
        {
            get
            {
                return item.values.ReadObject(13) as HUDConfigurationParametersData;

            }
        }

        /// <summary>
        /// Key 12 is read without an Exists check.
        /// </summary>
        public TellaDor.Services.Infraction.VehicleAllowedLanes VehicleAllowedLanes
        {
            get
            {
                return item.values.ReadObject(12) as TellaDor.Services.Infraction.VehicleAllowedLanes;
            }
        }

        public TellaDor.Services.Infraction.InfractionFilter InfractionFilter
        {
            get
            {
                if (item.values.Exists(9))
                {
                    return item.values.ReadObject(9) as TellaDor.Services.Infraction.InfractionFilter;
                }
                else
                {
                    return null;
                }
            }
        }

        public TellaDor.Services.Telemetry.TelemetryFilter TelemetryFilter
        {
            get
            {
                if (item.values.Exists(11))
                {
                    return item.values.ReadObject(11) as TellaDor.Services.Telemetry.TelemetryFilter;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Unlike the other optional values, a missing key 6 falls back to the
        /// DefaultTelemetryToBabel asset loaded from Resources. The direct cast throws
        /// InvalidCastException if that asset is not a TelemetryToBabel.
        /// </summary>
        public TellaDor.Services.Telemetry.TelemetryToBabel TelemetryToBabel
        {
            get
            {
                if (item.values.Exists(6))
                {
                    return item.values.ReadObject(6) as TellaDor.Services.Telemetry.TelemetryToBabel;
                }
                return (TellaDor.Services.Telemetry.TelemetryToBabel)Resources.Load("DefaultTelemetryToBabel");
            }
        }

        public TellaDor.Services.Statistics.StatisticsFilter StatisticsFilter
        {
            get
            {
                if (item.values.Exists(4))
                {
                    return item.values.ReadObject(4) as TellaDor.Services.Statistics.StatisticsFilter;
                }
                else
                {
                    return null;
                }
            }
        }

        public VehicleSounds VehicleSounds
        {
            get
            {
                if (item.values.Exists(3))
                {
                    return item.values.ReadObject(3) as VehicleSounds;
                }
                else
                {
                    return null;
                }
            }
        }


        /// <summary>
        /// The graphs are read through GetValue, which returns null when the key is absent.
        /// </summary>
        public PathFinding.GraphAsset CommonGraph
        {
            get
            {
                return GetValue<PathFinding.GraphAsset>(7); 
            }
        }

        public PathFinding.GraphAsset HandicappedGraph
        {
            get
            {
                return GetValue<PathFinding.GraphAsset>(10); 
            }
        }

        /// <summary>
        /// Generic lookup limited to UnityEngine.Object values. Unlike the as casts above, the
        /// direct cast throws InvalidCastException when the stored value is of another type.
        /// </summary>
        private T GetValue<T>(int id) where T : UnityEngine.Object
        {
            if (item.values.Exists(id))
            {
                return (T)item.values.ReadObject(id);
            }
            else
            {
                return null;
            }
        }
    }

    public class VehicleDatabaseException : Exception
    {
        public VehicleDatabaseException(string msg) : base(msg) { }
    }
}
