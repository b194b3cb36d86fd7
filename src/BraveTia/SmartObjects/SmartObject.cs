using UnityEngine;

namespace BraveTia.SmartObjects
{
    /// <summary>
    /// An object of the scene that scripts reach by its name.
    /// </summary>
    public class SmartObject : MonoBehaviour
    {
        /// <summary>
        /// The object this one hangs from, or null at the root.
        /// </summary>
        public GameObject ParentObject
        {
            get { return transform.parent != null ? transform.parent.gameObject : null; }
        }
    }
}
