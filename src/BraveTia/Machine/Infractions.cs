/*
 * Lets scripts watch for named infractions and later ask whether one was committed. On injection,
 * the instance subscribes OnInfraction to every infraction from the service, and the finalizer
 * unsubscribes it. StartChecking stores an id with false in the shared static dictionary,
 * OnInfraction turns a watched id to true, and StopChecking removes it. HasBeenCommitted pushes
 * the stored flag, or false for an unwatched or unparsable id. Ids are parsed from script strings
 * with Enum.TryParse.
 */
using TellaDor.Services.Infraction;
using System;
using System.Collections.Concurrent;
using UnityEngine;
using Zenject;

namespace BraveTia.Machine
{
    public class Infractions : Class
    {
        /// <summary>
        /// Set only in Initialize; the finalizer calls through it, so injection must have run
        /// first.
        /// </summary>
        private IInfractionService infractionService;

        public Infractions(VirtualMachine vm, Stack stack, Context.Context context, MainThreadHelper mainThread) : base(vm, stack, context, mainThread)
        {
        }

        /// <summary>
        /// Runs on the garbage collector's finalizer thread, not on the script or main thread.
        /// </summary>
        ~Infractions()
        {
            infractionService.UnSubscribeAnyInfraction(OnInfraction);
        }

        /// <summary>
        /// Zenject method injection: called after construction with the bound service, and this is
        /// where the subscription starts.
        /// </summary>
        [Inject]
        private void Initialize(IInfractionService infractionService)
        {
            this.infractionService = infractionService;
            infractionService.SubscribeAnyInfraction(OnInfraction);
        }

        private void OnInfraction(InfractionEventData infractionData)
        {
            // Only watched ids change; an infraction raised before StartChecking for its id is not
            // recorded.
            if (checkingInfraction.ContainsKey(infractionData.Id))
            {
                // Stays true until StartChecking resets it or StopChecking removes it; repeats of
                // the same infraction change nothing.
                checkingInfraction[infractionData.Id] = true;
            }
        }

        [ClassMethod("void", "string infractionId", "Starts checking an infraction. Possible Values: " +
            "WrongGearShift, SecurityBelt, Stalled, Wiper, HandBrake, SkipBusStop, BusPark, OpenDoor, Clutch, Collision, TrafficVehicleCollision, AnimalCollision, PedestrianCollision, BikeCollision, DrivingLaneReserved, DrivingInOppositeDirection, BadRetarder, OpenTrailer, BusBadPosition, FifthWheelError, BreakDown, PourSnowDown, DrivingOnSnowWithoutShovel, LaneChange, HittingExpansionJoints, RemoveSnowWithoutEmergencyLights, SpreadSaltWithoutEmergencyLights, ExcessSpeedRemovingSnowToPlow, PourSnowToAdjacentLanes, PourSnowOnVehicles, FreeAcceleration, GearShiftAcceleration, IgnitionWithKickstand, DrivingWithoutSnowWithShovel, PriorityNoRespectedInPedestrianCrossing, PriorityNoRespected, SpeedLimit, TooSlow, Offroad, ConeCollision, LightsInfractionBadSituation, LightsInfractionMandatorySituation, ExcessSpeedRemovingSnowToWedge, RotaryLights, Traction, TransferBox, Differential, Chains, Inclination, RespectCyclist, CollisionWithTrain, DistanceExceededAtBusStop, AggressiveDriving, UnboardHandicappedNotDone, BoardHandicappedNotDone, UnboardPassengersNotDone, BoardPassengersNotDone, ToRunARedLight, InstructorCollision, ToRunAStop, ObstructionToEmergencyVehicles, SettedSpeedLimit, NeutralGearDriving, OperatorsSecurityDistance, Overturn, WrongApproachToCrusher, UnloadWhileMoving, OperatorCollision, DumperBucketCollision, PowerLineCollisionInfraction, NotUseRetarderDownhill, DrivingWithBucketRaised, ParkWithBucketRaised, ToRunAStopWithTrigger, UnloadInWrongPlace, DrivingWithForkRaised, DamagedFurniture, DamagedLoad, WrongGearShiftMX, ToRunARailway, StoppedInRailway, ParkedInRailway")]
        public void StartChecking()
        {
            string id = Stack.PopString();

            InfractionId infractionId;
            // Enum.TryParse here is case-sensitive, so "Stalled" parses but "stalled" does not; a
            // numeric string also parses, as that underlying value.
            if (Enum.TryParse(id, out infractionId))
            {
                // The indexer overwrites, so a second StartChecking on a watched id resets it to
                // false and restarts the watch.
                checkingInfraction[infractionId] = false;
            }
            else
            {
                Debug.LogError($"Can't convert '{id}' to InfractionNames enum");
            }
        }

        [ClassMethod("void", "string infractionId", "Stops checking an infraction. Possible Values: Same as previous method.")]
        public void StopChecking()
        {
            string id = Stack.PopString();

            InfractionId infractionId;
            if (Enum.TryParse(id, out infractionId))
            {
                // TryRemove's result is discarded, so stopping an id that is not watched has no
                // effect.
                checkingInfraction.TryRemove(infractionId, out _);
            }
            else
            {
                Debug.LogError($"Can't convert '{id}' to InfractionNames enum");
            }
        }

        [ClassMethod("bool", "string infractionId", "Checks if an infractions has been committed since it began to check. Possible Values: Same as previous method.")]
        public void HasBeenCommitted()
        {
            string id = Stack.PopString();

            InfractionId infractionId;
            if (Enum.TryParse(id, out infractionId))
            {
                // An unwatched id reads as false, the same as a watched one with no infraction
                // yet.
                if (checkingInfraction.ContainsKey(infractionId))
                {
                    Stack.Push(checkingInfraction[infractionId]);
                }
                else
                {
                    Stack.Push(false);
                }
            }
            else
            {
                // A bad id reads as not committed, so the script still receives its value.
                Debug.LogError($"Can't convert '{id}' to InfractionNames enum");
                Stack.Push(false);
            }
        }

        /// <summary>
        /// Static, so every Infractions instance shares the same watched set and results; concurrent,
        /// as infractions arrive on the main thread while the script thread starts and stops watches.
        /// </summary>
        private static ConcurrentDictionary<InfractionId, bool> checkingInfraction = new ConcurrentDictionary<InfractionId, bool>();
    }
}
