/*
 * Four sequential int fields describing a command text query, where rgwz is one int rather than an
 * inline buffer.
 */
using System.ComponentModel;

namespace AlviRio.ShellExtensions.ComDefs
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	struct OLECMDTEXT
	{
		public int cmdtextf;
		public int cwActual;
		public int cwBuf;
		public int rgwz;
	}
}
