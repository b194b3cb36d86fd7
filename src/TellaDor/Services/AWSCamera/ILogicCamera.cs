namespace TellaDor.Services.AWSCamera
{
    /// <summary>
    /// A camera object driven by the camera service.
    /// </summary>
    public interface ILogicCamera
    {
    }
}
