/*
 * A drop-down list panel that shows a list of items in a borderless, read-only grid and reports
 * when the user accepts or cancels a choice. It shows one text column, plus an image column and a
 * description column when the owning ComboBox asks for them. Setting Items rebuilds the grid rows,
 * and each row's Tag holds its source item, which SelectedValue, GetMaxRowWidth and the selection
 * helpers read back. Clicks, Enter, Space and Escape set Cancelled and then raise OnNeedToClose,
 * so handlers of that event should read Cancelled to learn the outcome. ParentControl must be set
 * before initControls first runs (the constructor taking a control does this), because the
 * optional columns are only created then.
 */
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Styles;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ObroVik.AddIns.ObdelixControls {
    [ComVisible(false)]
    public class TextBoxPopupPanel : UserControl {

        /// <summary>
        /// -1 is a sentinel meaning no explicit DPI has been set, so the DPI getter falls back to
        /// DPIUtils.DPI.
        /// </summary>
        int dpi = -1;
        float dpiFactor = 1.0f;
        DataGridView dataGridView = null;
        DataGridViewImageColumn dataGridImageColumn = null;
        DataGridViewTextBoxColumn dataGridColumn = null;
        DataGridViewTextBoxColumn dataGridDescriptionColumn = null;
        /// <summary>
        /// Called once per item while Items is set, and only when the image column exists, to
        /// supply that row's picture.
        /// </summary>
        internal Func<object, Image> GetImage = null;

        /// <summary>
        /// Starts as true, so closing the panel without a click or an accept key counts as
        /// cancelled.
        /// </summary>
        public bool Cancelled = true;
        public Control ParentControl = null;

        bool ignoreCaseBehaviour = true;
        bool autoSelect = true;
        List<object> items = null;

        /// <summary>
        /// Keys that ProcessKey forwards to the grid for list navigation.
        /// </summary>
        Keys[] listControlKeys = { Keys.Up, Keys.Down, Keys.PageUp, Keys.PageDown, Keys.Enter };

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int DPI {
            // Returns the system DPI from DPIUtils until a value is assigned, and the assigned
            // value after that.
            get { return (dpi == -1) ? Convert.ToInt32(DPIUtils.DPI) : dpi; }
            set {
                if (dpi == value) return;
                dpi = value;
                // initControls does not rebuild the grid once it exists; here it only reapplies
                // fonts, colors and the row height for the new DPI.
                initControls();
                Invalidate();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public float DPIFactor {
            get { return dpiFactor; }
            set {
                if (dpiFactor == value) return;
                dpiFactor = value;
                initControls();
                Invalidate();
            }
        }

        public event EventHandler OnNeedToClose;

        public bool IgnoreCaseBehaviour {
            get { return ignoreCaseBehaviour; }
            set { ignoreCaseBehaviour = value; }
        }

        public bool AutoSelect {
            get { return autoSelect; }
            set { autoSelect = value; }
        }

        public int ItemSize {
            get { return dataGridView.RowTemplate.Height; }
        }

        public int SelectedIndex {
            get {
                // Returns -1 when no row is selected; otherwise returns the index of the first
                // selected row, which counts grid rows rather than positions in Items.
                if (dataGridView.SelectedRows == null) return -1;
                if (dataGridView.SelectedRows.Count == 0) return -1;
                return dataGridView.SelectedRows[0].Index;
            }
            set {
                // Negative values are ignored; other values are clamped to the last row by
                // selectRowWithIndex.
                if (value > dataGridView.Rows.Count) return;
                if (value < 0) return;
                selectRowWithIndex(value);
            }
        }

        public object SelectedValue {
            get {
                if (dataGridView.SelectedRows == null) return null;
                if (dataGridView.SelectedRows.Count == 0) return null;
                // Returns the source item stored in the row's Tag, not the displayed text.
                return dataGridView.SelectedRows[0].Tag;
            }
            set {
                if (value == null) {
                    dataGridView.ClearSelection();
                    // A null value clears the selection, and with AutoSelect on it then selects
                    // the first row again.
                    if (AutoSelect) selectRowWithIndex(0);
                } else {
                    foreach (DataGridViewRow row in dataGridView.Rows) {
                        if (row.Tag == null) continue;
                        if (IgnoreCaseBehaviour) {
                            // A row matches when its Tag is the same reference, or
                            // Tag.Equals(value) is true, or the value is a string equal to the
                            // Tag's text. For example, the string "5" selects a row whose Tag is
                            // the integer 5 because both give "5". The loop stops at the first
                            // match.
                            if (!(row.Tag != value && !row.Tag.Equals(value)) || (value is string && row.Tag.ToString() == value.ToString())) {
                                selectRowWithIndex(row.Index);
                                break;
                            }
                        } else {
                            // With IgnoreCaseBehaviour off, only the ToString texts are compared,
                            // in an ordinal, case-sensitive way.
                            if (row.Tag.ToString() == value.ToString()) {
                                selectRowWithIndex(row.Index);
                                break;
                            }
                        }
                    }
                }
            }
        }

        public List<object> Items {
            get { return items; }
            set {
                items = value;
                // Removes every existing row before adding the new ones, so each assignment
                // replaces the list.
                while (dataGridView.Rows.Count > 0)
                    dataGridView.Rows.RemoveAt(0);
                foreach (var item in items) {
                    string s = item.ToString();
                    DataGridViewRow row = null;
                    // Items whose ToString is null or empty get no row, so row indexes can be
                    // smaller than positions in Items.
                    if (!string.IsNullOrEmpty(s)) {
                        // Each column only exists if initControls created it, which happens only
                        // when ParentControl is a ComboBox. The cast is therefore made only in
                        // that case.
                        string description = (dataGridDescriptionColumn != null) ? (ParentControl as ComboBox).TryGetDescription(item) : null;
                        Image image = (dataGridImageColumn != null) ? GetImage?.Invoke(item) : null;
                        object[] values = null;
                        // The order of values matches the column order set up in initControls:
                        // image, text, description.
                        if (dataGridImageColumn != null)
                            values = (dataGridDescriptionColumn != null) ? new object[] { image, s, description } : new object[] { image, s };
                        else
                            values = (dataGridDescriptionColumn != null) ? new object[] { s, description } : new object[] { s };

                        int index = dataGridView.Rows.Add();
                        row = dataGridView.Rows[index];
                        row.SetValues(values);
                        // The Tag keeps the original object so that selection can hand back the
                        // item itself.
                        row.Tag = item;
                    }
                }
            }
        }

        public TextBoxPopupPanel() {
            initControls();
        }

        public TextBoxPopupPanel(Control parentControl) {
            ParentControl = parentControl;
            initControls();
        }

        public void MoveSelection() {
            // Needs a current cell. The row after it is selected, and on the last row the index is
            // clamped so the selection stays put.
            int rowIndex = dataGridView.CurrentCell.RowIndex;
            selectRowWithIndex(rowIndex + 1);
        }

        public bool IsGridFocused {
            get {
                if (dataGridView.Focused) return true;
                return false;
            }
        }

        public int GetRowsCount() {
            if (dataGridView == null) return 0;
            if (dataGridView.Rows == null) return 0;
            return dataGridView.Rows.Count;
        }

        public int GetMaxRowWidth() {
            int maxWidth = 0;
            foreach (DataGridViewRow row in dataGridView.Rows) {
                if (row.Tag == null) continue;
                string s = row.Tag.ToString();
                if (string.IsNullOrEmpty(s)) continue;
                // The measured text width is padded by twice the left cell padding plus the right
                // padding. For example, 80 px of text with padding of 4 on each side gives 80 + 8
                // + 4 = 92.
                int rowWidth = Utils.MeasureText(s, row.DefaultCellStyle.Font).Width + row.DefaultCellStyle.Padding.Left * 2 + row.DefaultCellStyle.Padding.Right;
                if (rowWidth > maxWidth) maxWidth = rowWidth;
            }
            return maxWidth;
        }

        bool showDescriptions() {
            return ((ParentControl != null) && (ParentControl is ComboBox) && (ParentControl as ComboBox).ShowDescription);
        }

        bool showImages() {
            return ((ParentControl != null) && (ParentControl is ComboBox) && (ParentControl as ComboBox).ShowImages);
        }

        /// <summary>
        /// Forwards a mouse wheel event from another control to the grid's protected OnMouseWheel
        /// by reflection, so the list scrolls. It does nothing until the grid's window handle
        /// exists.
        /// </summary>
        internal void DoMouseWheel(MouseEventArgs args) {
            if (dataGridView != null && dataGridView.IsHandleCreated)
                dataGridView.GetType().InvokeMember("OnMouseWheel",
                    BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.NonPublic, null,
                    dataGridView, new object[] { args });
        }

        void initControls() {
            // The one-pixel padding over the border color shows as a frame around the docked grid.
            Padding = new Padding(1);
            BackColor = StyleSet.Instance.TextBox.PopupBorderColor;

            // The grid and its columns are created only on the first call; later calls, for
            // example from the DPI setters, only run the style code below.
            if (dataGridView == null) {
                dataGridColumn = new DataGridViewTextBoxColumn();
                dataGridColumn.Frozen = true;
                dataGridColumn.HeaderText = "";
                dataGridColumn.Name = "dataGridColumn";
                dataGridColumn.ReadOnly = true;
                dataGridColumn.Resizable = DataGridViewTriState.False;
                dataGridColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
                dataGridColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                if (showDescriptions()) {
                    dataGridDescriptionColumn = new DataGridViewTextBoxColumn();
                    dataGridDescriptionColumn.Frozen = true;
                    dataGridDescriptionColumn.HeaderText = "";
                    dataGridDescriptionColumn.Name = "dataGridDescriptionColumn";
                    dataGridDescriptionColumn.ReadOnly = true;
                    dataGridDescriptionColumn.Resizable = DataGridViewTriState.False;
                    dataGridDescriptionColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
                    dataGridDescriptionColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                }
                if (showImages()) {
                    dataGridImageColumn = new DataGridViewImageColumn();
                    dataGridImageColumn.Frozen = true;
                    dataGridImageColumn.HeaderText = "";
                    dataGridImageColumn.Name = "dataGridImageColumn";
                    dataGridImageColumn.ReadOnly = true;
                    dataGridImageColumn.Width = this.GetDPISize(StyleSet.Instance.ComboBoxItem.ItemHeight, DPI);
                    dataGridImageColumn.Resizable = DataGridViewTriState.False;
                    dataGridImageColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
                    dataGridImageColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                }

                dataGridView = new DataGridView();
                // DoubleBuffered is a protected property, so it is set through reflection.
                dataGridView.GetType().InvokeMember("DoubleBuffered",
                    BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.NonPublic, null,
                    dataGridView, new object[] { true });
                dataGridView.Dock = DockStyle.Fill;
                dataGridView.AllowUserToAddRows = false;
                dataGridView.AllowUserToDeleteRows = false;
                dataGridView.AllowUserToResizeColumns = false;
                dataGridView.AllowUserToResizeRows = false;
                dataGridView.BorderStyle = BorderStyle.None;
                dataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
                dataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
                dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
                dataGridView.ColumnHeadersVisible = false;
                // The image column is added first, so it sits at the left of the text. The
                // description column goes last.
                if (dataGridImageColumn != null)
                   dataGridView.Columns.Add(dataGridImageColumn);
                dataGridView.Columns.Add(dataGridColumn);
                if (dataGridDescriptionColumn != null)
                    dataGridView.Columns.Add(dataGridDescriptionColumn);
                dataGridView.GridColor = Color.FromArgb(212, 212, 212);
                dataGridView.Location = new Point(1, 1);
                dataGridView.Margin = new Padding(0);
                dataGridView.MultiSelect = false;
                dataGridView.Name = "dataGridView";
                dataGridView.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
                dataGridView.RowHeadersVisible = false;
                dataGridView.ScrollBars = ScrollBars.Vertical;
                dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                dataGridView.CellClick += new DataGridViewCellEventHandler(onCellClick);
                dataGridView.CellMouseEnter += new DataGridViewCellEventHandler(onCellMouseEnter);
                dataGridView.KeyDown += new KeyEventHandler(onKeyDown);
                dataGridView.KeyPress += new KeyPressEventHandler(onKeyPress);
                dataGridView.CellPainting += new DataGridViewCellPaintingEventHandler(onDataGridView_CellPainting);
                Controls.Add(dataGridView);
            }
            
            // The style settings below run on every call, so a change of DPI or style takes effect
            // on rows created afterwards from RowTemplate.
            dataGridView.BackgroundColor = StyleSet.Instance.ComboBoxItem.GetBackColor(ControlState.Normal);
            dataGridView.RowTemplate.DefaultCellStyle.Font = StyleSet.Instance.ComboBoxItem.GetFont(ControlState.Normal, DPI);
            dataGridView.RowTemplate.DefaultCellStyle.ForeColor = StyleSet.Instance.ComboBoxItem.Normal.ForeColor;
            dataGridView.RowTemplate.DefaultCellStyle.Padding = StyleSet.Instance.ComboBoxItem.TextPaddings;
            dataGridView.RowTemplate.DefaultCellStyle.SelectionBackColor = StyleSet.Instance.ComboBoxItem.Hover.BackColor;
            dataGridView.RowTemplate.DefaultCellStyle.SelectionForeColor = StyleSet.Instance.ComboBoxItem.Hover.ForeColor;
            dataGridView.RowTemplate.Height = this.GetDPISize(StyleSet.Instance.ComboBoxItem.ItemHeight, DPI);
        }

        void onDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e) {
            if (dataGridDescriptionColumn != null && e.ColumnIndex == dataGridDescriptionColumn.Index) {
                // Description cells use the ComboBox placeholder color whether or not the row is
                // selected, so they stay dimmer than the item text.
                e.CellStyle.ForeColor = (ParentControl as ComboBox).GetPlaceholderForeColor();
                e.CellStyle.SelectionForeColor = (ParentControl as ComboBox).GetPlaceholderForeColor();
            }
        }

        /// <summary>
        /// Clamps the index into the valid range, so -3 selects row 0 and 99 in a 10-row list
        /// selects row 9. An empty grid is left unchanged. Setting CurrentCell as well moves the
        /// keyboard position and scrolls the row into view.
        /// </summary>
        void selectRowWithIndex(int index) {
            if (dataGridView.Rows == null) return;
            if (!(dataGridView.Rows.Count > 0)) return;
            if (index < 0) index = 0;
            if (!(index < dataGridView.Rows.Count)) index = dataGridView.Rows.Count - 1;
            dataGridView.Rows[index].Selected = true;
            dataGridView.CurrentCell = dataGridView.Rows[index].Cells[0];
        }

        /// <summary>
        /// Searches Items with a case-insensitive match. An item that starts with the character
        /// wins at once; otherwise the item where the character appears earliest wins, and on a tie
        /// the first such item is kept. For example, for "n" with "Brand" (position 3) and "Can"
        /// (position 2), "Can" is chosen.
        /// </summary>
        void trySelectItem(string firstChar) {
            firstChar = firstChar.ToLower();
            int minFirstEntry = -1;
            object itemToSelect = null;
            foreach (object o in Items) {
                if (o == null) continue;
                int firstEntry = o.ToString().ToLower().IndexOf(firstChar);
                if (firstEntry == 0) {
                    itemToSelect = o;
                    break;
                } else if (minFirstEntry == -1 && !(firstEntry < 0)) {
                    minFirstEntry = firstEntry;
                    itemToSelect = o;
                } else if (minFirstEntry != -1 && firstEntry >= 0 && firstEntry < minFirstEntry) {
                    minFirstEntry = firstEntry;
                    itemToSelect = o;
                }
            }
            // Selection goes through SelectedValue, which finds the matching row by its Tag.
            if (itemToSelect != null) SelectedValue = itemToSelect;
        }

        protected override void OnSizeChanged(EventArgs e) {
            base.OnSizeChanged(e);
            if (dataGridView == null) return;
            int imageColumnWidth = (dataGridImageColumn != null) ? dataGridImageColumn.Width : 0;
            if (dataGridDescriptionColumn != null) {
                // The description column takes DescriptionWidthPercent of the inner text box
                // width, and the text column takes the rest of the grid width. For example, a 200
                // px box at 30% gives 60 px; in a 250 px grid with a 20 px image column, the text
                // column gets 250 - 20 - 60 = 170 px.
                int descriptionColumnWidth = Convert.ToInt32((float)(ParentControl as ComboBox).InnerTextBox.Width / 100 * (ParentControl as ComboBox).DescriptionWidthPercent);
                dataGridDescriptionColumn.Width = descriptionColumnWidth;
                dataGridColumn.Width = dataGridView.Width - imageColumnWidth - descriptionColumnWidth;
            } else dataGridColumn.Width = dataGridView.Width - imageColumnWidth;
        }

        void onCellMouseEnter(object sender, DataGridViewCellEventArgs e) {
            // Hovering selects the row under the pointer, so the highlight follows the mouse the
            // way a standard drop-down list does.
            bool selected = dataGridView.SelectedRows.Contains(dataGridView.Rows[e.RowIndex]);
            if (selected) return;
            dataGridView.Rows[e.RowIndex].Selected = true;
        }

        void onCellClick(object sender, DataGridViewCellEventArgs e) {
            // A click accepts the row that is currently selected.
            Cancelled = false;
            OnNeedToClose?.Invoke(this, EventArgs.Empty);
        }
                
        void onKeyDown(object sender, KeyEventArgs e) {
            switch (e.KeyCode) {
                case Keys.Escape: {
                    e.Handled = true;
                    Cancelled = true;
                    OnNeedToClose?.Invoke(this, EventArgs.Empty);
                    break;
                }
                case Keys.Enter:
                case Keys.Space: {
                    e.Handled = true;
                    Cancelled = false;
                    OnNeedToClose?.Invoke(this, EventArgs.Empty);
                    break;
                }
                case Keys.Down: {
                    // If nothing is selected, Down selects the first row and marks the key
                    // handled; otherwise the grid's own navigation moves the selection.
                    if (dataGridView.SelectedRows == null || dataGridView.SelectedRows.Count == 0) {
                        if (dataGridView.Rows != null && dataGridView.Rows.Count > 0) {
                            dataGridView.Rows[0].Selected = true;
                            e.Handled = true;
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Space is caught here, before the grid sees it, and accepts the current row.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            if (keyData == Keys.Space) {
                Cancelled = false;
                OnNeedToClose?.Invoke(this, EventArgs.Empty);
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        void onKeyPress(object sender, KeyPressEventArgs e) {
            // Jump-to-letter selection only works while the owning ComboBox is dropped down and
            // AutoSelect is on, and only for letters and digits.
            if (AutoSelect && (ParentControl is ComboBox) && (ParentControl as ComboBox).IsDropDown) {
                if (char.IsLetterOrDigit(e.KeyChar)) {
                    trySelectItem(e.KeyChar.ToString());
                }
            }
        }

        /// <summary>
        /// Lets the owner send navigation keys to the grid while focus stays elsewhere. It returns
        /// true when the grid consumed the key.
        /// </summary>
        internal bool ProcessKey(ref Message msg) {
            var result = false;
            if (dataGridView != null) {
                // The low 32 bits of WParam give the key code, and the low 32 bits of LParam are
                // passed on as the key data.
                var virtualKeyCode = (Int32)((long)msg.WParam & 0xFFFFFFFFL);
                var keyData = (Int32)((long)msg.LParam & 0xFFFFFFFFL);
                // process the Up, Down, PageUp, PageDown and Enter keys
                if (!NativeMethods.WinAPI.IsKeyPressed(18) &&
                    Array.IndexOf(listControlKeys, (Keys)virtualKeyCode) >= 0)
                    result = Utils.PreProcessKey(dataGridView, virtualKeyCode, keyData);
                // A key code of 13, the value of Keys.Enter, always reports false to the caller,
                // even if the grid processed it.
                if (virtualKeyCode == 13) result = false;
            }
            return result;
        }


    }
}
