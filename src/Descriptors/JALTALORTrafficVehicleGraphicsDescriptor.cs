using UnityEngine;

/// <summary>
/// The graphic parts of a traffic vehicle: the pivot of its dipped lights and its body's renderer.
/// </summary>
public class JALTALORTrafficVehicleGraphicsDescriptor : MonoBehaviour
{
    public Transform DipLightPivot;
    public Renderer ChasisRenderer;
}
