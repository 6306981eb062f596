/*
 * Tests in-place editing. GridNativeView builds the column's editor with the cell's value, the
 * test types into it as an Entry or AutoCompleteEdit, and CloseEditor commits the value through
 * ICellDataProvider.SetValue. A non-empty message from that call makes closing return false and
 * keeps the editor open. Checked is an item whose IDataErrorInfo reports an error for every field
 * name. The tests also cover the events and settings that block opening, the gestures that open or
 * close the editor, and auto-complete editors in data and auto-filter rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.XamarinForms.DataGrid;
using DevExpress.XamarinForms.DataGrid.Internal;
using DevExpress.XamarinForms.Editors;
using NativeView;
using Xamarin.Forms;
using Xunit;

namespace Grid.Tests
{
    /// <summary>
    /// Its indexer answers "bad " plus the field name for any field, so each bound column of this
    /// item has an error.
    /// </summary>
    public class Checked : IDataErrorInfo
    {
        public int Price { get; set; }
        public string this[string field] => "bad " + field;
        public string Error => null;
    }

    public class EditingTests
    {
        readonly List<Product> items = GridHost.Products();
        readonly DataGridView grid = new DataGridView();

        GridNativeView Attach() => GridHost.Attach(grid, items);

        /// <summary>
        /// Returns CloseEditor's result, where false means the value was refused and the editor
        /// stays open. The cast needs a column whose editor is an Entry.
        /// </summary>
        bool Edit(GridNativeView view, int row, string field, string text, bool apply = true)
        {
            grid.OpenEditor(row, field);
            ((Entry)view.Editor).Text = text;
            return grid.CloseEditor(apply);
        }

        [Fact]
        public void ClosingTheEditorWritesTheConvertedValueOrLeavesTheItem()
        {
            var view = Attach();
            grid.OpenEditor(1, "Price");
            Assert.True(grid.IsEditing);
            ((Entry)view.Editor).Text = "42";
            Assert.True(grid.CloseEditor(true));
            Assert.False(grid.IsEditing);
            Assert.Equal(42, items[1].Price);
            // The text "42" is converted to the int Price, and the redrawn line shows it: "Cheese
            // | France | 42".
            Assert.Contains("Cheese | France | 42", view.Picture);

            Assert.True(Edit(view, 1, "Price", "7", false));
            Assert.Equal(42, items[1].Price);
            // Stock is an int?, so the same text converts to the nullable type.
            Assert.True(Edit(view, 1, "Stock", "42"));
            Assert.Equal(42, items[1].Stock);

            // Editor results whose row is not fetched yet go to the cell index's row.
            var results = new EditRowViewModel(grid) { CellIndex = new CellIndex(3, "Price") };
            results.Values["Price"] = 20;
            grid.ApplyEditorResults(results);
            Assert.Equal(20, items[3].Price);
        }

        [Fact]
        public void AValidateCellErrorStopsTheWriteAndKeepsTheEditorOpen()
        {
            var view = Attach();
            var raised = new List<string>();
            // NewValue arrives already converted: "500" becomes 500, which exceeds 100, so the
            // error stops the write and is raised as a ValidationError.
            grid.ValidateCell += (s, e) => { if((int)e.NewValue > 100) e.ErrorContent = "Too dear"; };
            grid.ValidationError += (s, e) => raised.Add(e.ErrorContent);

            Assert.False(Edit(view, 0, "Price", "500"));
            Assert.True(grid.IsEditing);
            Assert.Equal(12, items[0].Price);

            ((Entry)view.Editor).Text = "abc";
            Assert.False(grid.CloseEditor(true));
            // The expected text comes from Convert.ChangeType, so the test does not depend on a
            // fixed message. The list holds exactly two entries, so the failed conversion of "abc"
            // is reported without a "Too dear".
            var expected = Assert.Throws<FormatException>(() => Convert.ChangeType("abc", typeof(int))).Message;
            Assert.Equal(new[] { "Too dear", expected }, raised);
        }

        [Fact]
        public void DataErrorInfoErrorsShowForBoundColumnsOnly()
        {
            GridHost.Attach(grid, new List<Checked> { new Checked() });
            // The unbound column has no property on Checked, so no IDataErrorInfo error is read
            // for it.
            grid.Columns.Add(new TextColumnBase { FieldName = "Extra", UnboundType = UnboundColumnType.Object });

            Assert.Equal("bad Price", ((ICellDataProvider)grid).GetError("Price", 0));
            Assert.Null(((ICellDataProvider)grid).GetError("Extra", 0));
        }

        [Fact]
        public void ShowingEditorCancelKeepsTheEditorClosed()
        {
            var view = Attach();
            // The handler cancels only for Price, so the view is never asked for an editor.
            grid.ShowingEditor += (s, e) => e.Cancel = e.FieldName == "Price";
            grid.OpenEditor(0, "Price");
            Assert.False(grid.IsEditing);
            Assert.Null(view.Editor);
        }

        [Fact]
        public void ReadOnlyColumnsAndGridsOpenNoEditorExceptOnTheAutoFilterRow()
        {
            Attach();
            // The read-only Price column and, later, the read-only grid block editors on data
            // rows. The auto-filter row still opens one for Price.
            grid.ShowAutoFilterRow = true;
            grid.Columns["Price"].IsReadOnly = true;
            grid.OpenEditor(0, "Price");
            Assert.False(grid.IsEditing);

            grid.IsReadOnly = true;
            grid.OpenEditor(0, "Name");
            Assert.False(grid.IsEditing);
            grid.OpenEditor(DataGridView.AutoFilterRowHandle, "Price");
            Assert.True(grid.IsEditing);
        }

        /// <summary>
        /// Visible column 2 is Price. Tap opens on the first tap. TapSelectedRow uses the first tap
        /// to select the row and the second to open. DoubleTap needs the double tap.
        /// </summary>
        [Theory]
        [InlineData(EditorShowMode.Tap, false)]
        [InlineData(EditorShowMode.TapSelectedRow, false)]
        [InlineData(EditorShowMode.DoubleTap, true)]
        public void TheShowModeNamesTheGestureThatOpensTheEditor(EditorShowMode mode, bool doubleTap)
        {
            Attach();
            grid.EditorShowMode = mode;
            grid.ElementTap(1, 2, DataGridElement.Row);
            Assert.Equal(mode == EditorShowMode.Tap, grid.IsEditing);
            if(doubleTap) grid.ElementDoubleTap(1, 2, DataGridElement.Row);
            else grid.ElementTap(1, 2, DataGridElement.Row);
            Assert.True(grid.IsEditing);
            Assert.Equal("Price", grid.EditColumn.FieldName);
        }

        [Fact]
        public void ATapWhileEditingOnlyClosesTheEditor()
        {
            var view = Attach();
            grid.EditorShowMode = EditorShowMode.Tap;
            // Opens the editor at row 1, Price. The next tap on row 2 closes it with the typed
            // value applied and opens nothing on the new row.
            grid.ElementTap(1, 2, DataGridElement.Row);
            ((Entry)view.Editor).Text = "50";
            grid.ElementTap(2, 2, DataGridElement.Row);
            Assert.False(grid.IsEditing);
            Assert.Null(view.Editor);
            Assert.Equal(50, items[1].Price);
        }

        [Fact]
        public void AutoCompleteEditorCarriesTheColumnSettingsAndReportsTyping()
        {
            // Each setting on the column must reach the AutoCompleteEdit, and the editor's text
            // starts as the first item's Country, "Spain".
            var provider = new ItemsSourceProviderBase();
            var column = new AutoCompleteColumn { FieldName = "Country", NoSuggestionsText = "None", DisplayMember = "Name",
                ItemsSourceProvider = provider, LoadingProgressMode = LoadingProgressMode.Manual, SubmitIconVisibility = IconVisibility.Never };
            grid.Columns.Add(column);
            var view = Attach();
            grid.OpenEditor(0, "Country");
            var edit = Assert.IsType<AutoCompleteEdit>(view.Editor);
            Assert.Equal(("None", "Name", provider, LoadingProgressMode.Manual, IconVisibility.Never, "Spain"),
                (edit.NoSuggestionsText, edit.DisplayMember, edit.ItemsSourceProvider, edit.LoadingProgressMode, edit.SubmitIconVisibility, edit.Text));

            AutoCompleteColumnTextChangedEventArgs args = null;
            column.TextChanged += (s, e) => args = e;
            // Typing as user input raises the column's TextChanged with this editor and reason,
            // and puts the text into the edit row's values.
            edit.SetText("Italy", AutoCompleteEditTextChangeReason.UserInput);
            Assert.Same(edit, args.Editor);
            Assert.Equal(AutoCompleteEditTextChangeReason.UserInput, args.Reason);
            Assert.Equal("Italy", view.EditRow.Values["Country"]);
        }

        [Fact]
        public void AutoCompleteTypingInTheAutoFilterRowFilters()
        {
            var column = new AutoCompleteColumn { FieldName = "Country" };
            grid.Columns.Add(column);
            var view = Attach();
            grid.ShowAutoFilterRow = true;
            grid.OpenEditor(DataGridView.AutoFilterRowHandle, "Country");
            ((AutoCompleteEdit)view.Editor).SetText("France", AutoCompleteEditTextChangeReason.UserInput);
            Assert.Equal("France", column.AutoFilterValue);
            // The header holds only the declared Country column. Typing "France" sets
            // AutoFilterValue and filters at once, leaving Cheese and Wine, while the item's data
            // stays unchanged.
            Assert.Equal(new[] { "Country", "France", "France" }, view.Picture.Split('\n'));
            Assert.Equal("Spain", items[0].Country);
        }
    }
}
