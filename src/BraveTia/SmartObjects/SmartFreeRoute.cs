namespace BraveTia.SmartObjects
{
    /// <summary>
    /// Marks a free route's character as a smart object of the scene.
    /// </summary>
    public class SmartFreeRoute : SmartObject
    {
    }
}
