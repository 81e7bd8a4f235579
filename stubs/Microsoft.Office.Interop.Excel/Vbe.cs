// Stands in for Microsoft.Vbe.Interop (the VBA editor's COM objects): modules added to a workbook's
// VBProject are kept as text; nothing here can run VBA (Application.Run needs Excel).
namespace Microsoft.Vbe.Interop
{
    public enum vbext_ComponentType { vbext_ct_StdModule = 1 }

    public class VBProject
    {
        public VBComponents VBComponents { get; } = new();
    }

    public class VBComponents
    {
        private readonly List<VBComponent> _components = new();

        public int Count => _components.Count;

        public VBComponent Add(vbext_ComponentType ComponentType)
        {
            var component = new VBComponent { Name = "Module" + (_components.Count + 1) };
            _components.Add(component);
            return component;
        }

        public void Remove(VBComponent VBComponent) => _components.Remove(VBComponent);
    }

    public class VBComponent
    {
        public string Name { get; set; }
        public CodeModule CodeModule { get; } = new();
    }

    public class CodeModule
    {
        public string Text { get; private set; } = string.Empty;

        public void AddFromString(string String) => Text += String + "\n";
    }
}
