namespace TellaDor.Services.EnvironmentService
{
    /// <summary>
    /// Vegetation packages and intensities of the environment. Both enums run contiguously from
    /// zero, as VegetationSetting assumes.
    /// </summary>
    public static class EnvironmentParams
    {
        public enum TVegetation
        {
            DEFAULT
        }

        public enum TIntensity
        {
            NONE,
            LOW,
            MEDIUM,
            HIGH
        }
    }
}
