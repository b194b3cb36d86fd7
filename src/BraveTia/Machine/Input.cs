/*
 * Blocks the script until the named input action is pressed. WaitAction clears the pressed flag,
 * subscribes a handler for the action's id and waits on the flag through
 * ThreadUtils.WaitUntilTrue. The handler unsubscribes itself for that id, then sets the flag.
 */
using BraveTia.Utils;
using TellaDor.Services;
using UnityEngine;
using Zenject;

namespace BraveTia.Machine
{
    public class Input : Class
    {
        private bool pressed = false;
        [Inject] private IInputService inputService;

        public Input(VirtualMachine vm, Stack stack, Context.Context context, MainThreadHelper mainThread) : base(vm, stack, context, mainThread)
        {
        }

        [ClassMethod("void", "string action", "Wait until action input is pressed. Possible values: Continue")]
        public void WaitAction()
        {
            // Cleared before subscribing, so a press from an earlier wait does not end this one.
            pressed = false;

            var command = Stack.PopString();
            var actionId = inputService.GetActionId(command);

            inputService.SubscribeButtonPressed(OnButtonPressed, actionId);

            ThreadUtils.WaitUntilTrue(ref pressed, DeltaTime);
        }

        private void OnButtonPressed(InputEventData obj)
        {
            inputService.UnsubscribeButtonPressed(OnButtonPressed, obj.GetActionId());
            pressed = true;
        }

    }
}
