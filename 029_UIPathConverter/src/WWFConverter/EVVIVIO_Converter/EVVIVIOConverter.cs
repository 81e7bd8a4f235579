/*
 * Converts a parsed workflow result, taken from the settings, into saved script files, and for a
 * whole project also into a copied resource tree and a project file. ConvertInDirectory picks the
 * project or single-script path from the runtime type of settings.ParsingResult. Both paths call
 * ConvertScript, which calls ActivityManager.Reload and clears FlowChartConverter's static id
 * tables. It then adds script parameters and walks the activity tree through ConvertStep.
 * ConvertStep dispatches on container type to the sequence, flowchart, state-machine or
 * per-activity converters, and turns conversion exceptions into Comment steps instead of stopping
 * the script.
 */
using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Core.Base;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UIPathConverter.UIPathStructure;
using UIPathConverter.UIPathStructure.Enums;
using WWFConverter.EVVIVIO_Converter.ActivityConverters;

namespace WWFConverter.EVVIVIO_Converter
{
    /// <summary>
    /// Конвертация UIPath проекта в вид проекта EVVIVIO Robotization
    /// </summary>
    
    public static class EVVIVIOConverter
    {
        /// <summary>
        /// Конвертация UIPath структуры в файлы в EVVIVIO Robotization
        /// </summary>
        /// <param name="targetDirectory"> - директория для сохранения файлов</param>
        public static void ConvertInDirectory(string targetDirectory, ConverterSettings settings)
        {
            // Settings are checked first because every later step reads ParsingResult and Logger
            // from them.
            if (settings == null)
                throw new System.Exception(Properties.Resources.EvvivioConverter_EmptySettings);
            if (string.IsNullOrWhiteSpace(targetDirectory))
                throw new System.Exception(Properties.Resources.EvvivioConverter_EmptyPath);

            // A project result converts every script and resource, and a single-script result
            // writes one file. Any other result type, including a null ParsingResult, fails the
            // "is" tests and throws.
            if (settings.ParsingResult is UIPathParser.ParsingResult.Impl.ProjectParsingResult projectResult)
                ConvertProjectInDirectory(projectResult.UIPathProject, targetDirectory, settings);
            else if (settings.ParsingResult is UIPathParser.ParsingResult.Impl.ScriptParsingResult scriptResult)
                ConvertScriptInDirectory(scriptResult.UIPathScript, targetDirectory, settings);
            else
                throw new System.Exception(Properties.Resources.EvvivioConverter_ErrorConvertationStruct);
        }

        /// <summary>
        /// Конвертация UIPath проекта в файл проекта в EVVIVIO Robotization
        /// </summary>
        /// <param name="uipathProject"> - UIPath проект</param>
        static void ConvertProjectInDirectory(UIPathProject uipathProject, string targetDirectory, ConverterSettings settings)
        {
            var logger = settings.Logger;
            logger?.Info($"#Start project converting: {targetDirectory}");
            logger?.Info($"PROJECT" + System.Environment.NewLine +
                $"   Name: {uipathProject.Name}" + System.Environment.NewLine +
                $"   Description: {uipathProject.Description}" + System.Environment.NewLine +
                $"   Expression: {uipathProject.ExpressionLanguage}");

            // The target directory is deleted recursively, with any error ignored (for example
            // when it does not exist yet), and is then recreated in finally, so output always
            // starts in an empty folder and anything already there is lost.
            try
            {
                System.IO.Directory.Delete(targetDirectory, true);
            }
            catch
            {
            }
            finally
            {
                System.IO.Directory.CreateDirectory(targetDirectory);
            }

            // The source project's folder path is the prefix stripped from resource and script
            // paths to rebuild the same relative layout under targetDirectory.
            var baseDirInfo = uipathProject.FileInfo.Directory;

            // The project file name is fixed inside targetDirectory. The project object is filled
            // as files are written and saved only at the end.
            var projectFile = new System.IO.FileInfo(System.IO.Path.Combine(targetDirectory, "project.pixproj"));
            var project = new RobotizationProject(projectFile.FullName);
            project.Name = uipathProject.Name;
            project.Description = uipathProject.Description;
            // Each resource is copied, overwriting any existing file, to the same relative
            // location and registered with the project.
            foreach (var resource in uipathProject.Resources)
            {
                // The relative path is found by removing the source root text and the leading
                // separator (\ or /). For example, C:\src\Data\a.xlsx under C:\src becomes Data\a.xlsx.
                var resourceRelativePath = resource.FullName.Replace(baseDirInfo.FullName, "").TrimStart('\\', '/');
                var resourceTargetPath = System.IO.Path.Combine(projectFile.Directory.FullName, resourceRelativePath);
                // The parent folders are created first because File.Copy does not create missing
                // directories.
                System.IO.Directory.CreateDirectory(new System.IO.FileInfo(resourceTargetPath).Directory.FullName);
                System.IO.File.Copy(resource.FullName, resourceTargetPath, true);
                project.AddFile(resourceTargetPath);
            }
            foreach (var uipathScript in uipathProject.UIPathScripts)
            {
                // Each script is converted before its target path is worked out. ConvertScript
                // resets shared static state, so scripts convert independently of each other.
                var script = ConvertScript(uipathScript, settings);
                var scriptRelativePath = uipathScript.FilePath.Replace(baseDirInfo.FullName, "").TrimStart('\\', '/');
                var scriptTargetPath = System.IO.Path.Combine(targetDirectory, scriptRelativePath);
                // Replace swaps every ".xaml" in the combined path, e.g. out\Flows\Main.xaml
                // becomes out\Flows\Main.evvivio.
                scriptTargetPath = scriptTargetPath.Replace(".xaml", ".evvivio");
                System.IO.Directory.CreateDirectory(new System.IO.FileInfo(scriptTargetPath).Directory.FullName);
                // script.Path is set before saving so that AddFile and SetMainScript record the
                // converted location, not the source one.
                script.Path = scriptTargetPath;
                new FileSaver(scriptTargetPath).Save(script);
                project.AddFile(script.Path);
                // The entry point is found by comparing object references, so only the exact
                // script instance held in EntryPointScript becomes the main script.
                if (uipathProject.EntryPointScript == uipathScript)
                    project.SetMainScript(script.Path);
            }
            // The project is saved last, after all files are added and the main script is set.
            new FileSaver(project.FilePath).Save(project);
            logger?.Info($"#End project converting: {targetDirectory}");
        }

        /// <summary>
        /// Конвертация UIPath скрипта в EVVIVIO Robotization скрипт и сохранение в директорию
        /// </summary>
        /// <param name="uipathScript">конвертируемый UIPath скрипт</param>
        /// <param name="targetDirectory">директория куда сохранить скрипт</param>
        static void ConvertScriptInDirectory(UIPathScript uipathScript, string targetDirectory, ConverterSettings settings)
        {
            // A single script keeps only its file name, so it lands directly in targetDirectory
            // with no subfolders. Here the folder is neither cleared nor created.
            var script = ConvertScript(uipathScript, settings);
            var fileName = new System.IO.FileInfo(uipathScript.FilePath).Name;
            var scriptTargetPath = System.IO.Path.Combine(targetDirectory, fileName);
            scriptTargetPath = scriptTargetPath.Replace(".xaml", ".evvivio");
            script.Path = scriptTargetPath;
            new FileSaver(scriptTargetPath).Save(script);
        }

        /// <summary>
        /// Конвертация UIPath скрипта в EVVIVIO Robotization скрипт
        /// </summary>
        /// <param name="uipathScript">UIPath скрипт</param>
        /// <returns>EVVIVIO Robotization скрипт</returns>
        private static VALVINOR.Logic.Script ConvertScript(UIPathScript uipathScript, ConverterSettings settings)
        {
            // Logger is optional, so a null Logger simply skips the log line.
            settings.Logger?.Info($"SCRIPT" + System.Environment.NewLine +
                $"   Name: {uipathScript.Name}" + System.Environment.NewLine +
                $"   Path: {uipathScript.FilePath}");
            
            ActivityManager.Reload(false);
            var scriptBuilder = new ScriptBuilder();
            // Replacement types are assigned before any conversion, so ConvertVariables later sees
            // TypeToReplace for variables whose type was not detected.
            SetNewTypesToNotDetectedTypesInScript(uipathScript, settings);

            //Конвертация аргументов скрипта
            if (uipathScript.Arguments.Count > 0)
            {
                // Builds a summary of all arguments as a header, one "//name - type - default"
                // line each, and a separator. It becomes a single Comment step only when
                // AddComments is set, while the parameters themselves are always added.
                var sb = new StringBuilder();
                sb.AppendLine(Properties.Resources.Convertation_Arguments);
                foreach (var argument in uipathScript.Arguments)
                {
                    sb.AppendLine($"//{argument.Name} - {argument.XAMLTypeName} - {argument.DefaultValue}");
                    ConvertScriptArgument(scriptBuilder, argument, settings);
                }
                sb.AppendLine("///////////////////////////////////////////////////////////////////////////");
                if (settings.AddComments)
                    scriptBuilder.WithStep<Comment>().SetName(sb.ToString());
            }
            // FlowChartConverter's static usedId and stepId are replaced with empty collections
            // for each script, so ids from a previous script do not carry over. This must happen
            // before ConvertStep walks the tree.
            FlowChartConverter.usedId = new List<string>();
            FlowChartConverter.stepId = new Dictionary<string, string>();
            
            // Conversion starts at the root container. Build then returns the finished script.
            ConvertStep(scriptBuilder, uipathScript.ActivityContainer, settings);
            return scriptBuilder.Build();
        }

        /// <summary>
        /// Конвертация шага UIPath в шаг в EVVIVIO Rolotization.
        /// Метод распознает тип шага и вызывает соответвующий метод конвертации
        /// </summary>
        /// <param name="scriptBuilder">Инструмент для построения EVVIVIO Rolotization скрипта</param>
        /// <param name="activityContainer">Конвертируемый UIPATH шаг</param>
        internal static void ConvertStep(ScriptBuilder scriptBuilder, UIPathActivityContainer activityContainer, ConverterSettings settings)
        {
            // A null container adds nothing, so callers can pass optional children without
            // checking them.
            if (activityContainer == null)
                return;
            var logger = settings.Logger;
            // The cast on each branch relies on ContainerType matching the runtime type. A
            // container type not listed below adds no step.
            if (activityContainer.ContainerType == ContainerType.Sequence)
            { 
                var uipathSequence = (UIPathSequence)activityContainer;
                SequenceConverter.Convert(scriptBuilder, uipathSequence, settings);
            }
            else if (activityContainer.ContainerType == ContainerType.Activity)
            {
                var uipathActivity = (UIPathActivity)activityContainer;

                // "ui:CommentOut" activities are dropped, children included, unless AddCommentStep
                // is set.
                if (!settings.AddCommentStep && uipathActivity.Name == "ui:CommentOut")
                    return;
                // The first converter whose UIPathKeyword equals the activity name exactly is
                // used, so the order of AvailableConverters decides when two converters share a
                // keyword.
                var activityConverter = ActivityConverter.AvailableConverters.FirstOrDefault(f => f.UIPathKeyword == uipathActivity.Name);
                if (activityConverter != null)
                {
                    // An exception from logging, building the comment or the converter is logged
                    // and replaced by an error Comment step, so the rest of the script still
                    // converts.
                    try
                    {
                        logger?.Info($"STEP: " + (uipathActivity.Name ?? "< empty > "));
                        var comment = CreateComment(uipathActivity);
                        if (settings.AddComments && !string.IsNullOrWhiteSpace(comment))
                        {
                            scriptBuilder
                                .WithStep<Comment>()
                                .SetName(comment);
                        }
                        // The converter receives the builder and returns the one to continue with.
                        scriptBuilder = activityConverter.AddEvvivioActivityStep(scriptBuilder, uipathActivity, settings);
                        
                    }
                    catch (System.Exception ex)
                    {
                        logger?.Error(ex);
                        scriptBuilder
                           .WithStep<Comment>()
                           .SetName(Properties.Resources.Convertation_ErrorConvertStep);
                    }
                }
                else if (uipathActivity.InnerActivities.Count > 0)
                {
                    // An activity with no converter but with inner activities is converted like a
                    // sequence of its children, preceded by its parameter comment.
                    var comment = CreateComment(uipathActivity);
                    if (settings.AddComments && !string.IsNullOrWhiteSpace(comment))
                    {
                        scriptBuilder
                            .WithStep<Comment>()
                            .SetName(comment);
                    }
                    SequenceConverter.Convert(scriptBuilder, uipathActivity, settings);
                }
                else
                {
                    // An activity with neither a converter nor children always gets an
                    // "unrecognized" Comment step, even when AddComments is off. The step carries
                    // its name and its parameter dump, so nothing vanishes silently.
                    logger?.Info($"STEP: #НЕ РАСПОЗНАН " + (uipathActivity.Name ?? "< empty > "));
                    scriptBuilder = scriptBuilder
                       .WithStep<Comment>()
                       .SetName("#" +
                           Properties.Resources.Convertation_UnrecognizedStep + System.Environment.NewLine +
                           "NAME: " + uipathActivity.Name + System.Environment.NewLine +
                           CreateComment(uipathActivity));
                }
            } 
            else if (activityContainer.ContainerType == ContainerType.Flowchart)
            {
                // A flowchart annotation becomes a Comment step before the flowchart body. A
                // failure anywhere here yields a single sequence-error comment.
                try
                {
                    var flowchart = activityContainer as UIPathFlowchart;
                    if(!string.IsNullOrWhiteSpace(flowchart.AnnotationText))
                    {
                        scriptBuilder.WithStep<Comment>().SetName("ANNOTATION: " + flowchart.AnnotationText);
                    }
                    FlowChartConverter.Convert(scriptBuilder, flowchart, settings);
                }
                catch (System.Exception ex)
                {
                    logger?.Error(ex);
                    scriptBuilder
                       .WithStep<Comment>()
                       .SetName(Properties.Resources.Convertation_SequenceError);
                }
            }
            else if (activityContainer.ContainerType == ContainerType.StateMachine)
            {
                // State machines follow the same pattern as flowcharts, with their own error
                // comment.
                try 
                { 
                    var stateMachine = activityContainer as WWFConverter.UIPathStructure.UIPathFlowStateMachine;
                    if (!string.IsNullOrWhiteSpace(stateMachine.AnnotationText))
                    {
                        scriptBuilder.WithStep<Comment>().SetName("ANNOTATION: " + stateMachine.AnnotationText);
                    }
                    StateMachineConverter.Convert(scriptBuilder, stateMachine, settings);
                }
                catch (System.Exception ex)
                {
                    logger?.Error(ex);
                    scriptBuilder
                            .WithStep<Comment>()
                            .SetName(Properties.Resources.Convertation_StateMachineError);
                }
            }
        }

        /// <summary>
        /// Создает комментарий из параметров активности UIPath
        /// </summary>
        /// <param name="activity">Параметры активности UIPath</param>
        /// <returns>Строка с комментарием для активности</returns>
        private static string CreateComment(UIPathActivity activity)
        {
            // Builds up to three blocks (parameters, in-arguments, out-arguments), each only when
            // it is non-empty. An activity with none of them returns "", which callers use to skip
            // the comment.
            var sb = new StringBuilder();

            // Keys matching ^sap.*: or starting with Image or Icon are left out. Parameters
            // {DisplayName: Click, sap2010:WorkflowViewState.IdRef: X} give just "DisplayName -
            // Click".
            var parameters = string
                .Join("," + System.Environment.NewLine,
                activity.Parameters
                .Where(x => !System.Text.RegularExpressions.Regex.IsMatch(x.Key, "^sap.*:")
                && !x.Key.StartsWith("Image")
                && !x.Key.StartsWith("Icon"))
                .Select(x => $"{x.Key} - {x.Value}"));
            if (!string.IsNullOrEmpty(parameters))
            {
                sb.AppendLine("///////////////////////////////////////////////////////////////////////////");
                sb.AppendLine(Properties.Resources.Covertation_Parameters);
                sb.AppendLine(parameters);
                sb.AppendLine("///////////////////////////////////////////////////////////////////////////");
            }

            // Arguments are listed as "Name-Default", separated by a comma and a line break.
            var inArguments = string.Join(", " + System.Environment.NewLine, activity.InArguments.Select(x => $"{x.Name}-{x.DefaultValue}"));
            if(!string.IsNullOrEmpty(inArguments))
            {
                sb.AppendLine(Properties.Resources.Convertation_InArguments);
                sb.AppendLine(inArguments);
                sb.AppendLine("///////////////////////////////////////////////////////////////////////////");
            }
               

            var outArguments = string.Join(", " + System.Environment.NewLine, activity.OutArguments.Select(x => $"{x.Name}-{x.DefaultValue}"));
            if (!string.IsNullOrEmpty(outArguments))
            {
                
                sb.AppendLine(Properties.Resources.Convertation_OutArguments);
                sb.AppendLine(outArguments);
                sb.AppendLine("///////////////////////////////////////////////////////////////////////////");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Создает аргумен скрипта в EVVIVIO Robotization из аргумента UIPath  
        /// </summary>
        /// <param name="scriptBuilder">инструмент построения скриптов</param>
        /// <param name="uipathArgument">аргумент UIPath</param>
        static void ConvertScriptArgument(ScriptBuilder scriptBuilder, UIPathArgument uipathArgument, ConverterSettings settings)
        {
            settings.Logger?.Info($"SCRIPT_ARGUMENT: {uipathArgument.Name} <{uipathArgument.XAMLTypeName}>");

            // The declared parameter type comes from GetActualType.
            System.Type new_type = uipathArgument.GetActualType();
            // An empty or whitespace default registers the parameter with an empty expression.
            // Otherwise the default is turned into C# by DefaultValueExpression.
            if (string.IsNullOrWhiteSpace(uipathArgument.DefaultValue))
            {
                scriptBuilder.WithScriptParameterExpression(uipathArgument.Name, new_type, "");
                return;
            }

            scriptBuilder.WithScriptParameter(uipathArgument.Name, new_type, DefaultValueExpression(uipathArgument.DefaultValue, new_type));
        }

        /// <summary>
        /// A variable's or argument's default (or an activity's property) as a C# expression. A VB
        /// bracketed expression such as "[x + 1]" becomes "x + 1". Any other text is a literal: a
        /// String one becomes a verbatim string, a Boolean one true or false; literals of other
        /// types are kept as they are.
        /// </summary>
        internal static string DefaultValueExpression(string value, System.Type type)
        {
            // Only the outer pair of brackets is stripped: "[count + 1]" becomes "count + 1".
            if (value.StartsWith('[') && value.EndsWith(']'))
                return value.Remove(value.Length - 1, 1).Remove(0, 1);
            // Inner quotes are doubled for the verbatim form: He said "hi" becomes @"He said
            // ""hi""".
            if (type == typeof(string))
                return @"@""" + value.Replace("\"", "\"\"") + @"""";
            // "True" becomes "true" for Boolean. Other types pass through unchanged, e.g. Int32
            // "5" stays "5".
            return type == typeof(bool) ? value.ToLowerInvariant() : value;
        }

        /// <summary>
        /// Конвертация переменных UIPath в шаги EVVIVIO скрипта
        /// </summary>
        /// <param name="scriptBuilder">Инструмент для построения EVVIVIO скрипта</param>
        /// <param name="variables">UIPath переменные</param>
        internal static void ConvertVariables(ScriptBuilder scriptBuilder, List<UIPathArgument> variables, ConverterSettings settings)
        {
            // Each variable yields an optional description comment, then exactly one Assign step
            // named with the resource prefix plus the variable name, with To set to the variable
            // name and Value chosen by the cases below.
            foreach (var variable in variables)
            {
                if (settings.AddComments)
                {
                    scriptBuilder
                        .WithStep<Comment>()
                        .SetName($"{Properties.Resources.Convertation_Comment_VarriableWithType} {variable.XAMLTypeName} " +
                            $"{Properties.Resources.Convertation_Comment_WithValue} " +
                            (string.IsNullOrWhiteSpace(variable.DefaultValue) ? Properties.Resources.Convertation_Comment_EmptyValue : variable.DefaultValue));
                }
                var name = Properties.Resources.Convertation_Assing_Variable + " " + variable.Name;
                // For an undetected type, the warning comment is added even when AddComments is
                // off, and it names TypeToReplace unless that is object. Value is default(T), or
                // the raw default text cast to the actual type without going through
                // DefaultValueExpression.
                if (!variable.IsTypeDetected)
                {
                    var comment = Properties.Resources.Convertation_ErrorTypeComment;
                    if (variable.TypeToReplace != typeof(object))
                    {
                        comment = comment + " " + Properties.Resources.Convertation_ErrorTypeReplaceTo + " " + variable.TypeToReplace.Representation();
                    }
                    scriptBuilder.WithStep<Comment>().SetName(comment);
                    if (string.IsNullOrEmpty(variable.DefaultValue))
                    {
                        scriptBuilder
                        .WithStep<Assign>()
                        .SetName(name)
                        .WithPropertyExpression("To", variable.Name)
                        .WithPropertyExpression("Value", "default(" + variable.GetActualTypeRepresentation() + ")");
                    }
                    else
                    {
                        scriptBuilder
                        .WithStep<Assign>()
                        .SetName(name)
                        .WithPropertyExpression("To", variable.Name)
                        .WithPropertyExpression("Value", "(" + variable.GetActualTypeRepresentation() + ") " + variable.DefaultValue);
                    }  
                }
                else if (string.IsNullOrEmpty(variable.DefaultValue))
                {
                    // With a detected type and no default, a variable with no namespaces gets
                    // "(object)null" and any other gets default(T).
                    if(variable.Namespaces.Count == 0)
                    {
                        scriptBuilder
                        .WithStep<Assign>()
                        .SetName(name)
                        .WithPropertyExpression("To", variable.Name)
                        .WithPropertyExpression("Value", "(object)null");
                    } 
                    else
                    {
                        scriptBuilder
                        .WithStep<Assign>()
                        .SetName(name)
                        .WithPropertyExpression("To", variable.Name)
                        .WithPropertyExpression("Value", "default(" + variable.GetActualTypeRepresentation() + ")");
                    }        
                }
                else {
                    // A detected type with a default goes through DefaultValueExpression, e.g.
                    // String "abc" gives @"abc".
                    scriptBuilder
                        .WithStep<Assign>()
                        .SetName(name)
                        .WithPropertyExpression("To", variable.Name)
                        .WithPropertyExpression("Value", DefaultValueExpression(variable.DefaultValue, variable.GetActualType()));
                }
            }
        }
        /// <summary>
        /// Замена в UIPath скрипте типов на EVVIVIO Robotization типы по не определнным типам UIPathStat  
        /// </summary>
        /// <param name="uipathScript">UIPath скрипт</param>
        static void SetNewTypesToNotDetectedTypesInScript(UIPathScript uipathScript, ConverterSettings settings)
        {
            // For each type the parser could not detect, every still-undetected argument in
            // ParsingResult.AllArguments whose XAML type name equals its ClassName gets that type
            // as TypeToReplace.
            foreach (var notDetectedType in settings.ParsingResult.NotDetectedTypes)
            {
                foreach (var variable in settings.ParsingResult.AllArguments.Where(x => !x.IsTypeDetected && x.XAMLTypeName == notDetectedType.ClassName))
                {
                    variable.TypeToReplace = notDetectedType.Type;
                }
            }
        }
    }
}
