/*
 * Turns the NPC toward a player and returns Running until that player's animator reports standing.
 * The NPC's own animator state chooses the response. A drinking NPC takes the player's yaw plus
 * 180 degrees. A sitting NPC gets an NPCHeadLook aimed at the player. Otherwise the NPC snaps onto
 * the NavMesh near the player before taking that yaw. The drinking and default cases disable the
 * NavMeshAgent.
 */
using UnityEngine;
using UnityEngine.AI;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
	[TaskDescription("Rotates the transform to the target.")]
	[TaskCategory("Basic/Transform")]
	public class LookAtTarget : Action
	{
		public SharedNPCModel model;
		public SharedTransform target;

		public override TaskStatus OnUpdate()
		{
			if(IsIdle() == false)
			{
				return TaskStatus.Running;
			}

			Animator animator = model.Value.animator;

			Vector3 charpos;
			Vector3 charscale;
			Vector3 charEulerAngle;
			target.Value.GetComponent<Steamworks.SteamNetworkPlayer>().GetActualPivotValues(out charpos, out charscale, out charEulerAngle);

			//Drinking
			if(animator.GetBool(AnimatorValue.IsDrinking.GetHashFromValue()) == true)
			{
				// The added 180 makes the NPC face the player. For example, a player yaw of 270
				// gives 450, which the loops bring back to 90.
				float value = charEulerAngle.y + 180;
				while (value < -360) value += 360;
				while (value > 360) value -= 360;
				charEulerAngle.y = value;
				transform.localEulerAngles = charEulerAngle;
				gameObject.GetComponent<NavMeshAgent>().enabled = false;
			}
			else if(animator.GetBool(AnimatorValue.IsSitting.GetHashFromValue()))
			{
				NPCHeadLook nPCHeadLook = model.Value.gameObject.AddComponent<NPCHeadLook>();
				nPCHeadLook.target = target;
				nPCHeadLook.animator = model.Value.animator;
			}
			else
			{
				NavMeshHit loc;
				// Samples within 3 units of the pivot, offset by 1.5 times its scale. On a miss
				// the position stays unchanged.
				if (NavMesh.SamplePosition(charpos + charscale * 1.5f, out loc, 3.0f, NavMesh.AllAreas))
				{
					transform.localPosition = loc.position;
				}
				float value = charEulerAngle.y + 180;
				while (value < -360) value += 360;
				while (value > 360) value -= 360;
				charEulerAngle.y = value;
				transform.localEulerAngles = charEulerAngle;
				gameObject.GetComponent<NavMeshAgent>().enabled = false;
			}

			return TaskStatus.Success;
		}

		private bool IsIdle()
		{
			Animator animator = target.Value.GetComponent<Animator>();
			return animator != null && animator.GetBool(AnimatorHashDatabase.Standing);
		}
	}
}
