/*
 * Defines two combinable bit flags that select options when copying PDF elements.
 */
using System;

namespace ImageGear.Formats.PDF
{
	[Flags]
	public enum ImGearPDEElementCopyFlags
	{
		FOR_CLIP = 1,
		CLIPPING = 2
	}
}
