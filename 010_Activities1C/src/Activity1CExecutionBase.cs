using VALVINOR.Core.Attributes;
using Activities._1C.Properties;

namespace Activities._1C;

/// <summary>
/// Inputs of the steps that run something in 1C: option 0 opens a temporary connection from a
/// connection string and credentials, option 1 uses a connection made by CreateConnection1C.
/// </summary>
[LocalizableOptionList(typeof(Resources), "Activity1CExecutionBase_Option0", "Activity1CExecutionBase_Option1")]
[LocalizableOptionsDescriptions(typeof(Resources), "Activity1CExecutionBase_Option0_Description", "Activity1CExecutionBase_Option1_Description")]
public abstract class Activity1CExecutionBase : Activity1CBase
{
    [LocalizableScreenName("Activity1CExecutionBase_ConnectionString_ScreenName", typeof(Resources))]
    [LocalizableDescription("Activity1CExecutionBase_ConnectionString_Description", typeof(Resources))]
    [IsRequired(true)]
    [Options(0)]
    public string ConnectionString { get; set; }

    [LocalizableScreenName("Activity1CExecutionBase_Visibility_ScreenName", typeof(Resources))]
    [LocalizableDescription("Activity1CExecutionBase_Visibility_Description", typeof(Resources))]
    [Options(0)]
    public bool Visibility { get; set; }

    [LocalizableScreenName("Activity1CExecutionBase_Login_ScreenName", typeof(Resources))]
    [LocalizableDescription("Activity1CExecutionBase_Login_Description", typeof(Resources))]
    [Options(0)]
    public string Login { get; set; }

    [LocalizableScreenName("Activity1CExecutionBase_Password_ScreenName", typeof(Resources))]
    [LocalizableDescription("Activity1CExecutionBase_Password_Description", typeof(Resources))]
    [Options(0)]
    public string Password { get; set; }

    [LocalizableScreenName("Activity1CExecutionBase_Connection_ScreenName", typeof(Resources))]
    [LocalizableDescription("Activity1CExecutionBase_Connection_Description", typeof(Resources))]
    [IsRequired(true)]
    [Options(1)]
    public Connection1C Connection { get; set; }
}
