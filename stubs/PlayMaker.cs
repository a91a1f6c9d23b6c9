// Stand-in for PlayMaker, the FSM host that enters these actions: FsmStateAction, Fsm, PlayMakerFSM,
// the Fsm* variable types, the global variables and the attributes the actions carry. A host enters
// an action by setting its Fsm and calling OnEnter; sent events are recorded by name.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public enum ActionCategory { Audio, String }

    public enum UIHint { Variable }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(string category) { }

        public ActionCategoryAttribute(ActionCategory category) { }
    }

    public sealed class UIHintAttribute : Attribute
    {
        public UIHintAttribute(UIHint hint) { }
    }

    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string text) { }
    }

    public class FsmVariable<T>
    {
        public T Value;
    }

    public class FsmString : FsmVariable<string> { }
    public class FsmFloat : FsmVariable<float> { }
    public class FsmInt : FsmVariable<int> { }
    public class FsmBool : FsmVariable<bool> { }
    public class FsmColor : FsmVariable<Color> { }
    public class FsmVector3 : FsmVariable<Vector3> { }
    public class FsmTexture : FsmVariable<Texture> { }
    public class FsmObject : FsmVariable<UnityEngine.Object> { }
    public class FsmGameObject : FsmVariable<GameObject> { }

    public class FsmArray
    {
        public object[] Values = new object[0];
        public int Length => Values.Length;
    }

    public class FsmEvent
    {
        public readonly string Name;

        public FsmEvent(string name) { Name = name; }
    }

    /// <summary>The target object; none means the FSM's owner.</summary>
    public class FsmOwnerDefault
    {
        public FsmGameObject GameObject;
    }

    /// <summary>Named variables, created on first use.</summary>
    public class FsmVariables
    {
        readonly Dictionary<string, object> named = new Dictionary<string, object>();

        public static FsmVariables GlobalVariables { get; internal set; } = new FsmVariables();

        T Get<T>(string name) where T : new()
        {
            if (!named.TryGetValue(name, out object v))
            {
                named[name] = v = new T();
            }
            return (T)v;
        }

        public FsmString GetFsmString(string name) => Get<FsmString>(name);
        public FsmFloat GetFsmFloat(string name) => Get<FsmFloat>(name);
        public FsmBool GetFsmBool(string name) => Get<FsmBool>(name);
        public FsmVector3 GetFsmVector3(string name) => Get<FsmVector3>(name);
        public FsmArray GetFsmArray(string name) => Get<FsmArray>(name);
    }

    public class Fsm
    {
        /// <summary>The names of the events sent, in order.</summary>
        public readonly List<string> Events = new List<string>();

        public Fsm(PlayMakerFSM owner) { Owner = owner; }

        public PlayMakerFSM Owner { get; }

        public void Event(FsmEvent fsmEvent) => Events.Add(fsmEvent?.Name);

        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault) => ownerDefault?.GameObject?.Value ?? Owner.gameObject;
    }

    /// <summary>An action of a state; its coroutines run on the FSM's owner.</summary>
    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; set; }
        public bool Finished { get; private set; }

        public virtual void Reset() { }
        public virtual void OnEnter() { }
        public virtual void OnExit() { }

        public void Finish() => Finished = true;

        public Coroutine StartCoroutine(IEnumerator routine) => Fsm.Owner.StartCoroutine(routine);

        public void StopCoroutine(Coroutine routine) => Fsm.Owner.StopCoroutine(routine);
    }
}

public class PlayMakerFSM : MonoBehaviour
{
    public PlayMakerFSM() { Fsm = new HutongGames.PlayMaker.Fsm(this); }

    public HutongGames.PlayMaker.Fsm Fsm { get; }
    public HutongGames.PlayMaker.FsmVariables FsmVariables { get; } = new HutongGames.PlayMaker.FsmVariables();

    public void SendEvent(string eventName) => Fsm.Events.Add(eventName);
}
