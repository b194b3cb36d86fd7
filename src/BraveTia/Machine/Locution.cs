/*
 * Plays locutions by id for scripts. The current locution is stopped, then the message with the
 * same id is shown and its speech started through MainThread.Execute. With wait set, the script
 * thread blocks until the service raises OnSpeaked. PlayOneShot checks Context.Locutions so an id
 * plays once until Restart clears that record. OnSpeaked hides the message, detaches itself and
 * sets the played flag.
 */
using TellaDor.Services;
using TellaDor.Services.Locutions;
using UnityEngine;
using Zenject;

namespace BraveTia.Machine
{
    public class Locution : Class
    {
        [Inject]
        private IGlobalLocutionService locutionService;
        [Inject]
        private IGUIService guiService;

        private bool played;

        public Locution(VirtualMachine vm, Stack stack, Context.Context context, MainThreadHelper mainThread) : base(vm, stack, context, mainThread)
        {
        }

        [ClassMethod("void", "string locutionToPlay, bool wait", "Play the selected locution. If there's any locution playing, it will stop.")]
        public void Play()
        {
            var wait = Stack.PopBoolean();
            var id = Stack.PopString();
            PlayLocution(id, wait);
        }

        [ClassMethod("void", "string locutionToPlay, bool wait", "Play the selected locution just once. To play it again you have to do a Locution.Restart(). If there's any locution playing, it will stop.")]
        public void PlayOneShot()
        {
            var wait = Stack.PopBoolean();
            var id = Stack.PopString();

            // The id is marked played before playback, so even an empty id, which PlayLocution
            // ignores, counts as played.
            if (Context.Locutions.AlreadyPlayed(id))
            {
                return;
            }

            Context.Locutions.SetPlayed(id);
            PlayLocution(id, wait);
        }

        [ClassMethod("void", "", "Allow to play again any locution")]
        public void Restart()
        {
            Context.Locutions.Clear();
        }

        [ClassMethod("void", "", "Stop the locution being played, if any")]
        public void Stop()
        {
            MainThread.Execute(locutionService.Stop);
        }

        private void PlayLocution(string id, bool wait)
        {
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            MainThread.Execute(locutionService.Stop);
            // The Stop call is queued first, then a 0.1 second pause passes before the new play is
            // set up.
            BraveTia.Utils.ThreadUtils.Sleep(0.1f);

            // Reset before each play so that the end of a previous locution cannot release this
            // wait.
            played = false;
            // The handler is attached before the play is queued, so its finish is never missed, and
            // even when not waiting, so the message is still hidden when speech ends.
            locutionService.OnSpeaked += OnSpeaked;
            MainThread.Execute(() =>
            {
                PlayAndShowMessage(id);
            });

            if (!wait)
            {
                return;
            }

            Utils.ThreadUtils.WaitUntilTrue(ref played, DeltaTime);
        }

        private void PlayAndShowMessage(string id)
        {
            guiService.ShowMessage(id);
            locutionService.Speak(id);
        }

        private void OnSpeaked()
        {
            MainThread.Execute(guiService.HideMessage);
            locutionService.OnSpeaked -= OnSpeaked;
            played = true;
        }
    }
}
