/*
 * Pairs a command ID with its OLECMDF state bits.
 */
using System.ComponentModel;

namespace AlviRio.ShellExtensions.ComDefs
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	struct OLECMD
	{
		public int cmdID;
		public OLECMDF cmdf;
	}
}
