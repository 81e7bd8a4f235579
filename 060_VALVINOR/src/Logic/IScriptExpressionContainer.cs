/*
 * Contract for an object that lists its script expressions as an enumerable.
 */
using System.Collections.Generic;

namespace VALVINOR.Logic
{
    public interface IScriptExpressionContainer
    {
        IEnumerable<IScriptExpression> Expressions { get; }
    }
}
