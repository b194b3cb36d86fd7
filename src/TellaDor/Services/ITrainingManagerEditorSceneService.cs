using UnityEngine;

namespace TellaDor.Services
{
    /// <summary>
    /// The training-manager editor's scene service: the item of the scene being placed or edited
    /// and the options panel of that item.
    /// </summary>
    public interface ITrainingManagerEditorSceneService
    {
        GameObject ItemOptionsPanel { get; }

        bool IsItemSelected();

        void HideItemOptionsPanel();
    }
}
