/*
 * Picks which command text is wanted: none, name or status.
 */
using System.ComponentModel;

namespace AlviRio.ShellExtensions.ComDefs
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	enum OLECMDTEXTF
	{
		OLECMDTEXTF_NONE   = 0,
		OLECMDTEXTF_NAME   = 1,
		OLECMDTEXTF_STATUS = 2,
	}
}
