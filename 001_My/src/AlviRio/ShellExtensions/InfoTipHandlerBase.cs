using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using AlviRio.ShellExtensions.ComDefs;

namespace AlviRio.ShellExtensions
{
    /// <summary>
    /// Base of an info tip handler. The shell hands it the file through IPersistFile.Load and asks
    /// IQueryInfo.GetInfoTip for the tip, whose text the derived class gives in OnGetInfoTip.
    /// </summary>
    public abstract class InfoTipHandlerBase : IPersistFile, IQueryInfo
    {
        /// <summary>
        /// The path of the file that the shell loaded.
        /// </summary>
        protected string Filename;

        public abstract string OnGetInfoTip(QueryInfoFlags Flags);

        #region IPersistFile

        public void GetClassID(out Guid pClassID)
        {
            pClassID = GetType().GUID;
        }

        // The handler only reads the file, so it is never dirty and cannot save.

        public int IsDirty()
        {
            return 1; // S_FALSE
        }

        public void Load(string pszFileName, int dwMode)
        {
            Filename = pszFileName;
        }

        public void Save(string pszFileName, bool fRemember)
        {
            throw new NotImplementedException();
        }

        public void SaveCompleted(string pszFileName)
        {
        }

        public void GetCurFile(out string ppszFileName)
        {
            ppszFileName = Filename;
        }

        #endregion

        #region IQueryInfo

        public int GetInfoTip(QueryInfoFlags dwFlags, out IntPtr ppwszTip)
        {
            ppwszTip = Marshal.StringToCoTaskMemUni(OnGetInfoTip(dwFlags));
            return 0; // S_OK
        }

        public int GetInfoFlags(out int pdwFlags)
        {
            pdwFlags = 0;
            return 0; // S_OK
        }

        #endregion
    }
}
