/*
 * ShowDialog stores the three texts and both actions, then opens the dialog. OnGUI draws it on
 * each GUI pass while it is open. Confirm and Cancel each take their own action before Close
 * clears both actions.
 */
using System;
using UnityEngine;

namespace TellaDor
{
    /// <summary>
    /// The runtime dialog: a title, a subtitle and a content with a confirm and a cancel button.
    /// A button closes the dialog, then runs its action.
    /// </summary>
    public class TMRuntimeDialog : MonoBehaviour
    {
        private Action confirm;
        private Action cancel;

        public bool IsOpen { get; private set; }
        public string Title { get; private set; }
        public string Subtitle { get; private set; }
        public string Content { get; private set; }

        public void ShowDialog(string title, string subtitle, string content, Action confirm, Action cancel)
        {
            Title = title;
            Subtitle = subtitle;
            Content = content;
            this.confirm = confirm;
            this.cancel = cancel;
            // Calling this while the dialog is already open replaces the earlier texts and actions
            // without running them.
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
            confirm = null;
            cancel = null;
        }

        public void Confirm()
        {
            // The action is read before Close sets the field to null, so it can still run
            // afterwards; if it calls ShowDialog, the new dialog stays open because Close has
            // already run.
            Action action = confirm;
            Close();
            action?.Invoke();
        }

        public void Cancel()
        {
            Action action = cancel;
            Close();
            action?.Invoke();
        }

        private void OnGUI()
        {
            if (!IsOpen)
            {
                return;
            }

            GUILayout.Label(Title);
            GUILayout.Label(Subtitle);
            GUILayout.Label(Content);
            if (GUILayout.Button("OK"))
            {
                Confirm();
            }

            if (GUILayout.Button("Cancel"))
            {
                Cancel();
            }
        }
    }
}
