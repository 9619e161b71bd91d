/*
 * Storage medium record where tymed names the medium kind, data holds its value as an int, and
 * pUnkForRelease is an IUnknown pointer.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace AlviRio.ShellExtensions.ComDefs
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	struct STGMEDIUM
	{
		public TYMED tymed;
		public int data;
		[MarshalAs(UnmanagedType.IUnknown)]
		public object pUnkForRelease;
	}
}
