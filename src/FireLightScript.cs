/*
 * Drives a fireplace's flames, sparks and light from a burn timer, and on clients tracks whether
 * the local player can see the fire. StartFireAnimation arms the effect. OnUpdate is then fed the
 * remaining burn time and scales emission and light by a linear curve. StopFireAnimation or
 * OnReset zero everything and cut the particle caps to 0. Separately, render callbacks raycast
 * from the local camera to the fire at a throttled rate, flip FirePlace.isVisible and report
 * changes to NetSyncManagerFireplace unless the fireplace is already inArea. On clients the
 * FirePlace property must be set before rendering starts, since both visibility callbacks read it
 * without a null check.
 */
using Steamworks;
using UnityEngine;

public class FireLightScript : MonoBehaviour
{
	private float minIntensity;

	private float maxIntensity;

	private bool inFire;

	private bool ignite;

	private float timeLeft;

	public Light fireLight;

	public ParticleSystem fire;

	public ParticleSystem heat;

	public ParticleSystem spark;

	/// <summary>
	/// Maps seconds of burn time left to a strength from 0 to 1: 0 at 0 seconds, 1 at 15 seconds,
	/// linear in between.
	/// </summary>
	private AnimationCurve burnOutCurve = AnimationCurve.Linear(0f, 0f, 15f, 1f);

	private FirePlace firePlace;

	private float lastRaycast;

	private const float quickCooldown = 0.1f;

	private const float slowCooldown = 0.25f;

	private float random;

	public FirePlace FirePlace
	{
		get
		{
			return this.firePlace;
		}
		set
		{
			this.firePlace = value;
		}
	}

	/// <summary>
	/// Reads the timeLeft argument, not the field. Example: 7.5 s left gives strength 0.5, so the
	/// fire emits 62.5 and the sparks 7.5 particles per second, and the light sits at 0.8.
	/// </summary>
	public void OnUpdate(float timeLeft)
	{
		if (this.inFire)
		{
			// The first update after StartFireAnimation restores the particle caps that
			// StopFireAnimation set to 0; without this the emission rates below would spawn
			// nothing.
			if (this.ignite)
			{
				ParticleSystem.MainModule main = this.fire.main;
				ParticleSystem.MainModule main2 = this.spark.main;
				main.maxParticles = 1000;
				main2.maxParticles = 1000;
				this.ignite = false;
			}
			float num = this.burnOutCurve.Evaluate(timeLeft);
			ParticleSystem.EmissionModule emission3 = this.fire.emission;
			ParticleSystem.EmissionModule emission4 = this.spark.emission;
			emission3.rateOverTime = 125f * num;
			emission4.rateOverTime = 15f * num;
			this.minIntensity = 1.6f * num;
			this.maxIntensity = this.minIntensity + 0.4f;
			this.WaveAnimation();
		}
	}

	public void StartFireAnimation(float newTimeLeft)
	{
		this.timeLeft = newTimeLeft;
		this.inFire = true;
		this.ignite = true;
	}

	public void StopFireAnimation()
	{
		this.inFire = false;
		this.timeLeft = 0f;
		this.minIntensity = 0f;
		this.maxIntensity = 0f;
		this.WaveAnimation();
		ParticleSystem.EmissionModule emission = this.fire.emission;
		ParticleSystem.EmissionModule emission2 = this.spark.emission;
		emission.rateOverTime = 0f;
		emission2.rateOverTime = 0f;
		ParticleSystem.MainModule main = this.fire.main;
		ParticleSystem.MainModule main2 = this.spark.main;
		main.maxParticles = 0;
		main2.maxParticles = 0;
	}

	public void OnReset()
	{
		this.ignite = false;
		this.StopFireAnimation();
	}

	private void WaveAnimation()
	{
		this.fireLight.intensity = this.minIntensity;
	}

	/// <summary>
	/// Unity calls this when the renderer leaves the view of every camera; the fire then counts as
	/// unseen, and a client that had reported it as seen and is not inArea reports the removal.
	/// </summary>
	private void OnBecameInvisible()
	{
		if (SteamP2PManager.isServer)
		{
			return;
		}
		if (!this.firePlace.inArea && this.firePlace.isVisible)
		{
			NetSyncManagerFireplace.Instance.Action_DeleteInAreaPlayer(this.firePlace);
		}
		this.firePlace.isVisible = false;
	}

	private void OnWillRenderObject()
	{
		if (SteamP2PManager.isServer)
		{
			return;
		}
		float time = Time.time;
		// Polls every 0.1 s while the fire is unseen, so it is picked up quickly, and every 0.25 s
		// once it is seen.
		float num = (!this.firePlace.isVisible) ? 0.1f : 0.25f;
		if (time < this.lastRaycast + num)
		{
			return;
		}
		this.lastRaycast = time;
		SteamNetworkPlayer localPlayer = SteamP2PManager.activeManager.LocalPlayer;
		float maxDistance = 100f;
		int mask = 513;
		Vector3 position = localPlayer.Controller.GetMainCameraTransform().position;
		Vector3 position2 = base.transform.position;
		// Builds the direction from the camera to a point firePlace.height above the fire's pivot.
		// For example, a fire at y 2 with height 1 and a camera at y 1.5 gives a y component of
		// 1.5.
		position2.x -= position.x;
		position2.y += this.firePlace.height - position.y;
		position2.z -= position.z;
		RaycastHit raycastHit;
		// Only a direct hit on this object's own collider counts as seen; hitting anything else in
		// the masked layers, or nothing within 100 units, counts as blocked.
		if (Physics.Raycast(position, position2, out raycastHit, maxDistance, mask, QueryTriggerInteraction.Ignore))
		{
			if (raycastHit.transform == base.transform)
			{
				// Add and delete are sent only when isVisible changes, so repeated polls with the
				// same result send nothing, and fireplaces that are inArea never send from here.
				if (!this.firePlace.isVisible && !this.firePlace.inArea)
				{
					NetSyncManagerFireplace.Instance.Action_AddInAreaPlayer(this.firePlace);
				}
				this.firePlace.isVisible = true;
			}
			else
			{
				if (!this.firePlace.inArea && this.firePlace.isVisible)
				{
					NetSyncManagerFireplace.Instance.Action_DeleteInAreaPlayer(this.firePlace);
				}
				this.firePlace.isVisible = false;
			}
		}
		else
		{
			if (!this.firePlace.inArea && this.firePlace.isVisible)
			{
				NetSyncManagerFireplace.Instance.Action_DeleteInAreaPlayer(this.firePlace);
			}
			this.firePlace.isVisible = false;
		}
	}
}
