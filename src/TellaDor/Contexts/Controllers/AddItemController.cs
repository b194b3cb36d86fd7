using UnityEngine;

namespace TellaDor.Contexts.Controllers
{
    /// <summary>
    /// The editor's panel for adding items to the exercise.
    /// </summary>
    public class AddItemController : MonoBehaviour
    {
        /// <summary>
        /// Shows or hides the panel together with everything under it.
        /// </summary>
        public void EnablePanelRecursively(bool enable)
        {
            enabled = enable;
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(enable);
            }
        }

        private void OnGUI()
        {
            GUILayout.Label("Add item");
        }
    }
}
