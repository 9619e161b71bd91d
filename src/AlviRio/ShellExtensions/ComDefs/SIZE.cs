/*
 * Width then height, laid out as two sequential ints.
 */
using System.ComponentModel;

namespace AlviRio.ShellExtensions.ComDefs
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	struct SIZE
	{
		public int cx;
		public int cy;
	}
}
