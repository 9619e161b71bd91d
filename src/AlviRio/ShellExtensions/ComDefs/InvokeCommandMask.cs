/*
 * Bit flags for a command invocation mask, combined with bitwise OR, e.g. CMIC_MASK_UNICODE |
 * CMIC_MASK_NO_CONSOLE gives 0x0000C000.
 */
using System;
using System.ComponentModel;

namespace AlviRio.ShellExtensions.ComDefs
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Flags]
	enum InvokeCommandMask
	{
		/// <summary>
		/// Members are not in numeric order: this bit is higher than CMIC_MASK_ICON below it.
		/// </summary>
		CMIC_MASK_HOTKEY          = 0x00000020,
		CMIC_MASK_ICON            = 0x00000010,
		CMIC_MASK_FLAG_NO_UI      = 0x00000400,
		CMIC_MASK_UNICODE         = 0x00004000,
		CMIC_MASK_NO_CONSOLE      = 0x00008000,
		CMIC_MASK_ASYNCOK         = 0x00100000,
		CMIC_MASK_PTINVOKE        = 0x20000000,
		CMIC_MASK_SHIFT_DOWN      = 0x10000000,
		CMIC_MASK_CONTROL_DOWN    = 0x40000000,
	}
}
