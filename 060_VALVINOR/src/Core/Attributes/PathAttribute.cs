using System;

namespace VALVINOR.Core
{
    /// <summary>
    /// The activity's place in the activity panel tree. Named with the Attribute suffix so that a
    /// bare Path in files importing VALVINOR.Core still means System.IO.Path.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PathAttribute : Attribute
    {
        /// <summary>
        /// Virtual, so derived attributes can supply the text in some other way.
        /// </summary>
        public virtual string Value { get { return PathValue; } }

        protected string PathValue = "";

        public PathAttribute(string value)
        {
            PathValue = value;
        }
    }
}
