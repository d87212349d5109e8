// Stand-in for the Unity engine (UnityEngine): objects, the hierarchy of GameObjects and their
// components, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null) && !obj.destroyed;

        public override string ToString() => name;

        // A deep copy of the hierarchy: references into it are pointed at the copies, lists and
        // arrays are copied, all other references are kept.
        public static GameObject Instantiate(GameObject original, Transform parent = null)
        {
            var copies = new Dictionary<Object, Object>();
            CopyHierarchy(original, copies);
            foreach (Object copy in copies.Values)
            {
                for (Type type = copy.GetType(); type != null; type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        field.SetValue(copy, Remap(field.GetValue(copy), copies));
                    }
                }
                if (copy is MonoBehaviour behaviour)
                {
                    behaviour.awoken = behaviour.started = false;
                    Engine.behaviours.Add(behaviour);
                }
            }
            var root = (GameObject)copies[original];
            root.name = original.name + "(Clone)";
            root.transform.SetParent(parent);
            return root;
        }

        private static void CopyHierarchy(GameObject original, Dictionary<Object, Object> copies)
        {
            copies[original] = (Object)original.MemberwiseClone();
            foreach (Component component in original.components)
            {
                copies[component] = (Object)component.MemberwiseClone();
            }
            foreach (Transform child in original.transform.children)
            {
                CopyHierarchy(child.gameObject, copies);
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> copies)
        {
            switch (value)
            {
                case Object obj:
                    return copies.TryGetValue(obj, out Object copy) ? copy : obj;
                case Array array:
                    var arrayCopy = (Array)array.Clone();
                    for (int i = 0; i < arrayCopy.Length; i++)
                    {
                        arrayCopy.SetValue(Remap(arrayCopy.GetValue(i), copies), i);
                    }
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(Remap(item, copies));
                    }
                    return listCopy;
                // Objects of any other class stay shared by original and copy here, and private
                // fields are copied whether serialized or not; Unity copies only serialized fields
                // and gives a serializable plain class its own copy.
                default:
                    return value;
            }
        }

        /// <summary>
        /// Takes effect at once here, detaching a GameObject and making it and its components false
        /// immediately, unlike Unity, which destroys at the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                foreach (Component component in gameObject.GetComponentsInChildren<Component>(true))
                {
                    component.destroyed = component.gameObject.destroyed = true;
                }
                gameObject.transform.SetParent(null);
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }

        // There are no scenes to unload here, so every object already outlives a scene change.
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Runs no Awake or OnEnable, unlike Unity's CreateInstance, which calls both.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { owner = this });
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            Engine.Awake(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.owner = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);
                Engine.Awake(behaviour);
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        // Inactive objects and everything below them are skipped unless includeInactive is set.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        private void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!active && !includeInactive)
            {
                return;
            }
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children)
            {
                child.gameObject.CollectInChildren(found, includeInactive);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => owner.TryGetComponent(out component);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);

        /// <summary>
        /// Inactive parents are searched too, unlike Unity, which by default skips inactive
        /// GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t; t = t.parent)
            {
                if (t.TryGetComponent(out T component))
                {
                    return component;
                }
            }
            return default;
        }
    }

    // Awake runs when it becomes active in the hierarchy, Start before its first frame, Update
    // every frame (see Engine).
    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 localEulerAngles { set => localRotation = Quaternion.Euler(value); }
        public Transform parent { get => parentTransform; set => SetParent(value); }
        public Transform root => parentTransform ? parentTransform.root : this;

        /// <summary>
        /// Local position, rotation and scale stay as they were, unlike Unity's SetParent, which by
        /// default changes them to keep the world pose.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            Engine.Awake(gameObject);
        }

        public Transform GetChild(int index) => children[index];

        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string childName in path.Split('/'))
            {
                found = found.children.FirstOrDefault(child => child.name == childName);
                if (!found)
                {
                    return null;
                }
            }
            return found;
        }
    }
}
