// Stand-in for the post-processing stack's behaviour, profile and the effect models src/ edits (settings kept; no image effect is applied).
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public abstract class PostProcessingModel
    {
        [SerializeField] bool m_Enabled;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    [Serializable]
    public class AntialiasingModel : PostProcessingModel
    {
        public enum Method { Fxaa, Taa }

        [Serializable]
        public struct Settings
        {
            public Method method;
        }

        [SerializeField] Settings m_Settings;

        public Settings settings { get { return m_Settings; } set { m_Settings = value; } }
    }

    [Serializable]
    public class VignetteModel : PostProcessingModel
    {
        [Serializable]
        public struct Settings
        {
            public float intensity;
            public float smoothness;
        }

        [SerializeField] Settings m_Settings = new Settings { intensity = 0.45f, smoothness = 0.2f };

        public Settings settings { get { return m_Settings; } set { m_Settings = value; } }
    }

    [Serializable]
    public class MotionBlurModel : PostProcessingModel
    {
    }

    [Serializable]
    public class ColorGradingModel : PostProcessingModel
    {
        [Serializable]
        public struct BasicSettings
        {
            public float temperature;
            public float saturation;
        }

        [Serializable]
        public struct ChannelMixerSettings
        {
            public Vector3 blue;
        }

        [Serializable]
        public struct Settings
        {
            public BasicSettings basic;
            public ChannelMixerSettings channelMixer;
        }

        [SerializeField] Settings m_Settings = new Settings
        {
            basic = new BasicSettings { saturation = 1f },
            channelMixer = new ChannelMixerSettings { blue = new Vector3(0f, 0f, 1f) }
        };

        public Settings settings { get { return m_Settings; } set { m_Settings = value; } }
    }

    public class PostProcessingProfile : ScriptableObject
    {
        public AntialiasingModel antialiasing = new AntialiasingModel();
        public VignetteModel vignette = new VignetteModel();
        public MotionBlurModel motionBlur = new MotionBlurModel();
        public ColorGradingModel colorGrading = new ColorGradingModel();
    }

    /// <summary>
    /// The real behaviour's profile field starts null until a profile is assigned.
    /// </summary>
    public class PostProcessingBehaviour : MonoBehaviour
    {
        // No scene assigns a profile here, so each behaviour starts with its own default one.
        public PostProcessingProfile profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
    }
}
