using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ObroVik.AddIns.ObdelixControls
{
  /// <summary>
  /// A row of a Table: a value per column, an image, a check and child nodes.
  /// </summary>
  [ComVisible(false)]
  public class TableNode
  {
    private readonly Dictionary<TableColumn, object> values = new Dictionary<TableColumn, object>();
    private TableNodesList nodes = null;

    public Table ParentTable { get; internal set; }
    public TableNode ParentNode { get; internal set; }
    public Image Image { get; set; }
    public Styles.SpriteSet ImageSprite { get; set; }
    public bool Checked { get; set; }
    public object Tag { get; set; }

    public TableNodesList Nodes
    {
      get
      {
        if (nodes == null)
        {
          nodes = new TableNodesList(ParentTable, this);
          nodes.ListChanged += (sender, e) => { if (ParentTable != null && ParentTable.raiseReloadNodes) ParentTable.ReloadNodes(); };
        }
        return nodes;
      }
    }

    public bool HasChilds
    {
      get { return nodes != null && nodes.Count > 0; }
    }

    /// <summary>
    /// The node's place among its siblings, -1 where it is in no list.
    /// </summary>
    public int Index
    {
      get
      {
        if (ParentNode != null)
          return ParentNode.Nodes.IndexOf(this);
        return ParentTable != null ? ParentTable.Nodes.IndexOf(this) : -1;
      }
    }

    public object this[TableColumn column]
    {
      get
      {
        object value;
        return column != null && values.TryGetValue(column, out value) ? value : null;
      }
      set { if (column != null) values[column] = value; }
    }

    /// <summary>
    /// The value of the column with the field name.
    /// </summary>
    public object this[string fieldName]
    {
      get { return this[getColumn(fieldName)]; }
      set { this[getColumn(fieldName)] = value; }
    }

    private TableColumn getColumn(object field)
    {
      if (field is TableColumn || ParentTable == null)
        return field as TableColumn;
      if (field is int)
        return (int)field < ParentTable.Columns.Count ? ParentTable.Columns[(int)field] : null;
      return ParentTable.Columns.Find(column => column.FieldName == field as string);
    }

    /// <summary>
    /// Sets the values of the table's columns in their order.
    /// </summary>
    public void SetValues(object[] values)
    {
      for (int i = 0; i < values.Length && ParentTable != null && i < ParentTable.Columns.Count; i++)
        this[ParentTable.Columns[i]] = values[i];
    }

    /// <summary>
    /// Makes this node the parent of its child nodes, all the way down.
    /// </summary>
    public void SetChildParents()
    {
      if (nodes == null)
        return;
      foreach (TableNode child in nodes)
      {
        child.ParentTable = ParentTable;
        child.ParentNode = this;
        child.SetChildParents();
      }
    }

    /// <summary>
    /// This node or the first of its descendants whose field (a TableColumn, field name or column index) holds the value.
    /// </summary>
    public TableNode FindNode(object fieldName, object value)
    {
      if (Equals(this[getColumn(fieldName)], value))
        return this;
      return HasChilds ? nodes.FindNode(fieldName, value) : null;
    }
  }
}
