using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// Sort indexes of the activity and of each group above it in the activity panel tree.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PathIndex : Attribute
    {
        public int[] Value { get; private set; }

        /// <summary>
        /// The same indexes, for callers that set them by name.
        /// </summary>
        public int[] Parents { get { return Value; } set { Value = value; } }

        public PathIndex(params int[] value)
        {
            Value = value;
        }
    }
}
