using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using ObroVik.AddIns.Styles;

namespace ObroVik.AddIns.ObdelixControls
{
    [ComVisible(false)]
    public class ButtonClickEventArgs : CancelEventArgs
    {
        #region Properties

        /// <summary>
        /// Gets or sets the index of button clicked.
        /// </summary>
        public int ButtonIndex { get; set; }

        #endregion

        #region Constructors and Destructors

        public ButtonClickEventArgs()
        {
            Cancel = false;
        }

        public ButtonClickEventArgs(int buttonIndex)
            : this()
        {
            ButtonIndex = buttonIndex;
        }

        #endregion
    }

    [ComVisible(false)]
    public class TextChangingEventArgs : CancelEventArgs
    {
        #region Properties

        /// <summary>
        /// Gets or sets the old text of control.
        /// </summary>
        public string OldText { get; set; }

        /// <summary>
        /// Gets or sets the new text of control.
        /// </summary>
        public string NewText { get; set; }

        #endregion

        #region Constructors and Destructors

        public TextChangingEventArgs()
        {
            Cancel = false;
        }

        public TextChangingEventArgs(string oldText, string newText)
            : this()
        {
            OldText = oldText;
            NewText = newText;
        }

        #endregion
    }

    [ComVisible(false)]
    public class ValueChangingEventArgs : CancelEventArgs
    {
        #region Properties

        /// <summary>
        /// Gets the name of field being changing.
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Gets or sets the old value of node field being changing.
        /// </summary>
        public object OldValue { get; set; }

        /// <summary>
        /// Gets or sets the new value of node field being changing.
        /// </summary>
        public object NewValue { get; set; }

        /// <summary>
        /// Gets a TableNode that is being changed.
        /// </summary>
        public TableNode Node { get; set; }

        #endregion

        #region Constructors and Destructors

        public ValueChangingEventArgs()
        {
            Cancel = false;
        }

        /// <summary>
        /// This overload leaves Node and FieldName null.
        /// </summary>
        public ValueChangingEventArgs(object oldValue, object newValue)
            : this()
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>
        /// FieldName stays null with this overload.
        /// </summary>
        public ValueChangingEventArgs(TableNode node, object oldValue, object newValue)
            : this()
        {
            OldValue = oldValue;
            NewValue = newValue;
            Node = node;
        }
        
        /// <summary>
        /// Node, values and field name are all set. Cancel starts false.
        /// </summary>
        public ValueChangingEventArgs(TableNode node, object oldValue, object newValue, string fieldName)
            : this()
        {
            OldValue = oldValue;
            NewValue = newValue;
            FieldName = fieldName;
            Node = node;
        }
        
        #endregion
    }

    [ComVisible(false)]
    public class TabChangingEventArgs : CancelEventArgs
    {
        #region Properties

        /// <summary>
        /// Gets or sets the index of old tab.
        /// </summary>
        public int OldIndex { get; set; }

        /// <summary>
        /// Gets or sets the index of new selected tab
        /// </summary>
        public int NewIndex { get; set; }

        #endregion

        #region Constructors and Destructors

        public TabChangingEventArgs()
        {
            Cancel = false;
        }

        public TabChangingEventArgs(int oldIndex, int newIndex)
            : this()
        {
            OldIndex = oldIndex;
            NewIndex = newIndex;
        }

        #endregion
    }

    [ComVisible(false)] 
	public class FitlerItemEventArgs : CancelEventArgs
    {
        #region Properties

        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        public string SearchText { get; set; }

        /// <summary>
        /// Gets or sets a table entity for filtering.
        /// </summary>
		public object Item { get; set; }

        #endregion

        #region Constructors and Destructors

        public FitlerItemEventArgs()
        {
            // Unlike the other cancelable args here, Cancel starts true. A handler that leaves it
            // untouched reports the item as cancelled.
            Cancel = true;
        }

        public FitlerItemEventArgs(object item, string searchText)
            : this()
        {
            Item = item;
            SearchText = searchText;
        }

        #endregion
    }

    /// <summary>
    /// Event args for loading an image for an item. Item is fixed at construction, and Image starts
    /// null until a handler supplies one.
    /// </summary>
    [ComVisible(false)]
	public class GetImageEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets a table entity.
        /// </summary>
		public object Item { get; private set; }

        /// <summary>
        /// Gets or sets a loaded thumbnail or icon image.
        /// </summary>
        public Image Image { get; set; }

        #endregion

        #region Constructors and Destructors
        
        /// <exclude />
		internal GetImageEventArgs(object item)
        {
            Item = item;
        }

        #endregion
    }

    [ComVisible(false)]
    public class TableDrawNodeEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets or sets a node to be drawn 
        /// </summary>
        public TableNode Node { get; set; }

        /// <summary>
        /// Gets or sets a column to be drawn 
        /// </summary>
        public TableColumn Column { get; set; }

        /// <summary>
        /// Represents the row style used on drawing row (auto sets based on the State parameter). 
        /// </summary>
        public TableRowStyle Style { get; set; }

        /// <summary>
        /// Represents the state of row being drawn
        /// </summary>
        public ControlState State { get; set; }

        /// <summary>
        /// Indicates that DLL will not draw this row
        /// </summary>
        public bool Handled { get; set; }
        
        /// <summary>
        /// Table cell paint arguments
        /// </summary>
        public DataGridViewCellPaintingEventArgs PaintArgs { get; set; }

        public bool DrawImage { get; set; }

        public bool DrawText { get; set; }

        public bool DrawRowBorders { get; set; }

        public Image CellBackgroundImage { get; set; }

        public Padding ContentPaddings { get; set; }

        public bool DrawContentBorder { get; set; }

        public bool DrawFocusRect { get; set; }
        
        #endregion

        #region Constructors and Destructors
        
        /// <summary>
        /// By default the row draws its text, image, row borders and focus rectangle, with zero
        /// content paddings. No content border or background image is drawn until a handler changes
        /// these.
        /// </summary>
        public TableDrawNodeEventArgs()
        {
            Handled = false;

            DrawText = true;
            DrawImage = true;
            DrawRowBorders = true;
            CellBackgroundImage = null;
            ContentPaddings = new Padding(0, 0, 0, 0);
            DrawContentBorder = false;
            DrawFocusRect = true;
        }

        /// <summary>
        /// Node, Column, Style, State and PaintArgs come from the caller. The drawing flags keep
        /// the defaults set above.
        /// </summary>
        public TableDrawNodeEventArgs(TableNode node, TableColumn column, TableRowStyle style, ControlState state, DataGridViewCellPaintingEventArgs args)
            : this()
        {
            Node = node;
            Column = column;
            Style = style;
            State = state;
            PaintArgs = args;
        }
        
        #endregion
    }

    [ComVisible(false)]
    public class TableEditorEventArgs : CancelEventArgs
    {
        #region Properties

        /// <summary>
        /// Gets a table node
        /// </summary>
        public TableNode Node { get; set; }

        /// <summary>
        /// Gets a table column
        /// </summary>
        public TableColumn Column { get; set; }

        /// <summary>
        /// Gets a control with in-place editor
        /// </summary>
        public Control EditControl { get; set; }

        #endregion

        #region Constructors and Destructors
        
        public TableEditorEventArgs()
        {
            Cancel = false;
        }

        public TableEditorEventArgs(TableNode node, TableColumn column, Control editControl)
            : this()
        {
            Node = node;
            Column = column;
            EditControl = editControl;
        }
        
        #endregion
    }

    [ComVisible(false)]
    public class TableNodeHeightNeededEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets or sets a node
        /// </summary>
        public TableNode Node { get; set; }

        /// <summary>
        /// Gets or sets a calculated row height
        /// </summary>
        public int Height { get; set; }

        #endregion

        #region Constructors and Destructors

        /// <exclude />
        public TableNodeHeightNeededEventArgs(TableNode node, int height)
        {
            Node = node;
            Height = height;
        }

        #endregion
    }

    public class TableShowTooltipForColumnHeaderEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets or sets a column
        /// </summary>
        public TableColumn Column { get; set; }

        /// <summary>
        /// Gets or sets a value that controls the visibility of the tooltip 
        /// </summary>
        public bool Show { get; set; }

        /// <summary>
        /// Gets or sets tooltip text value
        /// </summary>
        public string TooltipText { get; set; }

        #endregion

        public TableShowTooltipForColumnHeaderEventArgs(TableColumn column, bool show)
        {
            Column = column;
            Show = show;
            // The tooltip text starts null until a handler supplies one.
            TooltipText = null;
        }
    }

    [ComVisible(false)]
    public class TableFocusedNodeChangedEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets a current focused node
        /// </summary>
        public TableNode Node { get; set; }

        /// <summary>
        /// Gets a previous focused node
        /// </summary>
        public TableNode OldNode { get; set; }

        #endregion

        #region Constructors and Destructors
        
        public TableFocusedNodeChangedEventArgs()
        {
        }

        public TableFocusedNodeChangedEventArgs(TableNode node, TableNode oldNode)
            : this()
        {
            Node = node;
            OldNode = oldNode;
        }
        
        #endregion
    }

    [ComVisible(false)]
    public class TableSelectionChangedEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets a curernt selected nodes
        /// </summary>
        public List<TableNode> Nodes { get; set; }

        /// <summary>
        /// Gets a previous selected nodes
        /// </summary>
        public List<TableNode> OldNodes { get; set; }


        /// <summary>
        /// Gets a one current selected node
        /// </summary>
        public TableNode Node
        {
            get
            {
                // Null or empty Nodes both yield null. Otherwise this is the first entry, in the
                // order the list was given, not sorted.
                if (Nodes == null)
                    return null;
                else if (Nodes.Count == 0)
                    return null;
                else
                    return Nodes[0];
            }
        }

        /// <summary>
        /// Gets a one previous selected node
        /// </summary>
        public TableNode OldNode
        {
            get
            {
                // Null or empty OldNodes both yield null. Otherwise this is the first entry.
                if (OldNodes == null)
                    return null;
                else if (OldNodes.Count == 0)
                    return null;
                else
                    return OldNodes[0];
            }
        }

        #endregion

        #region Constructors and Destructors

        public TableSelectionChangedEventArgs()
        {
        }

        public TableSelectionChangedEventArgs(List<TableNode> nodes, List<TableNode> oldNodes)
            : this()
        {
            Nodes = nodes;
            OldNodes = oldNodes;
        }
        
        #endregion
    }

    [ComVisible(false)]
    public class TableCheckedChangingEventArgs : CancelEventArgs
    {
        #region Properties

        /// <summary>
        /// Gets the old value of node checking
        /// </summary>
        public bool OldValue { get; set; }

        /// <summary>
        /// Gets or sets the new value of node checking
        /// </summary>
        public bool NewValue { get; set; }

        /// <summary>
        /// Gets the changing node
        /// </summary>
        public TableNode Node { get; set; }

        /// <summary>
        /// Gets the changing column
        /// </summary>
        public TableColumn Column { get; set; }

        /// <summary>
        /// Gets a value indicating whether the checked has changed by clicking in header 
        /// </summary>
        public bool CheckedFromHeader { get; set; }

        #endregion

        #region Constructors and Destructors
        
        public TableCheckedChangingEventArgs()
        {
            Cancel = false;
            // CheckedFromHeader starts false. The four-argument constructor does not set it, so a
            // header-driven change must set it afterwards.
            CheckedFromHeader = false;
        }

        public TableCheckedChangingEventArgs(TableNode node, TableColumn column, bool oldValue, bool newValue)
            : this()
        {
            OldValue = oldValue;
            NewValue = newValue;
            Node = node;
            Column = column;
        }
        
        #endregion
    }

    [ComVisible(false)]
    public class TableCheckedChangedEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets the changed node
        /// </summary>
        public TableNode Node { get; set; }

        /// <summary>
        /// Gets a parent for the changed node
        /// </summary>
        public TableNode ParentNode { get; set; }

        /// <summary>
        /// Gets the column of checkbox item being changed
        /// </summary>
        public TableColumn Column { get; set; }


        /// <summary>
        /// Gets a new checking value
        /// </summary>
        public bool Checked { get; set; }

        /// <summary>
        /// Gets a value indicating whether the checked has changed by clicking in header
        /// </summary>
        public bool CheckedFromHeader { get; set; }

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes the new instance of the NodeCheckedChangedEventArgs
        /// </summary>
        public TableCheckedChangedEventArgs()
        {
            // CheckedFromHeader starts false, and the four-argument constructor leaves it so.
            CheckedFromHeader = false;
        }

        /// <summary>
        /// Initializes the new instance of the NodeCheckedChangedEventArgs
        /// </summary>
        public TableCheckedChangedEventArgs(TableNode node, TableColumn column, TableNode parentNode, bool checkedValue)
            : this()
        {
            ParentNode = parentNode;
            Node = node;
            Column = column;
            Checked = checkedValue;
        }
        
        #endregion
    }

    [ComVisible(false)]
    public class TableExpandedChangedEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets a changed node
        /// </summary>
        public TableNode Node { get; set; }

        /// <summary>
        /// Gets a new expanded value
        /// </summary>
        public bool Expanded { get; set; }

        #endregion

        #region Constructors and Destructors
        
        public TableExpandedChangedEventArgs()
        {
        }

        public TableExpandedChangedEventArgs(TableNode node, bool expandedValue)
            : this()
        {
            Node = node;
            Expanded = expandedValue;
        }
        
        #endregion
    }

    [ComVisible(false)]
    public class TableValueChangingEventArgs : CancelEventArgs
    {
        #region Properties

        /// <summary>
        /// Gets the name of field being changing.
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Gets or sets the old value of node field being changing.
        /// </summary>
        public object OldValue { get; set; }

        /// <summary>
        /// Gets or sets the new value of node field being changing.
        /// </summary>
        public object NewValue { get; set; }

        /// <summary>
        /// Gets the changing node
        /// </summary>
        public TableNode Node { get; set; }

        /// <summary>
        /// Gets the changing column
        /// </summary>
        public TableColumn Column { get; set; }
        
        #endregion

        #region Constructors and Destructors

        public TableValueChangingEventArgs()
        {
            Cancel = false;
        }

        public TableValueChangingEventArgs(TableNode node, TableColumn column, string fieldName, object oldValue, object newValue)
            : this()
        {
            OldValue = oldValue;
            NewValue = newValue;
            FieldName = fieldName;
            Node = node;
            Column = column;
        }

        #endregion
    }

    [ComVisible(false)]
    public class TableValueChangedEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets the name of field being changing.
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Gets or sets the old value of node field being changing.
        /// </summary>
        public object OldValue { get; set; }

        /// <summary>
        /// Gets or sets the new value of node field being changing.
        /// </summary>
        public object NewValue { get; set; }

        /// <summary>
        /// Gets the changing node
        /// </summary>
        public TableNode Node { get; set; }

        /// <summary>
        /// Gets the changing column
        /// </summary>
        public TableColumn Column { get; set; }

        #endregion
        
        #region Constructors and Destructors
        
        public TableValueChangedEventArgs()
        {
        }

        public TableValueChangedEventArgs(TableNode node, TableColumn column, string fieldName, object oldValue, object newValue)
            : this()
        {
            OldValue = oldValue;
            NewValue = newValue;
            FieldName = fieldName;
            Node = node;
            Column = column;
        }
        
        #endregion
    }

    [ComVisible(false)] 
    public class NodeEditorTextChangedEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets the name of field being changing.
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Gets or sets the new value of node field being changing.
        /// </summary>
        public object NewValue { get; set; }

        /// <summary>
        /// Gets the changing node
        /// </summary>
        public TableNode Node { get; set; }

        /// <summary>
        /// Gets the changing column
        /// </summary>
        public TableColumn Column { get; set; }

        #endregion
        
        #region Constructors and Destructors
        
        public NodeEditorTextChangedEventArgs()
        {
        }

        public NodeEditorTextChangedEventArgs(TableNode node, TableColumn column, string fieldName, object newValue)
            : this()
        {
            NewValue = newValue;
            FieldName = fieldName;
            Node = node;
            Column = column;
        }

        #endregion
    }

    [ComVisible(false)]
    public class TableNodeClickEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets a node clicked
        /// </summary>
        public TableNode Node { get; set; }

        /// <summary>
        /// Gets a column clicked
        /// </summary>
        public TableColumn Column { get; set; }

        /// <summary>
        /// Gets a location of mouse click
        /// </summary>
        public Point Location { get; set; }

        #endregion
        
        #region Constructors and Destructors
        
        public TableNodeClickEventArgs()
        {
        }

        public TableNodeClickEventArgs(TableNode node, TableColumn column, Point location)
            : this()
        {
            Node = node;
            Column = column;
            Location = location;
        }

        #endregion
    }

    [ComVisible(false)]
    public class TableNodeButtonClickEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets a node clicked
        /// </summary>
        public TableNode Node { get; set; }

        /// <summary>
        /// Gets a column clicked
        /// </summary>
        public TableColumn Column { get; set; }

        /// <summary>
        /// Gets a button clicked
        /// </summary>
        public Button Button { get; set; }

        #endregion
        
        #region Constructors and Destructors
        
        public TableNodeButtonClickEventArgs()
        {
        }

        public TableNodeButtonClickEventArgs(TableNode node, TableColumn column, Button button)
            : this()
        {
            Node = node;
            Column = column;
            Button = button;
        }

        #endregion
    }

    [ComVisible(false)]
    public class TableNodesDragDropEventArgs : CancelEventArgs
    {
        #region Properties

        /// <summary>
        /// Gets a list of dragging nodes
        /// </summary>
        public List<TableNode> Nodes { get; set; }

        /// <summary>
        /// Gets a first node from Nodes list
        /// </summary>
        public TableNode FirstNode
        {
            get
            {
                // Null or empty Nodes both yield null. After the second constructor this is the
                // lowest-Index node.
                if (Nodes == null)
                    return null;
                else if (Nodes.Count == 0)
                    return null;
                else
                    return Nodes[0];
            }
        }

        /// <summary>
        /// Gets a target node for dragging
        /// </summary>
        public TableNode TargetNode { get; set; }

        /// <summary>
        /// Gets a position parameter of dragging nodes
        /// </summary>
        public DragPosition Position { get; set; }

        /// <summary>
        /// Gets a value indicating whether the drag-drop performed as copy
        /// </summary>
        public bool Copy { get; set; }

        #endregion

        #region Constructors and Destructors

        public TableNodesDragDropEventArgs()
        {
            Cancel = false;
            Copy = false;
        }

        public TableNodesDragDropEventArgs(List<TableNode> nodes, TableNode targetNode, DragPosition position)
            : this()
        {
            // The list is copied so sorting does not reorder the caller's list. A null list throws
            // here, and a null element fails inside the comparison.
            Nodes = new List<TableNode>(nodes);
            // Nodes are ordered by ascending Index, so FirstNode is the node with the lowest
            // index. Indexes 5, 2, 7 become 2, 5, 7. The sort is unstable, so nodes with equal
            // Index may swap.
            Nodes.Sort(delegate(TableNode node1, TableNode node2) { return node1.Index.CompareTo(node2.Index); });
            TargetNode = targetNode;
            Position = position;
        }

        #endregion
    }

    [ComVisible(false)]
    public class TableNodesDragIntoEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets a list of dragging nodes
        /// </summary>
        public List<TableNode> Nodes { get; set; }

        /// <summary>
        /// Gets a first node from Nodes list
        /// </summary>
        public TableNode FirstNode
        {
            get
            {
                // Null or empty Nodes both yield null. Order is whatever the caller passed.
                if (Nodes == null)
                    return null;
                else if (Nodes.Count == 0)
                    return null;
                else
                    return Nodes[0];
            }
        }

        /// <summary>
        /// Gets a target node for dragging
        /// </summary>
        public TableNode TargetNode { get; set; }

        /// <summary>
        /// Gets or sets a position parameter for dragging nodes
        /// </summary>
        public DragPosition Position { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the drag-drop performance is allowed
        /// </summary>
        public bool Allow { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the drag-drop performed as copy
        /// </summary>
        public bool Copy { get; set; }


        #endregion

        #region Constructors and Destructors

        public TableNodesDragIntoEventArgs()
        {
            // A handler must set Allow to true to permit the drop. Copy keeps its default of
            // false.
            Allow = false;
        }

        public TableNodesDragIntoEventArgs(List<TableNode> nodes, TableNode targetNode, DragPosition position)
            : this()
        {
            // Unlike TableNodesDragDropEventArgs, the list is kept by reference and in the
            // caller's order. FirstNode is whatever comes first there.
            Nodes = nodes;
            TargetNode = targetNode;
            Position = position;
        }

        #endregion
    }

    [ComVisible(false)] 
    public class TableBeforeShowTooltipEventArgs : CancelEventArgs
    {
        #region Properties

        /// <summary>
        /// Gets a TableNode, that will be moused over
        /// </summary>
        public TableNode Node { get; set; }

        /// <summary>
        /// Gets a Column for TableNode, that will be moused over
        /// </summary>
        public TableColumn Column { get; set; }

        /// <summary>
        /// Gets a tooltip value (can modify individually)
        /// </summary>
        public Tooltip Tooltip { get; set; }

        /// <summary>
        /// Content for the tooltip (== Tooltip.Content) 
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Title for the tooltip (== Tooltip.ContentTitle) 
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Index of row where mouse is moved
        /// </summary>
        public int RowIndex { get; set; }

        #endregion

        #region Constructors and Destructors

        public TableBeforeShowTooltipEventArgs()
        {
            Cancel = false;
            // Int32.MinValue marks a row index that was never set. It stays distinct from every
            // real index and from -1.
            RowIndex = Int32.MinValue;
        }

        #endregion
    }

    [ComVisible(false)]
    public class TableBeforeColumnSetupEventArgs : CancelEventArgs
    {
        #region Properties

        /// <summary>
        /// Returns actual DataGridView column
        /// </summary>
        public DataGridViewColumn DataGridColumn { get; private set; }

        /// <summary>
        /// Returns ObdelixTable column definition
        /// </summary>
        public TableColumn TableColumn { get; private set; }

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Both columns are read-only to handlers. Only Cancel can be changed.
        /// </summary>
        public TableBeforeColumnSetupEventArgs(TableColumn column, DataGridViewColumn dataGridColumn)
        {
            TableColumn = column;
            DataGridColumn = dataGridColumn;
        }

        #endregion
    }

    [ComVisible(false)] 
    public class DoubleBufferedDataGridView : DataGridView
    {
        /// <summary>
        /// This is raised from mouse-move, only when AllowDrop is on.
        /// </summary>
        internal event EventHandler NeedStartDragDrop;

        /// <summary>
        /// This is raised on a left press over a row, only when drop with multi-select did not
        /// already handle the press.
        /// </summary>
        [System.ComponentModel.Category("Custom")]
        internal event TableCheckBoxAreaNeededEventHandler CheckBoxAreaNeeded = null;


        private Rectangle dragBoxFromMouseDown = Rectangle.Empty;
        /// <summary>
        /// This is -1 until a left press lands on a row. It is overwritten by every left press.
        /// </summary>
        private int rowIndexFromMouseDown = -1;
        /// <summary>
        /// This is true only between a deferred press and the next mouse-up.
        /// </summary>
        private bool mouseDownDelayed = false;

        /// <summary>
        /// This holds the last left press that hit a row, or null after one that missed. Both
        /// mouse-up and mouse-move check it before doing any drag handling.
        /// </summary>
        internal MouseEventArgs LastLeftMouseDownArgs = null;

        public DoubleBufferedDataGridView()
        {
            // DoubleBuffered is protected on Control, so it is set through reflection.
            // NonPublic|Instance finds the inherited property even when GetType() returns a
            // subclass. With it on, the grid paints through an off-screen buffer, which cuts
            // flicker on redraw.
            this.GetType()
                .InvokeMember(
                    "DoubleBuffered",
                    System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Instance |
                    System.Reflection.BindingFlags.SetProperty,
                    null,
                    this,
                    new object[] { true });
        }

        /// <summary>
        /// Only left presses update the drag state. Presses with other buttons go straight to the
        /// base handler and leave the state untouched.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // HitTest gives -1 for a press outside any data row, such as on a header or empty
                // area.
                this.rowIndexFromMouseDown = this.HitTest(e.X, e.Y).RowIndex;
                if (this.rowIndexFromMouseDown >= 0)
                {
                    Size dragSize = SystemInformation.DragSize;
                    // The drag box is centred on the press point and sized by the system drag
                    // threshold. With DragSize 4x4 and a press at (100,50) it is
                    // Rectangle(98,48,4,4). For an odd width such as 5, integer division puts the
                    // left edge 2 pixels off.
                    this.dragBoxFromMouseDown = new Rectangle(e.X - Convert.ToInt32(dragSize.Width / 2), e.Y - Convert.ToInt32(dragSize.Height / 2), dragSize.Width, dragSize.Height);
                    this.LastLeftMouseDownArgs = e;

                    // When drop is allowed with multi-select, pressing on a row that is already
                    // selected defers the base handling to mouse-up. Without that, the press would
                    // collapse a multi-row selection to one row before a drag could carry it. Both
                    // returns here also skip the check-box query below.
                    if (this.AllowDrop)
                    {
                        if (this.MultiSelect)
                        {
                            foreach (DataGridViewRow rw in this.SelectedRows)
                            {
                                if (rw.Index == this.rowIndexFromMouseDown)
                                {
                                    this.mouseDownDelayed = true;
                                    return;
                                }
                            }

                            base.OnMouseDown(e);
                            return;
                        }
                    }

                    // This is reached only when drop is off or multi-select is off. If a handler
                    // reports the point is on a check box, the base mouse-down is skipped
                    // entirely.
                    if (this.CheckBoxAreaNeeded != null)
                    {
                        TableCheckBoxAreaNeededEventArgs args2 = new TableCheckBoxAreaNeededEventArgs();
                        args2.Location = new Point(e.X, e.Y);
                        this.CheckBoxAreaNeeded(this, args2);
                        if (args2.CheckBoxLocation)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    // A left press outside the rows clears the drag state. Later moves then cannot
                    // start a drag from a stale row.
                    this.dragBoxFromMouseDown = Rectangle.Empty;
                    this.LastLeftMouseDownArgs = null;
                }
            }

            base.OnMouseDown(e);
        }

        /// <summary>
        /// This replays the deferred press before the base mouse-up, so the grid still sees down
        /// then up. A click that never became a drag then selects only that row. The delay flag is
        /// cleared on every mouse-up, whatever the button.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (this.LastLeftMouseDownArgs != null && e.Button == MouseButtons.Left)
            {
                if (this.AllowDrop)
                    if (this.MultiSelect && this.mouseDownDelayed)
                        base.OnMouseDown(this.LastLeftMouseDownArgs);
            }
            this.mouseDownDelayed = false;

            base.OnMouseUp(e);
        }

        /// <summary>
        /// This only acts while the left button is held after a press that hit a row, and once the
        /// pointer leaves the drag box. The box is not cleared here, so NeedStartDragDrop is raised
        /// on every such move. Handlers must tolerate repeated calls.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (this.LastLeftMouseDownArgs != null && e.Button == MouseButtons.Left)
            {
                if (this.dragBoxFromMouseDown != Rectangle.Empty && !this.dragBoxFromMouseDown.Contains(e.X, e.Y))
                {
                    // Only a single-row selection (or a null collection) is forced onto the
                    // pressed row before the drag. A multi-row selection is kept as it is, so the
                    // drag carries all selected rows.
                    if (SelectedRows == null || (SelectedRows != null && SelectedRows.Count == 1))
                    {
                        // Rows may have been removed since the press, so the stored index is
                        // range-checked before use.
                        if (this.rowIndexFromMouseDown >= 0 && this.rowIndexFromMouseDown < this.Rows.Count)
                        {
                            ClearSelection();
                            DataGridViewRow rw = this.Rows[this.rowIndexFromMouseDown];
                            rw.Selected = true;
                        }
                    }

                    if (this.AllowDrop)
                        if (NeedStartDragDrop != null)
                            NeedStartDragDrop(this, EventArgs.Empty);
                }
            }

            base.OnMouseMove(e);
        }

        /// <summary>
        /// This exposes the protected ResetMouseEventArgs to the rest of the assembly, so the next
        /// hover raises MouseHover again.
        /// </summary>
        internal void DoResetMouseEventArgs()
        {
            this.ResetMouseEventArgs();
        }
    }
    /// <summary>
    /// CheckBoxLocation starts false. A handler must set it to make the grid skip the base
    /// mouse-down.
    /// </summary>
    [ComVisible(false)]
    public class TableCheckBoxAreaNeededEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the mouse location in the grid.
        /// </summary>
        public Point Location { get; set; }

        /// <summary>
        /// Gets or sets whether the location is on a check box (then the mouse down starts no drag).
        /// </summary>
        public bool CheckBoxLocation { get; set; }
    }

    public delegate void TextChangingEventHandler(object sender, TextChangingEventArgs e);
    public delegate void ValueChangingEventHandler(object sender, ValueChangingEventArgs e);
    public delegate void FitlerItemsEventHandler(object sender, FitlerItemEventArgs e);
    public delegate void GetImageEventHandler(object sender, GetImageEventArgs e);
    public delegate void TableCheckBoxAreaNeededEventHandler(object sender, TableCheckBoxAreaNeededEventArgs e);
    /// <summary>
    /// The message is passed by reference, so a handler can change it in place. The bool result is
    /// the handler's answer to the caller.
    /// </summary>
    public delegate bool KeyMessageHandler(ref Message msg);
}
