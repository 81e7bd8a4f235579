#pragma warning disable 1591

namespace Activities.PDF.Properties {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан c помощью StronglyTypedResourceBuilder
    // путем использования такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Activities.PDF.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Search image in pdf document. Возвращает класс с информацией о картинках.
        /// </summary>
        internal static string ConvertPDFasImage_Description {
            get {
                return ResourceManager.GetString("ConvertPDFasImage_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Dpi must be > 0.
        /// </summary>
        internal static string ConvertPDFasImage_Dpi_ArgumentException {
            get {
                return ResourceManager.GetString("ConvertPDFasImage_Dpi_ArgumentException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Image resolution value.
        /// </summary>
        internal static string ConvertPDFasImage_Dpi_Description {
            get {
                return ResourceManager.GetString("ConvertPDFasImage_Dpi_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Dpi.
        /// </summary>
        internal static string ConvertPDFasImage_Dpi_ScreenName {
            get {
                return ResourceManager.GetString("ConvertPDFasImage_Dpi_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на PDF Path.
        /// </summary>
        internal static string ConvertPDFasImage_Path_Description {
            get {
                return ResourceManager.GetString("ConvertPDFasImage_Path_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на PDF Path.
        /// </summary>
        internal static string ConvertPDFasImage_Path_ScreenName {
            get {
                return ResourceManager.GetString("ConvertPDFasImage_Path_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specify unique images path.
        /// </summary>
        internal static string ConvertPDFasImage_PathTo_Description {
            get {
                return ResourceManager.GetString("ConvertPDFasImage_PathTo_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Output Path.
        /// </summary>
        internal static string ConvertPDFasImage_PathTo_ScreenName {
            get {
                return ResourceManager.GetString("ConvertPDFasImage_PathTo_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Creates new file in directory and convert
        ///PDF pages to images.
        ///При каждом запуске нового файла создается новая папка..
        /// </summary>
        internal static string ConvertPDFasImage_Representation {
            get {
                return ResourceManager.GetString("ConvertPDFasImage_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Convert PDF to Image.
        /// </summary>
        internal static string ConvertPDFasImage_ScreenName {
            get {
                return ResourceManager.GetString("ConvertPDFasImage_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Search image in pdf document. Возвращает класс с информацией о картинках.
        /// </summary>
        internal static string ConvertPDFasImage_Timeout_Description {
            get {
                return ResourceManager.GetString("ConvertPDFasImage_Timeout_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Timeout.
        /// </summary>
        internal static string ConvertPDFasImage_Timeout_ScreenName {
            get {
                return ResourceManager.GetString("ConvertPDFasImage_Timeout_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Counts PDF pages.
        /// </summary>
        internal static string CountPages_Description {
            get {
                return ResourceManager.GetString("CountPages_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specifies the full path to pdf-document.
        /// </summary>
        internal static string CountPages_Path_Description {
            get {
                return ResourceManager.GetString("CountPages_Path_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на PDF Path.
        /// </summary>
        internal static string CountPages_Path_ScreenName {
            get {
                return ResourceManager.GetString("CountPages_Path_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Counts PDF pages.
        ///Service library can&apos;t get access to property RawData.Length in files larger than 4 GB. 
        ///.
        /// </summary>
        internal static string CountPages_Representation {
            get {
                return ResourceManager.GetString("CountPages_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Page count is stored here.
        /// </summary>
        internal static string CountPages_Result_Description {
            get {
                return ResourceManager.GetString("CountPages_Result_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Page count.
        /// </summary>
        internal static string CountPages_Result_ScreenName {
            get {
                return ResourceManager.GetString("CountPages_Result_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Count Pages.
        /// </summary>
        internal static string CountPages_ScreenName {
            get {
                return ResourceManager.GetString("CountPages_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Search image in pdf document. Returns an array with path to images.
        /// </summary>
        internal static string GetImages_Description {
            get {
                return ResourceManager.GetString("GetImages_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Output format is stored here.
        /// </summary>
        internal static string GetImages_FormatOutPut_Description {
            get {
                return ResourceManager.GetString("GetImages_FormatOutPut_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Output Format.
        /// </summary>
        internal static string GetImages_FormatOutPut_ScreenName {
            get {
                return ResourceManager.GetString("GetImages_FormatOutPut_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specifies the path to the image folder.
        /// </summary>
        internal static string GetImages_PathTo_Description {
            get {
                return ResourceManager.GetString("GetImages_PathTo_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Output Path.
        /// </summary>
        internal static string GetImages_PathTo_ScreenName {
            get {
                return ResourceManager.GetString("GetImages_PathTo_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specifies the full path to the pdf-document.
        /// </summary>
        internal static string GetImages_PDFPath_Description {
            get {
                return ResourceManager.GetString("GetImages_PDFPath_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на PDF path.
        /// </summary>
        internal static string GetImages_PDFPath_ScreenName {
            get {
                return ResourceManager.GetString("GetImages_PDFPath_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Search images in file. Service library can&apos;t get access to property RawData.Length in files larger than 4 GB.
        ///.
        /// </summary>
        internal static string GetImages_Representation {
            get {
                return ResourceManager.GetString("GetImages_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Get Images.
        /// </summary>
        internal static string GetImages_ScreenName {
            get {
                return ResourceManager.GetString("GetImages_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The number of processed pages is stored here.
        /// </summary>
        internal static string GetTables_CountPageToExtract_Description {
            get {
                return ResourceManager.GetString("GetTables_CountPageToExtract_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на CountPageToExtract.
        /// </summary>
        internal static string GetTables_CountPageToExtract_ScreenName {
            get {
                return ResourceManager.GetString("GetTables_CountPageToExtract_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The activity as a whole.
        /// </summary>
        internal static string GetTables_Description {
            get {
                return ResourceManager.GetString("GetTables_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Spreadsheet.
        /// </summary>
        internal static string GetTables_Option0 {
            get {
                return ResourceManager.GetString("GetTables_Option0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Spreadsheet.
        /// </summary>
        internal static string GetTables_Option0_Description {
            get {
                return ResourceManager.GetString("GetTables_Option0_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на OutPut Format.
        /// </summary>
        internal static string GetTables_Option1 {
            get {
                return ResourceManager.GetString("GetTables_Option1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на OutPut Format.
        /// </summary>
        internal static string GetTables_Option1_Description {
            get {
                return ResourceManager.GetString("GetTables_Option1_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The page index is out of the boundaries of the selected sequence..
        /// </summary>
        internal static string GetTables_OutIndexPage_Exception {
            get {
                return ResourceManager.GetString("GetTables_OutIndexPage_Exception", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TИndicates the path to the pdf file..
        /// </summary>
        internal static string GetTables_PDFPath_Description {
            get {
                return ResourceManager.GetString("GetTables_PDFPath_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Searches all tables from pdf document and creates a spreadsheet (per page per list).
        ///It Stores the path to the resulting file..
        /// </summary>
        internal static string GetTables_Representation_Option0 {
            get {
                return ResourceManager.GetString("GetTables_Representation_Option0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Search tables from pdf document and returns a System.Data.Datatable class..
        /// </summary>
        internal static string GetTables_Representation_Option1 {
            get {
                return ResourceManager.GetString("GetTables_Representation_Option1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The result of the activity. Represents the class DataSet..
        /// </summary>
        internal static string GetTables_Result_Description {
            get {
                return ResourceManager.GetString("GetTables_Result_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Result.
        /// </summary>
        internal static string GetTables_Result_ScreenName {
            get {
                return ResourceManager.GetString("GetTables_Result_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Get Tables.
        /// </summary>
        internal static string GetTables_ScreenName {
            get {
                return ResourceManager.GetString("GetTables_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на true - the first line is the name of the column, false - ordinal numbers are used.
        /// </summary>
        internal static string GetTables_UseFirstRowAsColumn_Description {
            get {
                return ResourceManager.GetString("GetTables_UseFirstRowAsColumn_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на UseFirstRowAsColumn.
        /// </summary>
        internal static string GetTables_UseFirstRowAsColumn_ScreenName {
            get {
                return ResourceManager.GetString("GetTables_UseFirstRowAsColumn_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Path.
        /// </summary>
        internal static string Path_ScreenName {
            get {
                return ResourceManager.GetString("Path_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Index of the page containing the image..
        /// </summary>
        internal static string PDF_PageIndex_Description {
            get {
                return ResourceManager.GetString("PDF_PageIndex_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Error! The received page index is out of the pages index array.
        /// </summary>
        internal static string Pdf_PageIndex_OutOfPagesIndexArray_Exception {
            get {
                return ResourceManager.GetString("Pdf_PageIndex_OutOfPagesIndexArray_Exception", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Page.
        /// </summary>
        internal static string PDF_PageIndex_ScreenName {
            get {
                return ResourceManager.GetString("PDF_PageIndex_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на PDFPath.
        /// </summary>
        internal static string PDF_Path {
            get {
                return ResourceManager.GetString("PDF_Path", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specifies the category of the application, module, or plugin..
        /// </summary>
        internal static string PDF_Provider_Description {
            get {
                return ResourceManager.GetString("PDF_Provider_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Provider.
        /// </summary>
        internal static string PDF_Provider_ScreenName {
            get {
                return ResourceManager.GetString("PDF_Provider_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Current activity cancelled by timeout.
        /// </summary>
        internal static string Pdf_TaskCanceledException {
            get {
                return ResourceManager.GetString("Pdf_TaskCanceledException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Start new row.
        /// </summary>
        internal static string ReadPDF_AddnewLine_Description {
            get {
                return ResourceManager.GetString("ReadPDF_AddnewLine_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на AddNewLine.
        /// </summary>
        internal static string ReadPDF_AddnewLine_ScreenName {
            get {
                return ResourceManager.GetString("ReadPDF_AddnewLine_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Open a pdf-file and read plain text from it.
        /// </summary>
        internal static string ReadPDF_Description {
            get {
                return ResourceManager.GetString("ReadPDF_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specifies the text extraction method.
        /// </summary>
        internal static string ReadPDF_ExtractionStrategy_Description {
            get {
                return ResourceManager.GetString("ReadPDF_ExtractionStrategy_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ExtractionStrategy.
        /// </summary>
        internal static string ReadPDF_ExtractionStrategy_ScreenName {
            get {
                return ResourceManager.GetString("ReadPDF_ExtractionStrategy_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specified Bounds.
        /// </summary>
        internal static string ReadPDF_Option0 {
            get {
                return ResourceManager.GetString("ReadPDF_Option0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specified Bounds.
        /// </summary>
        internal static string ReadPDF_Option0_Description {
            get {
                return ResourceManager.GetString("ReadPDF_Option0_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на All Words.
        /// </summary>
        internal static string ReadPDF_Option1 {
            get {
                return ResourceManager.GetString("ReadPDF_Option1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на All Words.
        /// </summary>
        internal static string ReadPDF_Option1_Description {
            get {
                return ResourceManager.GetString("ReadPDF_Option1_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Indicates the file path.
        /// </summary>
        internal static string ReadPDF_Path_Description {
            get {
                return ResourceManager.GetString("ReadPDF_Path_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на PDF Path.
        /// </summary>
        internal static string ReadPDF_Path_ScreenName {
            get {
                return ResourceManager.GetString("ReadPDF_Path_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Searches the entire  document and insert a new line for image..
        /// </summary>
        internal static string ReadPDF_Representation {
            get {
                return ResourceManager.GetString("ReadPDF_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The result of the text extraction.
        /// </summary>
        internal static string ReadPDF_Result_Description {
            get {
                return ResourceManager.GetString("ReadPDF_Result_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Result.
        /// </summary>
        internal static string ReadPDF_Result_ScreenName {
            get {
                return ResourceManager.GetString("ReadPDF_Result_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Read pdf file.
        /// </summary>
        internal static string ReadPDF_ScreenName {
            get {
                return ResourceManager.GetString("ReadPDF_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Divide the pdf file into two.
        /// </summary>
        internal static string SplitPDF_Description {
            get {
                return ResourceManager.GetString("SplitPDF_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Indicates the path to the pdf file, which will be divided..
        /// </summary>
        internal static string SplitPDF_FromPdfPath_Description {
            get {
                return ResourceManager.GetString("SplitPDF_FromPdfPath_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на From.
        /// </summary>
        internal static string SplitPDF_FromPdfPath_ScreenName {
            get {
                return ResourceManager.GetString("SplitPDF_FromPdfPath_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The numbers of the pages of the pdf document that will be removed. In the form of a string separated by commas.
        ///Example 1, 3-5.
        /// </summary>
        internal static string SplitPDF_Range_Description {
            get {
                return ResourceManager.GetString("SplitPDF_Range_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Range.
        /// </summary>
        internal static string SplitPDF_Range_ScreenName {
            get {
                return ResourceManager.GetString("SplitPDF_Range_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Splits the pdf file and removes a fragment by page number. Saves new files..
        /// </summary>
        internal static string SplitPDF_Representation {
            get {
                return ResourceManager.GetString("SplitPDF_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Split File.
        /// </summary>
        internal static string SplitPDF_ScreenName {
            get {
                return ResourceManager.GetString("SplitPDF_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specifies the name of the new file..
        /// </summary>
        internal static string SplitPDF_ToPdfPath_Description {
            get {
                return ResourceManager.GetString("SplitPDF_ToPdfPath_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на To.
        /// </summary>
        internal static string SplitPDF_ToPdfPath_ScreenName {
            get {
                return ResourceManager.GetString("SplitPDF_ToPdfPath_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на  Incorporates the second pdf file into the first.
        /// </summary>
        internal static string UnionAllPDF_Description {
            get {
                return ResourceManager.GetString("UnionAllPDF_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The page number of the first pdf-document from which the insertion from the second document must be performed..
        /// </summary>
        internal static string UnionAllPDF_FirstIndex_Description {
            get {
                return ResourceManager.GetString("UnionAllPDF_FirstIndex_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на FirstIndex.
        /// </summary>
        internal static string UnionAllPDF_FirstIndex_ScreenName {
            get {
                return ResourceManager.GetString("UnionAllPDF_FirstIndex_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Indicates the first pdf-document..
        /// </summary>
        internal static string UnionAllPDF_FirstPath_Description {
            get {
                return ResourceManager.GetString("UnionAllPDF_FirstPath_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на First Path.
        /// </summary>
        internal static string UnionAllPDF_FirstPath_ScreenName {
            get {
                return ResourceManager.GetString("UnionAllPDF_FirstPath_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Up to what page will the second leaf be inserted?.
        /// </summary>
        internal static string UnionAllPDF_PageCount_Description {
            get {
                return ResourceManager.GetString("UnionAllPDF_PageCount_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на EndIndex.
        /// </summary>
        internal static string UnionAllPDF_PageCount_ScreenName {
            get {
                return ResourceManager.GetString("UnionAllPDF_PageCount_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specifies the full addition file name..
        /// </summary>
        internal static string UnionAllPDF_Representation {
            get {
                return ResourceManager.GetString("UnionAllPDF_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specifies the full addition file name..
        /// </summary>
        internal static string UnionAllPDF_ResultPath_Description {
            get {
                return ResourceManager.GetString("UnionAllPDF_ResultPath_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на  Output Path.
        /// </summary>
        internal static string UnionAllPDF_ResultPath_ScreenName {
            get {
                return ResourceManager.GetString("UnionAllPDF_ResultPath_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Union All Pdf.
        /// </summary>
        internal static string UnionAllPDF_ScreenName {
            get {
                return ResourceManager.GetString("UnionAllPDF_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Indicates the second document..
        /// </summary>
        internal static string UnionAllPDF_SecondPath_Description {
            get {
                return ResourceManager.GetString("UnionAllPDF_SecondPath_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Second Path.
        /// </summary>
        internal static string UnionAllPDF_SecondPath_ScreenName {
            get {
                return ResourceManager.GetString("UnionAllPDF_SecondPath_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на From what page will the second leaf be inserted?.
        /// </summary>
        internal static string UnionAllPDF_StartIndex_Description {
            get {
                return ResourceManager.GetString("UnionAllPDF_StartIndex_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на StartIndex.
        /// </summary>
        internal static string UnionAllPDF_StartIndex_ScreenName {
            get {
                return ResourceManager.GetString("UnionAllPDF_StartIndex_ScreenName", resourceCulture);
            }
        }
    }
}
