/*
 * Exposes named free routes to scripts run by the virtual machine. Each method takes its arguments
 * from the shared Stack and passes one call on the route runtime manager through
 * MainThread.Execute. Commands (play, stop, resume, reset) and the setters only hand over that
 * call and push nothing back. Getters hand over a function that returns a value together with a
 * string key, then fetch the result with MainThread.GetValue under that same key, cast it to the
 * type declared in the attribute and push it for the script's next instruction.
 */
using RouteCreator;
using UnityEngine;
using Zenject;

namespace BraveTia.Machine
{
    public class FreeRoute : Class
    {
        /// <summary>
        /// Optional injection: Zenject leaves this field null when the container has no binding for
        /// the manager.
        /// </summary>
        [InjectOptional]
        private FreeRouteRuntimeManager _freeRouteRuntimeManager;

        public FreeRoute(VirtualMachine vm, Stack stack, Context.Context context, MainThreadHelper mainThread) : base(vm, stack, context, mainThread)
        {
        }

        /// <summary>
        /// Command methods such as this one queue the manager call and push nothing, matching the
        /// void return declared in the attribute.
        /// </summary>
        [ClassMethod("void", "string routeName", "Play the free route")]
        public void Play()
        {
            // Popped on the calling thread before queuing, so the lambda captures only the string
            // and never reads the Stack itself.
            var routeName = Stack.PopString();
            MainThread.Execute(() =>
            {
                _freeRouteRuntimeManager.playRoute(routeName);
            });
        }


        [ClassMethod("void", "string routeName", "Stops the free route. Entity freezed")]
        public void Stop()
        {
            var routeName = Stack.PopString();
            MainThread.Execute(() =>
            {
                _freeRouteRuntimeManager.stopRoute(routeName);
            });
        }

        [ClassMethod("void", "string routeName", "Resumes the free route. Freezed entity starts moving once again. If the route was not previously stopped it has no impact")]
        public void Resume()
        {
            var routeName = Stack.PopString();
            MainThread.Execute(() =>
            {
                _freeRouteRuntimeManager.resumeRoute(routeName);
            });
        }

        [ClassMethod("void", "string routeName", "Entity back to the start and set route ready to be played")]
        public void Reset()
        {
            var routeName = Stack.PopString();
            MainThread.Execute(() =>
            {
                _freeRouteRuntimeManager.resetRoute(routeName);
            });
        }

        [ClassMethod("string", "string routeName", "Get the moving character of the free route")]
        private void GetEntity()
        {
            var routeName = Stack.PopString();
            // Key for the result: route "Bus1" gives "Bus1entity". Execute and GetValue must use
            // the same key, and the suffix keeps this getter's value apart from the speed, loop
            // and other keys of the same route.
            var key = routeName + "entity";
            MainThread.Execute(() =>
            {
                return _freeRouteRuntimeManager.getEntity(routeName);
            }, key);
            // Reads the value stored under the key; the cast accepts a string or null and throws
            // InvalidCastException for any other type.
            var result = (string)MainThread.GetValue(key);
            Stack.Push(result);
        }

        [ClassMethod("void", "string routeName, string entity", "Set sn entity to a free route")]
        private void SetEntity()
        {
            // Popped last-first: entity, the final declared argument, is on top of the Stack, with
            // the route name beneath it.
            var entity = Stack.PopString();
            var routeName = Stack.PopString();

            MainThread.Execute(() =>
            {
                _freeRouteRuntimeManager.setEntity(routeName, entity);
            });
        }

        [ClassMethod("bool", "string routeName", "Get if lights are set")]
        private void GetLights()
        {
            // This getter and GetBackwards use the bare route name as the key, with no suffix.
            var routeName = Stack.PopString();
            MainThread.Execute(() =>
            {
                return _freeRouteRuntimeManager.getLights(routeName);
            }, routeName);
            // Unboxing to bool needs a boxed bool; a null result throws NullReferenceException and
            // any other type throws InvalidCastException.
            var lights = (bool)MainThread.GetValue(routeName);
            Stack.Push(lights);
        }

        [ClassMethod("void", "string routeName, bool lights", "Set ligths to the entity's free route")]
        private void SetLights()
        {
            // The flag comes off the Stack first, then the route name.
            var lights = Stack.PopBoolean();
            var routeName = Stack.PopString();

            MainThread.Execute(() =>
            {
                _freeRouteRuntimeManager.setLights(routeName, lights);
            });
        }

        [ClassMethod("bool", "string routeName", "Get if entity is going backwards")]
        private void GetBackwards()
        {
            var routeName = Stack.PopString();
            MainThread.Execute(() =>
            {
                return _freeRouteRuntimeManager.getBackwards(routeName);
            }, routeName);
            var backwards = (bool)MainThread.GetValue(routeName);
            Stack.Push(backwards);
        }

        [ClassMethod("void", "string routeName", "Set free route entity to go backwards")]
        private void SetBackwards()
        {
            // Only the route name is popped; unlike the other setters, no value follows it on the
            // Stack.
            var routeName = Stack.PopString();

            MainThread.Execute(() =>
            {
                _freeRouteRuntimeManager.setBackwards(routeName);
            });
        }

        [ClassMethod("float", "string routeName", "Get entity's initial speed")]
        private void GetInitialSpeed()
        {
            var routeName = Stack.PopString();
            // For route "Bus1" the key is "Bus1initSpeed".
            var key = routeName + "initSpeed";
            MainThread.Execute(() =>
            {
                return _freeRouteRuntimeManager.getInitialSpeed(routeName);
            }, key);
            // Unboxing to float needs exactly a boxed float; a boxed double or int throws
            // InvalidCastException even though its value would convert.
            var initSpeed = (float)MainThread.GetValue(key);
            Stack.Push(initSpeed);
        }

        [ClassMethod("void", "string routeName, float initialSpeed", "Set entity's initial speed")]
        private void SetInitialSpeed()
        {
            // The popped number is passed on unchecked, so zero or negative values reach the
            // manager as given.
            var initialSpeed = Stack.PopNumber();
            var routeName = Stack.PopString();

            MainThread.Execute(() =>
            {
                _freeRouteRuntimeManager.setInitialSpeed(routeName, initialSpeed);
            });
        }

        [ClassMethod("float", "string routeName", "Get entity's maximum speed")]
        private void GetMaxSpeed()
        {
            var routeName = Stack.PopString();
            // For route "Bus1" the key is "Bus1maxSpeed".
            var key = routeName + "maxSpeed";
            MainThread.Execute(() =>
            {
                return _freeRouteRuntimeManager.getMaxSpeed(routeName);
            }, key);
            var maxSpeed = (float)MainThread.GetValue(key);
            Stack.Push(maxSpeed);
        }

        [ClassMethod("void", "string routeName, float maxSpeed", "Set entity's maximum speed")]
        private void SetMaxSpeed()
        {
            // Popped as speed, then route name: the reverse of "string routeName, float maxSpeed".
            var speed = Stack.PopNumber();
            var routeName = Stack.PopString();

            MainThread.Execute(() =>
            {
                _freeRouteRuntimeManager.setMaxSpeed(routeName, speed);
            });
        }

        [ClassMethod("float", "string routeName", "Get entity's current acceleration")]
        private void GetAcceleration()
        {
            var routeName = Stack.PopString();
            // For route "Bus1" the key is "Bus1accel".
            var key = routeName + "accel";
            MainThread.Execute(() =>
            {
                return _freeRouteRuntimeManager.getAcceleration(routeName);
            }, key);
            var accel = (float)MainThread.GetValue(key);
            Stack.Push(accel);
        }

        [ClassMethod("void", "string routeName, float acceleration", "Set entity's current acceleration")]
        private void SetAcceleration()
        {
            var accel = Stack.PopNumber();
            var routeName = Stack.PopString();

            MainThread.Execute(() =>
            {
                _freeRouteRuntimeManager.setAcceleration(routeName, accel);
            });
        }

        [ClassMethod("float", "string routeName", "Get entity's current forced speed")]
        private void GetForcedSpeed()
        {
            var routeName = Stack.PopString();
            // For route "Bus1" the key is "Bus1forcedSpeed".
            var key = routeName + "forcedSpeed";
            MainThread.Execute(() =>
            {
                return _freeRouteRuntimeManager.getForcedSpeed(routeName);
            }, key);
            var forcedSpeed = (float)MainThread.GetValue(key);
            Stack.Push(forcedSpeed);
        }

        [ClassMethod("void", "string routeName, float forcedSpeed", "Set entity's current forced speed")]
        private void SetForcedSpeed()
        {
            var forcedSpeed = Stack.PopNumber();
            var routeName = Stack.PopString();

            MainThread.Execute(() =>
            {
                _freeRouteRuntimeManager.setForcedSpeed(routeName, forcedSpeed);
            });
        }

        [ClassMethod("float", "string routeName", "Get entity's current brake intensity")]
        private void GetBrakeIntensity()
        {
            var routeName = Stack.PopString();
            // For route "Bus1" the key is "Bus1brakeIntensity".
            var key = routeName + "brakeIntensity";
            MainThread.Execute(() =>
            {
                return _freeRouteRuntimeManager.getBrakeIntensity(routeName);
            }, key);
            var brakeIntensity = (float)MainThread.GetValue(key);
            Stack.Push(brakeIntensity);
        }

        [ClassMethod("void", "string routeName, float brakeIntensity", "Set entity's current brake intensity")]
        private void SetBrakeIntensity()
        {
            var brakeIntensity = Stack.PopNumber();
            var routeName = Stack.PopString();

            MainThread.Execute(() =>
            {
                _freeRouteRuntimeManager.setBrakeIntensity(routeName, brakeIntensity);
            });
        }

        [ClassMethod("bool", "string routeName", "Get if free route is running")]
        private void GetEnabled()
        {
            var routeName = Stack.PopString();
            // Suffix "enabled": route "Bus1" is read back from "Bus1enabled".
            var key = routeName + "enabled";
            MainThread.Execute(() =>
            {
                return _freeRouteRuntimeManager.getEnabled(routeName);
            }, key);
            var enabled = (bool)MainThread.GetValue(key);
            Stack.Push(enabled);
        }

        [ClassMethod("void", "string routeName, bool enabled", "Set if free route is running")]
        private void SetEnabled()
        {
            // PopBoolean takes the flag first; it is the last argument and so sits on top, above
            // the route name.
            var enabled = Stack.PopBoolean();
            var routeName = Stack.PopString();

            MainThread.Execute(() =>
            {
                _freeRouteRuntimeManager.setEnabled(routeName, enabled);
            });
        }

        [ClassMethod("bool", "string routeName", "Get if route loops")]
        private void GetLoop()
        {
            var routeName = Stack.PopString();
            // Suffix "loop": route "Bus1" is read back from "Bus1loop".
            var key = routeName + "loop";
            MainThread.Execute(() =>
            {
                return _freeRouteRuntimeManager.getLoop(routeName);
            }, key);
            var loop = (bool)MainThread.GetValue(key);
            Stack.Push(loop);
        }

        [ClassMethod("void", "string routeName, bool loop", "Set if route loops")]
        private void SetLoop()
        {
            // Same last-first order as every two-argument setter here: the loop flag comes off the
            // top, the route name from beneath it.
            var loop = Stack.PopBoolean();
            var routeName = Stack.PopString();

            MainThread.Execute(() =>
            {
                _freeRouteRuntimeManager.setLoop(routeName, loop);
            });
        }
    }
}
