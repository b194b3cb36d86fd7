/*
 * Gives scripts logging and the indications window. Log writes the popped string to the Unity
 * console at once on the calling thread. ShowMessage and HideMessage pass their GUI service calls
 * through MainThread.Execute.
 */
using TellaDor.Services;
using TellaDor.Services.Locutions;
using System;
using UnityEngine;
using Zenject;

namespace BraveTia.Machine
{
    public class Logger : Class
    {
        [Inject] private IGUIService guiService;

        public Logger(VirtualMachine vm, Stack stack, Context.Context context, MainThreadHelper mainThread) : base(vm, stack, context, mainThread)
        {
        }

        [ClassMethod("void", "string message", "Log String to Console")]
        public void Log()
        {
            Debug.Log(Stack.PopString());
        }

        [ClassMethod("void", "string message", "Show message in the indications window")]
        public void ShowMessage()
        {
            // Popped before queuing, so the lambda captures only the string.
            var message = Stack.PopString();
            MainThread.Execute(() =>
            {
                guiService.ShowMessage(message);
            });
        }

        [ClassMethod("void", "", "Hide current message in the indications window")]
        public void HideMessage()
        {
            MainThread.Execute(() =>
            {
                guiService.HideMessage();
            });
        }
    }
}
