// Stand-in for Steamworks.NET's Callback<T>/CallResult<T> (Steamworks): queued, delivered by RunCallbacks.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    internal static class Dispatch
    {
        static readonly List<Action>[] queues = { new List<Action>(), new List<Action>() };
        static ulong lastCall;
        internal static void Post<T>(bool server, T data) => Later(server, () => Callback<T>.Fire(server, data));
        internal static void Later(bool server, Action action) => queues[server ? 1 : 0].Add(action);
        internal static SteamAPICall_t Call<T>(bool server, T data)
        {
            var handle = new SteamAPICall_t(++lastCall);
            Later(server, () => CallResult<T>.Complete(handle, data));
            return handle;
        }
        internal static void Run(bool server)
        {
            Action[] due = queues[server ? 1 : 0].ToArray();
            queues[server ? 1 : 0].Clear();
            foreach (Action a in due) a();
        }
    }
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        static readonly List<DispatchDelegate>[] registered = { new List<DispatchDelegate>(), new List<DispatchDelegate>() };
        public static Callback<T> Create(DispatchDelegate func) { registered[0].Add(func); return new Callback<T>(); }
        public static Callback<T> CreateGameServer(DispatchDelegate func) { registered[1].Add(func); return new Callback<T>(); }
        // A callback whose owner was destroyed is gone, as Steamworks.NET drops a Callback once its owner is collected.
        internal static void Fire(bool server, T data)
        {
            registered[server ? 1 : 0].RemoveAll(f => f.Target is UnityEngine.Object o && o == null);
            foreach (var f in registered[server ? 1 : 0].ToArray()) f(data);
        }
    }
    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);
        static readonly Dictionary<ulong, CallResult<T>> pending = new Dictionary<ulong, CallResult<T>>();
        APIDispatchDelegate func;
        ulong handle;
        public static CallResult<T> Create(APIDispatchDelegate func = null) => new CallResult<T> { func = func };
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            Cancel();
            this.func = func ?? this.func;
            handle = hAPICall.m_SteamAPICall;
            pending[handle] = this;
        }
        public void Cancel()
        {
            pending.Remove(handle);
            handle = 0;
        }
        internal static void Complete(SteamAPICall_t call, T data)
        {
            if (!pending.Remove(call.m_SteamAPICall, out var c)) return;
            c.handle = 0;
            c.func?.Invoke(data, false);
        }
    }
}
