/*
 * Lets scripts show and hide special screens (video, gif, results, or any screen named by a
 * SpecialScreenID string) at a given position and size. Each request goes to the injected
 * special-screen service through MainThread.Execute. Arguments are popped last-first into locals
 * before queuing. Result rows collect in this instance's rows field through AddResult. ShowResults
 * passes that field to the results screen, and HideResults clears it before hiding.
 */
using TellaDor.Services;
using UnityEngine;
using Zenject;

namespace BraveTia.Machine
{
    public class HelpScreens : Class
    {
        [Inject] private ISpecialScreenService specialScreen;
        /// <summary>
        /// Created in the constructor, one per instance; it is filled on the script side and handed
        /// over only by ShowResults.
        /// </summary>
        private ResultsRows rows;

        public HelpScreens(VirtualMachine vm, Stack stack, Context.Context context, MainThreadHelper mainThread) : base(vm, stack, context, mainThread)
        {
            rows = new ResultsRows();
        }

        [ClassMethod("void", "string name, number xPos, number yPos, number width, number height", "Play the exercise's video.")]
        public void PlayVideo()
        {
            var height = Stack.PopNumber();
            var width = Stack.PopNumber();
            var yPos = Stack.PopNumber();
            var xPos = Stack.PopNumber();
            var name = Stack.PopString();

            MainThread.Execute(() =>
            {
                // Extra screen arguments travel as an object array; for a video that array holds
                // just the name.
                specialScreen.ShowScreen(SpecialScreenID.Video, xPos, yPos, width, height, new object[] { name });
            });
        }

        [ClassMethod("void", "", "Hide the Video")]
        public void StopVideo()
        {
            MainThread.Execute(() =>
            {
                specialScreen.HideScreen(SpecialScreenID.Video);
            });
        }

        [ClassMethod("void", "string name, number xPos, number yPos, number width, number height, int framesPerSecond, int seconds", "Play the exercise's gif.")]
        public void PlayGif()
        {
            var seconds = Stack.PopNumber();
            var framesPerSecond = Stack.PopNumber();
            var height = Stack.PopNumber();
            var width = Stack.PopNumber();
            var yPos = Stack.PopNumber();
            var xPos = Stack.PopNumber();
            var name = Stack.PopString();

            MainThread.Execute(() =>
            {
                // framesPerSecond and seconds are popped as numbers although declared int, and
                // follow the name in the array in that order.
                specialScreen.ShowScreen(SpecialScreenID.Gif, xPos, yPos, width, height, new object[] { name, framesPerSecond, seconds });
            });
        }

        [ClassMethod("void", "", "Hide the Gif")]
        public void StopGif()
        {
            MainThread.Execute(() =>
            {
                specialScreen.HideScreen(SpecialScreenID.Gif);
            });
        }

        [ClassMethod("void", "string screen, number xPos, number yPos, number width, number height", "Shows the selected screen")]
        public void Show()
        {
            var height = Stack.PopNumber();
            var width = Stack.PopNumber();
            var yPos = Stack.PopNumber();
            var xPos = Stack.PopNumber();
            // The screen name is parsed here, before queuing, into a SpecialScreenID; unlike the
            // fixed-screen methods, no extra object array is passed.
            var screen = EnumUtils.ParseValue<SpecialScreenID>(Stack.PopString());

            MainThread.Execute(() =>
            {
                specialScreen.ShowScreen(screen, xPos, yPos, width, height);
            });
        }

        [ClassMethod("void", "number xPos, number yPos, number width, number height", "Show the Results Window")]
        public void ShowResults()
        {
            var height = Stack.PopNumber();
            var width = Stack.PopNumber();
            var yPos = Stack.PopNumber();
            var xPos = Stack.PopNumber();

            MainThread.Execute(() =>
            {
                specialScreen.ShowScreen(SpecialScreenID.Results, xPos, yPos, width, height, new object[] { rows });
            });
        }

        [ClassMethod("void", "string screen", "Hide the selected screen")]
        public void Hide()
        {
            var screen = EnumUtils.ParseValue<SpecialScreenID>(Stack.PopString());

            MainThread.Execute(() =>
            {
                specialScreen.HideScreen(screen);
            });
        }

        [ClassMethod("void", "string row name, string value", "Add a row to the results window")]
        public void AddResult()
        {
            var value = Stack.PopString();
            var name = Stack.PopString();
            // Nothing is sent to a screen here; the row is only added to the collection that
            // ShowResults passes on.
            rows.AddRow(name, value);
        }

        [ClassMethod("void", "", "Hide the Results Window")]
        public void HideResults()
        {
            // Cleared before the hide is queued, so rows added afterwards start a new list for the
            // next ShowResults.
            rows.Clear();
            MainThread.Execute(() =>
            {
                specialScreen.HideScreen(SpecialScreenID.Results);
            });
        }
    }
}
