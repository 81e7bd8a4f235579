using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The activity is offered for files with the given extensions; such a file's path goes into
    /// the named property. Among several activities the higher Priority comes first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class SuggestedForFileTypes : Attribute
    {
        public string PropertyName { get; }

        public string[] Extensions { get; }

        public int Priority { get; set; }

        public SuggestedForFileTypes(string propertyName, params string[] extensions)
        {
            PropertyName = propertyName;
            Extensions = extensions;
        }
    }
}
