/*
 * Drives a rain-and-snow surface model from the UniStorm weather system and pushes the results to
 * global shader properties, post-processing color grading and tree materials. Awake caches shader
 * property IDs and then calls OnReset, which zeroes the accumulators and writes a dry starting
 * state. Each OnUpdate call reads temperature and precipitation from unistorm, integrates wetness,
 * cracks, puddles and snow over Time.deltaTime, clamps them to 0..1 and republishes every global.
 * Seasonal progress from GameTime drives color grading, sun dimming, tree colors and cutoffs, and
 * a switch of terrain tree billboards between fall and winter sets.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class LuxDynamicWeather : MonoBehaviour
{

    /// <summary>
    /// Set in Awake, so the last instance to wake is the one this field refers to.
    /// </summary>
    public static LuxDynamicWeather instance;
#region Editor

    [Header("Dynamic Weather")]
    public UniStormWeatherSystem_C unistorm;

    /// <summary>
    /// Multiplies every per-second rate in OnUpdate, so 2 makes wetness, puddles, snow and the
    /// water-to-snow ratio change twice as fast.
    /// </summary>
    [Range(0.1f, 4f)]
    [Space(10)]
    public float TimeScale = 1;

    /// <summary>
    /// OnUpdate overwrites this each call with the larger of UniStorm's rain and snow emission
    /// rates, each divided by its storm maximum.
    /// </summary>
    [Range(0,1), Tooltip("Controls rain and snow intensity according to the given temperature.")]
    public float Rainfall = 0.0f;

    [Tooltip("Next to 'Rainfall' 'Temperature' is the most important input as it decides whether it rains or snows.'")]
    [Range(-40,40)]
    public float Temperature = 20;

    [ReadOnlyRange(0,1)]
    public float RainIntensity;

    [ReadOnlyRange(0,1)]
    public float SnowIntensity;

    [Range(0,1)]
    [Space(10)]
    public float WetnessInfluenceOnAlbedo = 0.85f;

    [Range(0,1)]
    public float WetnessInfluenceOnSmoothness = 0.50f;

    [Range(0,1)]
    [Space(15)]
    public float AccumulatedWetness = 0f;

    [Range(0,1)]
    public float AccumulationRateWetness = 0.35f;

    [Range(0,0.5f)]
    public float EvaporationRateWetness = 0.075f;

    [Range(0,1)]
    public float AccumulatedCracks = 0f;
    [Range(0,1)]
    [Space(10)]
    public float AccumulationRateCracks = 0.25f;
    
    [Range(0,1)]
    public float AccumulatedPuddles = 0.0f;
    [Range(0,1)]
    public float AccumulationRatePuddles = 0.2f;

    [Range(0,0.5f)]
    public float EvaporationRateCracks = 0.2f;
    [Range(0,0.5f)]
    public float EvaporationRatePuddles = 0.1f;

    /// <summary>
    /// Derived in OnUpdate as the larger of AccumulatedCracks and AccumulatedPuddles; it feeds the
    /// extra snow that forms from standing water when freezing.
    /// </summary>
    [ReadOnlyRange(0,1)]
    public float AccumulatedWater;

    [Range(0,1)]    
    [Space(5)]
    public float AccumulatedSnow = 0f;

    [Range(0,0.5f)]
    [Space(5)]
    public float AccumulationRateSnow = 0.1f;

    /// <summary>
    /// Fraction of precipitation and standing water treated as frozen, 0 fully liquid to 1 fully
    /// frozen; it rises below 0 °C and falls above it in OnUpdate.
    /// </summary>
    [Range(0,1)]
    [Space(5)]
    public float WaterToSnow = 0.01f;

    /// <summary>
    /// Always written as 1 - WaterToSnow at the end of the accumulation step.
    /// </summary>
    [ReadOnlyRange(0,1)]
    public float SnowMelt;

    [Range(0.01f,1)]
	[Space(15)]
	public float WaterToSnowTimeScale = 1;

	[Range(0.01f,1)]
	public float SnowToWaterTimeScale = 1;

	/// <summary>
	/// Maps WaterToSnow to the value whose complement is sent as the snow-melt shader vector; with
	/// the default keys, 0 maps to 0.25 and 1 to 1.
	/// </summary>
	public AnimationCurve WaterToSnowCurve = new AnimationCurve( new Keyframe(0, 0.25f), new Keyframe(1, 1) );

    [Header("Snow")]
    public Color SnowColor = Color.white;    
    public Color SnowSpecularColor = new Color(0.2f, 0.2f, 0.2f, 1.000000f);
    public Color SnowScatterColor;
    [Range(0,1)]
    public float SnowDiffuseScatteringBias;
    [Range(1,10)]
    public float SnowDiffuseScatteringContraction = 8;
    [Tooltip("Mask in (G) Normal in (BA)")]
    [Space(5)]
    public Texture2D SnowMask;    
	[Tooltip("Snow and Water Bump in (GA) Snow Smoothness in (B)")]
    public Texture2D SnowAndWaterBump;
    [Range(-100, 8000)]
    public float SnowStartHeight = -100.0f;
    [Range(0, 1)]
    public float SnowHeightBlending = 0.01f;

    // Snow: World Mapped Snow
    [Header("World mapped Snow")]
    [Space(4)]
    public float SnowTiling = 0.2f;
    public float SnowDetailTiling = 0.5f;
    public float SnowMaskTiling = 0.01f;
    public float SnowMaskDetailTiling = 0.37f;
    public float SnowNormalStregth = 1;
    public float SnowNormalDetailStrength = 0.3f;

    /// <summary>
    /// Not read or written by any method here.
    /// </summary>
    private float Lux_adjustedSnowAmount;

	[Header("Rain")] 
    public Texture2D RainRipples;
    public float RippleTiling = 4;
    public float RippleAnimSpeed = 1;
    [Range(0,1)]
    public float RippleRefraction = 0.5f;
            	
    /// <summary>
    /// Sampled with the season position from GameTime (day of season plus fraction of the day);
    /// with the default keys it ramps from 0 on day 3 to 1 on day 13 and drives color grading and
    /// sun dimming.
    /// </summary>
    [SerializeField] 
    private AnimationCurve FXCurve = AnimationCurve.Linear(3f, 0f, 13f, 1f);
    [SerializeField]
    private AnimationCurve TreeCurve = AnimationCurve.Linear(3f, 0f, 9f, 1f);
    [SerializeField]
    private AnimationCurve TreeColorCurve = AnimationCurve.Linear(5f, 0f, 9f, 1f);

 	/// <summary>
 	/// Color-grading end points blended by the FXCurve level; Min is used at level 0 and Max at
 	/// level 1, so at 0.5 the temperature is -8 - 0.5 * (-8 - -20) = -14.
 	/// </summary>
 	const float ColorTempMin = -8;
	const float ColorTempMax = -20;

	const float SaturationMin = 1.14f;
	const float SaturationMax = 0.8f;

	const float ChannelBlueMin = 1;
	const float ChannelBlueMax = 1.12f;

	[Header("PostProcess")]
	[SerializeField]
	private PostProcessingProfile postFXProfile;

	[Header("Dynamic Trees")]
    [SerializeField]
    private DynamicTreeMaterial[] dynamicTreeMaterials;
    [SerializeField]
    private DynamicTreeBillboard[] dynamicTreeBillboards;
    [SerializeField]
    private DynamicTreeBranch[] dynamicTreeBranches;

    /// <summary>
    /// Material and foliage end points for one tree material; the static IDs are filled in Awake
    /// and shared by all entries.
    /// </summary>
    [System.Serializable]
    class DynamicTreeMaterial
    {
        public Material mat;
        public Color cMin, cMax;
        public float cutOffMin, cutOffMax;
        
        public static int Cutoff;
        public static int MainColor;
    }

    [System.Serializable]
    class DynamicTreeBillboard
    {
        public enum State { Winter, Fall, None }
        public int tPrototypeIndex;
		public BillboardAsset bFall;
		public BillboardAsset bWinter;

        /// <summary>
        /// Static and starting at None, so the first OnUpdate always differs from the desired Fall
        /// or Winter state and triggers a billboard change.
        /// </summary>
        public static State currentState = State.None;

    }
    [System.Serializable]
    class DynamicTreeBranch
    {
        public Material mat;
        public Color cMin, cMax;
        public static int MainColor;
    }
#endregion

    /// <summary>
    /// Shader property IDs resolved once in Awake so the per-update Shader.SetGlobal calls avoid
    /// string lookups.
    /// </summary>
    int RainSnowIntensityPID;
    int WaterFloodLevelPID;
    int RainRipplesPID;
    int RippleAnimSpeedPID;
    int RippleTilingPID;
    int RippleRefractionPID;

    int SnowHeightParamsPID;

	int WaterToSnowPID;
    int SnowMeltPID;

    int SnowAmountPID;
    int SnowColorPID;
    int SnowSpecColorPID;
    int SnowScatterColorPID;
    int SnowScatteringBiasPID;
    int SnowSnowScatteringContractionPID;

    int WorldMappedSnowTilingPID;
    int WorldMappedSnowStrengthPID;

    int SnowMaskPID;
    int SnowWaterBumpPID;



    void Awake()
    {
        instance = this;

        DynamicTreeMaterial.Cutoff      = Shader.PropertyToID("_Cutoff");
        DynamicTreeMaterial.MainColor   = Shader.PropertyToID("_Color");

        DynamicTreeBranch.MainColor     = Shader.PropertyToID("_Color");


		RainSnowIntensityPID = Shader.PropertyToID("_Lux_RainfallRainSnowIntensity");
		WaterFloodLevelPID = Shader.PropertyToID("_Lux_WaterFloodlevel");

		RainRipplesPID = Shader.PropertyToID("_Lux_RainRipples");
		RippleAnimSpeedPID = Shader.PropertyToID("_Lux_RippleAnimSpeed");
		RippleTilingPID = Shader.PropertyToID("_Lux_RippleTiling");
		RippleRefractionPID = Shader.PropertyToID("_Lux_RippleRefraction");

		SnowHeightParamsPID = Shader.PropertyToID("_Lux_SnowHeightParams");
		WaterToSnowPID = Shader.PropertyToID("_Lux_WaterToSnow");
		SnowMeltPID = Shader.PropertyToID("_Lux_SnowMelt");
		SnowAmountPID = Shader.PropertyToID("_Lux_SnowAmount");
		SnowColorPID = Shader.PropertyToID("_Lux_SnowColor");
		SnowSpecColorPID = Shader.PropertyToID("_Lux_SnowSpecColor");		
		SnowScatterColorPID = Shader.PropertyToID("_Lux_SnowScatterColor");
		SnowScatteringBiasPID = Shader.PropertyToID("_Lux_SnowScatteringBias");
		SnowSnowScatteringContractionPID = Shader.PropertyToID("_Lux_SnowScatteringContraction");

		WorldMappedSnowTilingPID = Shader.PropertyToID("_Lux_WorldMappedSnowTiling");
		WorldMappedSnowStrengthPID = Shader.PropertyToID("_Lux_WorldMappedSnowStrength");

		SnowMaskPID = Shader.PropertyToID("_Lux_SnowMask");
        SnowWaterBumpPID = Shader.PropertyToID("_Lux_SnowWaterBump");        
    
        // OnReset dereferences postFXProfile, so the profile must be assigned before this object
        // wakes.
        OnReset();
    }

    public void OnReset()
    {
		// OnUpdate replaces this with UniStorm's temperature on its first call, so the value only
		// matters until then.
		Temperature = 30;

		Rainfall = 0f;

		AccumulatedSnow = 0;
        AccumulatedWetness = 0;
        AccumulatedCracks = 0;
        AccumulatedPuddles = 0;
        AccumulatedWater = 0;
		SnowMelt = 0;

		// Post processing effects
		float curveVal = 0;
		// With the default FXCurve, an input of 0 lies before the first key and evaluates to 0,
		// giving the Min grading values.
		float fxLevel = FXCurve.Evaluate(curveVal);
		// The settings struct is copied, edited and assigned back; the edits only take effect
		// through that final assignment.
		var model = postFXProfile.colorGrading.settings;				

		model.basic.temperature = ColorTempMin - fxLevel * (ColorTempMin - ColorTempMax);
		model.basic.saturation = SaturationMin - fxLevel * (SaturationMin - SaturationMax);

		model.channelMixer.blue.z = ChannelBlueMin - fxLevel * (ChannelBlueMin - ChannelBlueMax);

		postFXProfile.colorGrading.settings = model;


		// Snow level
		SnowIntensity = Rainfall*WaterToSnow;
		RainIntensity = Rainfall - SnowIntensity;

		float SnowMeltVal = WaterToSnowCurve.Evaluate(WaterToSnow);
		WaterToSnow = Mathf.Clamp(WaterToSnow, 0, 1);

		// The second component eases the ratio exponentially, e.g. 0.1 becomes 1 - 2^-1 = 0.5, so
		// small amounts of freezing show up quickly.
		Shader.SetGlobalVector(WaterToSnowPID, new Vector4(WaterToSnow, (1f-Mathf.Pow(2,-10*WaterToSnow)),0,0));
		Shader.SetGlobalVector(SnowMeltPID, new Vector4((1-SnowMeltVal), (1f-Mathf.Pow(2,-10*(1-SnowMeltVal))),0,0));

		// Blending is scaled by 1000, so the default 0.01 is sent as 10.
		Shader.SetGlobalVector(SnowHeightParamsPID, new Vector4(SnowStartHeight, SnowHeightBlending*1000, 0, 0));
		Shader.SetGlobalVector (RainSnowIntensityPID, new Vector3(Rainfall, RainIntensity, SnowIntensity));
		Shader.SetGlobalVector (WaterFloodLevelPID, new Vector4 (AccumulatedCracks, AccumulatedPuddles, AccumulatedWetness * WetnessInfluenceOnAlbedo, AccumulatedWetness * WetnessInfluenceOnSmoothness));
		Shader.SetGlobalFloat (SnowAmountPID, AccumulatedSnow *WaterToSnow);

		Shader.SetGlobalTexture (SnowMaskPID, SnowMask);
		Shader.SetGlobalTexture (SnowWaterBumpPID, SnowAndWaterBump);

		if (RainRipples)
			Shader.SetGlobalTexture (RainRipplesPID, RainRipples);

		Shader.SetGlobalFloat (RippleAnimSpeedPID, RippleAnimSpeed);
		Shader.SetGlobalFloat (RippleTilingPID, RippleTiling);
		Shader.SetGlobalFloat (RippleRefractionPID, RippleRefraction);

		Shader.SetGlobalColor (SnowColorPID, SnowColor);
		Shader.SetGlobalColor (SnowSpecColorPID, SnowSpecularColor);

		Shader.SetGlobalVector (WorldMappedSnowTilingPID, new Vector4(SnowTiling, SnowDetailTiling, SnowMaskTiling, SnowMaskDetailTiling));
		Shader.SetGlobalVector (WorldMappedSnowStrengthPID, new Vector2(SnowNormalStregth, SnowNormalDetailStrength));

		Shader.SetGlobalVector (SnowScatterColorPID, SnowScatterColor);
		Shader.SetGlobalFloat (SnowScatteringBiasPID, SnowDiffuseScatteringBias);
		Shader.SetGlobalFloat (SnowSnowScatteringContractionPID, SnowDiffuseScatteringContraction);

    }


    /// <summary>
    /// OnUpdate is not a Unity message, so it runs only when called; it reads unistorm.rain,
    /// unistorm.snow and unistorm.sun, which must be set.
    /// </summary>
    public void OnUpdate()
    {
		Temperature = unistorm.TemperatureInCelsius ();
		Rainfall = Mathf.Max (unistorm.rain.emission.rateOverTime.constantMax / unistorm.maxStormRainIntensity, unistorm.snow.emission.rateOverTime.constantMax / unistorm.maxSnowStormIntensity);

		// Mathf.Lerp clamps its factor to 0..1, so at or below 0 °C wetness and crack evaporation
		// are zero, and at 40 °C or above they reach the full rate; puddles use the absolute
		// temperature instead.
		float eWetness = Mathf.Lerp(0, EvaporationRateWetness, Temperature/40f);
		float eCracks = Mathf.Lerp(0, EvaporationRateCracks, Temperature/40f);
		float ePuddles = Mathf.Lerp(0, EvaporationRatePuddles, Mathf.Abs(Temperature)/40f);

		// t is |Temperature| / 40 clamped to 0..1, e.g. 20 °C or -20 °C give 0.5, and sets how
		// fast water freezes or thaws.
		float t = Mathf.Abs(Temperature);
		t = Mathf.Lerp(0f, 1f, t/40f);

		// Different behaviour due to negative or positive temperature
		if (Temperature > 0) {
			
			// Thawing lowers the frozen fraction, e.g. t 0.5, deltaTime 0.02 and both time scales
			// 1 remove 0.01 per call.
			WaterToSnow -= t * Time.deltaTime * TimeScale * SnowToWaterTimeScale;
			WaterToSnow = Mathf.Clamp01(WaterToSnow);

			// Melt is proportional to the thawed fraction and to the snow present, so a full snow
			// cover melts fastest; the same amount is added to wetness and removed from snow
			// below.
			float meltSpeed = Mathf.Clamp01((1 - WaterToSnow) * AccumulatedSnow* Time.deltaTime* TimeScale* SnowToWaterTimeScale*4);

			// RainIntensity here is the value computed at the end of the previous call or in
			// OnReset.
			float rainDelta = RainIntensity * Time.deltaTime * TimeScale;
			
			AccumulatedWetness += rainDelta * AccumulationRateWetness + meltSpeed;
			AccumulatedCracks += rainDelta * AccumulationRateCracks;
			AccumulatedPuddles += rainDelta * AccumulationRatePuddles;

			// Evaporation
			if (Rainfall <= 0.0001f)
			{
				AccumulatedWetness -= eWetness * Time.deltaTime * TimeScale / 6f;
				AccumulatedCracks -= eCracks * Time.deltaTime * TimeScale / 6f;
				AccumulatedPuddles -= ePuddles * Time.deltaTime * TimeScale / 6f;
			}

			AccumulatedSnow = AccumulatedSnow - meltSpeed;
		}
		else
		{		
			WaterToSnow += t * Time.deltaTime * TimeScale * WaterToSnowTimeScale;
			WaterToSnow = Mathf.Clamp01(WaterToSnow);

			// Snow grows from falling snow and from freezing of standing water, each term slowed
			// by a factor of 10.
			AccumulatedSnow += SnowIntensity * AccumulationRateSnow * Time.deltaTime* TimeScale/ 10f + WaterToSnow * Mathf.Clamp01(AccumulatedWater)  * Time.deltaTime* TimeScale/ 10f * WaterToSnowTimeScale;

			// While freezing, wetness, cracks and puddles all drain at the frozen fraction's rate,
			// as their water turns into snow.
			AccumulatedWetness -= WaterToSnow * Time.deltaTime* TimeScale* WaterToSnowTimeScale;
			AccumulatedCracks -= WaterToSnow * Time.deltaTime* TimeScale* WaterToSnowTimeScale;
			AccumulatedPuddles -= WaterToSnow * Time.deltaTime* TimeScale* WaterToSnowTimeScale;
		}

		// The clamps keep every accumulator in 0..1 after subtractions that can overshoot below
		// zero.
		AccumulatedSnow = Mathf.Clamp01(AccumulatedSnow);
		AccumulatedWetness = Mathf.Clamp01(AccumulatedWetness);
		AccumulatedCracks = Mathf.Clamp01(AccumulatedCracks);
		AccumulatedPuddles = Mathf.Clamp01(AccumulatedPuddles);
		AccumulatedWater = Mathf.Max(AccumulatedCracks, AccumulatedPuddles);
		SnowMelt = 1-WaterToSnow;

		// Position in the season: the day index plus the elapsed fraction of the current day, so
		// halfway through day 5 gives 5.5.
		float curveVal = GameTime.GetDayOfSeason ()  + GameTime.getRawHourOfDay() / GameTime.DAY_IN_HOURS;
		float fxLevel = FXCurve.Evaluate (curveVal);
		var model = postFXProfile.colorGrading.settings;				

		model.basic.temperature = ColorTempMin - fxLevel * (ColorTempMin - ColorTempMax);
		model.basic.saturation = SaturationMin - fxLevel * (SaturationMin - SaturationMax);

		model.channelMixer.blue.z = ChannelBlueMin - fxLevel * (ChannelBlueMin - ChannelBlueMax);

		postFXProfile.colorGrading.settings = model;

		// Scales the sun's current intensity by up to 15 percent, e.g. fxLevel 1 multiplies it by
		// 0.85.
		unistorm.sun.intensity *= (1f - (fxLevel * 0.15f));

		// Trees
		fxLevel = TreeCurve.Evaluate (curveVal);
		// Tree color blending uses its own curve, while cutoff uses TreeCurve; both read the same
		// season position.
		float curveProcctoMax =TreeColorCurve.Evaluate (curveVal);

		for (int i = 0; i < dynamicTreeMaterials.Length; i++) {			
			DynamicTreeMaterial dtm = dynamicTreeMaterials [i];
            dtm.mat.SetColor (DynamicTreeMaterial.MainColor, Color.Lerp (dtm.cMin, dtm.cMax, curveProcctoMax));
            // Interpolates cutoff from cutOffMin at level 0 to cutOffMax at level 1.
            dtm.mat.SetFloat (DynamicTreeMaterial.Cutoff, dtm.cutOffMin - fxLevel * (dtm.cutOffMin - dtm.cutOffMax));
		}
		for (int i = 0; i < dynamicTreeBranches.Length; i++) {			
			DynamicTreeBranch dtb = dynamicTreeBranches [i];
            dtb.mat.SetColor (DynamicTreeBranch.MainColor, Color.Lerp (dtb.cMin, dtb.cMax, curveProcctoMax));
		}

		// Trees: Dynamic Billboards
        DynamicTreeBillboard.State desiredState = curveProcctoMax < 0.5f ? DynamicTreeBillboard.State.Fall : DynamicTreeBillboard.State.Winter;
        if (desiredState != DynamicTreeBillboard.currentState) {
            ChangeDynamicBillboards(desiredState);
        }

		// Rain and snow intensities are recomputed from the updated frozen fraction, and the next
		// call's accumulation uses these values.
		SnowIntensity = Rainfall*WaterToSnow;
		RainIntensity = Rainfall - SnowIntensity;

		float SnowMeltVal = WaterToSnowCurve.Evaluate(WaterToSnow);
		WaterToSnow = Mathf.Clamp(WaterToSnow, 0, 1);

		Shader.SetGlobalVector(WaterToSnowPID, new Vector4(WaterToSnow, (1f-Mathf.Pow(2,-10*WaterToSnow)),0,0));
		Shader.SetGlobalVector(SnowMeltPID, new Vector4((1-SnowMeltVal), (1f-Mathf.Pow(2,-10*(1-SnowMeltVal))),0,0));

		Shader.SetGlobalVector(SnowHeightParamsPID, new Vector4(SnowStartHeight, SnowHeightBlending*1000, 0, 0));
		Shader.SetGlobalVector (RainSnowIntensityPID, new Vector3(Rainfall, RainIntensity, SnowIntensity));
		Shader.SetGlobalVector (WaterFloodLevelPID, new Vector4 (AccumulatedCracks, AccumulatedPuddles, AccumulatedWetness * WetnessInfluenceOnAlbedo, AccumulatedWetness * WetnessInfluenceOnSmoothness));
		// Snow shows only as far as the water has frozen, so a full snow cover at WaterToSnow 0.5
		// renders as 0.5.
		Shader.SetGlobalFloat (SnowAmountPID, AccumulatedSnow *WaterToSnow);

		Shader.SetGlobalTexture (SnowMaskPID, SnowMask);
		Shader.SetGlobalTexture (SnowWaterBumpPID, SnowAndWaterBump);

		// A missing ripple texture leaves the previously set global texture in place.
		if (RainRipples)
			Shader.SetGlobalTexture (RainRipplesPID, RainRipples);

		Shader.SetGlobalFloat (RippleAnimSpeedPID, RippleAnimSpeed);
		Shader.SetGlobalFloat (RippleTilingPID, RippleTiling);
		Shader.SetGlobalFloat (RippleRefractionPID, RippleRefraction);

		Shader.SetGlobalColor (SnowColorPID, SnowColor);
		Shader.SetGlobalColor (SnowSpecColorPID, SnowSpecularColor);

		Shader.SetGlobalVector (SnowScatterColorPID, SnowScatterColor);
		Shader.SetGlobalFloat (SnowScatteringBiasPID, SnowDiffuseScatteringBias);
		Shader.SetGlobalFloat (SnowSnowScatteringContractionPID, SnowDiffuseScatteringContraction);

		Shader.SetGlobalVector (WorldMappedSnowTilingPID, new Vector4(SnowTiling, SnowDetailTiling, SnowMaskTiling, SnowMaskDetailTiling));
		Shader.SetGlobalVector (WorldMappedSnowStrengthPID, new Vector2(SnowNormalStregth, SnowNormalDetailStrength));
    }






    #region Billboards
    /// <summary>
    /// Swaps billboard assets on the prefabs of the listed terrain tree prototypes and sets
    /// UniStorm's month counter to 12 for winter or 10 for fall.
    /// </summary>
    void ChangeDynamicBillboards(DynamicTreeBillboard.State newState)
    {
        Terrain t = Terrain.activeTerrain;
        // Without an active terrain nothing changes and currentState stays as it was, so the next
        // OnUpdate tries again.
        if (t != null)
        {
            TreePrototype[] tp = t.terrainData.treePrototypes;
            if (newState == DynamicTreeBillboard.State.Winter)
            {
                UniStormWeatherSystem_C.instance.monthCounter = 12;
                for (int i = 0; i < dynamicTreeBillboards.Length; i++)
                {
                    // Each tPrototypeIndex must be a valid index into the terrain's prototypes,
                    // and its prefab must have a BillboardRenderer in its children.
                    tp[dynamicTreeBillboards[i].tPrototypeIndex].prefab.GetComponentInChildren<BillboardRenderer>().billboard = dynamicTreeBillboards[i].bWinter;
                }
            }
            else
            {
                UniStormWeatherSystem_C.instance.monthCounter = 10;
                for (int i = 0; i < dynamicTreeBillboards.Length; i++)
                {
                    tp[dynamicTreeBillboards[i].tPrototypeIndex].prefab.GetComponentInChildren<BillboardRenderer>().billboard = dynamicTreeBillboards[i].bFall;
                }
            }


            // Recording the state prevents repeating this swap every update; RefreshPrototypes
            // makes the terrain pick up the changed prefabs.
            DynamicTreeBillboard.currentState = newState;
            t.terrainData.RefreshPrototypes();
        }
    }
    #endregion
}
