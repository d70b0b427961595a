/*
 * Moves low-detail NPCs along attributes.path by setting the transform directly, without a
 * NavMeshAgent, on a timer rather than every frame. InitializeLOA starts a coroutine that waits
 * updateTime seconds, runs the modes delegate for attributes.mode, and records the time. Basic
 * uses that recorded time to scale each step by the real time elapsed since the previous tick.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class NPCBehaviourLowerLOA : NPCBehaviour
{
	private float previousTime;
	/// <summary>
	/// Index of the next path corner to walk toward; it resets to 0 after the last corner.
	/// </summary>
	private int actualPathCorner;

	protected float updateTime;



	protected void InitializeLOA()
	{
		InitializeBehaviour();

		previousTime = Time.timeSinceLevelLoad;
		actualPathCorner = 0;
		StartCoroutine(SlowUpdate());
	}

	private IEnumerator SlowUpdate()
	{
		yield return new WaitForSeconds(updateTime);
		// The mode value is used directly as the index, so it must fall within the two-entry table
		// the level 3 and 4 subclasses build.
		modes[(int)attributes.mode]();
		previousTime = Time.timeSinceLevelLoad;
		StartCoroutine(SlowUpdate());
	}

	protected bool Basic()
	{
		Move(attributes.path, Time.timeSinceLevelLoad - previousTime);
		return true;
	}

	private void Move(NavMeshPath path, float elapsed)
	{
		if (path == null) return;
		// t is the distance allowed this tick. For example, speed 2 over 0.5 seconds gives 1 unit.
		float t = speed * elapsed;
		if (actualPathCorner < attributes.path.corners.Length) //If it is not the last corner
		{
			float distance = Vector3.Distance(transform.position, attributes.path.corners[actualPathCorner]);
			// When the corner is within reach, the NPC snaps onto it, and any leftover distance
			// waits for the next tick.
			if (distance < t)
			{
				transform.position = attributes.path.corners[actualPathCorner];
				actualPathCorner++;
			}
			else
			{
				// Otherwise the NPC moves the fraction t / distance toward the corner and turns to
				// face the step. For example, 1 unit of a 4-unit gap is a fraction of 0.25.
				Vector3 coordinate = Vector3.Lerp(transform.position, path.corners[actualPathCorner], t / distance);
				Vector3 dir = coordinate - transform.position;
				transform.rotation = Quaternion.LookRotation(dir);
				transform.position = coordinate;
			}
		}
		else
		{
			// Past the last corner, the arrival is reported and walking restarts from corner 0 of
			// attributes.path.
			attributes.reachedTarget();
			actualPathCorner = 0;
		}
	}

	protected override void Deactivate()
	{
		// The null check covers level 4, where LOAController has removed the model.
		SkinnedMeshRenderer mesh = GetComponentInChildren<SkinnedMeshRenderer>();
		if (mesh != null)
			mesh.enabled = false;
	}

	protected override void Activate()
	{
		SkinnedMeshRenderer mesh = GetComponentInChildren<SkinnedMeshRenderer>();
		if (mesh != null)
			mesh.enabled = true;
	}
}
