// A stand-in for the Unity engine: objects, components and behaviours. Every object is a UI object,
// so its transform is a RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        // Copies the object with its components and their serialized fields; references to the
        // original's own components point at the copy's. The copy joins the scene and wakes.
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject copy = new GameObject(source.name);
            copy.SetActive(source.activeSelf);
            var map = new Dictionary<object, object> { { source, copy }, { source.transform, copy.transform } };
            foreach (Component c in source.components.Skip(1))
            {
                map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType()));
            }
            foreach (Component c in source.components)
            {
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                        object value = f.GetValue(c);
                        f.SetValue(map[c], value != null && map.ContainsKey(value) ? map[value] : value);
                    }
                }
            }
            if (copy.activeInHierarchy) foreach (MonoBehaviour b in copy.GetComponents<MonoBehaviour>()) b.Wake();
            return (T)map[original];
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        // The first component of that type on an active object of the current scene.
        public static Object FindObjectOfType(Type type)
        {
            return Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).FirstOrDefault(type.IsInstanceOfType);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public Transform transform { get { return (Transform)components[0]; } }

        // An object outside the scene (a prefab or template) is made with inScene false.
        public GameObject(string name, bool inScene = true)
        {
            this.name = name;
            Attach(new RectTransform());
            if (inScene) Engine.Objects.Add(this);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Attach(new T());
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }

        // What the component puts on the screen, for the host's text screen; null for nothing.
        public virtual string Shows() { return null; }
    }

    public class Transform : Component
    {
        [SerializeField] Vector3 local;
        [SerializeField] Transform parentTransform;

        public Transform parent { get { return parentTransform; } }
        public Vector3 localPosition { get { return local; } set { local = value; } }
        public Vector3 position
        {
            get { return parent == null ? local : parent.position + local; }
            set { local = parent == null ? value : value - parent.position; }
        }

        // worldPositionStays false keeps the local position, true the world position.
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            parentTransform = newParent;
            if (worldPositionStays) position = world;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        // True when the point lies in the box of sizeDelta around the position.
        public bool Contains(Vector2 point)
        {
            Vector2 d = point - (Vector2)position;
            return Math.Abs(d.x) <= sizeDelta.x / 2 && Math.Abs(d.y) <= sizeDelta.y / 2;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        readonly List<(IEnumerator routine, int frame, double until)> routines = new List<(IEnumerator, int, double)>();
        int stops;
        bool awoken;
        bool started;

        // Runs to the first yield at once; null resumes next frame, WaitForSeconds after that
        // much scaled time.
        public void StartCoroutine(IEnumerator routine)
        {
            int before = stops;
            if (routine.MoveNext() && before == stops)
            {
                routines.Add((routine, Engine.frame, Engine.clock + (routine.Current is WaitForSeconds w ? w.seconds : 0)));
            }
        }

        public void StopAllCoroutines()
        {
            routines.Clear();
            stops++;
        }

        internal void Wake()
        {
            if (awoken) return;
            awoken = true;
            Call("Awake");
        }

        internal void Tick()
        {
            Wake();
            if (!started)
            {
                started = true;
                Call("Start");
            }
            Call("Update");
        }

        internal void StepCoroutines()
        {
            foreach (var r in routines.ToArray())
            {
                if (Engine.frame > r.frame && Engine.clock >= r.until && routines.Remove(r)) StartCoroutine(r.routine);
            }
        }

        void Call(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }
}
