/// <summary>
/// A running tutorial (Game.ActiveTutorial).
/// </summary>
public interface ITutorial
{
}
