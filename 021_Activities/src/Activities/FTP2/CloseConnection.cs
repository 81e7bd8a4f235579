/*
 * Workflow activity that ends an FTP session: it takes a required connection, checks it is set,
 * and calls Disconnect on it. For FTPConnection this also clears IsConnected, so any later
 * activity given the same connection object fails in CheckConnection until it is connected again.
 */
using Activities.FTP2.Core;
using Activities.FTP2.Properties;
using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;

namespace Activities.FTP2;

[LocalizableScreenName(nameof(Resources.CloseConnection_ScreenName), typeof(Resources))]
[LocalizableDescription(nameof(Resources.CloseConnection_Description), typeof(Resources))]
[LocalizableRepresentation(nameof(Resources.CloseConnection_Representation), typeof(Resources))]
[LocalizablePath(nameof(Resources.Path), typeof(Resources))]
[ImageAttribute(typeof(CloseConnection), "Activities.FTP2.Icons.close_connection_icon.png")]
[PathIndex(170, 20)]
[PlatformCompatibility(PlatformCompatibilityTypes.Desktop, PlatformCompatibilityTypes.Server)]
public class CloseConnection : Activity
{
    [LocalizableScreenName(nameof(Resources.Connection_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.Connection_Description), typeof(Resources))]
    [IsRequired(true)]
    public IFtpConnection? Connection { get; set; }

    public override void Execute(int? optionID)
    {
        // A missing connection fails here, before Disconnect could be called on null.
        PropertyException.ThrowIfNull(Connection, nameof(Connection));
        Connection.Disconnect();
    }
}
