using System;
using System.Runtime.InteropServices;

namespace ObroVik.AddIns.ObdelixControls
{
  /// <summary>
  /// A column of a Table: its caption, the field name its values go by, and how nodes sort by it.
  /// </summary>
  [ComVisible(false)]
  public class TableColumn
  {
    public string Caption { get; set; }
    public string FieldName { get; set; }
    public int Width { get; set; } = 100;

    /// <summary>
    /// Compares two nodes by this column; null sorts by the values themselves.
    /// </summary>
    public Comparison<TableNode> Comparison { get; set; }

    public TableColumn()
    {
    }

    public TableColumn(string fieldName, string caption)
    {
      FieldName = fieldName;
      Caption = caption;
    }
  }
}
