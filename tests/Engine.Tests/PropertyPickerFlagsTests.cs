using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Xunit;

namespace Engine.Tests;

/// <summary>
/// Studio's property panel offers the element picker and the blocked code view from these Property flags.
/// </summary>
public class PropertyPickerFlagsTests
{
    private sealed class Sample
    {
        [VisualProvider(typeof(object))]
        public string ByProvider { get; set; }

        [VisualProviderConverter(typeof(object))]
        public string ByConverter { get; set; }

        [IsCodeEditor]
        public string Code { get; set; }

        public string Plain { get; set; }
    }

    private static Property Of(string name) => new(typeof(Sample).GetProperty(name)!);

    [Fact]
    public void PickerAndCodeEditorFollowTheAttributes()
    {
        Assert.True(Of(nameof(Sample.ByProvider)).IsVisualProviderEnabled);
        Assert.True(Of(nameof(Sample.ByConverter)).IsVisualProviderEnabled);
        Assert.False(Of(nameof(Sample.Plain)).IsVisualProviderEnabled);
        Assert.True(Of(nameof(Sample.Code)).IsCodeEditor);
        Assert.False(Of(nameof(Sample.Plain)).IsCodeEditor);
    }
}
