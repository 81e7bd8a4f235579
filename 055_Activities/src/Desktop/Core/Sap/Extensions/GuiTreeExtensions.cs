/*
 * Adds two lookups to a SAP GUI tree: whether a given node key, or a given column name, is
 * present. Each one asks the tree for its full collection, walks it in order and compares with
 * string equality, skipping null entries. If the tree returns anything other than a GuiCollection,
 * the answer is false.
 */
using System.Diagnostics.CodeAnalysis;
using sapfewse;

namespace Activities.Desktop.Core.Sap.Extensions
{
    internal static class GuiTreeExtensions
    {
        internal static bool HasNodeKey(this GuiTree guiTree, [NotNullWhen(true)] string key)
        {
            if (guiTree.GetAllNodeKeys() is GuiCollection nodesKeys)
            {
                foreach(string nodeKey in nodesKeys)
                {
                    // A null key never matches, because string.Equals(null) is false, and that is
                    // what keeps the NotNullWhen(true) annotation true.
                    if(nodeKey is not null && nodeKey.Equals(key))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        internal static bool HasNodeColumnName(this GuiTree guiTree, [NotNullWhen(true)] string columnName)
        {
            if (guiTree.GetColumnNames() is GuiCollection columnsNames)
            {
                foreach (string nodeColumnName in columnsNames)
                {
                    if (nodeColumnName is not null && nodeColumnName.Equals(columnName))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
