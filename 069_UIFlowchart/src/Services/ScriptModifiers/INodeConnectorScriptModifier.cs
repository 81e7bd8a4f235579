using System.Reactive.Disposables;

namespace UI.Flowchart.Services.ScriptModifiers
{
    internal interface INodeConnectorScriptModifier
    {
        void Activate(CompositeDisposable d);

        void Deactivate();
    }
}
