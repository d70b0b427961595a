/*
 * Drives terrain snow and tree foliage from a UniStorm weather component. Start caches the weather
 * script and terrain tree prototypes and sets a global wind vector. Each Update pushes snow
 * parameters to global shader properties, then raises or lowers _SnowAmount from the temperature
 * and forecaster values. While snow builds up, noLeavesAmount climbs and UpdateTrees writes it as
 * alpha into fixed material slots of the first two tree prototypes.
 */
using UnityEngine;

/*
Example script to change snow accumulation and tree foliage based on temperature.
*/
[ExecuteInEditMode]

[AddComponentMenu("SnowManager")]

public class SnowManager : MonoBehaviour
{

	public Texture2D _SnowAlbedoSmoothnessTex;
	public Texture2D _SnowNormalTex;
	[Range(-100, 8000)]
	public float _SnowStartHeight = -100;
	[Range(0, 1)]
	public float _SnowHeightBlending = 0.01f;
	[Range(0, 1)]
	public float _SnowAmount = 0;
	[Range(0, 1)]
	public float _SnowIcyness = 0.5f;
	[Range(0, 1)]
	public float _SnowMicroErosion = 0;
	[Range(0, 1)]
	public float _SnowWindErosion = 0;
	[Range(0, 0.99f)]
	public float _SnowMelt = 0;
	/// <summary>
	/// Value actually sent as _SnowAmount after wind erosion, micro erosion and melt have scaled
	/// the raw amount.
	/// </summary>
	private float _adjustedSnowAmount;


	GameObject uniStormSystem;
	public UniStormWeatherSystem_C uniStormSystemScript;
	TreePrototype[] terrainTrees;
	/// <summary>
	/// Leaf fade progress from 0 to 1, seeded from _SnowAmount in Start; foliage alpha is 1 minus
	/// this.
	/// </summary>
	float noLeavesAmount;

	// Start is called before the first frame update
	void Start()
	{

		//Find uniStorm
		uniStormSystem = GameObject.Find("UniStormSystemEditor");
		// Requires an object with this exact name in the scene; a null result would fail on this
		// GetComponent call.
		uniStormSystemScript = uniStormSystem.GetComponent<UniStormWeatherSystem_C>();


		Vector3 d = this.transform.up;
		float _WindPower = 0.5f;
		Shader.SetGlobalVector("_Wind", new Vector4(d.x, d.y, d.z, _WindPower));

		noLeavesAmount = _SnowAmount;
		terrainTrees = Terrain.activeTerrain.terrainData.treePrototypes;
		// The first tree prototype prefab must have at least five child sphere colliders; those
		// five move to layer 2.
		SphereCollider[] treeColliders = terrainTrees[0].prefab.GetComponentsInChildren<SphereCollider>();
		treeColliders[0].gameObject.layer = 2;
		treeColliders[1].gameObject.layer = 2;
		treeColliders[2].gameObject.layer = 2;
		treeColliders[3].gameObject.layer = 2;
		treeColliders[4].gameObject.layer = 2;

		UpdateTrees();
	}

	// Update is called once per frame
	void Update()
	{

		UpdateSnowSettings();

		//Remove snow
		if ((uniStormSystemScript.temperatureType == 2 && uniStormSystemScript.temperature > 0) || (uniStormSystemScript.temperatureType != 2 && uniStormSystemScript.temperature > 32))
		{
			// Melting and accumulating both move 0.005 per second, so a full change between 0 and
			// 1 takes 200 seconds. The two branches never run in the same frame: temperatureType 2
			// splits them at 0, type 1 at 32, and other types can only melt.
			_SnowAmount -= Time.deltaTime * 0.005f;
			Shader.SetGlobalFloat("_LayerStrength", _SnowAmount);
			if (_SnowAmount <= 0f)
			{
				_SnowAmount = 0f;
			}
		}
		//Add Snow

		if ((uniStormSystemScript.weatherForecaster == 2 &&
		uniStormSystemScript.temperature <= 32 &&
		uniStormSystemScript.temperatureType == 1) || (uniStormSystemScript.weatherForecaster == 2 &&
		uniStormSystemScript.temperature <= 0 &&
		uniStormSystemScript.temperatureType == 2))
		{
			_SnowAmount += Time.deltaTime * 0.005f;
			Shader.SetGlobalFloat("_LayerStrength", _SnowAmount);
			if (_SnowAmount >= 1f)
			{
				_SnowAmount = 1f;
			}
			if (noLeavesAmount < 1f)
			{
				// Leaves fade only while snow accumulates, at 0.006 per second, about 167 seconds
				// from 0 to 1; nothing here brings them back.
				noLeavesAmount = noLeavesAmount + Time.deltaTime * 0.006f;
				UpdateTrees();
			}

			else
			{
				noLeavesAmount = 1;
			}
		}
	}

	void UpdateSnowSettings()
	{

		Shader.SetGlobalColor("_TreeColor", Color.blue);
		Shader.SetGlobalTexture("_SnowAlbedo", _SnowAlbedoSmoothnessTex);
		Shader.SetGlobalTexture("_SnowNormal", _SnowNormalTex);

		// Blending is scaled by 1000, so 0.01 becomes 10.
		Shader.SetGlobalVector("_SnowHeightParams", new Vector4(_SnowStartHeight, _SnowHeightBlending * 1000f, 0, 0));
		Shader.SetGlobalVector("_SnowWindErosion", new Vector4(_SnowWindErosion, _SnowMicroErosion, 0, 0));
		// Example: amount 0.5 with wind erosion 1, micro erosion 1 and melt 0.5 gives 0.55, then
		// 0.495, then 0.2475.
		_adjustedSnowAmount = Mathf.Lerp(_SnowAmount, Mathf.Clamp(_SnowAmount * 1.1f, 0, 1), _SnowWindErosion);
		_adjustedSnowAmount = Mathf.Lerp(_adjustedSnowAmount, _adjustedSnowAmount * 0.9f, _SnowMicroErosion);
		_adjustedSnowAmount -= _adjustedSnowAmount * _SnowMelt;
		Shader.SetGlobalFloat("_SnowAmount", _adjustedSnowAmount);
		// The second component eases toward 1: melt 0 gives 0, while melt 0.5 with amount 1 gives
		// 1 - 2^-5 = 0.96875.
		Shader.SetGlobalVector("_SnowMelt", new Vector4(_SnowMelt * _SnowAmount, 1f - Mathf.Pow(2f, -10f * _SnowMelt * _SnowAmount), 0, 0));
		Shader.SetGlobalFloat("_SnowIcyness", _SnowIcyness);
	}

	void UpdateTrees()
	{


		// Renderer and material indices are fixed, so the prefab must keep this order;
		// sharedMaterials edits reach every tree using these materials.
		Renderer[] renderers = terrainTrees[0].prefab.GetComponentsInChildren<MeshRenderer>();
		renderers[0].sharedMaterials[0].color = new Color(1, 1, 1, 1 - noLeavesAmount);
		renderers[0].sharedMaterials[2].color = new Color(1, 1, 1, 1 - noLeavesAmount);
		renderers[0].sharedMaterials[4].color = new Color(1, 1, 1, 1 - noLeavesAmount);
		renderers[1].sharedMaterials[0].color = new Color(1, 1, 1, 1 - noLeavesAmount);
		renderers[1].sharedMaterials[2].color = new Color(1, 1, 1, 1 - noLeavesAmount);
		renderers[1].sharedMaterials[3].color = new Color(1, 1, 1, 1 - noLeavesAmount);
		renderers[2].sharedMaterials[0].color = new Color(1, 1, 1, 1 - noLeavesAmount);
		renderers[2].sharedMaterials[3].color = new Color(1, 1, 1, 1 - noLeavesAmount);
		renderers[2].sharedMaterials[4].color = new Color(1, 1, 1, 1 - noLeavesAmount);

		BillboardRenderer rendererBillboard = terrainTrees[0].prefab.GetComponentInChildren<BillboardRenderer>();
		Material materialBillboard = rendererBillboard.sharedMaterial;
		materialBillboard.color = new Color(1, 1, 1, 1 - noLeavesAmount);

		renderers = terrainTrees[1].prefab.GetComponentsInChildren<MeshRenderer>();
		renderers[0].sharedMaterials[0].color = new Color(1, 1, 1, 1 - noLeavesAmount);
		renderers[0].sharedMaterials[3].color = new Color(1, 1, 1, 1 - noLeavesAmount);
		renderers[1].sharedMaterials[0].color = new Color(1, 1, 1, 1 - noLeavesAmount);
		renderers[1].sharedMaterials[3].color = new Color(1, 1, 1, 1 - noLeavesAmount);
		renderers[2].sharedMaterials[0].color = new Color(1, 1, 1, 1 - noLeavesAmount);
		// This slot follows _SnowAmount rather than noLeavesAmount, so it reappears as snow melts.
		renderers[2].sharedMaterials[2].color = new Color(1, 1, 1, 1 - _SnowAmount);

		rendererBillboard = terrainTrees[1].prefab.GetComponentInChildren<BillboardRenderer>();
		materialBillboard = rendererBillboard.sharedMaterial;
		materialBillboard.color = new Color(1, 1, 1, 1 - noLeavesAmount);

	}


}
