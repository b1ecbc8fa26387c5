/*
 * Drives an animal on its NavMeshAgent with two half-second coroutine loops: slow random
 * wandering, and fleeing from anything tagged Player or AIPlayer that enters its trigger. OnEnable
 * starts wandering; a trigger hit sets runScared and starts the flee loop, and wandering pauses
 * while that flag holds. Each loop cross-fades idle, walk or run clips by agent state, and Awake
 * builds a footprint mesh that DrawPrint feeds.
 */
using UnityEngine;
using System.Collections;

public abstract class ScaredAnimal : MonoBehaviour
{
	protected NavMeshAgent navigation;
	protected float maxDistanceFromStart = 50.0f;
	protected WaitForSeconds idleWaiting = new WaitForSeconds (0.5f);
	protected Animation anim;
	protected Animator animator;
	protected Vector3 startPosition;
	protected Vector3 targetPos;
	protected bool runScared;

	public float safeDistance = 25.0f;
	public float fullSpeed = 8.0f;
	public float slowSpeed = 2.0f;
	public float footPrintSize = 1.0f;
	public AnimationClip idle;
	public AnimationClip walk;
	public AnimationClip run;
	string idleClipName;
	string walkClipName;
	string runClipName;
	public Material footprintMaterial;
	protected AnimalFootprints footprints;
	Coroutine running;
	Coroutine idling;

	protected virtual void Awake ()
	{
		// On a dedicated host the animal is switched off before any components are fetched.
		if (Configure.Instance.Dedicated) {
			gameObject.SetActive (false);
			return;
		}
		anim = GetComponent<Animation> ();
		navigation = GetComponent<NavMeshAgent> ();
		startPosition = transform.position;

		idleClipName = idle.name;
		walkClipName = walk.name;
		runClipName = run.name;

		// Without a material, footprints stays null, so code that draws prints would fail.
		if (footprintMaterial == null) {
			return;
		}

		GameObject footprintsHolder = new GameObject ("Footprints");
		footprints = footprintsHolder.AddComponent<AnimalFootprints> ();
		footprints.InitMesh (footprintMaterial, footPrintSize);
	}

	protected virtual void DrawPrint ()
	{
		footprints.Draw (transform.position, transform.forward);
	}

	protected virtual void Start ()
	{ 

	}

	protected virtual void OnEnable ()
	{
		idling = StartCoroutine (IdleMovement ());
	}

	protected virtual void OnDisable ()
	{
		if (idling != null) {
			StopCoroutine (idling);
		}
		// Deactivation also kills the flee coroutine, so wandering must not wait for it.
		runScared = false;
	}

	protected virtual void OnTriggerEnter (Collider other)
	{
		if (other.tag.Equals ("Player") || other.tag.Equals ("AIPlayer")) {
			// react on player or AI player lure in area because both owner and others can see the animal
			// lure's owner need not see the animal
			runScared = true;
			// A new threat replaces any running flee, and ResetPath drops the current wander
			// target.
			if (running != null) {
				StopCoroutine (running);
			}
			navigation.ResetPath ();
			running = StartCoroutine (RunScared (other.transform));
		}
	}

	protected virtual IEnumerator RunScared (Transform scaryTransform)
	{
		Vector3 terrainSize = Terrain.activeTerrain.terrainData.size;
		// Target lies safeDistance straight away from the threat: animal at (10,0,10), threat at
		// (10,0,0), distance 25 gives (10,0,35); x and z are then clamped to 0..terrain size.
		targetPos = transform.position + (transform.position - scaryTransform.position).normalized * safeDistance;
		targetPos = new Vector3 (Mathf.Clamp (targetPos.x, 0, terrainSize.x), transform.position.y, Mathf.Clamp (targetPos.z, 0, terrainSize.z));
		// The flee target becomes the home point that later jitter must stay within
		// maxDistanceFromStart of.
		startPosition = targetPos;
		navigation.speed = fullSpeed;
		anim.CrossFade (runClipName, 0.1f);

		while (runScared) {
			// Each tick nudges the target up to 1.5 units per axis and adds the agent velocity,
			// pushing it ahead of the animal.
			targetPos += new Vector3 (Random.value - 0.5f, 0, Random.value - 0.5f) * 3 + navigation.velocity;

			if (Vector3.Distance (targetPos, startPosition) > maxDistanceFromStart) {
				targetPos = startPosition;
			}

			if (navigation.velocity.magnitude < 0.01f) {
				anim.CrossFade (idleClipName, 0.1f);
			} else {
				anim.CrossFade (runClipName, 0.1f);
			}

			// A new destination is set only within 5 units of the current one, so the path is not
			// recomputed every tick.
			if (navigation.remainingDistance > 5.0f) {
				yield return idleWaiting;
			} else {
				navigation.SetDestination (targetPos);
				if (scaryTransform == null || Vector3.Distance (scaryTransform.position, transform.position) > safeDistance) {
					// scary thing went far away from me or scary thing destroyed
					runScared = false;
				}
				yield return idleWaiting;
			}
		}
	}

	protected virtual IEnumerator IdleMovement ()
	{
		while (true) {
			while (runScared) {
				yield return idleWaiting;
			}

			navigation.speed = slowSpeed;

			// About an 8% chance per tick to head for a point just ahead, offset up to 50 units
			// per axis.
			if (Random.Range (0.0f, 1.0f) < 0.08f) {
				navigation.SetDestination (transform.position + transform.forward + new Vector3 (Random.value - 0.5f, 0, Random.value - 0.5f) * 100.0f);
				anim.CrossFade (walkClipName, 0.1f);
			}

			if (navigation.remainingDistance < 0.01f) {
				anim.CrossFade (idleClipName, 0.1f);
			} else {
				anim.CrossFade (walkClipName, 0.1f);
			}

			yield return idleWaiting;
		}
	}
}
