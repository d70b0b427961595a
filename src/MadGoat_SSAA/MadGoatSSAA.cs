/*
 * Holds serializable panorama settings and a Camera extension that copies another camera's
 * settings and then sets its render target. The target is assigned after CopyFrom so the copied
 * camera's own target texture does not replace rt.
 */
using UnityEngine;

namespace MadGoat_SSAA
{
	[System.Serializable]
	public class PanoramaSettings
	{
		public int panoramaSize;
		public int panoramaMultiplier;
		public bool useFilter = true;
		[Range(0.0f, 1.0f)] public float sharpness = 0.85f;

		public PanoramaSettings(int size, int mul)
		{
			this.panoramaMultiplier = mul;
			this.panoramaSize = size;
		}
	}

	public static class MadGoatSSAA_Utils
	{
		public const string ssaa_version = "1.2";

		public static void CopyFrom(this Camera current, Camera other, RenderTexture rt)
		{
			current.CopyFrom(other);
			current.targetTexture = rt;
		}
	}
}
