/*
 * Adds to the free-route manager its field for the FreeRouteController factory.
 */
using RouteCreator;

namespace TellaDor.Services.TrainingManager
{
    public partial class TrainingManagerEditorFreeRouteManager
    {
        private FreeRouteController.FreeRouteFactory _freeRouteFactory;
    }
}
