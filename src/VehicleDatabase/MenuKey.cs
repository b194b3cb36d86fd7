namespace VehicleDatabase
{
    /// <summary>
    /// The keys under which the menu shows the user vehicles
    /// </summary>
    public static class MenuKey
    {
        public const string CAR = "CAR";
        public const string BUS = "BUS";
        public const string ARTICULATED_TRUCK = "ARTICULATED_TRUCK";
    }
}
