using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// Activity types whose steps are created as children of a new step of this activity.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class Childs : Attribute
    {
        public Type[] Value { get; private set; }

        public Childs(params Type[] value)
        {
            Value = value;
        }
    }
}
