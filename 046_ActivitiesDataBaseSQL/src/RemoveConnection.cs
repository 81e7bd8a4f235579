/*
 * Releases a shared connection object that an earlier activity produced, such as the one
 * CreateConnection outputs. Execute ignores the option ID and rejects a null input with a
 * localized message. Otherwise it hands all release work to DisposeConnection.
 */
using System;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using Activities.DataBaseSQL.Core;
using Activities.DataBaseSQL.Properties;

namespace Activities.DataBaseSQL
{
    [LocalizableScreenName(nameof(Resources.RemoveConnection_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.RemoveConnection_Representation), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.RemoveConnection_Description), typeof(Resources))]
    [PathIndex(190, 50)]
    [PlatformCompatibilityAttribute(PlatformCompatibilityTypes.Full, PlatformCompatibilityTypes.FullParallel)]
    public sealed class RemoveConnection : SqlBase
    {
        [LocalizableScreenName(nameof(Resources.RemoveConnection_InSqlConnection_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.RemoveConnection_InSqlConnection_Description), typeof(Resources))]
        [IsRequired(true)]
        public DataBaseShareMethodConnection InSqlConnection { get; set; }

        public override void Execute(int? optionID)
        {
            if (InSqlConnection == null)
                throw new InvalidOperationException(Resources.RemoveConnection_InSqlConnectionWasNull);
            // Disposal is left entirely to the connection object; InSqlConnection is not cleared,
            // so the same reference stays set after the call.
            InSqlConnection.DisposeConnection();
        }
    }
}
