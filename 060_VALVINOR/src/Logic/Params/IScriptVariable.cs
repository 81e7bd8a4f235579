using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VALVINOR.Logic.Params
{
    /// <summary>
    /// Represent common robotization script variable interface
    /// </summary>
    public interface IScriptVariable
    {
        /// <summary>
        /// Represent variable name
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Represent variable description
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Represent variable value
        /// </summary>
        /// <see cref="Type"/>
        object Value { get; set; }

        /// <summary>
        /// Represent variable expression
        /// </summary>
        string DefaultValueExpression { get; set; }

        /// <summary>
        /// Represent variable type
        /// </summary>
        /// <see cref="Value"/>
        Type Type { get; set; }

        /// <summary>
        /// List of errors of injenction formular name field
        /// </summary>
        ObservableCollection<string> NameErrors { get; set; }

        /// <summary>
        /// List of errors of injenction formular default value field
        /// </summary>
        ObservableCollection<string> DefaultValueErrors { get; set; }
    }
}
