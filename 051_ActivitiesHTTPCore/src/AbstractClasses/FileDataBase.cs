/*
 * Base for file payloads that also take names for the sent files.
 */
using System.Collections.Generic;

namespace Activities.HTTP.Core.AbstractClasses
{
    public abstract class FileDataBase : DataBase, IFileData
    {
        public abstract void AddFileInfo(IEnumerable<string> fileName);
    }
}
