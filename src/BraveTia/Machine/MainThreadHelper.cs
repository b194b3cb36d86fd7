using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace BraveTia.Machine
{
    /// <summary>
    /// Runs work queued by the script thread on the main thread, in the next frame's Update.
    /// </summary>
    public class MainThreadHelper : MonoBehaviour
    {
        private readonly ConcurrentQueue<Action> actions = new ConcurrentQueue<Action>();
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private float deltaTime;

        /// <summary>
        /// The length of the last frame, readable from the script thread.
        /// </summary>
        public float DeltaTime
        {
            get { return Volatile.Read(ref deltaTime); }
        }

        private void Awake()
        {
            Volatile.Write(ref deltaTime, Time.deltaTime);
        }

        private void Update()
        {
            Volatile.Write(ref deltaTime, Time.deltaTime);
            // Only the work queued before this frame runs now; work queued by it waits a frame.
            int count = actions.Count;
            for (int i = 0; i < count && actions.TryDequeue(out Action action); i++)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogError("Script main-thread work failed: " + e);
                }
            }
        }

        public void Execute(Action action)
        {
            actions.Enqueue(action);
        }

        /// <summary>
        /// Queues the function and keeps its result (or its failure) under the key for GetValue.
        /// </summary>
        public void Execute(Func<object> func, string key)
        {
            lock (values)
            {
                values.Remove(key);
            }
            actions.Enqueue(() =>
            {
                object result;
                try
                {
                    result = func();
                }
                catch (Exception e)
                {
                    result = e;
                }
                lock (values)
                {
                    values[key] = result;
                    Monitor.PulseAll(values);
                }
            });
        }

        /// <summary>
        /// Waits for the result kept under the key and takes it; a failed function throws here.
        /// </summary>
        public object GetValue(string key)
        {
            object result;
            lock (values)
            {
                while (!values.TryGetValue(key, out result))
                {
                    Monitor.Wait(values);
                }
                values.Remove(key);
            }
            if (result is Exception e)
            {
                throw new InvalidOperationException("Main-thread work for '" + key + "' failed", e);
            }
            return result;
        }
    }
}
