// Stand-in for Unity's object model (Object, GameObject, Component, Transform, behaviours) and
// for the engine's player loop (Host), which the example and the tests drive frame by frame.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);

        public static GameObject Instantiate(GameObject original) =>
            Instantiate(original, original.transform.position, original.transform.rotation);

        // Clones the whole hierarchy; references to objects inside it are pointed at the clones.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(original, map);
            foreach (MonoBehaviour c in map.Values.OfType<MonoBehaviour>())
                for (System.Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(c, Remap(f.GetValue(c), map));
            clone.transform.localPosition = position;
            clone.transform.localRotation = rotation;
            Host.Wake(clone);
            return clone;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            // The clone keeps the source's name here, while Unity appends "(Clone)" to the name of
            // an instantiated root.
            var clone = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            clone.activeSelf = source.activeSelf;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.components.Skip(1))
            {
                // MemberwiseClone copies every field, private and non-serialized ones too. Unity's
                // Instantiate copies only serialized fields and leaves the others as a fresh
                // instance has them.
                var copy = (Component)c.MemberwiseClone();
                copy.gameObject = clone;
                if (copy is MonoBehaviour b)
                    b.awoken = b.started = false;
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(clone.transform, false);
            return clone;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object clone) ? clone : value;
            if (value is System.Array array)
            {
                var copy = (System.Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)System.Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        /// <summary>
        /// Only a GameObject is accepted: a Component fails the cast, while Unity's Destroy and
        /// DestroyImmediate also remove a single component.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj)
                Host.doomed.Add((GameObject)obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
                ((GameObject)obj).Kill();
        }

        /// <summary>
        /// Does nothing here, and Host.Clear still ends the object. In Unity, the object is kept
        /// when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        static IEnumerable<Component> Live => Host.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToList();

        public static Object FindObjectOfType(System.Type type) => Live.FirstOrDefault(type.IsInstanceOfType);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object[] FindObjectsOfType(System.Type type)
        {
            Component[] found = Live.Where(type.IsInstanceOfType).ToArray();
            var array = System.Array.CreateInstance(type, found.Length);
            System.Array.Copy(found, array, found.Length);
            return (Object[])array;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Host.objects.Add(this);
        }

        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public Transform transform => (Transform)components[0];

        /// <summary>
        /// Only Awake runs here. Unity also calls OnEnable and OnDisable on the object's behaviours
        /// when it is activated or deactivated.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            Host.Wake(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Host.Wake(this);
            return component;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Inactive children are searched too, while Unity's overload without includeInactive skips
        /// them.
        /// </summary>
        public T GetComponentInChildren<T>() where T : class =>
            GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        /// <summary>
        /// A tag that is not defined gives an empty array here, while Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        internal void Kill()
        {
            transform.SetParent(null, false);
            MarkDestroyed();
        }

        internal void MarkDestroyed()
        {
            destroyed = true;
            components.ForEach(c => c.destroyed = true);
            Host.objects.Remove(this);
            foreach (Transform child in transform.children)
                child.gameObject.MarkDestroyed();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>
        /// Starts the coroutine even on an inactive object, while Unity refuses and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Host.Run(this, routine);
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition);
            set => localPosition = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 lossyScale => parentTransform is null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = Quaternion.Inverse(rotation) * (point - position);
            Vector3 s = lossyScale;
            return new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
        }

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);

        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float wakeTime;
        internal int frame;
    }

    // Not Unity API: the engine's side of a frame, and the mouse the player moves.
    public static class Host
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<GameObject> doomed = new List<GameObject>();
        static List<Coroutine> routines = new List<Coroutine>();
        static float time;
        static int frame;
        static GameObject pressed;

        public static void SetMouse(Vector3 position, bool held)
        {
            Input.mousePosition = position;
            Input.held = held;
        }

        public static void Frame()
        {
            frame++;
            Input.down = Input.held && !Input.wasHeld;
            Input.up = !Input.held && Input.wasHeld;
            Input.wasHeld = Input.held;
            if (Input.down)
            {
                pressed = Physics2D.Raycast(Input.mousePosition, Vector2.zero).collider?.gameObject;
                Send(pressed, "OnMouseDown");
            }
            else if (Input.held)
                Send(pressed, "OnMouseDrag");
            if (Input.up)
                Send(pressed, "OnMouseUp");

            List<MonoBehaviour> behaviours = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => b && b.enabled && b.gameObject.activeInHierarchy))
                Call(b, "Update");
            foreach (Coroutine c in routines.ToList())
                if (c.frame < frame && time >= c.wakeTime)
                    Step(c);

            doomed.ForEach(g => g.Kill());
            doomed.Clear();
            time += 1 / 60f;
        }

        // Ends every object of the current world, as a new scene load does.
        public static void Clear()
        {
            objects.ToList().ForEach(g => g.MarkDestroyed());
            routines.Clear();
            doomed.Clear();
            pressed = null;
            SetMouse(Vector3.zero, false);
            Input.wasHeld = false;
        }

        internal static void Wake(GameObject root)
        {
            if (!root.activeInHierarchy)
                return;
            foreach (MonoBehaviour b in root.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            foreach (Transform child in root.transform.children.ToList())
                Wake(child.gameObject);
        }

        internal static Coroutine Run(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            routines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more = false;
            try
            {
                // A coroutine here stops only when its owner is destroyed. Unity also stops it
                // when the owner's GameObject is deactivated.
                more = c.owner && c.routine.MoveNext();
            }
            catch (System.Exception e)
            {
                Debug.Log(e);
            }
            if (!more)
            {
                routines.Remove(c);
                return;
            }
            // Every yielded value except WaitForSeconds resumes next frame, so yielding another
            // coroutine does not wait for that coroutine to finish as it does in Unity.
            c.wakeTime = c.routine.Current is WaitForSeconds w ? time + w.seconds : 0;
            c.frame = frame;
        }

        static void Send(GameObject target, string message)
        {
            if (target)
                target.components.OfType<MonoBehaviour>().ToList().ForEach(b => Call(b, message));
        }

        static void Call(MonoBehaviour b, string method)
        {
            try
            {
                b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }
    }
}
