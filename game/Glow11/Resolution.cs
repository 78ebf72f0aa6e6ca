/*
 * Resolution levels whose values equal each fraction's denominator, so Quarter is 4.
 */
using System;

namespace Glow11 {
	public enum Resolution { Full = 1, Half = 2, Quarter = 4 }
}
