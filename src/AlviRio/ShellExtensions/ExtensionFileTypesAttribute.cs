using System;

namespace AlviRio.ShellExtensions
{
    /// <summary>
    /// The file extensions, such as ".dwg", that a handler class is registered for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExtensionFileTypesAttribute : Attribute
    {
        public ExtensionFileTypesAttribute(params string[] extensions)
        {
            Extensions = extensions;
        }

        public string[] Extensions { get; }
    }
}
