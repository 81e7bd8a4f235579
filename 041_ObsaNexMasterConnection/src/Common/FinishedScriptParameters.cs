/*
 * Wraps a list of parameter objects; the list is null until something assigns it.
 */
using System.Collections.Generic;

namespace ObsaNex.MasterConnection.Common;

public class FinishedScriptParameters
{
    public List<ComplexTaskParameters> ScriptParameters { get; set; }
}
