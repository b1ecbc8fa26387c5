/*
 * Bear variant of the fleeing animal: walk plays at 0.75, run at 1.4.
 */
using UnityEngine;

public class Bear : ScaredAnimal
{
	public Bear ()
	{
	}

	protected override void Start ()
	{
		base.Start ();

		anim [walk.name].speed = 0.75f;
		anim [run.name].speed = 1.4f;
	}
}
