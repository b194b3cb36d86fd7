/*
 * Lets scripts enable or disable a trigger by name. The smart object is looked up in Context and
 * its parent object is activated or deactivated on the main thread, after which the script waits
 * for the next frame.
 */
using UnityEngine;

namespace BraveTia.Machine
{
    public class Trigger : Class
    {
        public Trigger(VirtualMachine vm, Stack stack, Context.Context context, MainThreadHelper mainThread) : base(vm, stack, context, mainThread)
        {
        }

        [ClassMethod("void", "string triggerName, bool enable", "Set Trigger to enable Status")]
        public void Enable()
        {
            var status = Stack.PopBoolean();
            var triggerName = Stack.PopString();
            MainThread.Execute(() =>
            {
                SetEnabled(triggerName, status);
            });
            // Enable returns only after WaitUntilNextFrame, once the queued change has had a
            // frame.
            WaitUntilNextFrame();
        }

        private void SetEnabled(string triggerName, bool status)
        {
            var smartObject = this.Context.GetSmartObject(triggerName);
            var parent = smartObject.ParentObject;
            // A smart object with no parent is left unchanged.
            if (parent != null)
            {
                parent.SetActive(status);
            }
        }
    }
}
