/*
 * ShowScreen stores the data of each screen by id and HideScreen drops it, while OnGUI draws every
 * stored entry on each GUI pass, so a screen stays drawn until it is hidden.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TellaDor.Services
{
    /// <summary>
    /// The special screens: the video and the gif show their name, the results screen its rows.
    /// </summary>
    public class SpecialScreenService : MonoBehaviour, ISpecialScreenService
    {
        private readonly Dictionary<SpecialScreenID, object[]> shown = new Dictionary<SpecialScreenID, object[]>();

        public void ShowScreen(SpecialScreenID id, float xPos, float yPos, float width, float height, object[] data = null)
        {
            // Null data becomes an empty array so OnGUI can read Length without a null check;
            // showing the same id again replaces its earlier data.
            shown[id] = data ?? new object[0];
        }

        public void HideScreen(SpecialScreenID id)
        {
            shown.Remove(id);
        }

        private void OnGUI()
        {
            foreach (var screen in shown)
            {
                // The row layout is used only when the first data element is a ResultsRows; a
                // Results screen given anything else falls back to the one-line label.
                if (screen.Key == SpecialScreenID.Results && screen.Value.Length > 0 && screen.Value[0] is ResultsRows rows)
                {
                    GUILayout.Label(screen.Key.ToString());
                    foreach (var row in rows)
                    {
                        GUILayout.Label(row.Key + ": " + row.Value);
                    }
                }
                else
                {
                    // Example: Video with data {"intro"} draws "Video intro"; with no data it
                    // draws just "Video".
                    GUILayout.Label(screen.Key + (screen.Value.Length > 0 ? " " + screen.Value[0] : ""));
                }
            }
        }
    }
}
