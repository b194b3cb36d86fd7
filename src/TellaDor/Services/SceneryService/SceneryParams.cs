namespace TellaDor.Services.SceneryService
{
    /// <summary>
    /// The sceneries and their localizations. Both enums run contiguously from zero, as
    /// ScenesDataSetting assumes.
    /// </summary>
    public static class SceneryParams
    {
        public enum TScenery
        {
            DEFAULT,
            URBAN,
            HIGHWAY
        }

        public enum TLocalization
        {
            DEFAULT,
            NORTH,
            SOUTH
        }
    }
}
