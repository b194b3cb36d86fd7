namespace TellaDor.Contexts.Controllers
{
    /// <summary>
    /// The free-routes bar of the editor: its values are shown in km/h and kept in m/s.
    /// </summary>
    public class FreeRoutesBarContext
    {
        public const float VELOCITY_CONVERSION_FROM_KMH_TO_MS = 1f / 3.6f;
    }
}
