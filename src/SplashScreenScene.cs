using UnityEngine;
using IceEngine;

/// <summary>
/// The scene which displays the company logo for a short time at startup.
/// </summary>
public class SplashScreenScene : GameScreen
{
	/// <summary>
	/// These alpha fields are pushed into the materials every frame, so they can be animated from
	/// outside.
	/// </summary>
	public float logoAlpha; // Fades logo 1
	public float logoAlpha2; // Fades logo 2
	public Material logoMaterial;	// Alpha values are updated here
	public Material logoMaterial2;	// Alpha values are updated here
	public float timeToContinue = 5f; // Amount of time until continuing without user input

	/// <summary>
	/// Every frame.
	/// </summary>
	public override void Update()
	{
		base.Update();
		
		if(this.logoMaterial)
		{
			// Set value on start up
			this.logoMaterial.SetFloat("_Alpha", logoAlpha);
		}

		if(this.logoMaterial2)
		{
			// Set value on start up
			this.logoMaterial2.SetFloat("_Alpha", logoAlpha2);
		}
		
		// Any key, a left click, or the timer running out leaves the splash screen.
		timeToContinue -= Time.deltaTime;
		
		if (Input.anyKeyDown || Input.GetMouseButtonDown(0) || timeToContinue < 0f)
		{
			// This can run again on later frames until the scene is replaced.
			ScreenManager.Instance.ReplaceScene("MainMenuScene");
        }
    }

	/// <summary>
	/// Called when the scene is deactivated.
	/// </summary>
	public override void OnDeactivate()
	{
		base.OnDeactivate();
    }

	/// <summary>
	/// We dont want this scene to go back to anything.
	/// </summary>
	public override void OnBackButton()
	{
        // Do not allow back button.
    }
}
