/*
 * Stag variant of the fleeing animal: walk plays at 1, run at 1.4.
 */
using UnityEngine;

public class Stag : ScaredAnimal
{
	public Stag ()
	{
	}

	protected override void Start ()
	{
		base.Start ();
		anim [walk.name].speed = 1f;
		anim [run.name].speed = 1.4f;
	}
}
