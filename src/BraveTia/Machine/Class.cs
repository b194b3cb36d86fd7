using BraveTia.Utils;

namespace BraveTia.Machine
{
    /// <summary>
    /// Base of every script class: the machine makes one instance of each and calls its
    /// [ClassMethod] methods by name; arguments and results go through the machine's stack.
    /// </summary>
    public abstract class Class
    {
        protected Class(VirtualMachine vm, Stack stack, Context.Context context, MainThreadHelper mainThread)
        {
            Stack = stack;
            Context = context;
            MainThread = mainThread;
        }

        protected Stack Stack { get; }

        protected Context.Context Context { get; }

        protected MainThreadHelper MainThread { get; }

        /// <summary>
        /// The length of the main thread's last frame, in seconds.
        /// </summary>
        protected float DeltaTime
        {
            get { return MainThread.DeltaTime; }
        }

        /// <summary>
        /// Blocks the script thread until the main thread has run the work queued before this call.
        /// </summary>
        protected void WaitUntilNextFrame()
        {
            bool done = false;
            MainThread.Execute(() => { done = true; });
            ThreadUtils.WaitUntilTrue(ref done, DeltaTime);
        }
    }
}
