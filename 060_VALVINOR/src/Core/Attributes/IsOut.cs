using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// Marks an output property: the step writes its value to a variable. IsDynamic: the
    /// variable's type follows another property (see IsDynamicType); IsUseType: the variable is
    /// created with the property's own type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IsOut : Attribute
    {
        public bool IsDynamic { get; private set; }

        public bool IsUseType { get; private set; }

        public IsOut(bool isDynamic = false, bool isUseType = false)
        {
            IsDynamic = isDynamic;
            IsUseType = isUseType;
        }
    }
}
