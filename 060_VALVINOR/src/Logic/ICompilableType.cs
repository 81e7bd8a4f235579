using System;

namespace VALVINOR.Logic
{
    /// <summary>
    /// A value whose text is compiled by the engine before use; Build returns the compiled result.
    /// </summary>
    public interface ICompilableType<out T>
    {
        void Compile(Func<string, object?> compileFunc);

        T Build();
    }
}
