// Stand-in for Unity Standard Assets' image effects (UnityStandardAssets.ImageEffects): camera post effects as plain components holding their settings; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	/// <summary>Depth of field on a camera: focus and blur settings.</summary>
	public class DepthOfField : MonoBehaviour
	{
		public enum BlurSampleCount { Low = 0, Medium = 1, High = 2 }

		public float focalLength = 10.0f;
		public float focalSize = 0.05f;
		public float aperture = 0.5f;
		public float maxBlurSize = 2.0f;
		public BlurSampleCount blurSampleCount = BlurSampleCount.High;
		public Shader dofHdrShader;
	}

	/// <summary>Sepia tint on a camera; only switched on and off.</summary>
	public class SepiaTone : MonoBehaviour
	{
	}
}
