// Stand-in for SickDev's CommandSystem (SickDev.CommandSystem): commands built from delegates, named after their method, with a readable signature.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace SickDev.CommandSystem
{
    public abstract class Command
    {
        private readonly Delegate method;

        protected Command(Delegate method)
        {
            this.method = method;
            name = method.Method.Name;
            parameters = method.Method.GetParameters();
            signature = new Signature(this);
        }

        public string name { get; }

        public Signature signature { get; }

        internal ParameterInfo[] parameters { get; }

        internal void Execute(object[] args)
        {
            try
            {
                method.DynamicInvoke(args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    public class Signature
    {
        private readonly string text;

        internal Signature(Command command)
        {
            text = command.name + "(" + string.Join(", ", command.parameters.Select(p => p.ParameterType.Name + " " + p.Name)) + ")";
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class ActionCommand : Command
    {
        public ActionCommand(Action method) : base(method)
        {
        }
    }

    public class ActionCommand<T1> : Command
    {
        public ActionCommand(Action<T1> method) : base(method)
        {
        }
    }

    public class ActionCommand<T1, T2> : Command
    {
        public ActionCommand(Action<T1, T2> method) : base(method)
        {
        }
    }
}
