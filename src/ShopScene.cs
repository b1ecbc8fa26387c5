using IceEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop scene.
/// </summary>
public class ShopScene : GameScreen
{ 
    public EquipmentPanel openAtStart;
    public AdBonusButton showAdButton;
    
    public override void OnActivate()
    {
        base.OnActivate();
        this.SetVRTKRaycaster(true);
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
        this.SetVRTKRaycaster(false);
    }

    /// <summary>
    /// Refresh UI init.
    /// </summary>
	public override void Start() 
    {
		base.Start();
        
        if (openAtStart != null)
        {
		    // A time of zero shows the first panel at once, without a transition.
		    openAtStart.Display(0f);
        }
    }

    /// <summary>
    /// Hook for adding bonus money; currently does nothing.
    /// </summary>
    public void AddMoney()
    {
    }

    /// <summary>
    /// Back to main menu.
    /// </summary>
    public void OnExit()
    {
        // Saves before leaving so purchases made in the shop are kept.
        DataManager.Instance.Save();
        ScreenManager.Instance.PopScene();
    }
}
