// Stands in for the training-manager editor's scene service (placing and editing the exercise's
// items): it keeps whether an item is selected and that item's options panel, as the host sets them.
using TellaDor.Services;
using UnityEngine;

namespace Host
{
    public class TrainingManagerEditorSceneService : ITrainingManagerEditorSceneService
    {
        public bool ItemSelected { get; set; }

        public GameObject ItemOptionsPanel { get; set; }

        public bool IsItemSelected()
        {
            return ItemSelected;
        }

        public void HideItemOptionsPanel()
        {
            ItemOptionsPanel.SetActive(false);
        }
    }
}
