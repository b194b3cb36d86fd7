namespace TellaDor.Services
{
    /// <summary>
    /// One cull distance that a camera setting uses.
    /// </summary>
    [System.Serializable]
    public class CullingDistance
    {
    }
}
