/*
 * A value pair of a history file name and its associated date.
 */
using System;
namespace Runner.Core.History.Files
{
    public struct HistoryFileWithDate
    {
        public String FileName;
        public DateTime Date;
    }
}
