using System;
using VALVINOR.Enums;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The property holds a path the step editor lets the user pick: a file, a directory or
    /// either (FileType), optionally limited to the given extensions. Without a FileType it
    /// picks a file.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IsFilePathChooser : Attribute
    {
        public FileType FileType { get; }

        public bool IsMandatory { get; }

        public string[] Extensions { get; } = Array.Empty<string>();

        public IsFilePathChooser(bool isMandatory = false) : this(FileType.File, isMandatory)
        {
        }

        public IsFilePathChooser(FileType enumType, bool isMandatory = false)
        {
            FileType = enumType;
            IsMandatory = isMandatory;
        }

        public IsFilePathChooser(FileType enumType, params string[] extensions)
        {
            FileType = enumType;
            Extensions = extensions;
        }
    }
}
