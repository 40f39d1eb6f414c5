// Stand-in for Unity's UnityEvent and UnityAction: runtime listeners only, called in the order added.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        UnityAction calls;

        public void AddListener(UnityAction call) { calls += call; }
        public void RemoveAllListeners() { calls = null; }
        public void Invoke() { if (calls != null) calls(); }
    }

    public class UnityEvent<T0>
    {
        UnityAction<T0> calls;

        public void AddListener(UnityAction<T0> call) { calls += call; }
        public void RemoveAllListeners() { calls = null; }
        public void Invoke(T0 arg0) { if (calls != null) calls(arg0); }
    }
}
