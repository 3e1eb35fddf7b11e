// Stand-in for the Unity engine: Behaviour, MonoBehaviour (coroutines, Invoke), Coroutine, WaitForSeconds.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (this is MonoBehaviour b && b.state == 2 && go.activeInHierarchy && Engine.InScene(go)) Engine.Call(b, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => on && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal int state; // 0 new, 1 wired (scene fields filled), 2 awoken
        internal bool started;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCo(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => Engine.StartCo(this, (IEnumerator)Engine.Call(this, methodName), methodName);
        public void StopCoroutine(string methodName) => Engine.cos.ForEach(c => c.done |= c.owner == this && c.method == methodName);
        public void StopAllCoroutines() => Engine.cos.ForEach(c => c.done |= c.owner == this);
        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Inv { owner = this, method = methodName, due = Time.time + time, rate = repeatRate });
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string method;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal float until;
        internal Coroutine wait;
        internal int frame;
    }
}
