using UnityEngine;

namespace TellaDor.Contexts.Controllers
{
    /// <summary>
    /// A panel of an editor canvas; the canvas places it on the screen through its transform.
    /// </summary>
    public class PanelController : MonoBehaviour
    {
        public Transform GetPanelTransform()
        {
            return transform;
        }
    }
}
