// Stand-in for the Unity engine's object model (Object, GameObject, Component, Transform, MonoBehaviour):
// the host program, not rebuilt. Only the members the player's scripts and the console host call.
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

        // Clones the object with its children and components; references inside the clone point at the cloned parts.
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            Dictionary<object, object> clones = new Dictionary<object, object>();
            GameObject copy = CloneTree(original, clones);
            copy.name = original.name + "(Clone)";
            foreach (Component component in clones.Values.OfType<Component>())
            {
                for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(component);
                        if (value != null && clones.TryGetValue(value, out object cloned))
                        {
                            field.SetValue(component, cloned);
                        }
                    }
                }
            }
            copy.transform.SetParent(parent);
            foreach (Component component in clones.Values.OfType<Component>())
            {
                Engine.Added(component);
            }
            return copy;
        }

        static GameObject CloneTree(GameObject original, Dictionary<object, object> clones)
        {
            GameObject copy = new GameObject(original.name, original.activeSelf);
            clones[original] = copy;
            clones[original.transform] = copy.transform;
            foreach (Component component in original.components.Where(c => !(c is Transform)))
            {
                // MemberwiseClone copies every field, private and non-serialized ones too, where
                // Unity's Instantiate copies only serialized fields and leaves the rest at their
                // defaults.
                Component clone = component.Clone();
                clone.Attach(copy);
                copy.components.Add(clone);
                clones[component] = clone;
            }
            foreach (Transform child in original.transform.children)
            {
                CloneTree(child.gameObject, clones).transform.SetParent(copy.transform);
            }
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // This cast throws InvalidCastException for a component, which Unity would destroy,
            // and removal happens at once, without OnDisable or OnDestroy.
            GameObject gameObject = (GameObject)obj;
            gameObject.transform.SetParent(null);
            Engine.Remove(gameObject);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active;

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool active)
        {
            this.name = name;
            this.active = active;
            // Every object gets a RectTransform here, so GetComponent<RectTransform> is never
            // null, unlike Unity, where only UI objects have one.
            Transform rect = new RectTransform();
            rect.Attach(this);
            components.Add(rect);
            Engine.AddRoot(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Deactivating sends no OnDisable here, unlike Unity.
        /// </summary>
        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            active = value;
            if (!wasActive && activeInHierarchy)
            {
                Engine.Enabled(this);
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.Attach(this);
            components.Add(component);
            Engine.Added(component);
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

        /// <summary>
        /// Only an exact name is matched, so a path with '/' that Unity resolves finds nothing
        /// here.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.All().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; private set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal void Attach(GameObject owner)
        {
            gameObject = owner;
            name = owner.name;
        }

        internal virtual Component Clone()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent)
        {
            bool wasActive = gameObject.activeInHierarchy;
            if (parent != null)
            {
                parent.children.Remove(this);
            }
            else
            {
                Engine.RemoveRoot(gameObject);
            }
            parent = newParent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            else
            {
                Engine.AddRoot(gameObject);
            }
            if (!wasActive && gameObject.activeInHierarchy)
            {
                Engine.Enabled(gameObject);
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localEulerAngles = new Vector3((localEulerAngles.x + xAngle + 360f) % 360f, (localEulerAngles.y + yAngle + 360f) % 360f, (localEulerAngles.z + zAngle + 360f) % 360f);
        }
    }

    public class RectTransform : Transform
    {
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> coroutines = new List<Coroutine>();
        internal List<Invocation> invocations = new List<Invocation>();
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Unity refuses to start a coroutine on an inactive object and logs an error, but this
            // starts it anyway.
            Coroutine coroutine = new Coroutine(routine);
            coroutines.Add(coroutine);
            Engine.Step(this, coroutine);
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            coroutines.ForEach(c => c.stopped = true);
            coroutines.Clear();
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            invocations.Add(new Invocation { method = methodName, due = Engine.time + time, rate = repeatRate });
        }

        public void CancelInvoke(string methodName)
        {
            invocations.RemoveAll(i => i.method == methodName);
        }

        internal override Component Clone()
        {
            MonoBehaviour clone = (MonoBehaviour)base.Clone();
            clone.coroutines = new List<Coroutine>();
            clone.invocations = new List<Invocation>();
            clone.started = false;
            return clone;
        }
    }

    internal class Invocation
    {
        internal string method;
        internal float due;
        internal float rate;
    }
}
