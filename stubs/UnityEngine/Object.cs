// Stand-in for the Unity engine, not Unity's own code: the object model (GameObject, components,
// component messages) with only the members that src/, example/ and tests/ call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>Components of type T in the loaded scene, in creation order; by default only
        /// those whose object is active in the hierarchy.</summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Component
        {
            var found = new List<T>();
            foreach (GameObject go in Engine.Objects)
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (Component c in go.Components)
                {
                    if (c is T t) found.Add(t);
                }
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.Objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>As the editor does on adding a component: Reset, then Awake and OnEnable when
        /// the object is active in the hierarchy (otherwise on its first activation).</summary>
        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            Components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                behaviour.SendMessage("Reset");
                if (activeInHierarchy) behaviour.Enable();
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in Components)
            {
                if (c is T t) return t;
            }
            return default;
        }

        /// <summary>
        /// Deactivating sends no OnDisable here, unlike Unity, which calls OnDisable on each
        /// enabled script of an object that leaves the active hierarchy.
        /// </summary>
        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (!wasActive && activeInHierarchy) Activate();
        }

        private void Activate()
        {
            foreach (Component c in Components)
            {
                if (c is MonoBehaviour behaviour) behaviour.Enable();
            }
            foreach (Transform child in transform.Children)
            {
                if (child.gameObject.activeSelf) child.gameObject.Activate();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public sealed class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.Children.Remove(this);
                parentTransform = value;
                value?.Children.Add(this);
            }
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool Awoken;
        internal bool Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine);
            Engine.Coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.Stop();
        }

        internal void Enable()
        {
            if (!Awoken)
            {
                Awoken = true;
                SendMessage("Awake");
            }
            SendMessage("OnEnable");
        }

        /// <summary>Calls the parameterless method of that name, of any visibility, if the script has one.</summary>
        internal void SendMessage(string message)
        {
            Type type = GetType();
            if (!Messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                Messages[(type, message)] = method;
            }
            if (method != null) ((Action)method.CreateDelegate(typeof(Action), this))();
        }
    }
}
