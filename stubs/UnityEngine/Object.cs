// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour): a plain replacement so that the game's scripts run outside Unity.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string _name = "";
        internal bool Destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        public static Object Instantiate(Object original)
        {
            return Host.Instantiate((GameObject)original);
        }

        /// <summary>Acts at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            Host.Destroy((GameObject)obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).Kept = true;
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.Destroyed;
        }

        /// <summary>A destroyed object compares equal to null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool Kept;
        internal bool Active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Components.Add(transform);
            Host.All.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";

        public bool activeInHierarchy
        {
            get { return Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            Active = value;
            if (value && !Host.Building) Host.Awaken(this);
        }

        public T GetComponent<T>()
        {
            foreach (var component in Components)
                if (component is T found) return found;
            return default(T);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            Components.Add(component);
            if (!Host.Building) Host.Awaken(this);
            return component;
        }

        /// <summary>Null when no live, active object has the tag.</summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Host.All.Find(go => go.tag == tag && go.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    /// <summary>World position is the parent's world position plus the local one.</summary>
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> Children = new List<Transform>();
        internal Transform Parent;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        /// <summary>Setting it keeps the world position.</summary>
        public Transform parent
        {
            get { return Parent; }
            set
            {
                var world = position;
                if (Parent != null) Parent.Children.Remove(this);
                Parent = value;
                if (value != null) value.Children.Add(this);
                position = world;
            }
        }

        public Vector3 position
        {
            get { return Parent == null ? localPosition : Parent.position + localPosition; }
            set { localPosition = Parent == null ? value : value - Parent.position; }
        }

        public int childCount { get { return Children.Count; } }

        public Transform GetChild(int index)
        {
            return Children[index];
        }

        /// <summary>A direct child by name, or null.</summary>
        public Transform FindChild(string name)
        {
            return Children.Find(child => child.name == name);
        }

        public IEnumerator GetEnumerator()
        {
            return Children.GetEnumerator();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken, Started;

        /// <summary>Runs to the first yield at once.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Host.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Host.StopCoroutines(this);
        }
    }
}
