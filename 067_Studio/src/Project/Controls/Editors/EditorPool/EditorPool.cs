/*
 * Keeps one shared pool of CodeEditorNew instances, mapping each editor to a flag that is true
 * while it is free. Rent hands out a free editor, clearing it first, or creates and registers a
 * new one when none is free. Return takes the editor out of a Grid parent, clears it and marks it
 * free. ReturnAll does the same for every editor registered so far.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Windows.Controls;

namespace Studio.Project.Controls.Editors.EditorPool
{
       public static class EditorPool
       {
              static readonly ConcurrentDictionary<CodeEditorNew, bool> _pool = new();

              public static CodeEditorNew Rent()
              {
                     var pair = _pool.FirstOrDefault(x => x.Value == true);
                     // A default KeyValuePair has a null Key, so this branch runs when no editor
                     // is marked free.
                     if(pair.Key is null)
                     {
                            var newEditor = new CodeEditorNew();
                            _pool.TryAdd(newEditor, false);
                            return newEditor;
                     }
                     _pool[pair.Key] = false;
                     pair.Key.Text = string.Empty;
                     pair.Key.IsDocumentClosed = false;
                     return pair.Key;
              }

              public static void Return(CodeEditorNew editor)
              {
                     // The editor is taken out only from a Grid parent; under any other parent it
                     // stays attached.
                     var parent = editor.Parent as Grid;
                     if (parent is not null)
                     {
                            parent.Children.Remove(editor);
                     }
                     editor.Text = string.Empty;
                     editor.IsDocumentClosed = false;
                     _pool[editor] = true;
              }
              public static void ReturnAll()
              {
                     foreach (var pair in _pool)
                     {
                            Return(pair.Key);
                     }
              }
       }
}
