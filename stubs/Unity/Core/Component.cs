// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: components on a GameObject, enabled state and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Host;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject GameObjectValue;

        /// <summary>Set once Awake has run (or would have run: built-in components have none).</summary>
        [NonSerialized] internal bool Awoken;

        public GameObject gameObject => GameObjectValue;

        public Transform transform => GameObjectValue.transform;

        public override string name
        {
            get { return GameObjectValue.name; }
            set { GameObjectValue.name = value; }
        }

        public T GetComponent<T>()
        {
            return GameObjectValue.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return GameObjectValue.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return GameObjectValue.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool EnabledValue = true;

        /// <summary>Set while the component counts as enabled for OnEnable/OnDisable pairing.</summary>
        [NonSerialized] internal bool EnableCalled;

        [NonSerialized] internal bool Started;

        public bool enabled
        {
            get { return EnabledValue; }
            set
            {
                if (EnabledValue == value)
                {
                    return;
                }

                EnabledValue = value;

                if (value)
                {
                    SceneState.EnableIfLive(this);
                }
                else
                {
                    SceneState.DisableIfEnabled(this);
                }
            }
        }

        public bool isActiveAndEnabled => EnabledValue && GameObjectValue != null && GameObjectValue.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine at once up to its first yield; null (with an error logged) on an inactive object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Coroutines.Stop(routine);
        }
    }

    /// <summary>A running coroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Routines = new Stack<IEnumerator>();
        internal object Waiting;
        internal float WaitUntil;
        internal int WaitFrame;
        internal bool Done;
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSecondsRealtime(float time)
        {
            Seconds = time;
        }
    }
}
