/*
 * Supplies plain-text Run inlines, reusing a cached run when one is left. Each run it returns gets
 * the given text and baseline alignment and is moved from the cache to the displayed set, so it is
 * handed out only once per rebuild.
 */
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace UI.Controls.Flowchart.StepRepresentationItemFactories;

internal sealed class RunFactory : RepresentationItemFactory<Run>
{
    internal RunFactory()
    {
    }

    internal Run GetCachedRunOrCreateNew(string text, BaselineAlignment baselineAlignment)
    {
        // Which cached run comes back first is unspecified, which is harmless because text and
        // alignment are both overwritten below.
        Run run = _cachedItems.FirstOrDefault();

        if (run is null)
        {
            run = CreateRun(text, baselineAlignment);
        }
        else
        {
            ConfigureRun(run, text, baselineAlignment);
        }

        // Added to the displayed set before being removed from the cache, so the run stays tracked
        // until the next CacheAllDisplayedItems.
        _displayedItems.Add(run);
        _cachedItems.Remove(run);

        return run;
    }

    private Run CreateRun(string text, BaselineAlignment baselineAlignment)
    {
        var run = new Run();

        ConfigureRun(run, text, baselineAlignment);

        return run;
    }

    private void ConfigureRun(Run run, string text, BaselineAlignment baselineAlignment)
    {
        run.Text = text;
        run.BaselineAlignment = baselineAlignment;
    }
}
