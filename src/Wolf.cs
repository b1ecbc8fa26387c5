/*
 * Wolf variant of the fleeing animal: walk plays at 1.3, run at 1.5.
 */
using UnityEngine;

public class Wolf : ScaredAnimal
{
	public Wolf ()
	{
	}

	protected override void Start ()
	{
		base.Start ();

		anim [walk.name].speed = 1.3f;
		anim [run.name].speed = 1.5f;
	}
}
