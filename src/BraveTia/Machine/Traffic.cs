/*
 * Lets scripts drive the traffic service: set intensity, spawn crossing entities, accidents,
 * broken cars, an ambulance or a jam, clear crossing entities, and start or stop traffic routes on
 * the training manager's route step. String arguments are upper-cased with the invariant culture
 * and parsed into enums before queuing, and each service call then runs through
 * MainThread.Execute. Two tables built in the constructor map an intensity name to a level from 0
 * to 1 and a difficulty to a spawn distance.
 */
using TellaDor.Services;
using TellaDor.Services.TrainingManager;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace BraveTia.Machine
{
    public class Traffic : Class
    {
        [Inject] private ITrafficService traffic;
        [Inject] private ITrainingManagerSceneService tm;

        /// <summary>
        /// Members are upper case so they match the upper-cased script argument, which turns "low"
        /// into "LOW".
        /// </summary>
        private enum TrafficIntensity
        {
            NONE,
            LOW,
            MODERATE,
            HIGH
        }

        /// <summary>
        /// Holds an entry for each of the four TrafficIntensity members, read by ChangeIntensity.
        /// </summary>
        private Dictionary<TrafficIntensity, float> intensitiesToValue;
        /// <summary>
        /// Used only by Ambulance: a harder difficulty gives a shorter distance, Hard 30, Medium
        /// 50, Easy 100.
        /// </summary>
        private Dictionary<TDifficulty, float> distancesToDifficulty;

        public Traffic(VirtualMachine vm, Stack stack, Context.Context context, MainThreadHelper mainThread) : base(vm, stack, context, mainThread)
        {
            InitDictionary();
        }

        private void InitDictionary()
        {
            intensitiesToValue = new Dictionary<TrafficIntensity, float>();
            intensitiesToValue[TrafficIntensity.NONE] = 0f;
            intensitiesToValue[TrafficIntensity.LOW] = 0.33f;
            intensitiesToValue[TrafficIntensity.MODERATE] = 0.66f;
            intensitiesToValue[TrafficIntensity.HIGH] = 1f;

            distancesToDifficulty = new Dictionary<TDifficulty, float>();
            // Add rather than the indexer, so a duplicate key would throw here.
            distancesToDifficulty.Add(TDifficulty.Hard, 30f);
            distancesToDifficulty.Add(TDifficulty.Medium, 50f);
            distancesToDifficulty.Add(TDifficulty.Easy, 100f);
        }

        [ClassMethod("void", "string selectedIntensity", "Set the Traffic Intensity. Values: NONE - LOW - MODERATE - HIGH")]
        public void ChangeIntensity()
        {
            TrafficIntensity intensity = EnumUtils.ParseValue<TrafficIntensity>((Stack.PopString().ToUpperInvariant()));

            MainThread.Execute(() =>
            {
                // Looked up inside the lambda; MODERATE sets TrafficIntensity to 0.66.
                traffic.TrafficIntensity = intensitiesToValue[intensity];
            });
        }

        [ClassMethod("void", "string selectedEntity, string selectedDifficulty", "Makes an entity cross in front of User Vehicle. Values for Entity: PEDESTRIAN - ANIMAL - BICYCLE - TORNADO - DOG - HORSE - COW - PIG" +
            "Values for Difficulty: EASY - MEDIUM - HARD")]
        public void Cross()
        {
            // Difficulty is popped first because it is the last argument; the entity type comes
            // next.
            TDifficulty difficulty = EnumUtils.ParseValue<TDifficulty>((Stack.PopString().ToUpperInvariant()));
            TCrossingEntityType type = EnumUtils.ParseValue<TCrossingEntityType>((Stack.PopString().ToUpperInvariant()));

            MainThread.Execute(() =>
            {
                traffic.SpawnCrossingEntityByDifficulty(type, difficulty);
            });
        }

        [ClassMethod("void", "string selectedDifficulty", "Spawn an Accident in front of User Vehicle, Values: EASY - MEDIUM - HARD")]
        public void Accident()
        {
            TDifficulty difficulty = EnumUtils.ParseValue<TDifficulty>((Stack.PopString().ToUpperInvariant()));

            MainThread.Execute(() =>
            {
                traffic.SpawnAccidentByDifficulty(difficulty);
            });
        }

        [ClassMethod("void", "string selectedDifficulty", "Spawn a Broken Car in front of User Vehicle, Values: EASY - MEDIUM - HARD")]
        public void BrokenCar()
        {
            TDifficulty difficulty = EnumUtils.ParseValue<TDifficulty>((Stack.PopString().ToUpperInvariant()));

            MainThread.Execute(() =>
            {
                traffic.SpawnBrokenCarByDifficulty(difficulty);
            });
        }

        [ClassMethod("void", "string selectedDifficulty", "Spawn an Ambulance in front of User Vehicle, Values: EASY - MEDIUM - HARD")]
        public void Ambulance()
        {
            TDifficulty difficulty = EnumUtils.ParseValue<TDifficulty>((Stack.PopString().ToUpperInvariant()));

            MainThread.Execute(() =>
            {
                // MEDIUM spawns an emergency vehicle at distance 50; a difficulty with no entry
                // throws KeyNotFoundException inside the queued call.
                traffic.SpawnVehicleByDistance(TVehicleType.emergency, distancesToDifficulty[difficulty]);
            });
        }

        [ClassMethod("void", "", "Clear all spawned traffic entities.")]
        public void ClearTrafficEntities()
        {
            MainThread.Execute(() =>
            {
                traffic.ClearCrossingEntities();
            });
        }

        [ClassMethod("void", "string routeName", "Starts Traffic Route")]
        public void StartTrafficRoute()
        {
            var route = Stack.PopString();
            // tm is cast to ITrainingManagerStepManager to reach its RouteTMStep; the cast throws
            // InvalidCastException if the bound service lacks that interface.
            MainThread.Execute(() =>
            {
                ((ITrainingManagerStepManager)tm).GetStep<RouteTMStep>().PlayTrafficRoute(route);
            });
        }

        [ClassMethod("void", "string routeName", "Stop Traffic Route")]
        public void StopTrafficRoute()
        {
            var route = Stack.PopString();
            // Same route-step lookup as StartTrafficRoute, asking the step to stop the named
            // route.
            MainThread.Execute(() =>
            {
                ((ITrainingManagerStepManager)tm).GetStep<RouteTMStep>().StopTrafficRoute(route);
            });
        }

        [ClassMethod("void", "", "Spawn a traffic jam in front of User Vehicle")]
        public void TrafficJam()
        {
            MainThread.Execute(() =>
            {
                traffic.CreateTrafficJam();
            });
        }
    }
}
