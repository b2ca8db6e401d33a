// Stand-in for the DevExpress WinForms controls, built on System.Windows.Forms.
// DevExpress.XtraGrid and its Columns / Views.Base / Views.Grid / Views.Grid.ViewInfo namespaces:
// a GridControl hosting a virtual-mode DataGridView that its MainView (a GridView) fills from the
// DataSource (an IList of objects, a DataTable/DataView or any IListSource) using the view's columns.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid
{
    public class GridControl : UserControl, ISupportInitialize
    {
        /// <summary>The handle of "no row".</summary>
        public const int InvalidRowHandle = int.MinValue;

        private BaseView mainView;
        private object dataSource;
        private int initCount;

        public GridControl()
        {
            Grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                VirtualMode = true,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                AllowUserToOrderColumns = false,
                MultiSelect = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                BackgroundColor = SystemColors.Window,
                BorderStyle = BorderStyle.None,
                RowHeadersWidth = 24,
            };
            Grid.MouseDoubleClick += (s, e) =>
            {
                var args = new DXMouseEventArgs(e.Button, e.Clicks, e.X + Grid.Left, e.Y + Grid.Top, e.Delta);
                if (mainView != null) mainView.RaiseDoubleClick(args);
                OnDoubleClick(args);
            };
            Controls.Add(Grid);
            ViewCollection = new ViewRepositoryCollection();
            RepositoryItems = new RepositoryItemCollection();
        }

        internal DataGridView Grid { get; private set; }

        internal bool IsInitializing { get { return initCount > 0; } }

        public ViewRepositoryCollection ViewCollection { get; private set; }
        public RepositoryItemCollection RepositoryItems { get; private set; }

        /// <summary>The view that shows the data; assigning it also sets the view's GridControl.</summary>
        public BaseView MainView
        {
            get { return mainView; }
            set
            {
                if (mainView == value) return;
                if (mainView != null) mainView.Detach();
                mainView = value;
                if (mainView == null) return;
                if (mainView.GridControl != this) mainView.GridControl = this;
                mainView.Attach(this);
            }
        }

        /// <summary>Returns exactly the object assigned.</summary>
        public object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                if (mainView != null) mainView.DataSourceChanged(true);
            }
        }

        /// <summary>Re-reads the data source (row count and values).</summary>
        public void RefreshDataSource()
        {
            if (mainView != null) mainView.DataSourceChanged(false);
        }

        public void BeginInit() { initCount++; }

        public void EndInit()
        {
            if (initCount > 0) initCount--;
            if (initCount == 0 && mainView != null) mainView.LayoutChanged();
        }
    }

    public class ViewRepositoryCollection : Collection<BaseView>
    {
        public void AddRange(BaseView[] views)
        {
            foreach (var view in views) Add(view);
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    /// <summary>
    /// In this stub only AllowEdit and ReadOnly are ever read, through GridView.CanEdit.
    /// AllowFocus, AllowMove, AllowSize, FixedWidth and TabStop are stored with no effect. In
    /// DevExpress they control whether the column's cells take focus, whether the header can be
    /// dragged or resized, whether the width stays fixed under auto width, and whether Tab stops on
    /// the column.
    /// </summary>
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool AllowFocus { get; set; } = true;
        public bool AllowMove { get; set; } = true;
        public bool AllowSize { get; set; } = true;
        public bool FixedWidth { get; set; }
        public bool ReadOnly { get; set; }
        public bool TabStop { get; set; } = true;
    }

    /// <summary>
    /// A column bound to FieldName. Shown when Visible, ordered by VisibleIndex; Width is its share
    /// of the grid width. DisplayFormat, AppearanceCell alignment and OptionsColumn are read live.
    /// </summary>
    public class GridColumn
    {
        private string caption;
        private string fieldName = string.Empty;
        private bool visible;
        private int visibleIndex = -1;
        private int width = 75;
        private int minWidth = 20;
        private RepositoryItem columnEdit;

        public GridColumn()
        {
            DisplayFormat = new FormatInfo();
            AppearanceCell = new AppearanceObject();
            AppearanceCell.Changed += (s, e) => Changed();
            OptionsColumn = new OptionsColumn();
        }

        internal Views.Grid.GridView View { get; set; }

        public string Name { get; set; }
        public FormatInfo DisplayFormat { get; private set; }
        public AppearanceObject AppearanceCell { get; private set; }
        public OptionsColumn OptionsColumn { get; private set; }
        /// <summary>
        /// Stored and never read by this stub, so setting it changes nothing on screen.
        /// </summary>
        public StringAlignment ImageAlignment { get; set; }

        public string Caption { get { return caption; } set { caption = value; Changed(); } }
        public string FieldName { get { return fieldName; } set { fieldName = value ?? string.Empty; Changed(); } }
        public bool Visible { get { return visible; } set { visible = value; Changed(); } }
        public int Width { get { return width; } set { width = value; Changed(); } }
        public int MinWidth { get { return minWidth; } set { minWidth = value; Changed(); } }
        public RepositoryItem ColumnEdit { get { return columnEdit; } set { columnEdit = value; Changed(); } }

        /// <summary>A negative index hides the column; a non-negative one shows it.</summary>
        public int VisibleIndex
        {
            get { return visible ? visibleIndex : -1; }
            set { visibleIndex = value; visible = value >= 0; Changed(); }
        }

        internal int SortKey { get { return visibleIndex >= 0 ? visibleIndex : int.MaxValue; } }

        /// <summary>The header text: Caption, or FieldName split into words ("NumeroNota" gives "Numero Nota").</summary>
        internal string HeaderText
        {
            get
            {
                if (caption != null) return caption;
                var text = new System.Text.StringBuilder();
                for (int i = 0; i < fieldName.Length; i++)
                {
                    if (i > 0 && char.IsUpper(fieldName[i]) && !char.IsUpper(fieldName[i - 1])) text.Append(' ');
                    text.Append(fieldName[i]);
                }
                return text.ToString();
            }
        }

        private void Changed()
        {
            if (View != null) View.LayoutChanged();
        }
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        private readonly Views.Grid.GridView view;

        internal GridColumnCollection(Views.Grid.GridView view) { this.view = view; }

        public void AddRange(GridColumn[] columns)
        {
            foreach (var column in columns) Add(column);
        }

        protected override void InsertItem(int index, GridColumn item)
        {
            base.InsertItem(index, item);
            item.View = view;
            view.LayoutChanged();
        }

        protected override void RemoveItem(int index)
        {
            this[index].View = null;
            base.RemoveItem(index);
            view.LayoutChanged();
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle)
        {
            PrevFocusedRowHandle = prevFocusedRowHandle;
            FocusedRowHandle = focusedRowHandle;
        }

        public int PrevFocusedRowHandle { get; private set; }
        public int FocusedRowHandle { get; private set; }
    }

    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    /// <summary>Base of the grid views. DoubleClick passes a DXMouseEventArgs in grid coordinates.</summary>
    public abstract class BaseView : Component, ISupportInitialize
    {
        private GridControl gridControl;
        private int initCount;

        public string Name { get; set; }

        public GridControl GridControl
        {
            get { return gridControl; }
            set
            {
                gridControl = value;
                if (value != null && value.MainView != this) value.MainView = this;
            }
        }

        public event EventHandler DoubleClick;

        internal void RaiseDoubleClick(DXMouseEventArgs e)
        {
            var handler = DoubleClick;
            if (handler != null) handler(this, e);
        }

        protected bool IsInitializing
        {
            get { return initCount > 0 || gridControl == null || gridControl.IsInitializing; }
        }

        public void BeginInit() { initCount++; }

        public void EndInit()
        {
            if (initCount > 0) initCount--;
            if (initCount == 0) LayoutChanged();
        }

        /// <summary>Re-reads the rows from the data source and repaints them.</summary>
        public abstract void RefreshData();

        internal abstract void Attach(GridControl grid);
        internal abstract void Detach();
        internal abstract void LayoutChanged();
        internal abstract void DataSourceChanged(bool newSource);
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    /// <summary>
    /// Only InRowCell is reported here. The DevExpress class also gives the row handle, the column
    /// and the kind of element under the point.
    /// </summary>
    public class GridHitInfo
    {
        internal GridHitInfo() { }

        /// <summary>True over a data cell (not a header, indicator or empty space).</summary>
        public bool InRowCell { get; internal set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public abstract class GridOptions
    {
        internal event EventHandler Changed;

        protected void OnChanged()
        {
            var handler = Changed;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    public class GridOptionsView : GridOptions
    {
        private bool showIndicator = true;

        public bool ShowIndicator { get { return showIndicator; } set { showIndicator = value; OnChanged(); } }
        /// <summary>
        /// Never read in this stub, which draws no group panel and cannot group rows. In DevExpress
        /// a true value shows the panel above the column headers, and true is also its default.
        /// </summary>
        public bool ShowGroupPanel { get; set; } = true;
        /// <summary>
        /// Like ShowPreviewRowLines below, this is stored and has no effect here, because this stub
        /// has no master-detail rows or preview lines.
        /// </summary>
        public bool ShowDetailButtons { get; set; } = true;
        public DefaultBoolean ShowPreviewRowLines { get; set; } = DefaultBoolean.Default;
    }

    public class GridOptionsSelection : GridOptions
    {
        private bool multiSelect;

        public bool MultiSelect { get { return multiSelect; } set { multiSelect = value; OnChanged(); } }
        /// <summary>
        /// Stored and never read. Selection here follows only MultiSelect and the DataGridView's
        /// own full-row selection, whatever this value is.
        /// </summary>
        public bool UseIndicatorForSelection { get; set; } = true;
    }

    public class GridOptionsBehavior : GridOptions
    {
        /// <summary>When false no cell can be edited, check columns included.</summary>
        public bool Editable { get; set; } = true;
    }

    public class GridOptionsDetail : GridOptions
    {
        /// <summary>
        /// No effect in this stub, which has no detail views to put tabs on.
        /// </summary>
        public bool ShowDetailTabs { get; set; } = true;
    }

    /// <summary>
    /// A row/column view. Row handles are indexes into the data source list, so GetRow(handle)
    /// returns the bound object (a DataRowView for a DataTable). A column whose ColumnEdit is a
    /// RepositoryItemCheckEdit shows a check box that writes back to the row and raises the item's
    /// CheckedChanged; other cells are edited in place when the view and the column allow it.
    /// </summary>
    public class GridView : BaseView
    {
        private DataGridView grid;
        private IList rows = new object[0];
        private IBindingList boundList;
        private int focused = GridControl.InvalidRowHandle;
        private bool syncing;
        private CheckEdit inPlaceCheck;

        public GridView()
        {
            Columns = new GridColumnCollection(this);
            OptionsView = new GridOptionsView();
            OptionsSelection = new GridOptionsSelection();
            OptionsBehavior = new GridOptionsBehavior();
            OptionsDetail = new GridOptionsDetail();
            OptionsView.Changed += (s, e) => ApplyOptions();
            OptionsSelection.Changed += (s, e) => ApplyOptions();
        }

        public GridColumnCollection Columns { get; private set; }
        public GridOptionsView OptionsView { get; private set; }
        public GridOptionsSelection OptionsSelection { get; private set; }
        public GridOptionsBehavior OptionsBehavior { get; private set; }
        public GridOptionsDetail OptionsDetail { get; private set; }

        public event FocusedRowChangedEventHandler FocusedRowChanged;

        private bool IsValid(int handle) { return handle >= 0 && handle < rows.Count; }

        /// <summary>GridControl.InvalidRowHandle when there are no rows.</summary>
        public int FocusedRowHandle
        {
            get { return IsValid(focused) ? focused : GridControl.InvalidRowHandle; }
            set { SetFocusedRow(IsValid(value) ? value : GridControl.InvalidRowHandle, false); }
        }

        /// <summary>The bound object, or null for an invalid handle.</summary>
        public object GetRow(int rowHandle)
        {
            return IsValid(rowHandle) ? rows[rowHandle] : null;
        }

        /// <summary>Without MultiSelect the focused row is the selection.</summary>
        public int[] GetSelectedRows()
        {
            if (!OptionsSelection.MultiSelect || grid == null)
                return IsValid(focused) ? new[] { focused } : new int[0];
            return grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).Where(IsValid).OrderBy(i => i).ToArray();
        }

        public int SelectedRowsCount { get { return GetSelectedRows().Length; } }

        public override void RefreshData()
        {
            LoadRows(false, false);
        }

        /// <summary>Removes the row from the data source (list item or DataRow).</summary>
        public void DeleteRow(int rowHandle)
        {
            if (!IsValid(rowHandle)) return;
            var rowView = rows[rowHandle] as DataRowView;
            if (rowView != null) rowView.Delete();
            else if (!rows.IsFixedSize && !rows.IsReadOnly) rows.RemoveAt(rowHandle);
            else return;
            LoadRows(false, true);
        }

        /// <summary>Hit test for a point in GridControl client coordinates.</summary>
        public GridHitInfo CalcHitInfo(Point point)
        {
            var info = new GridHitInfo();
            if (grid == null) return info;
            var hit = grid.HitTest(point.X - grid.Left, point.Y - grid.Top);
            info.InRowCell = hit.Type == DataGridViewHitTestType.Cell && IsValid(hit.RowIndex) && hit.ColumnIndex >= 0;
            return info;
        }

        #region DataGridView plumbing

        internal override void Attach(GridControl gridControl)
        {
            if (grid != null) Detach();
            grid = gridControl.Grid;
            grid.CellValueNeeded += OnCellValueNeeded;
            grid.CellValuePushed += OnCellValuePushed;
            grid.CellFormatting += OnCellFormatting;
            grid.CellBeginEdit += OnCellBeginEdit;
            grid.CellMouseClick += OnCellMouseClick;
            grid.KeyDown += OnGridKeyDown;
            grid.CurrentCellChanged += OnCurrentCellChanged;
            grid.DataError += OnDataError;
            grid.HandleCreated += OnGridShown;
            grid.VisibleChanged += OnGridShown;
            grid.Resize += OnGridResize;
            foreach (var scrollBar in grid.Controls.OfType<VScrollBar>()) scrollBar.VisibleChanged += OnGridResize;
            LayoutChanged();
        }

        internal override void Detach()
        {
            if (grid == null) return;
            grid.CellValueNeeded -= OnCellValueNeeded;
            grid.CellValuePushed -= OnCellValuePushed;
            grid.CellFormatting -= OnCellFormatting;
            grid.CellBeginEdit -= OnCellBeginEdit;
            grid.CellMouseClick -= OnCellMouseClick;
            grid.KeyDown -= OnGridKeyDown;
            grid.CurrentCellChanged -= OnCurrentCellChanged;
            grid.DataError -= OnDataError;
            grid.HandleCreated -= OnGridShown;
            grid.VisibleChanged -= OnGridShown;
            grid.Resize -= OnGridResize;
            foreach (var scrollBar in grid.Controls.OfType<VScrollBar>()) scrollBar.VisibleChanged -= OnGridResize;
            grid = null;
        }

        private void ApplyOptions()
        {
            if (grid == null) return;
            grid.RowHeadersVisible = OptionsView.ShowIndicator;
            grid.MultiSelect = OptionsSelection.MultiSelect;
        }

        /// <summary>Rebuilds the DataGridView columns from the visible GridColumns, then reloads the rows.</summary>
        internal override void LayoutChanged()
        {
            if (grid == null || IsInitializing) return;
            syncing = true;
            try
            {
                if (grid.IsCurrentCellInEditMode) grid.CancelEdit();
                grid.RowCount = 0;
                grid.Columns.Clear();
                ApplyOptions();
                var visible = Columns.Where(c => c.Visible).OrderBy(c => c.SortKey).ToList();
                foreach (var column in visible)
                {
                    DataGridViewColumn target;
                    if (column.ColumnEdit is RepositoryItemCheckEdit)
                        target = new DataGridViewCheckBoxColumn { ReadOnly = true }; // toggled by OnCellMouseClick
                    else
                        target = new DataGridViewTextBoxColumn();
                    target.Name = column.Name ?? column.FieldName;
                    target.HeaderText = column.HeaderText;
                    target.MinimumWidth = Math.Max(2, column.MinWidth);
                    // Sorting is switched off here, and nothing in this stub filters or groups
                    // rows, so a row handle always equals the row's index in the data source list.
                    // A DevExpress GridView lets users sort by clicking a header by default, and
                    // its row handles then follow the display order rather than the list order.
                    target.SortMode = DataGridViewColumnSortMode.NotSortable;
                    target.Tag = column;
                    grid.Columns.Add(target);
                }
            }
            finally
            {
                syncing = false;
            }
            LoadRows(false, false);
        }

        internal override void DataSourceChanged(bool newSource)
        {
            LoadRows(newSource, false);
        }

        private void LoadRows(bool resetFocus, bool forceFocusEvent)
        {
            var previous = focused;
            BindList(GridControl != null ? GridControl.DataSource : null);
            if (grid != null && !IsInitializing)
            {
                syncing = true;
                try
                {
                    if (grid.IsCurrentCellInEditMode) grid.CancelEdit();
                    var count = grid.Columns.Count > 0 ? rows.Count : 0;
                    if (grid.RowCount != count) grid.RowCount = count;
                    FitColumns();
                    grid.Invalidate();
                }
                finally
                {
                    syncing = false;
                }
            }
            int target;
            if (rows.Count == 0) target = GridControl.InvalidRowHandle;
            else if (resetFocus || previous < 0) target = 0;
            else target = Math.Min(previous, rows.Count - 1);
            SetFocusedRow(target, forceFocusEvent || resetFocus);
        }

        private void BindList(object source)
        {
            IList list = null;
            var listSource = source as IListSource;
            if (listSource != null) list = listSource.GetList();
            else if (source is IList) list = (IList)source;
            else if (source is IEnumerable) list = new ArrayList(((IEnumerable)source).Cast<object>().ToList());
            list = list ?? new object[0];

            var bindingList = list as IBindingList;
            if (bindingList != boundList)
            {
                if (boundList != null) boundList.ListChanged -= OnListChanged;
                boundList = bindingList;
                if (boundList != null) boundList.ListChanged += OnListChanged;
            }
            rows = list;
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (syncing) return;
            if (e.ListChangedType == ListChangedType.ItemChanged)
            {
                if (grid != null && e.NewIndex >= 0 && e.NewIndex < grid.RowCount) grid.InvalidateRow(e.NewIndex);
            }
            else if (e.ListChangedType == ListChangedType.Reset || e.ListChangedType == ListChangedType.ItemAdded
                     || e.ListChangedType == ListChangedType.ItemDeleted || e.ListChangedType == ListChangedType.ItemMoved)
            {
                LoadRows(false, false);
            }
        }

        private void SetFocusedRow(int handle, bool forceEvent)
        {
            var previous = focused;
            focused = handle;
            SyncCurrentCell();
            if (previous != handle || forceEvent)
            {
                var handler = FocusedRowChanged;
                if (handler != null) handler(this, new FocusedRowChangedEventArgs(previous, handle));
            }
        }

        /// <summary>Moves the DataGridView's current cell (and so the selection) to the focused row.</summary>
        private void SyncCurrentCell()
        {
            if (grid == null || syncing || !IsValid(focused) || focused >= grid.RowCount || grid.Columns.Count == 0) return;
            if (grid.CurrentCell != null && grid.CurrentCell.RowIndex == focused) return;
            syncing = true;
            try
            {
                var column = grid.CurrentCell != null ? grid.CurrentCell.ColumnIndex : 0;
                grid.CurrentCell = grid.Rows[focused].Cells[column];
            }
            catch (InvalidOperationException)
            {
                // Not possible yet (no handle / not visible); retried when the grid is shown.
            }
            finally
            {
                syncing = false;
            }
        }

        /// <summary>Shares the grid width among the columns in proportion to GridColumn.Width (MinWidth respected).</summary>
        private void FitColumns()
        {
            if (grid == null || grid.Columns.Count == 0) return;
            int available = grid.ClientSize.Width - (grid.RowHeadersVisible ? grid.RowHeadersWidth : 0) - 2;
            if (grid.Controls.OfType<VScrollBar>().Any(v => v.Visible)) available -= SystemInformation.VerticalScrollBarWidth;
            var columns = grid.Columns.Cast<DataGridViewColumn>().ToList();
            double total = columns.Sum(c => Math.Max(1, ((GridColumn)c.Tag).Width));
            foreach (var column in columns)
                column.Width = Math.Max(column.MinimumWidth, (int)(available * Math.Max(1, ((GridColumn)column.Tag).Width) / total));
        }

        private void OnGridResize(object sender, EventArgs e)
        {
            FitColumns();
        }

        private void OnGridShown(object sender, EventArgs e)
        {
            FitColumns();
            SyncCurrentCell();
        }

        private void OnCurrentCellChanged(object sender, EventArgs e)
        {
            if (syncing || grid.CurrentCell == null) return;
            var row = grid.CurrentCell.RowIndex;
            if (IsValid(row) && row != focused) SetFocusedRow(row, false);
        }

        private GridColumn ColumnAt(int columnIndex)
        {
            return grid != null && columnIndex >= 0 && columnIndex < grid.Columns.Count ? grid.Columns[columnIndex].Tag as GridColumn : null;
        }

        private bool CanEdit(GridColumn column)
        {
            return OptionsBehavior.Editable && column.OptionsColumn.AllowEdit && !column.OptionsColumn.ReadOnly;
        }

        private object GetCellValue(int rowHandle, GridColumn column)
        {
            var row = GetRow(rowHandle);
            if (row == null || column.FieldName.Length == 0) return null;
            var rowView = row as DataRowView;
            if (rowView != null)
                return rowView.Row.Table.Columns.Contains(column.FieldName) ? rowView[column.FieldName] : null;
            var property = TypeDescriptor.GetProperties(row)[column.FieldName];
            return property != null ? property.GetValue(row) : null;
        }

        private void SetCellValue(int rowHandle, GridColumn column, object value)
        {
            var row = GetRow(rowHandle);
            if (row == null || column.FieldName.Length == 0) return;
            try
            {
                var rowView = row as DataRowView;
                if (rowView != null)
                {
                    var dataColumn = rowView.Row.Table.Columns[column.FieldName];
                    if (dataColumn != null) rowView.Row[dataColumn] = ConvertTo(value, dataColumn.DataType) ?? DBNull.Value;
                    return;
                }
                var property = TypeDescriptor.GetProperties(row)[column.FieldName];
                if (property == null || property.IsReadOnly) return;
                var converted = ConvertTo(value, property.PropertyType);
                if (converted == null && property.PropertyType.IsValueType && Nullable.GetUnderlyingType(property.PropertyType) == null) return;
                property.SetValue(row, converted);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is ArgumentException || ex is OverflowException || ex is NotSupportedException)
            {
                // A value that does not fit the field is dropped; the cell keeps its old value.
            }
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null || value is DBNull) return null;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value)) return value;
            var text = value as string;
            if (text != null)
            {
                if (text.Length == 0 && target != typeof(string)) return null;
                return TypeDescriptor.GetConverter(target).ConvertFromString(null, CultureInfo.CurrentCulture, text);
            }
            return Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
        }

        private static bool AsBool(object value)
        {
            return value is bool && (bool)value;
        }

        private void OnCellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            var column = ColumnAt(e.ColumnIndex);
            if (column == null) return;
            var value = GetCellValue(e.RowIndex, column);
            e.Value = column.ColumnEdit is RepositoryItemCheckEdit ? (object)AsBool(value) : value;
        }

        private void OnCellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            var column = ColumnAt(e.ColumnIndex);
            if (column != null) SetCellValue(e.RowIndex, column, e.Value);
        }

        private void OnCellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            var column = ColumnAt(e.ColumnIndex);
            if (column == null || !CanEdit(column) || column.ColumnEdit is RepositoryItemCheckEdit) e.Cancel = true;
        }

        private void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            var column = ColumnAt(e.ColumnIndex);
            if (column == null || column.ColumnEdit is RepositoryItemCheckEdit) return;
            var value = e.Value;
            if (value == null || value is DBNull) e.Value = string.Empty;
            else if (!column.DisplayFormat.IsEmpty) e.Value = column.DisplayFormat.Format(value);
            else if (value is DateTime) e.Value = ((DateTime)value).ToString("d", CultureInfo.CurrentCulture);
            else e.Value = Convert.ToString(value, CultureInfo.CurrentCulture);
            e.FormattingApplied = true;

            var alignment = column.AppearanceCell.HorizontalAlignment;
            if (alignment == HorizontalAlignment.Center) e.CellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            else if (alignment == HorizontalAlignment.Right || (alignment == null && IsNumber(value)))
                e.CellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
        }

        private static bool IsNumber(object value)
        {
            return value is int || value is long || value is short || value is decimal || value is double || value is float;
        }

        private void OnCellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && e.RowIndex >= 0) ToggleCheck(e.RowIndex, e.ColumnIndex);
        }

        private void OnGridKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space && grid.CurrentCell != null && ToggleCheck(grid.CurrentCell.RowIndex, grid.CurrentCell.ColumnIndex))
                e.Handled = true;
        }

        /// <summary>Flips a check cell, writes it back and raises the repository item's CheckedChanged.</summary>
        private bool ToggleCheck(int rowHandle, int columnIndex)
        {
            var column = ColumnAt(columnIndex);
            var item = column != null ? column.ColumnEdit as RepositoryItemCheckEdit : null;
            if (item == null || !CanEdit(column) || !IsValid(rowHandle)) return false;

            SetFocusedRow(rowHandle, false);
            var value = !AsBool(GetCellValue(rowHandle, column));
            SetCellValue(rowHandle, column, value);
            grid.InvalidateCell(columnIndex, rowHandle);

            if (inPlaceCheck == null) inPlaceCheck = new CheckEdit();
            inPlaceCheck.Checked = value;
            item.RaiseCheckedChanged(inPlaceCheck);
            return true;
        }

        private void OnDataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.ThrowException = false;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Detach();
                if (boundList != null) boundList.ListChanged -= OnListChanged;
                if (inPlaceCheck != null) inPlaceCheck.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
