/*
 * A Unity asset that holds one vehicle's HUD options as serialized fields: on/off flags plus a
 * list of load type ids. It has no methods, so whatever reads the asset gives the flags their
 * meaning.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VehicleDatabase
{
    /// <summary>
    /// Asset with the HUD flags of a vehicle (slot 13 of a user vehicle)
    /// </summary>
    public class HUDConfigurationParametersData : ScriptableObject
    {
        public bool AllowableLoad;
        /// <summary>
        /// Initialized here so that a newly constructed instance starts with an empty list rather
        /// than null.
        /// </summary>
        public List<TellaDor.HUD.LoadTypeId> AllowableLoadTypeList = new List<TellaDor.HUD.LoadTypeId>();
        public bool AllowableLoadType;
        public bool AllowableLoadLevel;
        public bool AllowableLoadViscosity;
        public bool Inclinometer;
        public bool SpeedLimiterOnBoard;
        public bool ParkingSensorOnBoard;
        public bool CruiseSpeedOnBoard;
        public bool BlindSpotOnBoard;
        public bool SnowThickness;
        public bool AvailableChains;
        public bool WindDirection;
        public bool WindIntensity;
        public bool ABS;
        public bool ASR;
        public bool ESP;
        public bool IsAdaptedForHandicapped;
    }
}
