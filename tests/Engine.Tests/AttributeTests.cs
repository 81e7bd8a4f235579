using System.Linq;
using VALVINOR.BaseActivities;
using VALVINOR.Core.Base;
using VALVINOR.Enums;
using VALVINOR.Properties;
using VALVINOR.XPath.Enums;
using Xunit;

namespace Engine.Tests;

/// <summary>
/// The activity panel shows what an Activity reads from its attributes when constructed.
/// </summary>
public class AttributeTests
{
    [Fact]
    public void ActivityReadsItsLocalizedAttributes()
    {
        var activity = new RandomValue();

        Assert.Equal(LocalizedStrings.Activities_RandomValue_ScreenName, activity.ScreenName);
        Assert.NotEqual("Activities_RandomValue_ScreenName", activity.ScreenName);
        Assert.Equal(LocalizedStrings.Activities_RandomValue_Description, activity.Description);
        Assert.Equal(LocalizedStrings.Activities_RandomValue_Path, activity.Path);
        Assert.Equal(new[] { 10, 20 }, activity.PathIndex);
        Assert.Equal(new[] { LocalizedStrings.Activities_RandomValue_Option0, LocalizedStrings.Activities_RandomValue_Option1, LocalizedStrings.Activities_RandomValue_Option2 }, activity.OptionList);
        Assert.Equal(LocalizedStrings.RandomValue_Option2_Description, activity.OptionsDescriptions[2]);
        Assert.Equal(new[] { PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux }, activity.SupportedPlatforms);
        Assert.Equal(ImageKind.Svg, activity.ImageKind);
        Assert.Equal(LocalizedStrings.RandomValue_MinValue_ScreenName, activity.Properties.Single(p => p.Name == nameof(RandomValue.MinValue)).ScreenName);

        // Option names given without a resource type come from LocalizedStrings.
        Assert.Equal(LocalizedStrings.Activities_Sleep_Option2, new Sleep().OptionList[1]);
    }

    [Fact]
    public void MissingKeyFallsBackToClassNameAndFlagsApply()
    {
        var tryBranch = new Try();
        Assert.Equal(nameof(Try), tryBranch.ScreenName);
        Assert.True(tryBranch.NotForUser);
        Assert.False(tryBranch.AllowsExceptionHandling);

        Assert.False(new Sleep().AllowsExceptionHandling);
        Assert.True(new TryCatch().IsDisplayedAsTree);
    }

    [Fact]
    public void EnumDisplayValuesRoundTrip()
    {
        Assert.Equal("!=", EnumHelper<XPathAttributeOperator>.GetDisplayValue(XPathAttributeOperator.NotEqual));
        Assert.Equal(XPathAttributeOperator.NotEqual, EnumHelper.ConvertFromDisplayValue<XPathAttributeOperator>("!="));

        var displayed = EnumHelper.GetDisplayValues(typeof(ExceptionHandlingMode));
        Assert.Equal(LocalizedEnums.ExceptionHandlingMode_Retry, displayed[2]);
        Assert.Equal(ExceptionHandlingMode.Retry, EnumHelper.ConvertFromDisplayValue(displayed[2], typeof(ExceptionHandlingMode)));
        Assert.Null(EnumHelper.ConvertFromDisplayValue("no such text", typeof(ExceptionHandlingMode)));
    }
}
