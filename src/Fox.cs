/*
 * Fox variant of the fleeing animal: walk plays at 1.1, run at 1.4.
 */
using UnityEngine;

public class Fox : ScaredAnimal
{
	public Fox ()
	{
	}

	protected override void Start ()
	{
		base.Start ();

		anim [walk.name].speed = 1.1f;
		anim [run.name].speed = 1.4f;
	}
}
