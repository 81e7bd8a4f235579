using VALVINOR.Core.Attributes;
using Activities._1C.Properties;

namespace Activities._1C;

/// <summary>
/// Closes a connection made by CreateConnection1C.
/// </summary>
[LocalizableScreenName("CloseConnection_ScreenName", typeof(Resources))]
[LocalizableRepresentation("CloseConnection_Representation", typeof(Resources))]
[LocalizableDescription("CloseConnection_Description", typeof(Resources))]
[PathIndex(260, 40)]
public class CloseConnection1C : Activity1CBase
{
    [LocalizableScreenName("Activity1CExecutionBase_Connection_ScreenName", typeof(Resources))]
    [LocalizableDescription("Activity1CExecutionBase_Connection_Description", typeof(Resources))]
    [IsRequired(true)]
    public Connection1C Connection { get; set; }

    public override void Execute(int? optionID)
    {
        Connection.CloseConnection();
    }
}
