namespace TellaDor.Services.TrainingManager
{
    /// <summary>
    /// How the editor camera is driven: flying freely or from above.
    /// </summary>
    public enum TmCameraModes
    {
        FLY,
        ORTHO
    }
}
