using System;

namespace VehicleDatabase.DataModel
{
    [Serializable]
    public class Vehicle : ItemWithVariables
    {
    }

    [Serializable]
    public class MotorVehicle : Vehicle
    {
    }

    [Serializable]
    public class Trailer : Vehicle
    {
    }

    /// <summary>
    /// A vehicle as the user picks it: a motor vehicle with its trailers, shown under a menu key
    /// </summary>
    [Serializable]
    public class UserVehicle : ItemWithVariables
    {
        public string key;
        public int motorVehicleId;
        public IntIdCollection trailersId = new IntIdCollection();

        public override void Copy(Item other)
        {
            base.Copy(other);

            UserVehicle otherUserVehicle = other as UserVehicle;
            if (otherUserVehicle != null)
            {
                key = otherUserVehicle.key;
                motorVehicleId = otherUserVehicle.motorVehicleId;
                trailersId = new IntIdCollection();
                foreach (int trailerId in otherUserVehicle.trailersId)
                {
                    trailersId.Add(trailerId);
                }
            }
        }
    }

    /// <summary>
    /// The vehicle database of a user
    /// </summary>
    [Serializable]
    public class UserData
    {
        public MotorVehicleCollection motorVehicles = new MotorVehicleCollection();
        public TrailerCollection trailers = new TrailerCollection();
        public UserVehicleCollection userVehicles = new UserVehicleCollection();
    }
}
