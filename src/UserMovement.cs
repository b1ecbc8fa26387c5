using UnityEngine;

/// <summary>
/// How a user player moves on the world map; UserPlayer calls Update every frame.
/// </summary>
public interface UserMovement
{
    void Update(NavMeshAgent navigation);
}
