using System;

namespace AlviRio.ShellExtensions
{
    /// <summary>
    /// The shell's QITIPF_ flags that IQueryInfo.GetInfoTip receives; the values are native bits.
    /// </summary>
    [Flags]
    public enum QueryInfoFlags
    {
        QITIPF_DEFAULT       = 0x00000000,
        QITIPF_USENAME       = 0x00000001,
        QITIPF_LINKNOTARGET  = 0x00000002,
        QITIPF_LINKUSETARGET = 0x00000004,
        QITIPF_USESLOWTIP    = 0x00000008,
        QITIPF_SINGLELINE    = 0x00000010,
    }
}
