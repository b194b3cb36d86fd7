/*
 * Runs a flat instruction list, as the syntax nodes compile it, on a background script thread. The
 * constructor makes one instance of each concrete Class subtype, injects it through the container
 * and indexes it by type name; every instance gets this machine, the shared stack, the context and
 * the main-thread helper. Run resets the error, stack and locals, then starts Execute, which reads
 * each instruction id with its inline operands and dispatches pushes, class-method calls and
 * variable operations. Any exception ends the run and is kept in Error.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using BraveTia.Common;
using UnityEngine;
using Zenject;

namespace BraveTia.Machine
{
    /// <summary>
    /// Runs a compiled instruction list on its own script thread. It holds one injected instance of
    /// each <see cref="Class"/>, the stack they share, the script context and the variables.
    /// </summary>
    public class VirtualMachine
    {
        /// <summary>
        /// Push and Read put values here and Set takes them off; the Class instances work on this
        /// same stack.
        /// </summary>
        private readonly Stack stack = new Stack();
        private readonly Context.Context context = new Context.Context();
        /// <summary>
        /// Keyed by the type's simple name, so a later type with the same Name replaces an earlier
        /// one.
        /// </summary>
        private readonly Dictionary<string, Class> classes = new Dictionary<string, Class>();
        /// <summary>
        /// Run never clears these, so globals keep their values from one run to the next.
        /// </summary>
        private readonly Dictionary<string, object> globals = new Dictionary<string, object>();
        private Dictionary<string, object> locals = new Dictionary<string, object>();
        private Thread thread;

        public VirtualMachine(DiContainer container, MainThreadHelper mainThread)
        {
            // Only the assembly that declares Class is scanned; each subclass needs a constructor
            // taking these four arguments or Activator throws.
            foreach (var type in typeof(Class).Assembly.GetTypes())
            {
                if (type.IsAbstract || !type.IsSubclassOf(typeof(Class)))
                {
                    continue;
                }
                var instance = (Class)Activator.CreateInstance(type, this, stack, context, mainThread);
                try
                {
                    container.Inject(instance);
                }
                catch
                {
                    // A class left without its services must not live on (Infractions' finalizer
                    // uses its service).
                    GC.SuppressFinalize(instance);
                    // Rethrowing ends the constructor, so no machine is built with a class left
                    // uninjected.
                    throw;
                }
                classes[type.Name] = instance;
            }
        }

        public Context.Context Context
        {
            get { return context; }
        }

        public bool IsRunning
        {
            // False before the first Run and once the thread ends, whether it finished or failed.
            get { return thread != null && thread.IsAlive; }
        }

        /// <summary>
        /// The error that ended the last run, or null.
        /// </summary>
        public Exception Error { get; private set; }

        /// <summary>
        /// Starts the list on a new script thread; the script's own variables start empty.
        /// </summary>
        public void Run(List<object> instructions)
        {
            if (IsRunning)
            {
                throw new InvalidOperationException("A script is already running");
            }
            Error = null;
            stack.Clear();
            // Locals from the last run are dropped; globals are kept.
            locals = new Dictionary<string, object>();
            // A background thread does not keep the process alive.
            thread = new Thread(() => Execute(instructions)) { IsBackground = true, Name = "Script" };
            thread.Start();
        }

        private void Execute(List<object> instructions)
        {
            try
            {
                // Operands sit inline after their id and each case moves i past them. Example:
                // [Push, 5, Variable, Set, "x"]: i=0 pushes 5 and leaves i at 1; at i=2 Set and
                // "x" are read from 3 and 4, and 5 is popped into x.
                for (int i = 0; i < instructions.Count; i++)
                {
                    switch ((InstructionId)instructions[i])
                    {
                        case InstructionId.Push:
                            stack.Push(instructions[++i]);
                            break;
                        case InstructionId.Call:
                            Call((string)instructions[++i]);
                            break;
                        case InstructionId.Variable:
                            var operation = (VariableOperationId)instructions[++i];
                            Variable(operation, (string)instructions[++i]);
                            break;
                        default:
                            throw new InvalidOperationException("Unknown instruction " + instructions[i]);
                    }
                }
            }
            catch (Exception e)
            {
                // Reflection wraps a called method's exception in TargetInvocationException;
                // unwrapping keeps the script's own error.
                Error = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Debug.LogError("Script stopped: " + Error.Message);
            }
        }

        /// <summary>
        /// Calls "Class.Method", a method marked [ClassMethod], public or not.
        /// </summary>
        private void Call(string name)
        {
            int dot = name.IndexOf('.');
            MethodInfo method = null;
            // dot > 0 rejects names without a dot or starting with one, leaving method null.
            if (dot > 0 && classes.TryGetValue(name.Substring(0, dot), out Class instance))
            {
                method = instance.GetType().GetMethod(name.Substring(dot + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            if (method == null || method.GetCustomAttribute<ClassMethodAttribute>() == null)
            {
                throw new MissingMethodException("No class method " + name);
            }
            // No arguments are passed; a class method takes its inputs from the stack.
            method.Invoke(classes[name.Substring(0, dot)], null);
        }

        private void Variable(VariableOperationId operation, string name)
        {
            switch (operation)
            {
                case VariableOperationId.Declaration:
                    // Redeclaring a local resets it to null.
                    locals[name] = null;
                    break;
                case VariableOperationId.GlobalDeclaration:
                    // TryAdd keeps an existing global's value on redeclaration.
                    globals.TryAdd(name, null);
                    break;
                case VariableOperationId.Set:
                    ScopeOf(name)[name] = stack.Pop();
                    break;
                case VariableOperationId.Read:
                    stack.Push(ScopeOf(name)[name]);
                    break;
            }
        }

        /// <summary>
        /// A local hides a global of the same name.
        /// </summary>
        private Dictionary<string, object> ScopeOf(string name)
        {
            if (locals.ContainsKey(name))
            {
                return locals;
            }
            if (globals.ContainsKey(name))
            {
                return globals;
            }
            throw new KeyNotFoundException("Variable '" + name + "' is not declared");
        }
    }
}
