// Stand-in for the Unity engine's objects: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform, with only the members the game's scripts call. Every GameObject
// lives in the one open scene that Engine.cs keeps and runs.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Copies a GameObject with its children and components and puts the copy's root at position.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Copy((GameObject)original, null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name);
            copy.tag = original.tag;
            copy.SetActive(original.activeSelf);
            copy.transform.parent = parent;
            copy.transform.local = original.transform.local;
            copy.transform.rotation = original.transform.rotation;
            foreach (Component component in original.components)
            {
                Component clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour)
                    behaviour.started = false;
                copy.components.Add(clone);
            }
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, copy.transform);
            return copy;
        }

        /// <summary>
        /// Takes a GameObject with its children, or a component, out of the scene.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                Engine.objects.Remove(gameObject);
                foreach (Transform child in gameObject.transform.children)
                    Destroy(child.gameObject);
            }
            else if (obj is Component component)
                component.gameObject.components.Remove(component);
        }

        /// <summary>
        /// The first T on an active object, else null.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Component
        {
            foreach (GameObject gameObject in Engine.objects)
            {
                T found = gameObject.GetComponent<T>();
                if (found != null && gameObject.activeInHierarchy)
                    return found;
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        public string tag;
        public readonly Transform transform;
        public bool activeSelf { get; private set; } = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        /// <summary>
        /// Active itself and all its parents.
        /// </summary>
        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
                if (component is T found)
                    return found;
            return default(T);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        /// <summary>
        /// The first active object with that tag, else null.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject gameObject in Engine.objects)
                if (gameObject.tag == tag && gameObject.activeInHierarchy)
                    return gameObject;
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>
        /// Calls the named method of this script after that many scaled seconds.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            Engine.Later(time, () => Engine.Call(this, methodName));
        }

        /// <summary>
        /// Runs the routine to its first yield now, and on from each yield when it comes due.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Step(routine);
        }

        /// <summary>
        /// Unity's log: standard error, so the host's screen on standard output stays readable.
        /// </summary>
        public static void print(object message)
        {
            System.Console.Error.WriteLine(message);
        }
    }

    /// <summary>
    /// A child keeps its offset from its parent and moves with it; no rotation maths.
    /// </summary>
    public class Transform : Component
    {
        internal Vector3 local;
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Quaternion rotation;

        public Vector3 position
        {
            get
            {
                if (parentTransform == null)
                    return local;
                Vector3 origin = parentTransform.position;
                return new Vector3(origin.x + local.x, origin.y + local.y, origin.z + local.z);
            }
            set
            {
                Vector3 origin = parentTransform == null ? new Vector3(0, 0, 0) : parentTransform.position;
                local = new Vector3(value.x - origin.x, value.y - origin.y, value.z - origin.z);
            }
        }

        /// <summary>
        /// Setting the parent keeps the world position.
        /// </summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 world = position;
                if (parentTransform != null)
                    parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null)
                    value.children.Add(this);
                position = world;
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }
}
