/*
 * Implements the sapfewse GuiVContainer interface with members that throw NotImplementedException.
 * This covers methods such as FindById or DumpState and properties such as Children or Id. An
 * instance therefore satisfies the type, but any call or property read on it raises that
 * exception. The class is internal to this assembly and holds no state.
 */
using sapfewse;
using System;

namespace Activities.SAP.Core
{
    internal class SapGuiUserArea : GuiVContainer
    {
        public void SetFocus()
        {
            throw new NotImplementedException();
        }

        public bool Visualize(bool On, object InnerObject)
        {
            throw new NotImplementedException();
        }

        public GuiCollection DumpState(string InnerObject)
        {
            throw new NotImplementedException();
        }

        public void ShowContextMenu()
        {
            throw new NotImplementedException();
        }

        public GuiComponent FindById(string Id, object Raise)
        {
            throw new NotImplementedException();
        }

        public GuiComponent FindByName(string Name, string Type)
        {
            throw new NotImplementedException();
        }

        public GuiComponent FindByNameEx(string Name, int Type)
        {
            throw new NotImplementedException();
        }

        public GuiComponentCollection FindAllByName(string Name, string Type)
        {
            throw new NotImplementedException();
        }

        public GuiComponentCollection FindAllByNameEx(string Name, int Type)
        {
            throw new NotImplementedException();
        }

        public string Name => throw new NotImplementedException();

        public string Type => throw new NotImplementedException();

        public int TypeAsNumber => throw new NotImplementedException();

        public bool ContainerType => throw new NotImplementedException();

        public string Id => throw new NotImplementedException();

        public GuiComponent Parent => throw new NotImplementedException();

        /// <summary>
        /// Both reading and assigning Text throw.
        /// </summary>
        public string Text { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public int Left => throw new NotImplementedException();

        public int Top => throw new NotImplementedException();

        public int Width => throw new NotImplementedException();

        public int Height => throw new NotImplementedException();

        public int ScreenLeft => throw new NotImplementedException();

        public int ScreenTop => throw new NotImplementedException();

        public string Tooltip => throw new NotImplementedException();

        public bool Changeable => throw new NotImplementedException();

        public bool Modified => throw new NotImplementedException();

        public string IconName => throw new NotImplementedException();

        public string AccTooltip => throw new NotImplementedException();

        public GuiComponentCollection AccLabelCollection => throw new NotImplementedException();

        public string AccText => throw new NotImplementedException();

        public string AccTextOnRequest => throw new NotImplementedException();

        public GuiComponent ParentFrame => throw new NotImplementedException();

        public bool IsSymbolFont => throw new NotImplementedException();

        public string DefaultTooltip => throw new NotImplementedException();

        public GuiComponentCollection Children => throw new NotImplementedException();
    }
}
