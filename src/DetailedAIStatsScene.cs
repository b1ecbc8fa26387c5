/*
 * An empty GameScreen subclass that declares no members of its own.
 */
using UnityEngine;
using IceEngine;

public class DetailedAIStatsScene : GameScreen {
}
