/*
 * Contract for blurring a render buffer and blitting the result into a destination texture.
 */
using UnityEngine;

namespace Glow11.Blur {
	internal interface IBlur {
		void BlurAndBlitBuffer (RenderTexture rbuffer, RenderTexture destination, Settings settings, bool highPrecision);
	}
}
