/*
 * Builds a shared database connection object from either a plain or a secure connection string
 * plus a provider name, and hands it out through OutSqlConnection for later activities. Execute
 * picks the input by option ID: option 0 reads DataBaseConnectionString, option 1 reads
 * DataBaseSecureConnectionString, and both read DataBaseProvider. Execute never returns normally
 * while OutSqlConnection is null, because a missing result ends in an InvalidOperationException.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using System;
using System.Collections.Generic;
using System.Security;
using Activities.DataBaseSQL.Core;
using Activities.DataBaseSQL.Properties;

namespace Activities.DataBaseSQL
{
    [LocalizableScreenName(nameof(Resources.CreateConnection_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.CreateConnection_Representation), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.CreateConnection_Description), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(Resources.CreateConnection_Option0), nameof(Resources.CreateConnection_Option1))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Resources.CreateConnection_Option0_Description),
        nameof(Resources.CreateConnection_Option1_Description))]
    [PlatformCompatibilityAttribute(PlatformCompatibilityTypes.Full, PlatformCompatibilityTypes.FullParallel)]
    [HaveObjectsToCloseAttribute]
    [PathIndex(190, 10)]
    public sealed class CreateConnection : SqlBase
    {
        /// <summary>
        /// Used only under option 0, where Execute passes it unchanged, together with
        /// DataBaseProvider, to the connection constructor.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.CreateConnection_DataBaseConnectionString_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SqlExecuteBase_DataBaseConnectionString_Description), typeof(Resources))]
        [IsRequired(true)]
        [Options(0)]
        public string DataBaseConnectionString { get; set; }

        /// <summary>
        /// Read only under option 1, where Execute makes it read-only before passing it to the
        /// connection constructor.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.CreateSecureConnection_DataBaseSecureConnectionString_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.CreateSecureConnection_DataBaseSecureConnectionString_Description), typeof(Resources))]
        [IsRequired(true)]
        [Options(1)]
        public SecureString DataBaseSecureConnectionString { get; set; }

        [LocalizableScreenName(nameof(Resources.CreateConnection_DataBaseProvider_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SqlExecuteBase_ProviderName_Description), typeof(Resources))]
        [IsRequired(true)]
        public string DataBaseProvider { get; set; }

        /// <summary>
        /// Filled by Execute with a new DataBaseShareMethodConnection under option 0 or 1;
        /// RemoveConnection takes such an object and calls DisposeConnection on it.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.CreateConnection_OutSqlConnection_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.CreateConnection_OutSqlConnection_Description), typeof(Resources))]
        [IsClosableAfterWork(true)]
        [IsOut(true, false)]
        public DataBaseShareMethodConnection OutSqlConnection { get; set; }

        public override void Execute(int? optionID)
        {
            // A null option ID skips both branches, so the null check below alone decides the
            // outcome.
            if (optionID.HasValue)
            {
                switch (optionID.GetValueOrDefault())
                {
                    case 0:
                        OutSqlConnection = new DataBaseShareMethodConnection(DataBaseConnectionString, DataBaseProvider);
                        break;

                    case 1:
                        // MakeReadOnly locks the SecureString against further changes before it is
                        // shared with the connection object.
                        DataBaseSecureConnectionString.MakeReadOnly();
                        OutSqlConnection = new DataBaseShareMethodConnection(DataBaseSecureConnectionString, DataBaseProvider);
                        break;
                }
            }
            // This throws when the option ID is null or is not 0 or 1 and the property was not
            // already set; for example, option 2 leaves the property untouched and fails here.
            if (OutSqlConnection == null)
                throw new InvalidOperationException();
        }
    }
}
