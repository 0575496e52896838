// A stand-in for the Unity engine: objects, components, their copies and their lifecycle calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>
        /// As in the engine, a destroyed object equals null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o && this == o;

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public static T Instantiate<T>(T original) where T : Object => Copy(original, null);

        /// <summary>
        /// The rotation is ignored in this stub, unlike Unity, which also sets the copy's rotation.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Copy(original, position);

        public static void Destroy(Object obj)
        {
            // Only a GameObject in the scene is destroyed here, and at once. Unity also destroys
            // components and other objects, and only after the current frame's updates.
            if (!(obj is GameObject gameObject) || !Engine.objects.Remove(gameObject))
            {
                return;
            }

            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>())
            {
                behaviour.Call("OnDestroy");
            }

            gameObject.destroyed = gameObject.transform.destroyed = true;
            gameObject.components.ForEach(c => c.destroyed = true);
        }

        /// <summary>
        /// Only the active objects of the scene; prefabs are never found.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<T>().ToArray();
        }

        /// <summary>
        /// Copies the original's object into the scene with the serialized fields of its components;
        /// references into the original's object point to the copy's counterparts.
        /// </summary>
        private static T Copy<T>(T original, Vector3? position) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copy = new GameObject(source.name, true);
            copy.SetActive(source.activeSelf);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance)
            {
                [source] = copy,
                [source.transform] = copy.transform
            };
            foreach (var component in source.components)
            {
                map[component] = copy.Add((Component)Activator.CreateInstance(component.GetType(), true));
            }

            foreach (var pair in map)
            {
                CopyFields(pair.Key, pair.Value, map);
            }

            copy.transform.position = position ?? source.transform.position;
            // Awake runs here even when the copy is inactive; Unity waits until the object becomes
            // active.
            foreach (var behaviour in copy.components.OfType<MonoBehaviour>())
            {
                behaviour.Wake();
            }

            return (T)map[original];
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var field in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly)
                {
                    field.SetValue(to, CopyValue(field.GetValue(from), map));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value is Object reference)
            {
                return map.TryGetValue(reference, out var counterpart) ? counterpart : reference;
            }

            if (value is IList list)
            {
                var type = list.GetType();
                var copy = type.IsArray ? Array.CreateInstance(type.GetElementType(), list.Count) : (IList)Activator.CreateInstance(type);
                for (var i = 0; i < list.Count; i++)
                {
                    if (type.IsArray)
                    {
                        copy[i] = CopyValue(list[i], map);
                    }
                    else
                    {
                        copy.Add(CopyValue(list[i], map));
                    }
                }

                return copy;
            }

            if (value == null || value is string || !value.GetType().IsClass || !value.GetType().IsDefined(typeof(SerializableAttribute), false))
            {
                return value;
            }

            var instance = RuntimeHelpers.GetUninitializedObject(value.GetType());
            CopyFields(value, instance, map);
            return instance;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        /// <summary>
        /// Belongs to the scene while one is being set up; made at any other time, it is a prefab.
        /// </summary>
        public GameObject(string name) : this(name, Engine.settingUp)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            if (inScene)
            {
                Engine.objects.Add(this);
            }
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value)
        {
            // Only the flag changes here; Unity also calls OnEnable or OnDisable on the object's
            // scripts.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Unlike Unity, adding a script here does not call its Awake.
            return (T)Add(new T());
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        /// <summary>
        /// As in the engine, a destroyed component's transform can no longer be read.
        /// </summary>
        public Transform transform => destroyed ? throw new NullReferenceException("The " + GetType().Name + " has been destroyed") : gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>
        /// There is no hierarchy: "in children" means the object itself.
        /// </summary>
        public T GetComponentInChildren<T>() => GetComponent<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.components.OfType<T>().ToArray();
    }

    public sealed class Transform : Component
    {
        public Vector3 position;
        public Vector3 eulerAngles;
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Call("Awake");
            }
        }

        /// <summary>
        /// Calls a lifecycle method, private or not, if the script has one; an exception is written
        /// out and the frame goes on.
        /// </summary>
        internal void Call(string method)
        {
            var found = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                found?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored here, so nothing adds the required component, unlike Unity, where
        /// AddComponent adds it too.
        /// </summary>
        public RequireComponent(Type type)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }
}
