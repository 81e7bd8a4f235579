/*
 * Base for the Word activities: it holds the document path and an optional time limit. It offers
 * two wrappers that run work either directly or on a thread-pool task bounded by that limit.
 * Derived activities call RunWithInnerTimeout for work without a result and
 * GetResultWithInnerTimeout for work that returns one.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Activities.Office.Word.Properties;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;

namespace Activities.Office.Word;

[LocalizablePath(nameof(Resources.WordActivityBase_Path), typeof(Resources))]
[Image(typeof(WordActivityBase), "Activities.Office.Word.Icons.word.png")]
[SuggestedForFileTypes(nameof(WordFilePath), ".doc", ".docx")]
public abstract class WordActivityBase : Activity
{
    [LocalizableScreenName(nameof(Resources.WordActivityBase_WordFilePath_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.WordActivityBase_WordFilePath_Description), typeof(Resources))]
    [IsFilePathChooser(FileType.None)]
    [IsRequired]
    public string WordFilePath { get; set; }


    [LocalizableScreenName(nameof(Resources.WordActivityBase_Timeout_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.WordActivityBase_Timeout_Description), typeof(Resources))]
    public int Timeout
    {
        // The getter truncates to whole seconds, so an InnerTimeout of 1.9 s reads back as 1.
        get => (int)InnerTimeout.TotalSeconds; 
        set
        {
            if (value < 0)
            {
                throw new ArgumentException(Resources.WordActivityBase_Timeout_LesserThanZeroException);
            }

            InnerTimeout = TimeSpan.FromSeconds(value);
        }
    }

    protected internal TimeSpan InnerTimeout { get; set; } = TimeSpan.FromSeconds(0);
    protected void RunWithInnerTimeout(Action action)
    {
        // Zero, the default, means no limit: the action runs inline on the caller's thread.
        if (InnerTimeout == TimeSpan.Zero)
        {
            action();
            return;
        }

        var task = Task.Run(action);
        // A false return only ends the wait; the task started by Task.Run keeps running.
        // Exceptions thrown by the action surface from Wait as an AggregateException.
        if (!task.Wait(InnerTimeout))
        {
            throw new TimeoutException(Resources.WordActivityBase_Timeout_Exception);
        }
    }
    
    protected T GetResultWithInnerTimeout<T>(Func<T> function)
    {
        if (InnerTimeout == TimeSpan.Zero)
        {
            return function();
        }

        try
        {
            var task = Task.Run(function);
            return task.WaitAsync(InnerTimeout).Result;
        }
        catch (AggregateException e)
        {
            // When the limit passes, WaitAsync faults with a TimeoutException, which Result wraps
            // in an AggregateException. That case is rethrown with the localized message, while
            // other failures are rethrown still wrapped.
            if (e.InnerExceptions.Any(ex => ex is TimeoutException))
            {
                throw new TimeoutException(Resources.WordActivityBase_Timeout_Exception);
            }

            throw;
        }
    }
}
