namespace TellaDor.Services.TrainingManager
{
    /// <summary>
    /// The camera of the training manager's editor.
    /// </summary>
    public interface ITmEditorCameraService
    {
    }
}
