// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent with runtime listeners.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Persistent calls are what the scene wires in the editor: target.method(argument),
    /// invoked before the runtime listeners and carried over by Instantiate.</summary>
    public abstract class UnityEventBase
    {
        internal readonly List<PersistentCall> persistentCalls = new List<PersistentCall>();
        public IReadOnlyList<PersistentCall> PersistentCalls => persistentCalls;

        public void AddPersistentListener(Object target, string methodName, object argument = null) =>
            persistentCalls.Add(new PersistentCall { Target = target, MethodName = methodName, Argument = argument });

        protected void InvokePersistent()
        {
            foreach (var c in persistentCalls.ToArray())
            {
                var m = c.Target.GetType().GetMethods().First(x => x.Name == c.MethodName && x.GetParameters().Length == (c.Argument == null ? 0 : 1));
                m.Invoke(c.Target, c.Argument == null ? null : new[] { System.Convert.ChangeType(c.Argument, m.GetParameters()[0].ParameterType) });
            }
        }
    }

    public class PersistentCall
    {
        public Object Target;
        public string MethodName;
        public object Argument;
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.RemoveAll(l => l == call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { InvokePersistent(); foreach (var l in listeners.ToArray()) l(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.RemoveAll(l => l == call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T0 arg0) { InvokePersistent(); foreach (var l in listeners.ToArray()) l(arg0); }
    }
}
