/*
 * Turns the UniStorm weather system on and off as scenes change. Awake subscribes to scene-entered
 * events and disables Update. Entering scene 1 wires the local player's objects into the UniStorm
 * instance, activates it and enables per-frame weather updates. Entering scene 0 deactivates it,
 * zeroes the accumulated weather values and disables updates; other scene values change nothing.
 */
using System;
using Steamworks;

using UnityEngine;
using Random = UnityEngine.Random;
public class UnistormSystemActivator : MonoBehaviour
{
    private void Awake()
    {
        SteamGameManager.Instance.OnSceneEntered += OnSceneEntered;
        // Update stays off until scene 1 is entered, so OnUpdate never runs before the components
        // are wired.
        enabled = false;
    }

    // The weather's wetness, puddles and snow follow UniStorm while in the city.
    void Update()
    {
        LuxDynamicWeather.instance.OnUpdate();
    }

    void OnSceneEntered(uint scene)
    {
        switch (scene)
        {
            case 0:
                UniStormWeatherSystem_C.instance.Deactivate();
                // Zeroed so that wetness, puddles and snow do not carry over into the next time
                // scene 1 is entered.
                LuxDynamicWeather.instance.AccumulatedWetness = 0;
                LuxDynamicWeather.instance.AccumulatedCracks = 0;
                LuxDynamicWeather.instance.AccumulatedPuddles = 0;
                LuxDynamicWeather.instance.AccumulatedWater = 0;
                LuxDynamicWeather.instance.AccumulatedSnow = 0;
                LuxDynamicWeather.instance.WaterToSnow = 0;
                LuxDynamicWeather.instance.OnReset();
                enabled = false;
                break;
            case 1:
                // Components are assigned before Activate so the system has its particle systems
                // and player references when it starts.
                SetComponents();
                UniStormWeatherSystem_C.instance.Activate();
                enabled = true;
                break;
        }
    }

    void SetComponents()
    {
        UniStormWeatherSystem_C AWS = UniStormWeatherSystem_C.instance;
        SteamNetworkPlayer player = SteamP2PManager.activeManager.LocalPlayer;
        UnityEngine.Object[] objects = player.NonLocalObjects;

        // Each index is a fixed slot in the player's NonLocalObjects array; the cast throws if a
        // slot holds no GameObject.
        AWS.rain = ((GameObject)objects[11]).GetComponent<ParticleSystem>();
		// Splashes come from the rain object's first child.
		AWS.rainSplashes = AWS.rain.transform.GetChild(0).GetComponent<ParticleSystem>();
		AWS.rainMist = ((GameObject)objects[12]).GetComponent<ParticleSystem>();
		AWS.snow = ((GameObject)objects[13]).GetComponent<ParticleSystem>();
		AWS.snowMistFog = ((GameObject)objects[14]).GetComponent<ParticleSystem>();
		AWS.butterflies = ((GameObject)objects[15]).GetComponent<ParticleSystem>();
		AWS.windyLeaves = ((GameObject)objects[16]).GetComponent<ParticleSystem>();
		AWS.LightningSystem = ((GameObject)objects[17]).GetComponent<LightningBolt>();
		AWS.cameraObject = player.GetHeadTransform().gameObject;
		AWS.PlayerObject = player.gameObject;
    }
}
