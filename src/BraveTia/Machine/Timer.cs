/*
 * Gives scripts waiting, exercise ending and elapsed time. The static startTime is set by the
 * first Timer constructed and kept by every later one, so Timestamp counts from that first
 * construction.
 */
using BraveTia.Utils;
using TellaDor.Services;
using System;
using System.Threading;
using UnityEngine;
using Zenject;

namespace BraveTia.Machine
{
    public class Timer : Class
    {
        [Inject] private ITrainingManagerSceneService tmService;
        [Inject] private TellaDor.Services.Locutions.IGlobalLocutionService locutionService;
        /// <summary>
        /// Static, so it outlives instances; DateTime.MinValue, its default, marks it as unset.
        /// </summary>
        private static DateTime startTime;

        public Timer(VirtualMachine vm, Stack stack, Context.Context context, MainThreadHelper mainThread) : base(vm, stack, context, mainThread)
        {
            if (startTime == DateTime.MinValue)
            {
                startTime = DateTime.Now;
            }
        }

        [ClassMethod("void", "float seconds", "Wait until continue execution")]
        public void WaitSeconds()
        {
            float seconds = Stack.PopNumber();
            ThreadUtils.Sleep(seconds);
        }

        [ClassMethod("void", "", "Closes current exercise")]
        public void FinishExercise()
        {
            MainThread.Execute(() =>
            {
                tmService.EndExercise();
            });
        }

        [ClassMethod("float", "", "Returns float timestamp in milliseconds")]
        public void Timestamp()
        {
            TimeSpan elapsedTime = DateTime.Now.Subtract(startTime);
            // Pushes seconds with their fraction: 2500 ms after startTime gives 2.5.
            Stack.Push(elapsedTime.TotalSeconds);
        }
    }
}
