using System.Threading;

namespace BraveTia.Utils
{
    /// <summary>
    /// Blocking waits for the script thread.
    /// </summary>
    public static class ThreadUtils
    {
        public static void Sleep(float seconds)
        {
            Thread.Sleep((int)(seconds * 1000f));
        }

        /// <summary>
        /// Polls the flag every interval (seconds) until another thread sets it.
        /// </summary>
        public static void WaitUntilTrue(ref bool flag, float interval)
        {
            while (!Volatile.Read(ref flag))
            {
                Sleep(interval);
            }
        }
    }
}
