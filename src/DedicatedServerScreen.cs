using IceEngine;

/// <summary>
/// Dedicated server screen.
/// </summary>
public class DedicatedServerScreen : GameScreen
{
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Start()
	{
		base.Start();

		//Attach dedicated server code to the screenmanager
		ScreenManager.Instance.gameObject.AddComponent<DedicatedServer>();
	}
}
