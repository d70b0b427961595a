/*
 * Turns a hit into an animator hit type: hits within 65 degrees of the front become a guard while
 * defending or a random rib or head reaction, and wider angles stay rib hits.
 */
using UnityEngine;
using Game;

public class NPCHitHandler : HitHandler
{
	public NPCHitHandler() { }

	public override void DealDamage(float damage, float angle)
	{
		int hitType = 0;
		// Random.Range with ints excludes the maximum, so it yields 0 or 1, ribHit or headHit.
		if (angle <= 65)
		{
			if (defenseEndTime == null)
			{
				if (defenseStartTime + defenseTiming > Time.time)
				{
					Debug.LogError("Ma dostat bonus za dobre nacasovy kryt, ale neni to naimplementovane!");
				}
				hitType = defenseHit;
			}
			else
			{
				//Hit by any hit
				hitType = Random.Range(0, 2);
			}
		}
		GetComponent<Animator>().SetTrigger(AnimatorHashDatabase.Hit);
		GetComponent<Animator>().SetInteger(AnimatorHashDatabase.HitType, hitType);
	}
}
