using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A person's player (the local one or another online user): look, walking on the world map.
/// </summary>
public class UserPlayer : Player
{
    public Animator myAnimator;

    [SyncVar] public string colorHex;
    [SyncVar] public string hatID;
    [SyncVar] public int characterIndex;

    [SerializeField] DestinationMarker destinationMarker;
    [SerializeField] float maxSpeed = 4f;

    NavMeshAgent agent;
    UserMovement movement;

    public string NetworkplayerName
    {
        get { return playerName; }
        set { SetSyncVar("playerName", value); }
    }

    public string NetworkcolorHex
    {
        get { return colorHex; }
        set { SetSyncVar("colorHex", value); }
    }

    public string NetworkhatID
    {
        get { return hatID; }
        set { SetSyncVar("hatID", value); }
    }

    public int NetworkcharacterIndex
    {
        get { return characterIndex; }
        set { SetSyncVar("characterIndex", value); }
    }

    public bool IsLocal
    {
        get { return isLocalPlayer || !Configure.Instance.IsOnline; }
    }

    public bool MovementEnabled { get; set; }

    public bool IsInHut { get; }

    public DestinationMarker DestinationMarker
    {
        get { return destinationMarker; }
    }

    public float MaxSpeed
    {
        get { return maxSpeed; }
    }

    protected override void Awake()
    {
        base.Awake();
        agent = GetComponent<NavMeshAgent>();
        MovementEnabled = true;
    }

    protected override void Start()
    {
        base.Start();
        if (IsLocal)
        {
            Inventory = UserPlayerConfigure.Instance.UserInventory;
            movement = new VRMovement(this);
        }
    }

    void Update()
    {
        if (movement != null)
            movement.Update(agent);
    }

    /// <summary>
    /// Walking while a path is left; on arrival the path and the marker are cleared.
    /// </summary>
    public void CheckDestination()
    {
        if (agent.hasPath && agent.remainingDistance > 0.1f)
        {
            if (CurrentState == PlayerState.Unknown || CurrentState == PlayerState.Idle)
                CurrentState = PlayerState.Walking;
            return;
        }
        agent.ResetPath();
        destinationMarker.Hide();
        if (CurrentState == PlayerState.Unknown || CurrentState == PlayerState.Walking)
            CurrentState = PlayerState.Idle;
    }
}
