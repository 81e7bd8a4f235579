using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Activities.Office.Excel.Properties;
using VALVINOR.Core.Attributes;

namespace Activities.Office.Excel
{
    /// <summary>
    /// Renames a sheet by editing the workbook XML inside the zip package directly, so it only
    /// works on zip-based workbooks that contain the workbook part; any other file fails when the
    /// archive is opened.
    /// </summary>
    [LocalizableScreenName("Excel_RenameSheet_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableDescription("Excel_RenameSheet_Description", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableRepresentation("ExcelNPOI_RenameSheet_Representation", typeof(Resources))]
    [LocalizablePath("ExcelSheetActivity_Path", typeof(Resources))]
    [PathIndex(new[] { 60, 20, 10, 60 })]
    public class RenameSheet : ExcelActivityBase
    {
        private const string XmlNameWorkbook = "xl/workbook.xml";
        private const string XmlNameSheet = "sheet";
        private const string XmlNameTagSheetName = "name";

        /// <summary>
        /// Sheet old name.
        /// </summary>
        [LocalizableScreenName("RenameSheet_SheetName_ScreenName", typeof(Resources))]
        [LocalizableDescription("RenameSheet_SheetName_Description", typeof(Resources))]
        [IsRequired(true)]
        public VALVINOR.Core.CustomProperty.ExcelSheetSelector OldName { get; set; } = ExcelCellProperties.Properties.Resources.Excel_Sample_SheetName;

        /// <summary>
        /// Sheet new name.
        /// </summary>
        [LocalizableScreenName("Excel_NewName_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_NewName_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired(true)]
        public string NewName { get; set; } = ExcelCellProperties.Properties.Resources.Excel_Sample_NewSheetName;

        /// <inheritdoc />
        public override void Execute(int? optionID)
        {
            // The file is opened for read and write because the zip archive is updated in place;
            // disposal of the archive at the end of the method writes the changes back.
            using var excelFileZip = File.Open(FileName.PathToBook, System.IO.FileMode.Open);
            using var archive = new ZipArchive(excelFileZip, ZipArchiveMode.Update);
            using Stream stream = (archive.GetEntry(XmlNameWorkbook) ?? throw new InvalidOperationException(Resources.Excel_RenameSheet_IncorrectFormat)).Open();
            var doc = XDocument.Load(stream);
            // The new name is checked first so that a rename never produces two sheets with the
            // same name; renaming a sheet to its own current name also fails here.
            if (doc.Descendants().FirstOrDefault(e => e.Name.LocalName == XmlNameSheet && e.Attribute(XmlNameTagSheetName)?.Value == NewName) != null)
            {
                throw new InvalidOperationException(Resources.Exception_WorksheetAlreadyExists);
            }

            // Only the first sheet element whose name matches the old name exactly is renamed; the
            // comparison is case-sensitive.
            XElement findedSheet = doc.Descendants().Elements().Where(x => x.Name.LocalName == XmlNameSheet).FirstOrDefault(e => e.Attribute(XmlNameTagSheetName)?.Value == OldName);
            if (findedSheet == null)
            {
                throw new InvalidOperationException(string.Format(Resources.Excel_NoSheetError, (string)OldName));
            }

            // Only the name attribute changes, so relationship ids and sheet ids keep pointing at
            // the same sheet part.
            findedSheet.Attribute(XmlNameTagSheetName).Value = NewName;
            // The entry stream is truncated before saving, otherwise a shorter document would
            // leave old bytes at the end and corrupt the XML.
            stream.SetLength(0);
            doc.Save(stream);
        }

        /// <inheritdoc />
        protected override void ReadProps(Type type)
        {
            // Property defaults are built once per type and cached; the two name properties get a
            // null default so the sample text is not offered as a real value.
            Properties = _defaultProperties.GetOrAdd(type, t =>
            {
                var pInfos = t.GetProperties();
                var props = new System.Collections.Generic.List<VALVINOR.Core.Property>(pInfos.Length);
                foreach (var pInfo in pInfos)
                {
                    // Only properties with a public getter and a public setter are exposed as
                    // activity properties.
                    if (pInfo.CanRead && pInfo.CanWrite && pInfo.SetMethod.IsPublic && pInfo.GetMethod.IsPublic)
                    {
                        if (pInfo.Name == nameof(this.OldName) || pInfo.Name == nameof(this.NewName))
                        {
                            // by default this properties filled with placeholder sample
                            props.Add(new VALVINOR.Core.Property(pInfo, null));
                        }
                        else
                        {
                            props.Add(new VALVINOR.Core.Property(pInfo, pInfo.GetValue(this)));
                        }
                    }
                }

                return props.AsReadOnly();
            });
        }
    }
}
