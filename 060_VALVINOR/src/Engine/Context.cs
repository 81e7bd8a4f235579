using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALVINOR.Engine.Enums;

namespace VALVINOR.Engine
{
    /// <summary>
    /// The variables of a running script, looked up by name (ordinal). Adding a name that exists
    /// replaces the earlier variable.
    /// </summary>
    public class Context : IEnumerable<ContextVariable>
    {
        private readonly List<ContextVariable> _variables = new List<ContextVariable>();
        private readonly object _sync = new object();

        public int Count
        {
            get { lock (_sync) { return _variables.Count; } }
        }

        public ContextVariable Add(string name, string scopeName, DataElementType elementType, Type type, object value, int scopeLevel = 0, bool isReadOnly = false)
        {
            var variable = new ContextVariable(name, scopeName, elementType, type, value, scopeLevel, isReadOnly);
            Add(variable);
            return variable;
        }

        public void Add(ContextVariable variable)
        {
            lock (_sync)
            {
                _variables.RemoveAll(x => x.Name == variable.Name);
                _variables.Add(variable);
            }
        }

        public bool Remove(string name)
        {
            lock (_sync)
            {
                return _variables.RemoveAll(x => x.Name == name) > 0;
            }
        }

        public bool TryGet(string name, out ContextVariable variable)
        {
            lock (_sync)
            {
                variable = _variables.FirstOrDefault(x => x.Name == name);
                return variable != null;
            }
        }

        public ContextVariable Get(string name)
        {
            if (!TryGet(name, out var variable))
            {
                throw new KeyNotFoundException(name);
            }

            return variable;
        }

        public IEnumerator<ContextVariable> GetEnumerator()
        {
            lock (_sync)
            {
                return _variables.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
