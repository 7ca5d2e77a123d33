// Stand-in for the Fusion networking package. There is one peer: an [Rpc] method runs where it is
// called, networked properties are plain properties, and a tick is one frame of the engine stand-in.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Fusion
{
    /// <summary>
    /// Imitates Fusion for one local peer: the runner spawns copies, gives each network object its
    /// runner and input authority, then calls Spawned on the object's behaviours.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)] public class NetworkedAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Property)] public class CapacityAttribute : Attribute { public CapacityAttribute(int length) { } }
    [AttributeUsage(AttributeTargets.Method)] public class RpcAttribute : Attribute { }
    public struct RpcInfo { }

    public readonly record struct PlayerRef(int PlayerId);

    public struct NetworkBool
    {
        readonly bool value;
        NetworkBool(bool value) => this.value = value;
        public static implicit operator bool(NetworkBool b) => b.value;
        public static implicit operator NetworkBool(bool b) => new(b);
    }

    /// <summary>Networked state that each spawned copy of a prefab holds for itself.</summary>
    interface INetworkState { object Copy(); }

    public class NetworkDictionary<K, V> : INetworkState
    {
        readonly Dictionary<K, V> entries = new();
        public bool Add(K key, V value) => entries.TryAdd(key, value);
        public V Get(K key) => entries[key];
        public V Set(K key, V value) => entries[key] = value;
        object INetworkState.Copy() => new NetworkDictionary<K, V>();
    }

    public class NetworkObject : Component
    {
        public NetworkRunner Runner { get; internal set; }
        public PlayerRef? InputAuthority { get; internal set; }
        public bool HasInputAuthority => Runner && InputAuthority == Runner.LocalPlayer;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkObject Object => GetComponent<NetworkObject>();
        public NetworkRunner Runner => Object.Runner;
        public virtual void Spawned() { }
        public virtual void FixedUpdateNetwork() { }
    }

    public enum GameMode { Single }
    public class StartGameArgs { public GameMode GameMode; }

    public class NetworkRunner : MonoBehaviour
    {
        /// <summary>
        /// The local player is fixed at id 1 here, while in Fusion it depends on the session and
        /// the order players join.
        /// </summary>
        public PlayerRef LocalPlayer { get; } = new(1);
        public float DeltaTime => Time.deltaTime;

        /// <summary>Takes over the network objects that the scene holds.</summary>
        public Task StartGame(StartGameArgs args)
        {
            foreach (var o in FindObjectsOfType<NetworkObject>()) Attach(o, null);
            return Task.CompletedTask;
        }

        public T Spawn<T>(T prefab, Vector3? position = null, Quaternion? rotation = null, PlayerRef? inputAuthority = null) where T : Component
        {
            var copy = Instantiate(prefab);
            copy.transform.SetPositionAndRotation(position ?? Vector3.zero, rotation ?? Quaternion.identity);
            Attach(copy.GetComponent<NetworkObject>(), inputAuthority);
            return copy;
        }

        public void Despawn(NetworkObject networkObject) => Destroy(networkObject.gameObject);

        void Attach(NetworkObject o, PlayerRef? inputAuthority)
        {
            o.Runner = this;
            o.InputAuthority = inputAuthority;
            foreach (var b in o.gameObject.GetComponentsInChildren<NetworkBehaviour>()) b.Spawned();
        }
    }
}
