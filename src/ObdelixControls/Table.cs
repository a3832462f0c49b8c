/*
 * Shows a tree of TableNodes as flat rows in a read-only DataGridView. Any change to Columns, or
 * to a node list while raiseReloadNodes is true, calls ReloadNodes. ReloadNodes applies the style
 * set's table colors and fonts at the current DPI, rebuilds the grid's columns, then adds rows
 * depth-first, so each node's children follow it directly. Each row's Tag holds its TableNode,
 * which links a grid row back to its node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Styles;

namespace ObroVik.AddIns.ObdelixControls
{
  /// <summary>
  /// A grid of TableNodes under TableColumns, painted in the style set's table styles; child nodes follow their parent.
  /// </summary>
  [ComVisible(false)]
  public class Table : Control
  {
    private readonly DoubleBufferedDataGridView grid = new DoubleBufferedDataGridView();
    private int dpi = -1;
    /// <summary>
    /// Internal so that TableNode's child lists can check it as well. While it is false, node list
    /// changes skip the rebuild, but Columns changes still rebuild.
    /// </summary>
    internal bool raiseReloadNodes = true;

    [Browsable(false)]
    public ExtendedList<TableColumn> Columns { get; private set; }

    [Browsable(false)]
    public TableNodesList Nodes { get; private set; }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int DPI
    {
      get { return dpi == -1 ? Convert.ToInt32(DPIUtils.DPI) : dpi; }
      set
      {
        dpi = value;
        // Fonts, row height and column widths all depend on DPI, so the whole grid is rebuilt.
        ReloadNodes();
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public float DPIFactor { get; set; } = 1f;

    public Table()
    {
      Columns = new ExtendedList<TableColumn>();
      // A null parent node marks this list as the top level.
      Nodes = new TableNodesList(this, null);
      Columns.ListChanged += (sender, e) => ReloadNodes();
      Nodes.ListChanged += (sender, e) => { if (raiseReloadNodes) ReloadNodes(); };
      grid.Dock = DockStyle.Fill;
      grid.AllowUserToAddRows = false;
      grid.AllowUserToDeleteRows = false;
      // Together with the two lines above, this keeps the grid view-only: users can neither edit
      // cells nor add or remove rows.
      grid.ReadOnly = true;
      grid.RowHeadersVisible = false;
      grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
      Controls.Add(grid);
    }

    /// <summary>
    /// Fills the grid again from the columns and nodes.
    /// </summary>
    public void ReloadNodes()
    {
      TableHeaderStyle header = StyleSet.Instance.TableHeader;
      TableRowStyle row = StyleSet.Instance.TableRow;
      grid.BackgroundColor = StyleSet.Instance.Table.GetBackColor(ControlState.Normal);
      grid.ColumnHeadersDefaultCellStyle.Font = header.GetFont(ControlState.Normal, DPI);
      grid.ColumnHeadersDefaultCellStyle.ForeColor = header.GetForeColor(ControlState.Normal);
      grid.ColumnHeadersDefaultCellStyle.BackColor = header.GetBackColor(ControlState.Normal);
      grid.DefaultCellStyle.Font = row.GetFont(ControlState.Normal, DPI);
      grid.DefaultCellStyle.ForeColor = row.GetForeColor(ControlState.Normal);
      grid.DefaultCellStyle.BackColor = row.GetBackColor(ControlState.Normal);
      // Selected rows take the row style's Pressed colors.
      grid.DefaultCellStyle.SelectionForeColor = row.GetForeColor(ControlState.Pressed);
      grid.DefaultCellStyle.SelectionBackColor = row.GetBackColor(ControlState.Pressed);
      // RowTemplate applies only to rows added later, so it is set before the rows are rebuilt
      // below.
      grid.RowTemplate.Height = DPIUtils.GetDPISize(row.DefaultHeight, DPI);

      // Rows are cleared before columns, and columns are added back before any row.
      grid.Rows.Clear();
      grid.Columns.Clear();
      foreach (TableColumn column in Columns)
        grid.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = column.Caption, Name = column.FieldName, Width = DPIUtils.GetDPISize(column.Width, DPI) });
      // A DataGridView throws when a row is added while it has no columns, so nodes are skipped
      // until at least one column exists.
      if (Columns.Count > 0)
        addRows(Nodes);
    }

    private void addRows(TableNodesList nodes)
    {
      foreach (TableNode node in nodes)
      {
        // Values follow column order; a column the node holds no value for gives null.
        object[] values = new object[Columns.Count];
        for (int i = 0; i < Columns.Count; i++)
          values[i] = node[Columns[i]];
        // Rows.Add returns the new row's index, which is used to tag that row with its node.
        grid.Rows[grid.Rows.Add(values)].Tag = node;
        // HasChilds is false when a node's child list was never created, so leaf nodes recurse no
        // further. In the preview below, the rows come out as the first node, its child, then the
        // second node.
        if (node.HasChilds)
          addRows(node.Nodes);
      }
    }

    public static List<Control> GetPreviewControls()
    {
      var result = new List<Control>();
      var control = new Table();
      control.Size = new Size(300, 120);
      // Each Add here raises ListChanged and rebuilds the grid, so this preview rebuilds once per
      // column and once per node.
      control.Columns.Add(new TableColumn("Name", "Name"));
      control.Columns.Add(new TableColumn("Size", "Size"));
      control.Nodes.Add("Book1.xlsx", 1024).Nodes.Add("Sheet1", 512);
      control.Nodes.Add("Book2.xlsx", 2048);
      result.Add(control);
      return result;
    }
  }
}
