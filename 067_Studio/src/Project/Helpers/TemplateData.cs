/*
 * Carries a template's catalog, its main file name and an optional Script. All three are set only
 * by the constructor.
 */
using VALVINOR.Logic;
using System;
using System.IO.Compression;
using BR.Launch;
using Q;
using VALVINOR.Metadata;
using VALVINOR.Core.Base;

namespace Studio.Project.Helpers
{
    public class TemplateData
    {
        public string Catalog { get; private set; }
        public string MainFileName { get; private set; }
        /// <summary>
        /// Null when the constructor is called without a script.
        /// </summary>
        public Script? Script { get; private set; }

        public TemplateData(string catalog, string mainFileName, Script? script = null)
        {
            Catalog = catalog;
            MainFileName = mainFileName;
            Script = script;
        }

    }
}
