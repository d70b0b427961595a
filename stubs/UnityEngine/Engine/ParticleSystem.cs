// Stand-in for UnityEngine's ParticleSystem: the module settings that the game changes are kept, no particles are made.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        int maxParticles = 1000;
        MinMaxCurve rateOverTime = 10f;

        // The modules are views on their particle system: what is set through a copy is set on the system.
        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public struct MinMaxCurve
        {
            public float constantMax { get; set; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve { constantMax = constant }; }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }

            public int maxParticles { get { return system.maxParticles; } set { system.maxParticles = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public MinMaxCurve rateOverTime { get { return system.rateOverTime; } set { system.rateOverTime = value; } }
        }
    }
}
