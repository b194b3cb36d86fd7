namespace TellaDor.Services.VR
{
    /// <summary>
    /// The virtual-reality headset service.
    /// </summary>
    public interface IGlobalVRService
    {
    }
}
