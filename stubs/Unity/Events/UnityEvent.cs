// Stand-in for UnityEngine.Events: the UnityAction delegate and UnityEvent lists of listeners.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Unity's class also offers RemoveListener and RemoveAllListeners, which this stub lacks.
    /// </summary>
    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            Listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in Listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}
