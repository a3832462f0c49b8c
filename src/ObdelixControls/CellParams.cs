/*
 * Holds the location of a table cell, given as a column and row index pair, a column and node
 * pair, or a node and drag position, along with an optional button, and compares two such values
 * by their content.
 */
using System;
using System.Runtime.InteropServices;

namespace ObroVik.AddIns.ObdelixControls
{
  [ComVisible(false)]
  public class CellParams
  {
    public int ColumnIndex { get; set; }
    public int RowIndex { get; set; }
    public TableColumn Column { get; set; }
    public TableNode Node { get; set; }
    public Button Button { get; set; }
    public DragPosition DragPosition { get; set; }

    public CellParams(int columnIndex, int rowIndex)
    {
      ColumnIndex = columnIndex;
      RowIndex = rowIndex;
      Button = null;
    }

    public CellParams(int columnIndex, int rowIndex, Button button)
    {
      ColumnIndex = columnIndex;
      RowIndex = rowIndex;
      Button = button;
    }

    public CellParams(TableColumn column, TableNode node)
    {
      Column = column;
      Node = node;
      Button = null;
    }

    public CellParams(TableNode node, DragPosition position)
    {
      Node = node;
      DragPosition = position;
    }

    /// <summary>
    /// Two values are equal only when every field matches, with Column and Button tested by !=;
    /// Node is tested with Equals from both sides, so two null nodes match but a null node never
    /// matches a non-null one.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj == null) 
        return false;
      if (!(obj is CellParams))
        return false;
      else if ((obj as CellParams).ColumnIndex != ColumnIndex)
        return false;
      else if ((obj as CellParams).RowIndex != RowIndex)
        return false;
      else if ((obj as CellParams).Button != Button)
        return false;
      else if ((obj as CellParams).DragPosition != DragPosition)
        return false;
      else if ((obj as CellParams).Column != Column)
        return false;
      else if (Node != null && !Node.Equals((obj as CellParams).Node))
        return false;
      else if ((obj as CellParams).Node != null && !(obj as CellParams).Node.Equals(Node))
        return false;
      else
        return true;
    }

    /// <summary>
    /// Column and Button are left out of the hash, which keeps values that are equal under Equals
    /// on the same hash; for example, column 3, row 2, DragPosition 0 and no node give 3 ^ 131072 =
    /// 131075.
    /// </summary>
    public override int GetHashCode()
    {
      return ColumnIndex ^ (RowIndex << 16) ^ ((int)DragPosition << 8) ^ (Node == null ? 0 : Node.GetHashCode());
    }
  }
}
