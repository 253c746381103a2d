// Stand-in for UnityEngine.Object: names, Unity's null semantics for destroyed objects, Instantiate, Destroy and the object queries.
using System;
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] private string NameValue;
        [NonSerialized] internal bool IsDestroyed;
        [NonSerialized] internal bool IsDestroyPending;

        public virtual string name
        {
            get { return NameValue; }
            set { NameValue = value; }
        }

        public override string ToString()
        {
            return (name ?? string.Empty) + " (" + GetType().FullName + ")";
        }

        /// <summary>Destroyed objects compare equal to null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aDead = ReferenceEquals(a, null) || a.IsDestroyed;
            bool bDead = ReferenceEquals(b, null) || b.IsDestroyed;

            if (aDead || bDead)
            {
                return aDead && bDead && (ReferenceEquals(a, null) || ReferenceEquals(b, null) || ReferenceEquals(a, b));
            }

            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsDestroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)SceneState.Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)SceneState.Instantiate(original, parent);
        }

        /// <summary>The object goes at the end of the frame, with OnDisable and OnDestroy.</summary>
        public static void Destroy(Object obj)
        {
            SceneState.Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // One scene only: every object already lives until the program ends.
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return SceneState.AllActiveObjects().SelectMany(g => g.Components).OfType<T>().FirstOrDefault();
        }
    }
}
