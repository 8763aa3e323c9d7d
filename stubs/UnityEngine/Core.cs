// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// coroutines): only the members the game's scripts call. The frame loop that drives it is in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName = string.Empty;
        internal bool destroyed;

        public string name
        {
            get { return this is Component c && c.gameObject != null ? c.gameObject.name : objectName; }
            set { if (this is Component c && c.gameObject != null) c.gameObject.name = value; else objectName = value; }
        }

        /// <summary>
        /// Only the short type name goes in the parentheses here; Unity writes the full name with
        /// its namespace, as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }

        public static void Destroy(Object obj) { if ((object)obj != null) World.destroyQueue.Add(obj); }
        /// <summary>
        /// The delay is ignored in this stub, so the object joins the same end-of-frame queue as a
        /// plain Destroy; Unity waits t seconds first.
        /// </summary>
        public static void Destroy(Object obj, float t) { Destroy(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects."); return; }
            go.keptOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) { return Cloner.Clone(original, parent, worldPositionStays, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, false, position, rotation); }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in World.objects)
                if (go.activeInHierarchy) { var c = go.GetComponent(typeof(T)); if (c != null) return c as T; }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformField;
        internal bool activeSelfField = true;
        internal bool keptOnLoad;
        /// <summary>
        /// Any string is accepted as a tag here, and CompareTag and the tag searches just compare
        /// strings; Unity raises an error when a tag is not defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transformField = new Transform();
            transformField.gameObject = this;
            this.components.Add(transformField);
            World.objects.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get { return transformField; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfField; } }
        public bool activeInHierarchy
        {
            get { return activeSelfField && !destroyed && (transformField.parent == null || transformField.parent.gameObject.activeInHierarchy); }
        }
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            World.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(transformField)) return transformField;
                var rt = (Transform)Activator.CreateInstance(type, true);
                rt.gameObject = this;
                transformField.MoveInto(rt);
                components[components.IndexOf(transformField)] = rt;
                transformField = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            World.Added(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }

        IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transformField.children.ToList())
                foreach (var g in child.gameObject.SelfAndDescendants(includeInactive)) yield return g;
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var g in SelfAndDescendants(includeInactive)) { var c = g.GetComponent(type); if (c != null) return c; }
            return null;
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        }
        /// <summary>
        /// This walk also looks at inactive objects and destroyed ancestors' components through
        /// GetComponent's filter only, whereas Unity's GetComponentInParent without includeInactive
        /// returns only components on active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transformField; t != null; t = t.parent) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }

        /// <summary>Calls the named method on every MonoBehaviour of this object, as Unity's SendMessage.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // When no behaviour has the method, nothing happens here; Unity's default SendMessage
            // logs an error that the message has no receiver.
            foreach (var mb in GetComponents<MonoBehaviour>()) mb.Message(methodName, value);
        }

        /// <summary>
        /// Only whole names are matched here; Unity's Find also takes a path with '/' and searches
        /// down the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return World.objects.FirstOrDefault(g => !g.destroyed && g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return World.objects.FirstOrDefault(g => !g.destroyed && g.tag == tag && g.activeInHierarchy);
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return World.objects.Where(g => !g.destroyed && g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectField;
        public GameObject gameObject { get { return gameObjectField; } internal set { gameObjectField = value; } }
        public Transform transform { get { return gameObjectField.transform; } }
        public string tag { get { return gameObjectField.tag; } set { gameObjectField.tag = value; } }
        public T GetComponent<T>() { return gameObjectField.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObjectField.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObjectField.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObjectField.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectField.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return gameObjectField.GetComponentInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObjectField.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectField.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObjectField.GetComponentInParent<T>(); }
        public bool CompareTag(string t) { return gameObjectField.tag == t; }
        public void SendMessage(string methodName, object value = null) { gameObjectField.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        bool enabledField = true;
        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (this is MonoBehaviour mb && gameObject != null && gameObject.activeInHierarchy && mb.awoken)
                {
                    if (value) mb.DoEnable(); else mb.DoDisable();
                }
            }
        }
        public bool isActiveAndEnabled { get { return enabledField && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal double waitUntil;
        internal Coroutine waitFor;
        internal bool done;

        /// <summary>Runs the coroutine until its next yield; returns when it waits or ends.</summary>
        internal void Step()
        {
            while (!done)
            {
                var top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator child) { stack.Push(child); continue; }
                if (cur is WaitForSeconds w) waitUntil = World.clock + w.seconds;
                else if (cur is Coroutine c) waitFor = c;
                return;
            }
        }

        internal bool Ready
        {
            get
            {
                if (waitFor != null) { if (!waitFor.done) return false; waitFor = null; }
                return World.clock >= waitUntil - 1e-6;
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableCalled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, root = routine };
            co.stack.Push(routine);
            World.coroutines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in World.coroutines) if (co.owner == (object)this && co.root == routine) co.done = true;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines()
        {
            foreach (var co in World.coroutines) if (co.owner == (object)this) co.done = true;
        }

        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Finds a message method by name as Unity does: private ones too, the most derived declaration first.</summary>
        internal static MethodInfo FindMessage(Type type, string name)
        {
            lock (messageCache)
            {
                if (messageCache.TryGetValue((type, name), out var found)) return found;
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition);
                    if (found != null) break;
                }
                messageCache[(type, name)] = found;
                return found;
            }
        }

        internal bool HasMessage(string name) { return FindMessage(GetType(), name) != null; }

        internal void Message(string name, object arg = null)
        {
            var m = FindMessage(GetType(), name);
            if (m == null) return;
            try
            {
                m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal void DoAwake()
        {
            if (awoken) return;
            awoken = true;
            Message("Awake");
        }
        internal void DoEnable()
        {
            if (enableCalled || destroyed) return;
            enableCalled = true;
            World.pendingStart.Add(this);
            Message("OnEnable");
        }
        internal void DoDisable()
        {
            if (!enableCalled) return;
            enableCalled = false;
            Message("OnDisable");
        }
    }

    /// <summary>Every live object, coroutine and pending destroy of the stand-in world.</summary>
    internal static class World
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static double clock;

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            behaviours.Add(mb);
            if (mb.gameObject.activeInHierarchy)
            {
                mb.DoAwake();
                if (mb.enabled) mb.DoEnable();
            }
        }

        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToList())
                foreach (var g in Subtree(child.gameObject)) yield return g;
        }

        /// <summary>Runs Awake/OnEnable or OnDisable for a subtree whose active-in-hierarchy state may have changed.</summary>
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            var gos = Subtree(go).Where(g => g.activeSelfField).ToList();
            foreach (var g in gos)
            {
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (mb.destroyed || g.activeInHierarchy != now) continue;
                    if (now)
                    {
                        mb.DoAwake();
                        if (mb.enabled && g.activeInHierarchy) mb.DoEnable();
                    }
                    else
                    {
                        if (mb.enabled) mb.DoDisable();
                        foreach (var co in coroutines) if (co.owner == (object)mb) co.done = true;
                    }
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (var c in go.components.ToList()) DestroyComponent(c, active);
                go.transform.DetachFromParent();
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c is MonoBehaviour mb)
            {
                if (active && mb.enabled) mb.DoDisable();
                if (mb.awoken) mb.Message("OnDestroy");
                foreach (var co in coroutines) if (co.owner == (object)mb) co.done = true;
                behaviours.Remove(mb);
                pendingStart.Remove(mb);
            }
            c.destroyed = true;
        }
    }

    /// <summary>Object.Instantiate: copies a hierarchy and points references inside the copy at the copy.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Only a GameObject or a Component can be copied here; Unity can also instantiate
            // other objects, such as a ScriptableObject.
            if (source == null) throw new ArgumentException("Instantiate needs a GameObject or Component");
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(GameObject, GameObject)>();
            var copy = CopyObjects(source, map, pairs);
            copy.name = source.name + "(Clone)";
            foreach (var (from, to) in pairs)
                foreach (var c in from.components)
                {
                    if (c is Transform || c.destroyed) continue;
                    var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                    nc.gameObject = to;
                    map[c] = nc;
                }
            foreach (var (from, to) in pairs)
                foreach (var c in from.components)
                {
                    if (c is Transform || c.destroyed) continue;
                    var nc = (Component)map[c];
                    CopyFields(c, nc, map);
                    to.components.Add(nc);
                    if (nc is MonoBehaviour mb) World.behaviours.Add(mb);
                }
            var t = copy.transform;
            if (parent != null) t.SetParent(parent, worldStays);
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            if (copy.activeInHierarchy) World.ActiveChanged(copy, false);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CopyObjects(GameObject src, Dictionary<Object, Object> map, List<(GameObject, GameObject)> pairs)
        {
            var dst = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            dst.activeSelfField = src.activeSelfField;
            if (src.transform is RectTransform) dst.AddComponent(src.transform.GetType());
            src.transform.CopyLocalTo(dst.transform);
            map[src] = dst;
            map[src.transform] = dst.transform;
            pairs.Add((src, dst));
            foreach (var child in src.transform.children)
            {
                var dc = CopyObjects(child.gameObject, map, pairs);
                dc.transform.AttachTo(dst.transform);
            }
            return dst;
        }

        static bool IsStub(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!IsStub(t) && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object v = f.GetValue(from);
                    if (!IsStub(t) && v != null && !Copyable(f.FieldType)) continue;
                    f.SetValue(to, CopyValue(v, map));
                }
            }
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
        }

        static bool Copyable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Copyable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
            return t.IsSerializable;
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t.IsValueType || v is string) return v;
            if (v is Delegate) return null;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) if (!(e is Delegate)) nl.Add(CopyValue(e, map));
                return nl;
            }
            if (t.IsSerializable)
            {
                var n = Activator.CreateInstance(t, true);
                CopyFields(v, n, map);
                return n;
            }
            return v;
        }
    }
}
