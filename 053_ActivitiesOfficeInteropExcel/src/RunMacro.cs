/*
 * Runs an Excel macro through interop in one of three modes picked by the option ID: a macro named
 * by MacroName, macro text in Code, or the file path in PathToFile. Each mode passes the sheet
 * selector, the Params list and the cancellation token to ExcelHelper. The returned result and
 * exception are stored in MacrosResult and MacrosException. StartAction wraps the chosen mode and,
 * when Timeout is non-zero, waits for it for at most that many seconds.
 */
using Activities.Office.InteropExcel.Abstracts;
using Activities.Office.InteropExcel.Helpers;
using ActivityRes = Activities.Office.InteropExcel.Properties.Resources;
using VALVINOR;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty;
using VALVINOR.Enums;
using ExcelCellProperties.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Activities.Office.InteropExcel
{
    [LocalizableScreenName("RunMacro_ScreenName", typeof(ActivityRes))]
    [LocalizableDescription("RunMacro_Description", typeof(ActivityRes))]
    [Image(typeof(RunMacro), "Activities.Office.InteropExcel.Icons.run_macro.svg")]
    [LocalizableOptionList(typeof(ActivityRes), "RunMacro_Option0", "RunMacro_Option1", "RunMacro_Option2")]
    [LocalizableOptionsDescriptions(typeof(ActivityRes), "RunMacro_OptionDescription0", "RunMacro_OptionDescription1", "RunMacro_OptionDescription2")]
    [PathIndex(60, 30, 110)]
    public class RunMacro : ExcelWithList
    {
        #region Properties
        [LocalizableScreenName("RunMacro_MacroName_ScreenName", typeof(ActivityRes))]
        [LocalizableDescription("RunMacro_MacroName_Description", typeof(ActivityRes))]
        [IsRequired(true)]
        [Options(0)]
        public string MacroName { get; set; }


        [LocalizableScreenName("RunMacro_Code_ScreenName", typeof(ActivityRes))]
        [LocalizableDescription("RunMacro_Code_Description", typeof(ActivityRes))]
        [IsRequired(true)]
        [Options(1)]
        public string Code { get; set; }


        [LocalizableScreenName("Excel_FilePath_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_FilePath_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsFilePathChooser(FileType.SaveFile, true)]
        [IsRequired(true)]
        [Options(2)]
        public string PathToFile { get; set; }



        [LocalizableScreenName("RunMacro_Params_ScreenName", typeof(ActivityRes))]
        [LocalizableDescription("RunMacro_Params_Description", typeof(ActivityRes))]
        public IEnumerable<object> Params { get; set; }


        /// <summary>
        /// Measured in seconds, since StartAction multiplies it by 1000 for Task.Delay; 0 means the
        /// macro runs without a time limit.
        /// </summary>
        [LocalizableScreenName("RunMacro_Timeout_ScreenName", typeof(ActivityRes))]
        [LocalizableDescription("RunMacro_Timeout_Description", typeof(ActivityRes))]
        public int Timeout { get; set; }


        [LocalizableScreenName("RunMacro_MacrosResult_ScreenName", typeof(ActivityRes))]
        [LocalizableDescription("RunMacro_MacrosResult_Description", typeof(ActivityRes))]
        [IsOut()]
        public object MacrosResult { get; set; }

        [LocalizableScreenName("RunMacro_MacrosException_ScreenName", typeof(ActivityRes))]
        [LocalizableDescription("RunMacro_MacrosException_Description", typeof(ActivityRes))]
        [IsOut()]
        public Exception MacrosException { get; set; }

        #endregion

        #region Methods
        public override void Execute(int? optionID)
        {
            PropertyException.ThrowIfNull(ExcelVariable, nameof(ExcelVariable));

            // A null option ID runs the same mode as 0, and any ID outside 0 to 2 throws
            // ArgumentOutOfRangeException.
            switch (optionID)
            {
                case null:
                case 0:
                    StartAction(RunMacroInBook, Timeout);
                    break;
                case 1:
                    StartAction(CreateThenRunMacrosCode, Timeout);
                    break;
                case 2:
                    StartAction(CreateThenRunMacrosPath, Timeout);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(optionID));
            }
        }

        private void RunMacroInBook()
        {
            PropertyException.ThrowIfNull(MacroName, nameof(MacroName));

            // A null Params becomes an empty array. Both outputs are overwritten on every run, so
            // values from an earlier run do not linger.
            var (res, ex) = ExcelHelper.RunMacrosInBook(ExcelVariable.GetInteropWorkbook(), NameList, MacroName, Params?.ToArray() ?? Array.Empty<object>(), CancellationToken);
            MacrosException = ex;
            MacrosResult = res;
        }

        private void CreateThenRunMacrosCode()
        {
            PropertyException.ThrowIfNull(Code, nameof(Code));

            // The same helper serves modes 1 and 2. The two calls differ only in the string passed
            // and the flag, which is false here with Code and true with PathToFile.
            var (res, ex) = ExcelHelper.CreateThenRunMacros(ExcelVariable.GetInteropWorkbook(), NameList, Code, Params?.ToArray() ?? Array.Empty<object>(), false, CancellationToken);
            MacrosException = ex;
            MacrosResult = res;
        }

        private void CreateThenRunMacrosPath()
        {
            PropertyException.ThrowIfNull(PathToFile, nameof(PathToFile));

            var (res, ex) = ExcelHelper.CreateThenRunMacros(ExcelVariable.GetInteropWorkbook(), NameList, PathToFile, Params?.ToArray() ?? Array.Empty<object>(), true, CancellationToken);
            MacrosException = ex;
            MacrosResult = res;
        }

        /// <summary>
        /// With timeout 0 the action runs on the calling thread. Otherwise it runs as a task raced
        /// against a delay, so Timeout 30 gives a 30000 ms delay.
        /// </summary>
        private void StartAction(Action action, int timeout)
        {
            if (timeout == 0)
            {
                action();
            }
            else
            {
                var task = Task.Factory.StartNew(action, CancellationToken);

                // A negative Timeout gives a negative delay below -1 ms, which Task.Delay rejects
                // with ArgumentOutOfRangeException.
                var ret = Task.WhenAny(task, Task.Delay(timeout * 1000, CancellationToken));

                // Result blocks until WhenAny yields the first finished task. If that task is not
                // the macro task, the delay ran out first and a TimeoutException is thrown.
                if (ret.Result.Id != task.Id)
                {
                    throw new TimeoutException(ActivityRes.Excel_Operation_Timeout);
                }

                // The macro task finished first; rethrow any exception it raised.
                task.GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Display text per mode. Null or any other ID yields an empty string, although Execute
        /// runs mode 0 for null.
        /// </summary>
        public override string GetRepresentation(int? optionID)
        {
            return optionID switch
            {
                0 => ActivityRes.RunMacro_Representation_Option0,
                1 => ActivityRes.RunMacro_Representation_Option1,
                2 => ActivityRes.RunMacro_Representation_Option2,
                _ => string.Empty,
            };
        }
        #endregion
    }
}
