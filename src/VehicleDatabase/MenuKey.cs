namespace VehicleDatabase
{
    /// <summary>
    /// The keys under which the menu shows the user vehicles
    /// </summary>
    public static class MenuKey
    {
        public const string CAR = "CAR";
        public const string MOTORBIKE = "MOTORBIKE";
        public const string BUS = "BUS";
        public const string TRUCK = "TRUCK";
        public const string ARTICULATED_TRUCK = "ARTICULATED_TRUCK";
        public const string SNOWPLOW = "SNOWPLOW";
        public const string DUMPER = "DUMPER";
        public const string FORKLIFT = "FORKLIFT";
    }
}
