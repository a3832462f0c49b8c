/*
 * A child-node list for a table control that builds nodes from raw cell values, tags each new node
 * with its owning table and parent node, and sorts or searches the node tree recursively. The
 * image, sprite and checked Add overloads pass their values to the params Add. That Add either
 * inserts a ready TableNode or builds a new one, and the overload then sets one or two properties
 * on the result. Sort and FindNode both descend into each node's own child list.
 */
namespace ObroVik.AddIns.ObdelixControls {
   public class TableNodesList : ExtendedList<TableNode> {
      [System.ComponentModel.Category("Custom")]
      public Table ParentTable { get; private set; }
      internal TableNode ParentNode { get; private set; }
      public TableNodesList(Table parentTable, TableNode parentNode){
         this.ParentTable = parentTable;
         this.ParentNode = parentNode;
      }
      public TableNode Add(params object[] values){
         // A single TableNode argument is inserted as it is, without its ParentTable or ParentNode
         // being set.
         if (values != null && values.Length == 1 && values[0] is TableNode) {
            base.Add(values[0] as TableNode);
            return values[0] as TableNode;
         }
         // With no table or no columns, no node is built and null is returned, so the overloads
         // below skip setting their properties.
         if (this.ParentTable == null) return null;
         var aCols = this.ParentTable.Columns;
         if (aCols == null || !(aCols.Count > 0)) return null;
         TableNode aNew = new TableNode();
         aNew.ParentTable = this.ParentTable;
         aNew.ParentNode = this.ParentNode;
         // Null values give a node with no cells set.
         if (values != null) aNew.SetValues(values);
         base.Add(aNew);
         return aNew;
      }
      public TableNode Add(System.Drawing.Image nodeImage, params object[] values) {
         TableNode aNode = this.Add(values);
         if (aNode != null) aNode.Image = nodeImage;
         return aNode;
      }
      public TableNode Add(Styles.SpriteSet nodeImageSprite, params object[] values) {
         TableNode aNode = this.Add(values);
         if (aNode != null) aNode.ImageSprite = nodeImageSprite;
         return aNode;
      }
      public TableNode Add(bool checkedValue, params object[] values) {
         TableNode aNode = this.Add(values);
         if (aNode != null) aNode.Checked = checkedValue;
         return aNode;
      }
      public TableNode Add(bool checkedValue, System.Drawing.Image nodeImage, params object[] values) {
         TableNode aNode = this.Add(values);
         if (aNode == null) return null;
         aNode.Checked = checkedValue;
         aNode.Image = nodeImage;
         return aNode;
      }
      public void Add(TableNodesList collection) {
         this.AddRange(collection);
         // Child parent links are reset for every node in the list, not only the added ones, and
         // only when the table's raiseReloadNodes flag is set.
         if (this.ParentTable != null && this.ParentTable.raiseReloadNodes) {
            for (int i = 0; i < this.Count; i++) {
               this[i].SetChildParents();
            }
         }
      }
      public void Sort(TableColumn column, System.Windows.Forms.SortOrder order) {
         // A column's own Comparison takes priority, with descending order done by swapping the
         // arguments. Otherwise nulls come first, IComparable values compare directly, and other
         // values compare by their ToString text.
         base.Sort(column.Comparison != null ? (System.Comparison<TableNode>)((node1, node2) => order == System.Windows.Forms.SortOrder.Descending ? column.Comparison(node2, node1) : column.Comparison(node1, node2)) : (TableNode node1, TableNode node2) => {
            object value1 = node1[column];
            object value2 = node2[column];
            int result = 0;
            if (value1 == null && value2 == null) result = 0;
            else if (value1 == null && value2 != null) result = -1;
            else if (value1 != null && value2 == null) result = 1;
            else if (value1 is System.IComparable) result = (value1 as System.IComparable).CompareTo(value2);
            else result = value1.ToString().CompareTo(value2.ToString());
            // Negating the result also moves null values to the end when sorting in descending
            // order.
            if (order == System.Windows.Forms.SortOrder.Descending) result *= -1;
            return result;
         });
         // Child lists are sorted recursively with the same column and order.
         foreach (TableNode node in this) {
            if (node.HasChilds)
               node.Nodes.Sort(column, order);
         }
      }
      public TableNode FindNode(object fieldName, object value){
         // The first match found in list order is returned; null means no node in this list or
         // below it matched.
         foreach (TableNode node in this) {
            TableNode subNode = node.FindNode(fieldName, value);
            if (subNode != null) return subNode;
         }
         return null;
      }
   }
}
