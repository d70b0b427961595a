using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game;

namespace Game
{
	/// <summary>
	/// Base for anything that takes hits. A hit is dropped, not queued, while the 0.4 s window
	/// after the previous hit runs.
	/// </summary>
	public abstract class HitHandler : MonoBehaviour
	{
		protected HitHandler() { }

		/// <summary>
		/// Static, so one WaitForSeconds instance serves every handler.
		/// </summary>
		static WaitForSeconds damageCooldown = new WaitForSeconds(0.4f);

		public float damagePower = 0;
		public float defenseStartTime = 0;
		public Nullable<float> defenseEndTime = 0;
		protected const float defenseTiming = 1f;

		protected const int ribHit = 0;
		protected const int headHit = 1;
		protected const int defenseHit = 2;

		bool dealDamage = false;
		/// <summary>
		/// Passes just damage and received angle, the rest must be handled by derrived classes
		/// </summary>
		/// <param name="damage"></param>
		/// <param name="angle"></param>
		public abstract void DealDamage(float damage, float angle);

		/// <summary>
		/// Handle any incoming damage
		/// </summary>
		/// <param name="damage">Given damage in floats</param>
		/// <param name="source">Where the damage came from</param>
		public void Hit(float damage, Vector3 source)
		{
			if (!dealDamage)
			{
				// Vector3.Angle returns 0 to 180 degrees, measured between the backward direction
				// and source.
				DealDamage(damage, Vector3.Angle(transform.forward * -1, source));
				// The coroutine runs synchronously up to its first yield, so the flag is already
				// set when Hit returns.
				StartCoroutine(Immortal());
			}
		}

		//Make player immortal for 0.4 seconds after being hit
		IEnumerator Immortal()
		{
			dealDamage = true;
			yield return damageCooldown;
			dealDamage = false;
		}
	}
}
