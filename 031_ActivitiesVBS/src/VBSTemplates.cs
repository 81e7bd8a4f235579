/*
 * Holds VBScript source that makes a script print its variables as name=value lines through
 * WScript.Echo. The per-variable snippet calls functions defined in the array template, so both
 * must go into the same script.
 */
using Core;
using Core.ActivitiesTypes.Outputs;
using System;
using System.Collections.Concurrent;
using Core.ActivitiesTypes.Inputs;

// ReSharper disable InconsistentNaming
// ReSharper disable MemberCanBeInternal
namespace Activities.VBS
{
    public static class VBSTemplates
    {
        /// <summary>
        /// The string helper replaces line breaks with the NewLineKey marker and backslash-escapes
        /// quotes and brackets. The array helper joins the items into a bracketed list separated by
        /// semicolons, quoting the strings.
        /// </summary>
        public const String ArrayCasterTemplate = @"Function clearString6135a23e581(str)
	str = Replace(str, vbcrlf, ""{{{vbcrlf}}}"")
	str = Replace(str, ""'"", ""\'"")
	str = Replace(str, ""["", ""\["")
	str = Replace(str, ""]"", ""\]"")
	clearString6135a23e581 = str
End Function

Function returnArrayf271472da(c37301a5f271472da486135a23e581ca)
	result = ""[""

	For counter = 0 To UBound(c37301a5f271472da486135a23e581ca)
	   if TypeName(c37301a5f271472da486135a23e581ca(counter)) = ""String"" then
			result = result + ""'"" + clearString6135a23e581(c37301a5f271472da486135a23e581ca(counter)) + ""'; ""
	   else
			result = result + """" + CStr(c37301a5f271472da486135a23e581ca(counter)) + ""; ""
	   end if
	Next

   returnArrayf271472da =  Left(result, Len(result) - 4) + ""]""
End Function";

        /// <summary>
        /// Booleans print as !1 or !0. The last line reports Err.Number.
        /// </summary>
        public const String OutputParameterMethodTemplate = @"if TypeName({outputKey}) = ""String"" then
	WScript.Echo ""{outputKey}"" + ""="" + ""'"" + clearString6135a23e581({outputKey}) + ""'""
elseif TypeName({outputKey}) = ""Variant()"" then
	WScript.Echo ""{outputKey}"" + ""="" + returnArrayf271472da({outputKey})
elseIf TypeName({outputKey}) = ""Boolean"" then
    if {outputKey} then
	    WScript.Echo ""{outputKey}"" + ""=!1""
    else
	    WScript.Echo ""{outputKey}"" + ""=!0""
    end if
else
	WScript.Echo ""{outputKey}"" + ""="" + CStr({outputKey})
end if

Wscript.Echo ""{Error="" & CStr(Err.Number) & ""}""";


        /// <summary>
        /// Stands in the method template wherever the variable name goes.
        /// </summary>
        public const String OutputKey = @"{outputKey}";

        public const String NewLineKey = @"{{{vbcrlf}}}";
    }
}
