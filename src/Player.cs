using System.Collections.Generic;
using UnityEngine.Networking;

/// <summary>
/// A fisher in the level: name, state and catch, kept in step over the network.
/// </summary>
public class Player : NetworkBehaviour
{
    public enum PlayerState
    {
        Unknown,
        Idle,
        Walking,
        Drilling,
        Fishing,
        Disabled
    }

    [SyncVar] public string playerName;
    [SyncVar] public PlayerState state;

    public Drill drill;
    public Backbag backbag;

    List<CaughtFish> caughtFishes = new List<CaughtFish>();

    public PlayerInventory Inventory { get; protected set; }

    public CaughtFish[] CaughtFishes
    {
        get { return caughtFishes.ToArray(); }
    }

    /// <summary>
    /// Set by the owner; a client's change goes to the server, which passes it to everyone.
    /// </summary>
    public PlayerState CurrentState
    {
        get { return state; }
        set
        {
            SetSyncVar("state", value);
            if (isClient && !isServer) SendCommand("CmdSetState", value);
        }
    }

    protected virtual void Awake()
    {
        Inventory = new PlayerInventory();
    }

    protected virtual void Start()
    {
        if (isClient && !isLocalPlayer && LevelScene.onPlayerJoined != null)
            LevelScene.onPlayerJoined(this);
    }

    protected virtual void OnDestroy()
    {
        if (isClient && !isLocalPlayer && LevelScene.onPlayerleft != null)
            LevelScene.onPlayerleft(this);
    }

    /// <summary>
    /// Adds a fish to the catch unless the same fish is already there (syncs repeat the whole catch).
    /// </summary>
    public void InsertCaughtFish(CaughtFish fish)
    {
        foreach (CaughtFish f in caughtFishes)
            if (f.Type == fish.Type && f.Size == fish.Size) return;
        caughtFishes.Add(fish);
    }

    /// <summary>
    /// The owner landed a fish; the server keeps it for the other players' syncs.
    /// </summary>
    public void CatchFish(CaughtFish fish)
    {
        InsertCaughtFish(fish);
        // The user's own catches go into the statistics database that the profile's records read.
        if (this is UserPlayer && ((UserPlayer)this).IsLocal) CaughtFishManager.Instance.AddCaughtFish(fish.Type, fish.Size, Configure.Instance.ActiveLevel);
        if (isClient && !isServer) SendCommand("CmdCatchFish", (int)fish.Type, fish.Size, fish.CatchTime);
    }

    [Command]
    public void CmdSetState(PlayerState newState)
    {
        SetSyncVar("state", newState);
    }

    [Command]
    public void CmdCatchFish(int type, float size, float time)
    {
        InsertCaughtFish(new CaughtFish((Fishes)type, size, time));
    }
}
