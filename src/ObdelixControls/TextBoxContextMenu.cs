/*
 * Provides a standard edit menu (Undo, Cut, Copy, Paste, Select All) bound to one TextBox, built
 * on the styled ContextMenu. The constructor creates the items and wires the menu's own events.
 * Opening refreshes which commands are enabled, Opened moves focus to the menu, a click runs the
 * matching TextBox method, and Closed hands focus back to the TextBox.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ObroVik.AddIns.ObdelixControls
{
    /// <summary>
    ///   <para>Represents the TextBox ContextMenu.</para>
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TextBoxContextMenu : ContextMenu
    {
        #region Private fields
        private TextBox parentTextBox = null;
        private ContextMenuItem innerContextMenuUndo = null;
        private ContextMenuSeparator innerContextMenuSeparator1 = null;
        private ContextMenuItem innerContextMenuCut = null;
        private ContextMenuItem innerContextMenuCopy = null;
        private ContextMenuItem innerContextMenuPaste = null;
        private ContextMenuSeparator innerContextMenuSeparator2 = null;
        private ContextMenuItem innerContextMenuSelectAll = null;
        #endregion
        #region Constructor
        /// <summary>
        /// Constructs a new instance of the TextBoxContextMenu class for the specified parent TextBox.
        /// </summary>
        public TextBoxContextMenu(TextBox _parentTextBox) : base()
        {
            // The TextBox is stored as given and used by every handler, so it must not be null
            // when the menu opens, closes or an item is clicked.
            parentTextBox = _parentTextBox;
            ItemClicked += new ToolStripItemClickedEventHandler(onItemClicked);
            Opening += new CancelEventHandler(onOpening);
            Opened += new EventHandler(onOpened);
            Closed += new ToolStripDropDownClosedEventHandler(onClosed);
            innerContextMenuUndo = new ContextMenuItem();
            innerContextMenuUndo.Text = "Undo";
            innerContextMenuUndo.ShortcutKeys = Keys.Z | Keys.Control;
            innerContextMenuSeparator1 = new ContextMenuSeparator();
            innerContextMenuCut = new ContextMenuItem();
            innerContextMenuCut.Text = "Cut";
            innerContextMenuCut.ShortcutKeys = Keys.X | Keys.Control;
            innerContextMenuCopy = new ContextMenuItem();
            innerContextMenuCopy.Text = "Copy";
            innerContextMenuCopy.ShortcutKeys = Keys.C | Keys.Control;
            innerContextMenuPaste = new ContextMenuItem();
            innerContextMenuPaste.Text = "Paste";
            innerContextMenuPaste.ShortcutKeys = Keys.V | Keys.Control;
            innerContextMenuSeparator2 = new ContextMenuSeparator();
            innerContextMenuSelectAll = new ContextMenuItem();
            innerContextMenuSelectAll.Text = "SelectAll";
            innerContextMenuSelectAll.ShortcutKeys = Keys.A | Keys.Control;
            // Items are added in display order, and the separators split undo, the clipboard
            // commands and select all into three groups.
            Items.Add(innerContextMenuUndo);
            Items.Add(innerContextMenuSeparator1);
            Items.Add(innerContextMenuCut);
            Items.Add(innerContextMenuCopy);
            Items.Add(innerContextMenuPaste);
            Items.Add(innerContextMenuSeparator2);
            Items.Add(innerContextMenuSelectAll);
        }
        #endregion

        #region Private methods
        private void onItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Items are matched by reference, so separators and any items added later fall through
            // with no action.
            if (e.ClickedItem == innerContextMenuUndo)
                parentTextBox.Undo();
            else if (e.ClickedItem == innerContextMenuCut)
                parentTextBox.Cut();
            else if (e.ClickedItem == innerContextMenuCopy)
                parentTextBox.Copy();
            else if (e.ClickedItem == innerContextMenuPaste)
                parentTextBox.Paste();
            else if (e.ClickedItem == innerContextMenuSelectAll)
                parentTextBox.SelectAll();
        }
        private void onClosed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // Returning focus on close lets the user keep typing in the TextBox after choosing a
            // command or dismissing the menu.
            parentTextBox.Focus();
        }
        private void onOpened(object sender, EventArgs e)
        {
            Focus();
        }
        /// <summary>
        /// Runs before each show, so the enabled states reflect the TextBox at that moment. Undo
        /// needs CanUndo, Cut and Copy need a non-empty selection, Paste needs text on the
        /// clipboard, and Select All needs any text.
        /// </summary>
        private void onOpening(object sender, CancelEventArgs e)
        {
            bool selectedTextEmpty = parentTextBox.SelectedText.Length == 0;
            innerContextMenuUndo.Enabled = parentTextBox.CanUndo;
            innerContextMenuCut.Enabled = !selectedTextEmpty;
            innerContextMenuCopy.Enabled = !selectedTextEmpty;
            // Only text counts here, so clipboard data in other formats leaves Paste disabled.
            innerContextMenuPaste.Enabled = Clipboard.ContainsText();
            innerContextMenuSelectAll.Enabled = !(parentTextBox.Text.Length == 0);
        }
        #endregion
    }
}
