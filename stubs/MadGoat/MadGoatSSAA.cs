// Stand-in for MadGoat SSAA's camera component: keeps its settings; nothing is rendered.
using UnityEngine;

namespace MadGoat_SSAA
{
    public class MadGoatSSAA : MonoBehaviour
    {
        /// <summary>Lowest render-scale multiplier the adaptive mode may use.</summary>
        public float minMultiplier = 0.5f;
    }
}
