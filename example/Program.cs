// InfoTipHost stands in for Explorer and for regasm, which are not on this machine, and does their
// part and no more. As regasm, it calls the register function of each class of the handlers'
// assembly (the unregister function with /u first). As Explorer, it then creates, for each file,
// the handler registered for the file's extension, loads the file through IPersistFile.Load,
// asks IQueryInfo.GetInfoTip for the tip, prints it and frees it.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using AlviRio.ShellExtensions;
using Microsoft.Win32;

namespace InfoTipHost
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            bool unregister = args.Length > 0 && args[0] == "/u";
            Type[] classes = typeof(InfoTipHandlerBase).Assembly.GetExportedTypes().Where(t => t.IsClass && !t.IsAbstract).ToArray();
            foreach (Type t in classes)
            {
                CallRegistrationFunction(t, unregister ? typeof(ComUnregisterFunctionAttribute) : typeof(ComRegisterFunctionAttribute));
            }

            foreach (string path in args.Skip(unregister ? 1 : 0))
            {
                Console.WriteLine(path);
                string clsid;
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(Path.GetExtension(path) + "\\" + InfoTipHandlerBase.InfoTipKey))
                {
                    clsid = key == null ? null : key.GetValue("") as string;
                }
                Type handlerClass = clsid == null ? null : classes.FirstOrDefault(t => t.GUID == new Guid(clsid));
                if (handlerClass == null)
                {
                    Console.WriteLine("No info tip handler is registered for this file type.");
                    continue;
                }

                var handler = (InfoTipHandlerBase)Activator.CreateInstance(handlerClass);
                ((IPersistFile)handler).Load(path, 0);
                IntPtr tip;
                handler.GetInfoTip(QueryInfoFlags.QITIPF_DEFAULT, out tip);
                Console.WriteLine(Marshal.PtrToStringUni(tip));
                Marshal.FreeCoTaskMem(tip);
            }
        }

        // As regasm does: the first method marked with the attribute, from the class up its bases.
        private static void CallRegistrationFunction(Type t, Type attribute)
        {
            for (Type c = t; c != null; c = c.BaseType)
            {
                MethodInfo function = c.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.IsDefined(attribute, false));
                if (function != null)
                {
                    function.Invoke(null, new object[] { t });
                    return;
                }
            }
        }
    }
}
