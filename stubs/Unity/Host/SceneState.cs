// Stand-in for the Unity player's scene and lifecycle: roots in creation order, message methods by name, Awake/OnEnable/OnDisable/OnDestroy, Instantiate and end-of-frame Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.Host
{
    /// <summary>
    /// Keeps the scene's root objects and its awoken behaviours in shared static lists, and drives
    /// the lifecycle messages by calling methods found by name through reflection. A change of
    /// activation walks the subtree that follows it: activating wakes each component and enables
    /// it, and deactivating disables behaviours and stops their coroutines. Destroy only queues an
    /// object. FlushDestroyed then sends OnDisable and OnDestroy, detaches the objects from the
    /// scene and marks them destroyed, and it keeps going while those messages queue more.
    /// Instantiate clones a tree, copies fields with references into the source tree pointed at the
    /// clones, parents the copy and wakes it when it is active.
    /// </summary>
    internal static class SceneState
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();

        /// <summary>Awoken behaviours in wake order, a re-enabled one moved last: the frame phases walk this list.</summary>
        internal static readonly List<Behaviour> Behaviours = new List<Behaviour>();

        private static readonly List<Object> PendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> MessageCache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Forgets the scene; objects left from before count as destroyed.</summary>
        internal static void Reset()
        {
            foreach (GameObject gameObject in AllObjects().ToList())
            {
                gameObject.IsDestroyed = true;
                gameObject.Components.ForEach(c => c.IsDestroyed = true);
            }

            Roots.Clear();
            Behaviours.Clear();
            PendingDestroy.Clear();
        }

        /// <summary>Every scene object, roots in creation order, depth first, children in sibling order.</summary>
        internal static IEnumerable<GameObject> AllObjects()
        {
            return Roots.ToList().SelectMany(r => r.transform.SelfAndDescendants()).Select(t => t.gameObject);
        }

        internal static IEnumerable<GameObject> AllActiveObjects()
        {
            return AllObjects().Where(g => g.activeInHierarchy);
        }

        internal static bool NeedsRectTransform(Type type)
        {
            return type == typeof(RectTransform) || typeof(Canvas).IsAssignableFrom(type) || (typeof(UIBehaviour).IsAssignableFrom(type) && !typeof(EventSystem).IsAssignableFrom(type));
        }

        internal static bool HasMessage(Component component, string message)
        {
            return FindMessage(component.GetType(), message) != null;
        }

        /// <summary>Calls the named parameterless method whatever its access; an exception is logged and the caller goes on.</summary>
        internal static void Send(Component component, string message)
        {
            MethodInfo method = FindMessage(component.GetType(), message);

            if (method == null)
            {
                return;
            }

            try
            {
                object result = method.Invoke(component, null);

                if (result is IEnumerator routine && component is MonoBehaviour behaviour)
                {
                    behaviour.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            if (!MessageCache.TryGetValue((type, message), out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                }

                MessageCache[(type, message)] = found;
            }

            return found;
        }

        /// <summary>Awake (once) then OnEnable for each live component, re-checking state before each call.</summary>
        internal static void Wake(IEnumerable<Component> components)
        {
            foreach (Component component in components.ToList())
            {
                if (component.IsDestroyed || !component.gameObject.activeInHierarchy)
                {
                    continue;
                }

                if (!component.Awoken)
                {
                    component.Awoken = true;

                    if (component is Behaviour registered)
                    {
                        Behaviours.Add(registered);
                    }

                    Send(component, "Awake");
                }

                if (component is Behaviour behaviour)
                {
                    EnableIfLive(behaviour);
                }
            }
        }

        internal static void EnableIfLive(Behaviour behaviour)
        {
            if (!behaviour.Awoken)
            {
                return;
            }

            if (behaviour.EnabledValue && !behaviour.EnableCalled && !behaviour.IsDestroyed && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.EnableCalled = true;

                // Unity appends a re-enabled behaviour to its update list: it now runs after those enabled before it.
                if (behaviour.Started)
                {
                    Behaviours.Remove(behaviour);
                    Behaviours.Add(behaviour);
                }

                Send(behaviour, "OnEnable");
            }
        }

        internal static void DisableIfEnabled(Behaviour behaviour)
        {
            if (behaviour.EnableCalled)
            {
                behaviour.EnableCalled = false;
                Send(behaviour, "OnDisable");
            }
        }

        /// <summary>The objects whose activeInHierarchy follows the given one: it and the descendants reached through active children.</summary>
        private static IEnumerable<GameObject> ActiveSubtree(GameObject gameObject)
        {
            yield return gameObject;

            foreach (Transform child in gameObject.transform.Children.ToList())
            {
                if (child.gameObject.ActiveSelf)
                {
                    foreach (GameObject g in ActiveSubtree(child.gameObject))
                    {
                        yield return g;
                    }
                }
            }
        }

        internal static void ActivationChanged(GameObject gameObject, bool nowActive)
        {
            foreach (GameObject g in ActiveSubtree(gameObject).ToList())
            {
                if (nowActive)
                {
                    Wake(g.Components);
                }
                else
                {
                    foreach (Behaviour behaviour in g.Components.OfType<Behaviour>().ToList())
                    {
                        DisableIfEnabled(behaviour);

                        if (behaviour is MonoBehaviour mono)
                        {
                            Coroutines.StopAll(mono);
                        }
                    }
                }
            }
        }

        internal static void Destroy(Object obj)
        {
            GameObject owner = obj as GameObject ?? (obj as Component)?.gameObject;

            // Assets (prefabs, placeholders) are not the scene's to destroy.
            if (owner == null || owner.IsAsset || obj.IsDestroyed || obj.IsDestroyPending)
            {
                return;
            }

            obj.IsDestroyPending = true;
            PendingDestroy.Add(obj);
        }

        /// <summary>Destroys what Destroy queued: OnDisable, then OnDestroy for what had woken, then the objects leave the scene.</summary>
        internal static void FlushDestroyed()
        {
            while (PendingDestroy.Count > 0)
            {
                List<Object> batch = PendingDestroy.ToList();
                PendingDestroy.Clear();

                foreach (Object obj in batch)
                {
                    if (obj is GameObject gameObject)
                    {
                        DestroyGameObject(gameObject);
                    }
                    else if (obj is Component component && !(component is Transform))
                    {
                        // A queued Transform is passed over here without a word, whereas Unity
                        // refuses to destroy a Transform with a logged error. Either way, the
                        // object keeps its Transform.
                        DestroyComponents(new List<Component> { component });
                        component.gameObject.Components.Remove(component);
                    }
                }
            }
        }

        private static void DestroyGameObject(GameObject gameObject)
        {
            if (gameObject.IsDestroyed)
            {
                return;
            }

            List<GameObject> tree = gameObject.transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
            DestroyComponents(tree.SelectMany(g => g.Components).ToList());
            Transform transform = gameObject.transform;

            if (transform.ParentValue != null)
            {
                transform.ParentValue.Children.Remove(transform);
            }
            else
            {
                Roots.Remove(gameObject);
            }

            foreach (GameObject g in tree)
            {
                g.IsDestroyed = true;
            }
        }

        private static void DestroyComponents(List<Component> components)
        {
            foreach (Behaviour behaviour in components.OfType<Behaviour>())
            {
                DisableIfEnabled(behaviour);

                if (behaviour is MonoBehaviour mono)
                {
                    Coroutines.StopAll(mono);
                }
            }

            foreach (Component component in components)
            {
                if (component.Awoken && !component.IsDestroyed)
                {
                    Send(component, "OnDestroy");
                }

                component.IsDestroyed = true;

                if (component is Behaviour behaviour)
                {
                    Behaviours.Remove(behaviour);
                }
            }
        }

        /// <summary>Clones a GameObject tree (or the tree of a component's object), then wakes it.</summary>
        internal static Object Instantiate(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;

            // Any original that is neither a GameObject nor a Component, such as a
            // ScriptableObject, throws here, while Unity clones such objects.
            if (source == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";

            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from)
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }

            if (parent != null)
            {
                if (parent is RectTransform)
                {
                    clone.EnsureRectTransform();
                }

                Roots.Remove(clone);
                clone.transform.ParentValue = parent;
                parent.Children.Add(clone.transform);
            }

            foreach (Transform t in clone.transform.SelfAndDescendants())
            {
                if (t is RectTransform rect)
                {
                    rect.LastSize = rect.Size();
                }
            }

            if (clone.activeInHierarchy)
            {
                ActivationChanged(clone, true);
            }

            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name, source.transform is RectTransform);
            clone.ActiveSelf = source.ActiveSelf;
            map[source] = clone;
            map[source.transform] = clone.transform;

            foreach (Component component in source.Components.Skip(1))
            {
                Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.GameObjectValue = clone;
                clone.Components.Add(copy);
                map[component] = copy;
            }

            foreach (Transform child in source.transform.Children)
            {
                GameObject childClone = CloneTree(child.gameObject, map);
                Roots.Remove(childClone);
                childClone.transform.ParentValue = clone.transform;
                clone.transform.Children.Add(childClone.transform);
            }

            return clone;
        }

        /// <summary>
        /// Copies what Unity serializes: the stand-ins' own state (values and object references) and, on project
        /// components, public or [SerializeField] fields of plain values, object references and lists of them.
        /// References inside the cloned tree point to the clones.
        /// </summary>
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != typeof(Component) && type != null; type = type.BaseType)
            {
                bool standIn = type.Assembly == typeof(Object).Assembly;

                foreach (FieldInfo field in type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if ((field.Attributes & FieldAttributes.NotSerialized) != 0 || field.IsInitOnly || (!standIn && !field.IsPublic && field.GetCustomAttribute<SerializeField>() == null))
                    {
                        continue;
                    }

                    object value = field.GetValue(from);

                    // A field that holds an instance of a [Serializable] class, or a list or array
                    // of them, fails every test below. It keeps whatever the clone's constructor
                    // gave it, whereas Unity copies such fields deeply.
                    if (IsPlain(field.FieldType))
                    {
                        field.SetValue(to, Remap(value, map));
                    }
                    else if (!standIn && value is IList list && field.FieldType.IsGenericType && IsPlain(field.FieldType.GetGenericArguments()[0]))
                    {
                        IList copy = (IList)Activator.CreateInstance(field.FieldType);

                        foreach (object item in list)
                        {
                            copy.Add(Remap(item, map));
                        }

                        field.SetValue(to, copy);
                    }
                    else if (!standIn && value is Array array && IsPlain(field.FieldType.GetElementType()))
                    {
                        Array copy = Array.CreateInstance(field.FieldType.GetElementType(), array.Length);

                        for (int i = 0; i < array.Length; i++)
                        {
                            copy.SetValue(Remap(array.GetValue(i), map), i);
                        }

                        field.SetValue(to, copy);
                    }
                }
            }
        }

        private static bool IsPlain(Type type)
        {
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type);
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            return value is Object obj && map.TryGetValue(obj, out Object clone) ? clone : value;
        }

        /// <summary>Sends OnRectTransformDimensionsChange down from the given transform wherever a rect's size changed.</summary>
        internal static void RectMayHaveChanged(Transform transform)
        {
            if (!(transform is RectTransform rect) || rect.gameObject.IsAsset)
            {
                return;
            }

            Vector2 size = rect.Size();
            Vector2? last = rect.LastSize;
            rect.LastSize = size;

            if (last.HasValue && last.Value == size)
            {
                return;
            }

            if (last.HasValue && rect.gameObject.activeInHierarchy)
            {
                foreach (Behaviour behaviour in rect.gameObject.Components.OfType<Behaviour>().Where(b => b.Awoken).ToList())
                {
                    Send(behaviour, "OnRectTransformDimensionsChange");
                }
            }

            foreach (Transform child in rect.Children.ToList())
            {
                RectMayHaveChanged(child);
            }
        }

        /// <summary>After a change of screen size or canvas scale: checks every screen-space canvas tree.</summary>
        internal static void ScreenMayHaveChanged()
        {
            foreach (GameObject g in AllObjects().ToList())
            {
                if (g.transform is RectTransform rect && rect.ScreenCanvas() != null)
                {
                    RectMayHaveChanged(rect);
                }
            }
        }
    }
}
