/*
 * Holds the Excel COM application so that the serializable workbook wrapper can refer to it. The
 * COM reference is excluded from serialization, so a deserialized copy has a null Application. The
 * constructor rejects a null application.
 */
using VALVINOR.Engine.Exceptions;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using ExcelMicrosoft = Microsoft.Office.Interop.Excel;

namespace Activities.CommonExcel
{
    [Serializable]
    [SupportedOSPlatform("windows")]
    public class SerializableApplication
    {
        [NonSerialized] 
        private ExcelMicrosoft.Application _application;


        public ExcelMicrosoft.Application Application
        {
            get => _application;
            // MemberNotNull lets nullable analysis treat _application as set after the constructor
            // assigns through this setter; the setter itself does not check for null.
            [MemberNotNull(nameof(_application))]
            set
            {
                _application = value;
            }
        }

        public SerializableApplication(ExcelMicrosoft.Application application)
        {
            ArgumentNullException.ThrowIfNull(application, nameof(application));

            Application = application;
        }
    }
}
