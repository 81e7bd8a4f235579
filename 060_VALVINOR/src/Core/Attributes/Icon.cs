using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The activity's icon given by URI.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class Icon : Attribute
    {
        public Uri IconUri { get; private set; }

        public Icon(string iconUri)
        {
            IconUri = new Uri(iconUri);
        }
    }
}
