using UnityEngine;

namespace Glow11 {
	/// <summary>
	/// The glow effect of a camera. The drawing belongs to the renderer; scripts only adjust the
	/// settings.
	/// </summary>
	public class Glow11 : MonoBehaviour {
		/// <summary>
		/// The settings of the effect.
		/// </summary>
		public Settings settings = new Settings();
	}
}
