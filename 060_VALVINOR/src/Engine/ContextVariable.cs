using System;
using VALVINOR.Core;
using VALVINOR.Engine.Enums;

namespace VALVINOR.Engine
{
    /// <summary>
    /// A named value visible to expressions while a script runs.
    /// </summary>
    public class ContextVariable
    {
        public ContextVariable(string name, string scopeName, DataElementType elementType, Type type, object value, int scopeLevel = 0, bool isReadOnly = false)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            ScopeName = scopeName;
            ElementType = elementType;
            Type = type ?? value?.GetType() ?? typeof(object);
            Value = value;
            ScopeLevel = scopeLevel;
            IsReadOnly = isReadOnly;
        }

        public string Name { get; }

        /// <summary> Title of the scope (script or step) that declared the variable. </summary>
        public string ScopeName { get; }

        public DataElementType ElementType { get; }

        public Type Type { get; set; }

        public object Value { get; set; }

        /// <summary> Step level of the declaring scope; 0 is the script level. </summary>
        public int ScopeLevel { get; }

        public bool IsReadOnly { get; }

        public string TypeRepresentation => Type.Representation();
    }
}
