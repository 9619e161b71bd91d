/*
 * Execution options are the sequential values 0 through 3, used as a single choice, not combined
 * as flags.
 */
using System.ComponentModel;

namespace AlviRio.ShellExtensions.ComDefs
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	enum OLECMDEXECOPT
	{
		OLECMDEXECOPT_DODEFAULT = 0,
		OLECMDEXECOPT_PROMPTUSER = 1,
		OLECMDEXECOPT_DONTPROMPTUSER = 2,
		OLECMDEXECOPT_SHOWHELP = 3,
	}
}
