/*
 * Each value is a power of two, so states can be ORed, e.g. SUPPORTED | ENABLED = 3.
 */
using System.ComponentModel;

namespace AlviRio.ShellExtensions.ComDefs
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	enum OLECMDF
	{
		OLECMDF_SUPPORTED = 1,
		OLECMDF_ENABLED = 2,
		OLECMDF_LATCHED = 4,
		OLECMDF_NINCHED = 8,
	}
}
