using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using AlviRio.ShellExtensions.ComDefs;
using Microsoft.Win32;

namespace AlviRio.ShellExtensions
{
    /// <summary>
    /// Base of an info tip handler. The shell hands it the file through IPersistFile.Load and asks
    /// IQueryInfo.GetInfoTip for the tip, whose text the derived class gives in OnGetInfoTip.
    /// </summary>
    public abstract class InfoTipHandlerBase : IPersistFile, IQueryInfo
    {
        /// <summary>
        /// Under HKCR\&lt;ext&gt;, the key whose default value names the info tip handler's CLSID.
        /// </summary>
        public const string InfoTipKey = @"shellex\{00021500-0000-0000-C000-000000000046}";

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

        #region COM Registration

        // regasm calls these for each COM class: they register the class as the info tip handler
        // of each extension in its ExtensionFileTypes attribute.

        [ComRegisterFunction]
        public static void RegisterInfoTipHandler(Type t)
        {
            string clsid = "{" + ((GuidAttribute)Attribute.GetCustomAttribute(t, typeof(GuidAttribute))).Value + "}";
            foreach (string ext in ExtensionsOf(t))
            {
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(ext + "\\" + InfoTipKey))
                {
                    key.SetValue("", clsid);
                }
            }
        }

        [ComUnregisterFunction]
        public static void UnregisterInfoTipHandler(Type t)
        {
            foreach (string ext in ExtensionsOf(t))
            {
                Registry.ClassesRoot.DeleteSubKey(ext + "\\" + InfoTipKey, false);
            }
        }

        private static string[] ExtensionsOf(Type t)
        {
            return ((ExtensionFileTypesAttribute)Attribute.GetCustomAttribute(t, typeof(ExtensionFileTypesAttribute))).Extensions;
        }

        #endregion
    }
}
