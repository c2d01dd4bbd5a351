// Stand-in for Unity's Standard Assets image effect BloomOptimized: renders nothing, keeps its settings.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	/// <summary>
	/// This stub keeps intensity but, unlike the Standard Assets effect, draws no bloom.
	/// </summary>
	public class BloomOptimized : MonoBehaviour
	{
		public float intensity = 0.75f;
	}
}
