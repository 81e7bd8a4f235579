/*
 * Internal carrier with init-only properties that pairs a selected Function with its argument
 * values, read by OnFunctionCall from BranchData.
 */
using EVVIVIO.GPT.Engine.Core.Models.Functions;
using System.Collections.Generic;

namespace Activities.AIChat
{
    internal sealed class SelectedFunctionWithArguments
    {
        public Function SelectedFunction { get; init; }

        public Dictionary<string, string> Arguments { get; init; }
    }
}
