// Stand-in for UnityEngine.Animator and Animation. There are no clips: each holds a table, filled by the prefab data,
// of the animation events that a trigger, a bool turned on or a played state sends to the object's scripts after a delay.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // One row of the table: when `name` starts, `function` is sent `time` seconds later (game time, times the speed)
    // to every script of the object that declares it, with the parameter that matches its first argument's type.
    [Serializable]
    public class AnimatorEvent
    {
        public string name;
        public string function;
        public float floatParameter;
        public int intParameter;
        public string stringParameter;
        public float time = 0.1f;
    }

    public struct AnimatorStateInfo
    {
        readonly string state;

        internal AnimatorStateInfo(string state) { this.state = state; }

        public bool IsName(string name) => name == state;
    }

    public class Animator : Behaviour
    {
        const float StateLength = 0.5f; // a state lasts as long as its last event, and at least this

        public List<AnimatorEvent> events = new List<AnimatorEvent>();
        public float speed = 1;
        public bool applyRootMotion;

        readonly Dictionary<string, float> parameters = new Dictionary<string, float>(); // floats, ints, bools as 1/0
        readonly EventQueue queue = new EventQueue();
        string state;
        float stateLeft;

        public void SetTrigger(string name) => Begin(name);

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            parameters[name] = value ? 1 : 0;
            if (value && !was) Begin(name);
        }

        public bool GetBool(string name) => GetFloat(name) != 0;
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) => parameters.TryGetValue(name, out float v) ? v : 0;
        public void SetInteger(string name, int value) { parameters[name] = value; }

        public void Rebind()
        {
            parameters.Clear();
            queue.Clear();
            state = null;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);

        void Begin(string name)
        {
            state = name;
            stateLeft = Math.Max(StateLength, queue.Add(events, name));
        }

        void Update()
        {
            float dt = Time.deltaTime * speed;
            if ((stateLeft -= dt) <= 0) state = null;
            queue.Run(this, dt);
        }
    }

    public class Animation : Behaviour
    {
        public List<AnimatorEvent> events = new List<AnimatorEvent>();

        readonly EventQueue queue = new EventQueue();

        public bool Play(string animation)
        {
            queue.Add(events, animation);
            return true;
        }

        void Update() => queue.Run(this, Time.deltaTime);
    }

    // The events started and not yet sent, on the owner's own clock.
    class EventQueue
    {
        readonly List<(float at, AnimatorEvent e)> pending = new List<(float, AnimatorEvent)>();
        float clock;

        // Queues the rows of `name`; returns the latest delay.
        public float Add(List<AnimatorEvent> table, string name)
        {
            float last = 0;
            foreach (AnimatorEvent e in table.Where(e => e.name == name))
            {
                pending.Add((clock + e.time, e));
                last = Math.Max(last, e.time);
            }
            return last;
        }

        public void Clear() { pending.Clear(); }

        public void Run(Component owner, float dt)
        {
            clock += dt;
            var due = pending.Where(p => p.at <= clock).ToList();
            pending.RemoveAll(p => p.at <= clock);
            foreach (var p in due) Send(owner, p.e);
        }

        static void Send(Component owner, AnimatorEvent e)
        {
            const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            bool heard = false;
            foreach (MonoBehaviour script in owner.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = null;
                for (Type t = script.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(Declared).FirstOrDefault(x => x.Name == e.function);
                if (m == null) continue;
                heard = true;
                object[] args = m.GetParameters().Select((p, i) => i == 0 ? Argument(p.ParameterType, e) : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
                try { m.Invoke(script, args); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            }
            if (!heard) Debug.LogError($"'{owner.name}' AnimationEvent '{e.function}' has no receiver!");
        }

        static object Argument(Type type, AnimatorEvent e) =>
            type == typeof(float) ? (object)e.floatParameter : type == typeof(int) ? (object)e.intParameter : type == typeof(string) ? e.stringParameter : null;
    }
}
