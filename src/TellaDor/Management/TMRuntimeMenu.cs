using System.Linq;
using UnityEngine;

namespace TellaDor.Management
{
    /// <summary>
    /// The runtime menu: the develop panels it opens, each open while its object is active.
    /// </summary>
    public class TMRuntimeMenu : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] developPanels = new GameObject[0];

        public bool IsAnyDevelopPanelOpen()
        {
            return developPanels.Any(panel => panel.activeSelf);
        }
    }
}
