using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace AlviRio.ShellExtensions.ComDefs
{
	[ComImport]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("00021500-0000-0000-C000-000000000046")]
	internal interface IQueryInfo
	{
		/// <summary>
		/// The tip comes back as a COM task-memory Unicode string, which the caller frees.
		/// </summary>
		[PreserveSig]
		int GetInfoTip(QueryInfoFlags dwFlags, out IntPtr ppwszTip);

		[PreserveSig]
		int GetInfoFlags(out int pdwFlags);
	}
}
