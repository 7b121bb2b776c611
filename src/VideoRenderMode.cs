/*
 * Selects between two video render modes; D3D, being zero, is also the default value of an unset
 * field.
 */
using System;

namespace ThridLibray
{
	[Flags()]
	[Serializable()]
	internal enum VideoRenderMode
	{
		VR_MODE_D3D = 0,
		VR_MODE_GDI = 1
	}
}
