// Stand-in for PlayMaker (PlayMakerFSM, HutongGames.PlayMaker.Fsm and its variables): an FSM keeps named variables and records the events it receives; the graphs themselves are scene data and do not run.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using HutongGames.PlayMaker;

public class PlayMakerFSM : MonoBehaviour
{
    [SerializeField] Fsm fsm = new Fsm();

    public Fsm Fsm { get { return fsm ?? (fsm = new Fsm()); } }
    public string FsmName { get { return Fsm.Name; } set { Fsm.Name = value; } }
}

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// Variables are kept in lists (copied by Instantiate); GetFsmXxx(name) returns the variable with that
    /// name, creating it on first use, so a value set through it persists. Event(name) only appends the name
    /// to ReceivedEvents (not copied by Instantiate), in order, for the host to read and act on.
    /// </summary>
    [Serializable]
    public class Fsm
    {
        [SerializeField] string name = "FSM";
        public List<FsmFloat> floatVariables = new List<FsmFloat>();
        public List<FsmBool> boolVariables = new List<FsmBool>();
        public List<FsmGameObject> gameObjectVariables = new List<FsmGameObject>();
        public List<FsmVector2> vector2Variables = new List<FsmVector2>();
        public List<FsmVector3> vector3Variables = new List<FsmVector3>();
        public List<FsmColor> colorVariables = new List<FsmColor>();
        [NonSerialized] List<string> receivedEvents = new List<string>();

        public string Name { get { return name; } set { name = value; } }
        public List<string> ReceivedEvents { get { return receivedEvents ?? (receivedEvents = new List<string>()); } }

        public void Event(string eventName) { ReceivedEvents.Add(eventName); }

        static T Get<T>(ref List<T> list, string varName) where T : NamedVariable, new()
        {
            if (list == null) list = new List<T>();
            foreach (var v in list) if (v.Name == varName) return v;
            var created = new T { Name = varName };
            list.Add(created);
            return created;
        }

        public FsmFloat GetFsmFloat(string varName) { return Get(ref floatVariables, varName); }
        public FsmBool GetFsmBool(string varName) { return Get(ref boolVariables, varName); }
        public FsmGameObject GetFsmGameObject(string varName) { return Get(ref gameObjectVariables, varName); }
        public FsmVector2 GetFsmVector2(string varName) { return Get(ref vector2Variables, varName); }
        public FsmVector3 GetFsmVector3(string varName) { return Get(ref vector3Variables, varName); }
        public FsmColor GetFsmColor(string varName) { return Get(ref colorVariables, varName); }
    }

    [Serializable]
    public abstract class NamedVariable
    {
        [SerializeField] string name;
        public string Name { get { return name; } set { name = value; } }
    }

    [Serializable] public class FsmFloat : NamedVariable { [SerializeField] float value; public float Value { get { return value; } set { this.value = value; } } }
    [Serializable] public class FsmBool : NamedVariable { [SerializeField] bool value; public bool Value { get { return value; } set { this.value = value; } } }
    [Serializable] public class FsmGameObject : NamedVariable { [SerializeField] GameObject value; public GameObject Value { get { return value; } set { this.value = value; } } }
    [Serializable] public class FsmVector2 : NamedVariable { [SerializeField] Vector2 value; public Vector2 Value { get { return value; } set { this.value = value; } } }
    [Serializable] public class FsmVector3 : NamedVariable { [SerializeField] Vector3 value; public Vector3 Value { get { return value; } set { this.value = value; } } }
    [Serializable] public class FsmColor : NamedVariable { [SerializeField] Color value; public Color Value { get { return value; } set { this.value = value; } } }
}

namespace HutongGames.PlayMaker.Actions
{
    // In PlayMaker an FSM action stores the last pointer event here; in the stand-in the host sets it.
    public class GetLastPointerDataInfo
    {
        public static PointerEventData lastPointeEventData;
    }
}
