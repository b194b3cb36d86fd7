/*
 * Builds an in-memory vehicle database and logs how it reads back. CreateUserData fills a UserData
 * with one motor vehicle, two trailers and one user vehicle that points at the motor vehicle, one
 * of the trailers and an extra trailer id. Build then runs three jobs on that data. A1 creates,
 * duplicates, looks up and removes items in the collections and logs each result. A2 reads the
 * truck back through UserVehicleHelper. A3 lists the menu keys.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using VehicleDatabase;
using VehicleDatabase.DataModel;

namespace Example
{
    /// <summary>
    /// The vehicle database part of the scene (jobs A1–A3): a user database made for the purpose, as the
    /// editor would fill it: an articulated truck (a motor vehicle and two trailers, one of whose ids is
    /// missing) with its slot assets.
    /// </summary>
    public static class VehicleDatabaseScene
    {
        /// <summary>
        /// This id is added to the truck's trailer ids after the semitrailer's. No trailer is
        /// created for it here, and A2 prints "missing" for any position whose Trailer comes back
        /// null.
        /// </summary>
        public const int MissingTrailerId = 9;

        /// <summary>
        /// Fills a user database through the collections (A1): ids shared by motor vehicles and trailers.
        /// </summary>
        public static UserData CreateUserData()
        {
            UserData userData = new UserData();

            // Each Create call is given the other collection's current ids. The motor vehicle is
            // made first and gets the dynamics settings in slot 2.
            MotorVehicle tractor = userData.motorVehicles.Create(userData.trailers.GetIds());
            tractor.values.Add(Slot(2, ScriptableObject.CreateInstance<VehicleDynamics.SerializedSettings>()));

            Trailer semitrailer = userData.trailers.Create(userData.motorVehicles.GetIds());
            // This second trailer stays in the collection but is not attached to the truck. It
            // gives A1's duplicate and remove steps more than one trailer to work on.
            userData.trailers.Create(userData.motorVehicles.GetIds());

            // Only the load, load type (type id 0), ABS and ESP flags are set here. ASR, load
            // level and the handicapped flag stay at the asset's defaults, and A2 prints whatever
            // those defaults are.
            HUDConfigurationParametersData hud = ScriptableObject.CreateInstance<HUDConfigurationParametersData>();
            hud.AllowableLoad = true;
            hud.AllowableLoadType = true;
            hud.AllowableLoadTypeList.Add((TellaDor.HUD.LoadTypeId)0);
            hud.ABS = true;
            hud.ESP = true;

            UserVehicle truck = userData.userVehicles.Create();
            // A1 and A2 both find this user vehicle through GetByMenuKey, so the key must stay
            // set.
            truck.key = MenuKey.ARTICULATED_TRUCK;
            truck.motorVehicleId = tractor.id;
            truck.trailersId.AddIdFromItem(semitrailer);
            truck.trailersId.Add(MissingTrailerId);
            // The slots added are 0, 3, 7, 8, 9, 12 and 13. No slot 6 is added, which A2's
            // telemetry-to-babel line reports.
            truck.values.Add(Slot(0, ScriptableObject.CreateInstance<CameraVehicleData>()));
            truck.values.Add(Slot(3, ScriptableObject.CreateInstance<VehicleSounds>()));
            truck.values.Add(Slot(7, ScriptableObject.CreateInstance<PathFinding.GraphAsset>()));
            truck.values.Add(Slot(8, ScriptableObject.CreateInstance<HUDVehicleData>()));
            truck.values.Add(Slot(9, ScriptableObject.CreateInstance<TellaDor.Services.Infraction.InfractionFilter>()));
            truck.values.Add(Slot(12, ScriptableObject.CreateInstance<TellaDor.Services.Infraction.VehicleAllowedLanes>()));
            truck.values.Add(Slot(13, hud));

            return userData;
        }

        public static void Build(TextWriter log)
        {
            UserData userData = CreateUserData();

            // A1: collections
            log.WriteLine("A1 motor vehicles: " + Describe(userData.motorVehicles));
            log.WriteLine("A1 trailers: " + Describe(userData.trailers));
            log.WriteLine("A1 user vehicles: " + Describe(userData.userVehicles));
            // The motor vehicle ids are passed again, as in Create. The log text calls the
            // duplicated item the first trailer.
            userData.trailers.Duplicate(0, userData.motorVehicles.GetIds());
            log.WriteLine("A1 trailers after duplicating the first: " + Describe(userData.trailers));
            log.WriteLine("A1 trailer named Trailer2 has id " + userData.trailers.GetByName("Trailer2").id);
            log.WriteLine("A1 user vehicle under menu key " + MenuKey.ARTICULATED_TRUCK + ": "
                + userData.userVehicles.GetByMenuKey(MenuKey.ARTICULATED_TRUCK).name);
            // The id is looked up again by name, so this uses whatever id the trailer has at this
            // point.
            userData.trailers.RemoveById(userData.trailers.GetByName("Trailer2").id);
            log.WriteLine("A1 trailers after removing Trailer2: " + Describe(userData.trailers));
            log.WriteLine("A1 motor vehicles cast to vehicles: " + Describe(userData.motorVehicles.CastItem<Vehicle>()));

            // A2: read the user vehicle
            UserVehicleHelper helper = new UserVehicleHelper();
            // Init must run before any helper property is read. It gets the truck's id through the
            // same menu-key lookup A1 used.
            helper.Init(userData, userData.userVehicles.GetByMenuKey(MenuKey.ARTICULATED_TRUCK).id);
            log.WriteLine("A2 user vehicle " + helper.UserVehicle.name + " (key " + helper.MenuKey + "), bus: " + helper.IsBus());
            log.WriteLine("A2 motor vehicle " + helper.MotorVehicle.Id + ", dynamics settings: " + Found(helper.MotorVehicle.SerializedSettings));
            // Each helper trailer is printed with the id at the same index of the truck's trailer
            // ids.
            for (int i = 0; i < helper.Trailers.Count; i++)
            {
                Trailer trailer = helper.Trailers[i].Trailer;
                log.WriteLine("A2 trailer " + helper.UserVehicle.trailersId[i] + ": " + (trailer == null ? "missing" : trailer.name));
            }
            log.WriteLine("A2 HUD: load " + helper.AllowableLoad() + ", load type " + helper.AllowableLoadType()
                + " " + string.Join(",", helper.AllowableLoadTypeList()) + ", load level " + helper.AllowableLoadLevel()
                + ", ABS " + helper.ABS() + ", ASR " + helper.ASR() + ", ESP " + helper.ESP()
                + ", handicapped " + helper.IsAdaptedForHandicapped());
            log.WriteLine("A2 HUD data " + Found(helper.HudData) + ", camera data " + Found(helper.CameraData)
                + ", camera settings " + Found(helper.CameraSettings) + ", sounds " + Found(helper.VehicleSounds)
                + ", custom services " + Found(helper.CustomServiceImpl));
            log.WriteLine("A2 allowed lanes " + Found(helper.VehicleAllowedLanes) + ", infraction filter " + Found(helper.InfractionFilter)
                + ", telemetry filter " + Found(helper.TelemetryFilter) + ", statistics filter " + Found(helper.StatisticsFilter));
            log.WriteLine("A2 graphs: common " + Found(helper.CommonGraph) + ", handicapped " + Found(helper.HandicappedGraph));
            log.WriteLine("A2 telemetry to babel (no slot 6): " + Found(helper.TelemetryToBabel));

            // A3: menu keys
            log.WriteLine("A3 menu keys: " + string.Join(", ", VehicleDatabaseHelper.GetAllMenuKeys()));
        }

        /// <summary>
        /// Pairs an asset with its slot id, as the user vehicle and motor vehicle value lists
        /// expect.
        /// </summary>
        private static Variable Slot(int id, Object value)
        {
            return new Variable { id = id, value = value };
        }

        /// <summary>
        /// Gives each item as "id name", joined with commas. For example, items 0 "A" and 1 "B"
        /// give "0 A, 1 B".
        /// </summary>
        private static string Describe<T>(IEnumerable<T> items) where T : Item
        {
            return string.Join(", ", items.Select(item => item.id + " " + item.name));
        }

        /// <summary>
        /// Returns "none" for a null asset, otherwise its runtime type name. The UnityEngine.Object
        /// equality used here also treats destroyed assets as null.
        /// </summary>
        private static string Found(Object asset)
        {
            return asset == null ? "none" : asset.GetType().Name;
        }
    }
}
