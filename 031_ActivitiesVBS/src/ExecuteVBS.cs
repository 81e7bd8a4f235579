/*
 * Runs a .vbs file as an activity. VBScript reads FilePath and writes a temporary copy with Inputs
 * declared and an echo block for OutputKeys. ExecuteHelper runs that copy with TimeOut in seconds
 * and the activity's CancellationToken, and DecodeOutput fills Outputs from the echoed text. A
 * nonzero error code becomes an ExternalException. Any failure leaves Outputs empty and stores the
 * exception in ExceptionOfScript rather than throwing, except that a requested cancellation is
 * rethrown; a temporary copy whose path was returned is deleted in the finally.
 */
namespace Activities.VBS;

using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using System.Collections.Generic;
using Activities.VBS.Properties;
using System;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// Object that contains parameters and method for executing VBS script.
/// </summary>
[PathIndex(10, 161)]
[LocalizablePath(nameof(Resources.Activities_ExecuteVBS_Path), typeof(Resources))]
[LocalizableScreenName(nameof(Resources.Activities_ExecuteVBS_ScreenName), typeof(Resources))]
[LocalizableDescription(nameof(Resources.Activities_ExecuteVBS_Description), typeof(Resources))]
[LocalizableRepresentation(nameof(Resources.Activities_ExecuteVBS_Representation), typeof(Resources))]
[Image(typeof(ExecuteVBS), "Activities.VBS.Icons.execute_vbscript.svg")]
[SuggestedForFileTypes(nameof(FilePath), ".vbs", Priority = 100)]
[PlatformCompatibility(PlatformCompatibilityTypes.Windows)]
public sealed class ExecuteVBS : VALVINOR.Core.Activity
{
    /// <summary>
    /// Gets or sets the full path to the VBS script source file.
    /// </summary>
    [LocalizableScreenName(nameof(Resources.Activities_ExecuteVBS_FilePath_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.Activities_ExecuteVBS_FilePath_Description), typeof(Resources))]
    [IsFilePathChooser(FileType.Script, true)]
    [IsRequired(true)]
    public string FilePath { get; set; }

    /// <summary>
    /// Gets or sets the inputs.
    /// </summary>
    [LocalizableScreenName(nameof(Resources.Activities_ExecuteVBS_Inputs_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.Activities_ExecuteVBS_Inputs_Description), typeof(Resources))]
    public Dictionary<string, object> Inputs { get; set; }

    /// <summary>
    /// Gets or sets the names of the script variables whose values are returned.
    /// </summary>
    [LocalizableScreenName(nameof(Resources.Activities_ExecuteVBS_OutputKeys_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.Activities_ExecuteVBS_OutputKeys_Description), typeof(Resources))]
    public List<object> OutputKeys { get; set; }

    /// <summary>
    /// Gets or sets the script execution timeout.
    /// </summary>
    [LocalizableScreenName(nameof(Resources.Activities_ExecuteVBS_TimeOut_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.Activities_ExecuteVBS_TimeOut_Description), typeof(Resources))]
    public int TimeOut { get; set; }

    /// <summary>
    /// Gets or sets the outputs from script.
    /// </summary>
    [LocalizableScreenName(nameof(Resources.Activities_ExecuteVBS_Outputs_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.Activities_ExecuteVBS_Outputs_Description), typeof(Resources))]
    [IsOut(true, false)]
    public Dictionary<string, object?> Outputs { get; set; }

    /// <summary>
    /// Gets or sets the global exception of the script.
    /// </summary>
    [LocalizableScreenName(nameof(Resources.Activities_ExecuteVBS_ExceptionOfScript_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.Activities_ExecuteVBS_ExceptionOfScript_Description), typeof(Resources))]
    [IsOut(true, false)]
    public Exception? ExceptionOfScript { get; set; }

    /// <inheritdoc />
    public override void Execute(int? optionID)
    {
        // Stays empty if generation fails; File.Exists on an empty path is false, so the finally
        // then deletes nothing.
        var convertedScriptFilePath = string.Empty;

        try
        {
            var vbScript = new VBScript(FilePath);
            convertedScriptFilePath = vbScript.GenerateExecuteScript(Inputs, OutputKeys);
            (var output, var errorCode) = ExecuteHelper.ExecuteVBS(convertedScriptFilePath, FilePath, CancellationToken, TimeOut);

            // The code is 1 when the script's {Error=0} marker is missing, for example after a
            // runtime error set Err.Number.
            if (errorCode != 0)
            {
                // This is caught by the ExternalException handler just below, so a script error
                // ends up in ExceptionOfScript instead of leaving the method.
                throw new ExternalException(Resources.Activities_ExecuteVBS_VBSError_Exception);
            }

            Outputs = ExecuteHelper.DecodeOutput(output, OutputKeys);
        }
        catch (ExternalException ex)
        {
            Outputs = new();
            ExceptionOfScript = ex;
        }
        catch (Exception ex)
        {
            // If the failure came from cancellation, such as the OperationCanceledException from
            // ExecuteHelper, this rethrows so the run stops instead of recording a script error.
            CancellationToken.ThrowIfCancellationRequested();

            Outputs = new();
            ExceptionOfScript = ex;
        }
        finally
        {
            // Only the temporary copy is removed; the source at FilePath is only ever read.
            if (File.Exists(convertedScriptFilePath))
            {
                File.Delete(convertedScriptFilePath);
            }
        }
    }
}
