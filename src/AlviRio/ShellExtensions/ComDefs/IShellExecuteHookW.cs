/*
 * Declares the shell's execute-hook COM interface with an IUnknown-based vtable so managed code
 * can implement or call it.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace AlviRio.ShellExtensions.ComDefs
{
	[ComImport]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("000214FB-0000-0000-C000-000000000046")]
	internal interface IShellExecuteHookW
	{
		/// <summary>
		/// PreserveSig returns the native HRESULT as an int instead of throwing, and ref lets the
		/// callee write back into pei.
		/// </summary>
		[PreserveSig]
		int Execute(ref SHELLEXECUTEINFO_ pei);
	}

}
