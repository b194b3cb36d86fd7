/*
 * Tests the vehicle database: the typed collections' ids, names, duplication, lookup, removal and
 * casting, and UserVehicleHelper, which reads a user vehicle's motor vehicle, trailers and value
 * slots. Most tests build collections directly. Two start from
 * VehicleDatabaseScene.CreateUserData, a sample with one tractor, two trailers and a user vehicle
 * keyed ARTICULATED_TRUCK. The tests show that ids are taken as the smallest free number across
 * the id lists passed in. They also show that a slot read either gives null or throws, depending
 * on which property reads it.
 */
using System;
using System.Linq;
using Example;
using UnityEngine;
using VehicleDatabase;
using VehicleDatabase.DataModel;
using Xunit;

namespace Tests
{
    public class VehicleDatabaseTests
    {
        public VehicleDatabaseTests()
        {
            Engine.Reset();
        }

        [Fact]
        public void CollectionsCreateDuplicateFindRemoveAndCast()
        {
            UserData data = VehicleDatabaseScene.CreateUserData();

            // Motor vehicles and trailers share ids: 0 for the tractor, 1 and 2 for the trailers.
            Assert.Equal(new[] { 0 }, data.motorVehicles.GetIds());
            Assert.Equal(new[] { 1, 2 }, data.trailers.GetIds());
            Assert.Equal(new[] { "Trailer0", "Trailer1" }, data.trailers.NameToStringArray());

            // The ids of the motor vehicles are passed in, so the copy skips 0 as well as the
            // trailers' 1 and 2 and gets id 3. The copy is placed at index 1, right after the
            // original.
            Assert.True(data.trailers.Duplicate(0, data.motorVehicles.GetIds()));
            Trailer copy = data.trailers[1];
            Assert.Equal(3, copy.id);
            Assert.Equal("Trailer2", copy.name);
            Assert.Same(copy, data.trailers.GetById(3));
            Assert.Same(copy, data.trailers.GetByName("Trailer2"));
            Assert.Equal("UserVehicle0", data.userVehicles.GetByMenuKey(MenuKey.ARTICULATED_TRUCK).name);

            // The first removal succeeds and the second finds nothing, so FindIndexById then gives
            // -1.
            Assert.True(data.trailers.RemoveById(3));
            Assert.False(data.trailers.RemoveById(3));
            Assert.Equal(-1, data.trailers.FindIndexById(3));

            // Casting to the base type keeps the same items. Once a motor vehicle is added,
            // casting back to Trailer throws.
            DatabaseCollection<Vehicle> vehicles = data.trailers.CastItem<Vehicle>();
            Assert.Equal(data.trailers.GetIds(), vehicles.GetIds());
            vehicles.Add(data.motorVehicles[0]);
            Assert.Throws<InvalidCastException>(() => vehicles.CastItem<Trailer>());
        }

        [Fact]
        public void UserVehicleHelperReadsTheVehicleItsTrailersAndItsSlots()
        {
            UserData data = VehicleDatabaseScene.CreateUserData();
            UserVehicleHelper helper = new UserVehicleHelper();

            // Init takes the user vehicle's id rather than the object. The properties below are
            // then read from its slots.
            helper.Init(data, data.userVehicles[0].id);

            Assert.Equal(MenuKey.ARTICULATED_TRUCK, helper.MenuKey);
            Assert.Same(data.motorVehicles[0], helper.MotorVehicle.MotorVehicle);
            Assert.NotNull(helper.MotorVehicle.SerializedSettings);
            Assert.Equal(2, helper.Trailers.Count);
            Assert.Same(data.trailers[0], helper.Trailers[0].Trailer);
            // The second trailer entry exists but has no trailer.
            Assert.Null(helper.Trailers[1].Trailer);
            Assert.False(helper.IsBus());

            Assert.True(helper.AllowableLoad());
            Assert.True(helper.AllowableLoadType());
            Assert.False(helper.AllowableLoadLevel());
            Assert.True(helper.ABS());
            Assert.False(helper.ASR());
            Assert.Single(helper.AllowableLoadTypeList());

            Assert.NotNull(helper.HudData);
            Assert.NotNull(helper.CameraData);
            Assert.NotNull(helper.VehicleSounds);
            Assert.NotNull(helper.InfractionFilter);
            Assert.NotNull(helper.VehicleAllowedLanes);
            Assert.NotNull(helper.CommonGraph);
            Assert.Null(helper.HandicappedGraph);
            Assert.Null(helper.CameraSettings);
            Assert.Null(helper.TelemetryFilter);
        }

        [Fact]
        public void MenuKeysAreTheConstantsOfMenuKey()
        {
            var keys = VehicleDatabaseHelper.GetAllMenuKeys();

            // There is one key per public field of MenuKey, and the keys have no duplicates.
            Assert.Equal(typeof(MenuKey).GetFields().Length, keys.Count);
            Assert.Contains(MenuKey.BUS, keys);
            Assert.Contains(MenuKey.ARTICULATED_TRUCK, keys);
            Assert.Equal(keys.Count, keys.Distinct().Count());
        }

        [Fact]
        public void UniqueIdIsTheSmallestFreeIdAcrossCollections()
        {
            TrailerCollection trailers = new TrailerCollection();
            Assert.Equal(0, trailers.GetUniqueId());

            foreach (int id in new[] { 0, 1, 3 })
            {
                trailers.Add(new Trailer { id = id });
            }
            // With ids 0, 1 and 3 taken, the smallest free id is 2. Excluding 2 gives 4, and
            // excluding 2 and 4 gives 5, which Create uses.
            Assert.Equal(2, trailers.GetUniqueId());
            Assert.Equal(4, trailers.GetUniqueId(new[] { 2 }));
            Assert.Equal(5, trailers.Create(new[] { 2, 4 }).id);
        }

        [Fact]
        public void UniqueNameIncrementsTheTrailingNumber()
        {
            TrailerCollection trailers = new TrailerCollection();
            Assert.Equal("Trailer0", trailers.Create().name);
            Assert.Equal("Trailer1", trailers.Create().name);
            trailers[0].name = "Bus";
            // "Trailer1" is taken, so its trailing number is raised to give "Trailer2". "Bus" has
            // no number, so "Bus0" is the first candidate, and "Bus1" once "Bus0" is taken.
            Assert.Equal("Trailer2", trailers.GetUniqueName("Trailer1"));
            Assert.Equal("Bus0", trailers.GetUniqueName("Bus"));
            trailers[1].name = "Bus0";
            Assert.Equal("Bus1", trailers.GetUniqueName("Bus"));
            // With no argument the base name is used, and "Trailer0" is free again after the
            // rename.
            Assert.Equal("Trailer0", trailers.GetUniqueName());
        }

        [Fact]
        public void DuplicateLandsBesideTheOriginalAndSwapsTheNextToTheEnd()
        {
            MotorVehicleCollection vehicles = new MotorVehicleCollection();
            MotorVehicle a = vehicles.Create();
            MotorVehicle b = vehicles.Create();
            MotorVehicle c = vehicles.Create();
            a.values.Add(new Variable { id = 2, value = ScriptableObject.CreateInstance<VehicleDynamics.SerializedSettings>() });

            // The copy of index 0 takes index 1 with id 3, and the item that was at index 1 (id 1)
            // moves to the end, giving 0, 3, 2, 1. Index 7 is out of range, so that call returns
            // false.
            Assert.True(vehicles.Duplicate(0));
            Assert.False(vehicles.Duplicate(7));

            Assert.Equal(new[] { 0, 3, 2, 1 }, vehicles.GetIds());
            MotorVehicle copy = vehicles[1];
            Assert.Equal("MotorVehicle3", copy.name);
            // The copy gets its own values list, but that list holds the same settings object.
            Assert.Same(a.values.ReadObject(2), copy.values.ReadObject(2));
            Assert.NotSame(a.values, copy.values);
        }

        [Fact]
        public void UserVehicleKeyStartsAsItsName()
        {
            UserVehicleCollection userVehicles = new UserVehicleCollection();
            UserVehicle first = userVehicles.Create();
            UserVehicle second = userVehicles.Create();

            // A new user vehicle's key starts as its name, so GetByMenuKey finds it by that name.
            // CAR matches no vehicle.
            Assert.Equal("UserVehicle0", first.key);
            Assert.Equal("UserVehicle1", second.key);
            Assert.Same(second, userVehicles.GetByMenuKey("UserVehicle1"));
            Assert.Null(userVehicles.GetByMenuKey(MenuKey.CAR));
        }

        [Fact]
        public void CheckedSlotsGiveNullWhereUncheckedOnesThrow()
        {
            UserData data = new UserData();
            UserVehicle userVehicle = data.userVehicles.Create();
            // Slot 0 exists but holds nothing; slot 1 marks a bus.
            userVehicle.values.Add(new Variable { id = 0, value = null });
            userVehicle.values.Add(new Variable { id = 1, value = null });
            UserVehicleHelper helper = new UserVehicleHelper();
            helper.Init(data, userVehicle.id);

            Assert.True(helper.IsBus());
            Assert.Null(helper.CameraData);
            Assert.Null(helper.InfractionFilter);
            Assert.Throws<VehicleDatabaseException>(() => helper.HudData);
            Assert.Throws<VehicleDatabaseException>(() => helper.VehicleAllowedLanes);
            Assert.Throws<VehicleDatabaseException>(() => helper.ABS());
            // The user vehicle has no motor vehicle, so reading Id through the helper's wrapper
            // throws.
            Assert.Throws<NullReferenceException>(() => helper.MotorVehicle.Id);

            // A slot of another type: as gives null, the graph's hard cast throws.
            userVehicle.values.Add(new Variable { id = 3, value = ScriptableObject.CreateInstance<HUDVehicleData>() });
            userVehicle.values.Add(new Variable { id = 7, value = ScriptableObject.CreateInstance<HUDVehicleData>() });
            Assert.Null(helper.VehicleSounds);
            Assert.Throws<InvalidCastException>(() => helper.CommonGraph);
        }

        [Fact]
        public void TelemetryToBabelFallsBackToTheDefaultResource()
        {
            UserData data = new UserData();
            UserVehicle userVehicle = data.userVehicles.Create();
            UserVehicleHelper helper = new UserVehicleHelper();
            helper.Init(data, userVehicle.id);

            // With no slot 6, a TelemetryToBabel instance is still returned.
            Assert.IsType<TellaDor.Services.Telemetry.TelemetryToBabel>(helper.TelemetryToBabel);

            var own = ScriptableObject.CreateInstance<TellaDor.Services.Telemetry.TelemetryToBabel>();
            // The slot is added after Init, and the helper then returns it, so the helper reads
            // the vehicle's current values on each access.
            userVehicle.values.Add(new Variable { id = 6, value = own });
            Assert.Same(own, helper.TelemetryToBabel);
        }
    }
}
