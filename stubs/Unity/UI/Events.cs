// Stand-in for the Unity engine's UnityEngine.Events, as far as the UI stand-ins use it: the UnityAction<T0, T1>
// delegate and UnityEvent<T0, T1> holding runtime listeners (AddListener/Invoke). Listeners are not serialized: an
// Instantiate clone starts with none, as runtime listeners in Unity.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>A callback with two arguments.</summary>
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>An event with two arguments.</summary>
    public class UnityEvent<T0, T1>
    {
        private readonly List<UnityAction<T0, T1>> m_Calls = new List<UnityAction<T0, T1>>();

        /// <summary>Adds a listener, called after those added before it.</summary>
        public void AddListener(UnityAction<T0, T1> call)
        {
            m_Calls.Add(call);
        }

        /// <summary>Calls every listener in the order they were added (on a copy, so a listener may add others).</summary>
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in m_Calls.ToArray())
            {
                call(arg0, arg1);
            }
        }
    }
}
