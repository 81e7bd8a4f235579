namespace UI.ViewModels.CodeEditor;

// Studio's script document view names these in using aliases only; no member of them is used.

/// <summary>What a copy in the code editor takes.</summary>
public enum CopyAction
{
}

/// <summary>What a paste in the code editor inserts.</summary>
public enum PasteAction
{
}
