/*
 * Declares the shell's execute-information record as a sequential Unicode struct, so its string
 * fields are passed to native code as UTF-16 pointers and its handles as pointer-sized values.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace AlviRio.ShellExtensions.ComDefs
{
	/// <summary>
	/// The native SHELLEXECUTEINFOW record; field order and sizes must follow it.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	struct SHELLEXECUTEINFO_
	{
		/// <summary>
		/// Native code checks this size first, so it must hold the record's marshaled size before
		/// the record is passed.
		/// </summary>
		public int cbSize;
		public int fMask;
		public IntPtr hwnd;
		public string lpVerb;
		public string lpFile;
		public string lpParameters;
		public string lpDirectory;
		public int nShow;
		public IntPtr hInstApp;
		public IntPtr lpIDList;
		public string lpClass;
		public IntPtr hkeyClass;
		public int dwHotKey;
		public IntPtr hIcon;
		public IntPtr hProcess;
	}
}
