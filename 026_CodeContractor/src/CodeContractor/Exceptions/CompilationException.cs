/*
 * Carries the formatted compiler message together with the individual errors, so callers can show
 * a summary or inspect each error's line.
 */
using System.Collections.Generic;

namespace CodeContractor.Exceptions
{
    public class CompilationException : System.Exception
    {
        public IReadOnlyCollection<CompilationError> Errors { get; }

        public CompilationException(string message, IReadOnlyCollection<CompilationError> errors)
            : base(message)
        {
            Errors = errors;
        }
    }
}
