/*
 * Checks the Table control and its grid, using a table with two columns, Name then Size, built
 * fresh for each test. Nodes take their values in column order, optionally led by a check flag, an
 * image or a sprite, and may hold child nodes. The tests cover reading those back, sorting and
 * searching the node tree, and keeping the shown DataGridView in step with child lists. They also
 * cover CellParams equality and how DoubleBufferedDataGridView turns mouse input into drags,
 * checkbox-area queries and row presses.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ObroVik.AddIns.ObdelixControls;
using ObroVik.AddIns.Styles;
using Xunit;

namespace ObroVik.AddIns.Tests
{
    public class TableTests
    {
        readonly Table table = new Table();
        readonly TableColumn name = new TableColumn("Name", "Name");
        readonly TableColumn size = new TableColumn("Size", "Size");

        public TableTests()
        {
            table.Columns.Add(name);
            table.Columns.Add(size);
        }

        static string[] Names(IEnumerable<TableNode> nodes, TableColumn column)
        {
            return nodes.Select(n => (string)n[column]).ToArray();
        }

        [Fact]
        public void AddKeepsValuesImageSpriteCheckAndParents()
        {
            var image = new Bitmap(16, 16);
            var sprite = new SpriteSet();
            // A leading true sets Checked and the image comes next; the remaining values fill the
            // columns in order, Name then Size.
            TableNode book = table.Nodes.Add(true, image, "Book1.xlsx", 1024);
            TableNode sheet = book.Nodes.Add(sprite, "Sheet1", 512);
            // Fewer values than columns leave the rest null, as the Size check below shows.
            TableNode plain = table.Nodes.Add("Book2.xlsx");

            Assert.Equal("Book1.xlsx", book[name]);
            // A node can be read by column object or by the column's field name.
            Assert.Equal(1024, book["Size"]);
            Assert.True(book.Checked);
            Assert.Same(image, book.Image);
            Assert.Same(sprite, sheet.ImageSprite);
            Assert.Null(plain[size]);
            Assert.Same(book, sheet.ParentNode);
            Assert.Same(table, sheet.ParentTable);
            Assert.True(book.HasChilds);
            Assert.False(plain.HasChilds);
            // Index counts among siblings only: plain is the second root node, and sheet is the
            // first child of book.
            Assert.Equal(1, plain.Index);
            Assert.Equal(0, sheet.Index);
            // A list built with two nulls returns null from Add instead of a node.
            Assert.Null(new TableNodesList(null, null).Add("no table"));
        }

        [Fact]
        public void SortOrdersBothWaysWithNullsFirstAndChildrenToo()
        {
            TableNode c = table.Nodes.Add("c", 1);
            table.Nodes.Add("b", 2);
            table.Nodes.Add("a", null);
            c.Nodes.Add("z", 5);
            c.Nodes.Add("y", 3);

            // Ascending by Size puts the null first: a (null), c (1), b (2). c's children sort by
            // the same column, so y (3) comes before z (5).
            table.Nodes.Sort(size, SortOrder.Ascending);
            Assert.Equal(new[] { "a", "c", "b" }, Names(table.Nodes, name));
            Assert.Equal(new[] { "y", "z" }, Names(c.Nodes, name));

            // Descending reverses both levels, so the null comes last.
            table.Nodes.Sort(size, SortOrder.Descending);
            Assert.Equal(new[] { "b", "c", "a" }, Names(table.Nodes, name));
            Assert.Equal(new[] { "z", "y" }, Names(c.Nodes, name));

            // A column's Comparison replaces the default order. This one compares y to x, so
            // Ascending yields c, b, a.
            name.Comparison = (x, y) => ((string)y[name]).CompareTo((string)x[name]);
            table.Nodes.Sort(name, SortOrder.Ascending);
            Assert.Equal(new[] { "c", "b", "a" }, Names(table.Nodes, name));
            table.Nodes.Sort(name, SortOrder.Descending);
            Assert.Equal(new[] { "a", "b", "c" }, Names(table.Nodes, name));
        }

        [Fact]
        public void FindNodeSearchesChildrenByFieldNameColumnOrIndex()
        {
            TableNode book = table.Nodes.Add("Book1.xlsx", 1024);
            TableNode sheet = book.Nodes.Add("Sheet1", 512);
            table.Nodes.Add("Book2.xlsx", 512);

            // Sheet1 and Book2.xlsx both have a Size of 512, and Sheet1 wins, so a node's children
            // are searched before its next sibling.
            Assert.Same(sheet, table.Nodes.FindNode("Size", 512));
            Assert.Same(sheet, table.Nodes.FindNode(name, "Sheet1"));
            // 0 picks the first column, Name, by index.
            Assert.Same(book, table.Nodes.FindNode(0, "Book1.xlsx"));
            Assert.Null(table.Nodes.FindNode("Name", "Book3.xlsx"));
        }

        [Fact]
        public void ChildNodesAddedOrRemovedShowInTheGrid()
        {
            TableNode book = table.Nodes.Add("Book1.xlsx", 1024);
            Form form = Ui.Show(table);
            try
            {
                DataGridView grid = table.Controls.OfType<DataGridView>().Single();
                TableNode sheet = book.Nodes.Add("Sheet1", 512);
                // A child added while the table is shown gets its own row, just after its parent.
                Assert.Equal(new object[] { "Book1.xlsx", "Sheet1" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
                book.Nodes.Remove(sheet);
                Assert.Equal(1, grid.Rows.Count);
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void CellParamsAreEqualByCellButtonAndNode()
        {
            TableNode node = table.Nodes.Add("Book1.xlsx", 1024);
            var button = new ObdelixControls.Button();
            // Equality goes by row and column numbers, by button, by column and node, and by drag
            // position; comparing with null gives false rather than throwing.
            Assert.Equal(new CellParams(1, 2), new CellParams(1, 2));
            Assert.NotEqual(new CellParams(1, 2), new CellParams(2, 2));
            Assert.NotEqual(new CellParams(1, 2, button), new CellParams(1, 2));
            Assert.Equal(new CellParams(size, node), new CellParams(size, node));
            Assert.NotEqual(new CellParams(node, DragPosition.Before), new CellParams(node, DragPosition.After));
            Assert.NotEqual(new CellParams(size, node), new CellParams(size, null));
            Assert.False(new CellParams(1, 2).Equals(null));
        }

        [Fact]
        public void GridStartsADragAndAsksForTheCheckBoxArea()
        {
            var grid = new DoubleBufferedDataGridView() { Width = 300, Height = 200, AllowDrop = true, MultiSelect = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
            grid.Columns.Add("Name", "Name");
            grid.Rows.Add("first");
            grid.Rows.Add("second");
            Form form = Ui.Show(grid);
            try
            {
                int drags = 0;
                var asked = new List<Point>();
                bool onCheckBox = false;
                // Both events are non-public, so the handlers are attached through the events' add
                // methods found by reflection.
                typeof(DoubleBufferedDataGridView).GetEvent("NeedStartDragDrop", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .GetAddMethod(true).Invoke(grid, new object[] { new EventHandler((s, e) => drags++) });
                typeof(DoubleBufferedDataGridView).GetEvent("CheckBoxAreaNeeded", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .GetAddMethod(true).Invoke(grid, new object[] { new TableCheckBoxAreaNeededEventHandler((s, e) => { asked.Add(e.Location); e.CheckBoxLocation = onCheckBox; }) });
                Rectangle cell = grid.GetCellDisplayRectangle(0, 1, false);
                Point inside = new Point(cell.X + 5, cell.Y + 5);

                // A move of one pixel after the press starts no drag, while a move of 40 starts
                // exactly one. Row 1 ends up selected, and CheckBoxAreaNeeded is asked once, for
                // the press location.
                Ui.Call(grid, "OnMouseDown", Ui.Left(inside.X, inside.Y));
                Ui.Call(grid, "OnMouseMove", Ui.Left(inside.X + 1, inside.Y));
                Assert.Equal(0, drags);
                Ui.Call(grid, "OnMouseMove", Ui.Left(inside.X + 40, inside.Y + 1));
                Assert.Equal(1, drags);
                Assert.True(grid.Rows[1].Selected);
                Assert.Equal(new[] { inside }, asked);

                // With the handler now answering that the point is on a checkbox, the next press
                // asks again, bringing the count to 2.
                onCheckBox = true;
                Ui.Call(grid, "OnMouseUp", Ui.Left(inside.X, inside.Y));
                Ui.Call(grid, "OnMouseDown", Ui.Left(inside.X, inside.Y));
                Assert.Equal(2, asked.Count);
            }
            finally
            {
                form.Close();
            }

            // With multi-select, a click on a row not yet selected presses the grid once: on the press, not again on the release.
            var many = new DoubleBufferedDataGridView() { Width = 300, Height = 200, AllowDrop = true, MultiSelect = true, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
            many.Columns.Add("Name", "Name");
            many.Rows.Add("first");
            many.Rows.Add("second");
            form = Ui.Show(many);
            try
            {
                var presses = new List<int>();
                // Records the row of each CellMouseDown the grid raises.
                many.CellMouseDown += (s, e) => presses.Add(e.RowIndex);
                Rectangle second = many.GetCellDisplayRectangle(0, 1, false);
                Ui.Call(many, "OnMouseDown", Ui.Left(second.X + 5, second.Y + 5));
                Ui.Call(many, "OnMouseUp", Ui.Left(second.X + 5, second.Y + 5));
                Assert.Equal(new[] { 1 }, presses);
                Assert.True(many.Rows[1].Selected);

                // A row already selected is pressed on the release, so that a press on the selection can drag it whole.
                Ui.Call(many, "OnMouseDown", Ui.Left(second.X + 5, second.Y + 5));
                Assert.Equal(new[] { 1 }, presses);
                Ui.Call(many, "OnMouseUp", Ui.Left(second.X + 5, second.Y + 5));
                Assert.Equal(new[] { 1, 1 }, presses);
            }
            finally
            {
                form.Close();
            }
        }
    }
}
