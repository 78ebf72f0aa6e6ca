using System;

namespace Glow11 {
	/// <summary>
	/// The values of the glow effect that scripts adjust while the game runs.
	/// </summary>
	[Serializable]
	public class Settings {
		/// <summary>
		/// The strength of the inner glow.
		/// </summary>
		public float innerStrength;
	}
}
