/*
 * Lets scripts raise or lower an objective's score by one. Each method pops an objective id and
 * calls Context.Objectives directly on the calling thread, with no MainThread step; how an unknown
 * id is handled is left to Context.Objectives.
 */
using UnityEngine;
using Zenject;

namespace BraveTia.Machine
{
    public class Objective : Class
    {
        public Objective(VirtualMachine vm, Stack stack, Context.Context context, MainThreadHelper mainThread) : base(vm, stack, context, mainThread)
        {
        }

        [ClassMethod("void", "string objectiveId", "Increase the Objective punctuation by one")]
        public void Increase()
        {
            var objectiveId = Stack.PopString();
            Context.Objectives.Increase(objectiveId);
        }

        [ClassMethod("void", "string objectiveId", "Decrease the Objective punctuation by one")]
        public void Decrease()
        {
            var objectiveId = Stack.PopString();
            Context.Objectives.Decrease(objectiveId);
        }
    }
}
