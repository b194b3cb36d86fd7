namespace TellaDor.Services.AWSCamera
{
    public delegate void CameraPivotChanged();

    public delegate void LogicCameraCreated();

    public delegate void CeilingChanged();

    /// <summary>
    /// A point a camera can be placed on.
    /// </summary>
    public class Pivot
    {
    }

    public enum PIVOT_TYPE
    {
    }

    public enum CAMERA_BEHAVIOUR
    {
    }

    public interface ICameraBehaviourData
    {
    }

    public enum BreathalyzerLevel
    {
    }

    public enum TirednessLevel
    {
    }
}
