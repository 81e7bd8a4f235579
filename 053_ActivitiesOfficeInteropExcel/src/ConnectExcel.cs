/*
 * Opens an Excel file through ExcelHelper.OpenExcel and publishes the result as the out variable
 * ExcelVariable, wrapped in SerializableApplication, for other activities to use. Visible,
 * ReadOnly and the resolved password go to the helper together with a FileInfo for PathToFile.
 */
using Activities.CommonExcel;
using Activities.Office.InteropExcel.Abstracts;
using Activities.Office.InteropExcel.Helpers;
using Activities.Office.InteropExcel.Properties;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using System.IO;
using System.Net;
using System.Security;

namespace Activities.Office.InteropExcel
{
    [ImageAttribute(typeof(ConnectExcel), "Activities.Office.InteropExcel.Icons.connect_excel.svg")]
    [LocalizableScreenName(nameof(Resources.ConnectExcel_ScreenName), resourceType: typeof(Resources))]
    [LocalizableDescription(nameof(Resources.ConnectExcel_Description), resourceType: typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.ConnectExcel_Representation), resourceType: typeof(Resources))]
    [PathIndex(60, 30, 10)]
    [HaveObjectsToClose(hasObjects: true)]
    public class ConnectExcel : AbstractExcel
    {
        #region Properties

        [LocalizableScreenName("Excel_FilePath_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_FilePath_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired]
        [IsFilePathChooser(FileType.Excel)]
        public string PathToFile { get; set; }

        [LocalizableScreenName(nameof(Resources.Visible_ScreenName), resourceType: typeof(Resources))]
        [LocalizableDescription(nameof(Resources.Visible_Description), resourceType: typeof(Resources))]
        public bool Visible { get; set; }

        [LocalizableScreenName(nameof(Resources.ReadOnly_ScreenName), resourceType: typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ReadOnly_Description), resourceType: typeof(Resources))]
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Plain-text password. When it is non-empty it takes precedence over SecurePassword.
        /// </summary>
        [LocalizableScreenName("Excel_Password_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_Password_Description", typeof(ExcelCellProperties.Properties.Resources))]
        public string Password { get; set; }

        [LocalizableScreenName(nameof(Resources.ConnectExcel_SecurePassword_ScreenName), resourceType: typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ConnectExcel_SecurePassword_Description), resourceType: typeof(Resources))]
        public SecureString SecurePassword { get; set; }

        /// <summary>
        /// Hides the base ExcelVariable with a CommonExcelWorkbook-typed property. The property is
        /// marked as an out value and as closable after work, and Execute assigns it rather than
        /// reading it.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.ExcelVariable_ScreenName), resourceType: typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ExcelVariable_Description), resourceType: typeof(Resources))]
        [IsClosableAfterWork]
        [IsRequired]
        [IsOut]
        public new CommonExcelWorkbook ExcelVariable { get; set; }

        #endregion

        #region Methods

        public override void Execute(int? optionID)
        {
            // Only null is rejected here. An empty path passes this check, but the FileInfo
            // constructor throws ArgumentException for it.
            CodeContracts.Requires(PathToFile != null);

            var fileInfo = new FileInfo(PathToFile);
            // A non-empty Password is used as it is. Otherwise an empty SecurePassword gives an
            // empty string, and a non-empty one is turned into plain text by NetworkCredential.
            // Example: an empty Password with a three-character SecurePassword yields that
            // three-character string.
            var password = string.IsNullOrEmpty(Password) ? ((SecurePassword?.Length == 0) ? string.Empty : new NetworkCredential(string.Empty, SecurePassword).Password) : Password;

            ExcelVariable = new SerializableApplication(ExcelHelper.OpenExcel(Visible, fileInfo, ReadOnly, password));
        }

        #endregion
    }
}
