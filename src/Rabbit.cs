/*
 * Rabbit variant of the fleeing animal: walk and run both play at 1.4.
 */
using UnityEngine;

public class Rabbit : ScaredAnimal
{
	public Rabbit ()
	{
		
	}

	protected override void Start ()
	{	
		base.Start ();

		anim [walk.name].speed = 1.4f;
		anim [run.name].speed = 1.4f;
	}
}
