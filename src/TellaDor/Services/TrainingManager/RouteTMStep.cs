namespace TellaDor.Services.TrainingManager
{
    /// <summary>
    /// The exercise's route step: plays and stops its traffic routes by name.
    /// </summary>
    public class RouteTMStep
    {
        private readonly ITrafficService traffic;

        public RouteTMStep(ITrafficService traffic)
        {
            this.traffic = traffic;
        }

        public void PlayTrafficRoute(string routeName)
        {
            traffic.PlayRoute(routeName);
        }

        public void StopTrafficRoute(string routeName)
        {
            traffic.StopRoute(routeName);
        }
    }
}
