// Stand-in for UnityEngine.GameObject: a named node of the scene with its components, active state and lookups.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each object's components in one list whose first entry is always its Transform
    /// (swapped in place for a RectTransform when a component needs one), adds every object not
    /// built as an asset to SceneState.Roots, and passes activation changes, the waking of new
    /// components and possible rect changes on to SceneState.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool ActiveSelf = true;

        /// <summary>True for prefab objects loaded from Resources: they live outside the scene and never wake.</summary>
        internal bool IsAsset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)))
        {
            foreach (Type type in components)
            {
                if (type != typeof(Transform) && type != typeof(RectTransform))
                {
                    AddComponent(type);
                }
            }
        }

        internal GameObject(string name, bool rectTransform, bool isAsset = false)
        {
            this.name = name;
            IsAsset = isAsset;
            Transform t = rectTransform ? new RectTransform() : new Transform();
            t.GameObjectValue = this;
            Components.Add(t);

            if (t is RectTransform rect)
            {
                rect.LastSize = rect.Size();
            }

            if (!isAsset)
            {
                SceneState.Roots.Add(this);
            }
        }

        public Transform transform => (Transform)Components[0];

        public GameObject gameObject => this;

        public bool activeSelf => ActiveSelf;

        public bool activeInHierarchy => ActiveSelf && !IsAsset && !IsDestroyed && (transform.ParentValue == null || transform.ParentValue.gameObject.activeInHierarchy);

        /// <summary>Runs OnEnable/OnDisable down the tree (and Awake on first activation).</summary>
        public void SetActive(bool value)
        {
            if (ActiveSelf == value)
            {
                return;
            }

            bool wasActive = activeInHierarchy;
            ActiveSelf = value;

            if (wasActive != activeInHierarchy)
            {
                SceneState.ActivationChanged(this, !wasActive);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
            {
                return SceneState.NeedsRectTransform(componentType) ? EnsureRectTransform() : transform;
            }

            if (SceneState.NeedsRectTransform(componentType))
            {
                EnsureRectTransform();
            }

            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.GameObjectValue = this;
            Components.Add(component);

            if (activeInHierarchy)
            {
                SceneState.Wake(new List<Component> { component });
            }

            if (component is Canvas)
            {
                SceneState.RectMayHaveChanged(transform);
            }

            return component;
        }

        /// <summary>Swaps a plain Transform for a RectTransform in place, keeping parent, children and sibling index.</summary>
        internal RectTransform EnsureRectTransform()
        {
            if (transform is RectTransform existing)
            {
                return existing;
            }

            Transform old = transform;
            RectTransform rect = new RectTransform();
            rect.GameObjectValue = this;
            rect.ParentValue = old.ParentValue;
            rect.Children.AddRange(old.Children);
            rect.LocalScaleValue = old.LocalScaleValue;

            foreach (Transform child in rect.Children)
            {
                child.ParentValue = rect;
            }

            if (old.ParentValue != null)
            {
                old.ParentValue.Children[old.ParentValue.Children.IndexOf(old)] = rect;
            }

            rect.SetLocalPosition(old.GetLocalPosition());
            old.IsDestroyed = true;
            Components[0] = rect;
            rect.LastSize = rect.Size();
            return rect;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in Components)
            {
                if (c is T found)
                {
                    return found;
                }
            }

            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return Components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>(false).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return transform.SelfAndDescendants()
                .Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.Components.OfType<T>())
                .ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.ParentValue)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    T found = t.gameObject.GetComponent<T>();

                    if (found != null)
                    {
                        return found;
                    }
                }
            }

            return default(T);
        }

        /// <summary>Finds an active object by name, or by a path of names separated by '/'.</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = path.Substring(0, slash);

                foreach (GameObject root in SceneState.Roots.ToList())
                {
                    if (root.name == rootName && root.activeInHierarchy)
                    {
                        Transform found = root.transform.Find(path.Substring(slash + 1));

                        if (found != null && found.gameObject.activeInHierarchy)
                        {
                            return found.gameObject;
                        }
                    }
                }

                return null;
            }

            return SceneState.AllActiveObjects().FirstOrDefault(g => g.name == name);
        }
    }
}
