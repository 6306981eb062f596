/*
 * Tests how the grid resolves cell, header and swipe item styles by precedence, how
 * CustomCellStyle handlers change single cells, and which style edits push updates to the native
 * view. Precedence runs from a column's own values, through the grid's public style, down to the
 * internal defaults. A swipe item's own values likewise win over SwipeItemStyle. The theme refresh
 * flag is global state, so the class runs in its own serial collection.
 */
using System;
using DevExpress.XamarinForms.Core.Themes;
using DevExpress.XamarinForms.DataGrid;
using Xamarin.Forms;
using Xunit;
using SwipeItem = DevExpress.XamarinForms.DataGrid.SwipeItem;

namespace Grid.Tests
{
    // ThemeManager.IsRefreshing is process-wide: these tests run apart from the others.
    [CollectionDefinition("Theme", DisableParallelization = true)]
    public class ThemeCollection { }

    [Collection("Theme")]
    public class StyleTests
    {
        [Fact]
        public void ColumnValuesOverTheGridStyleOverTheInternalDefaults()
        {
            var grid = new DataGridView { CellStyle = new CellStyle { FontSize = 12 }, ColumnHeaderStyle = new ColumnHeaderStyle { FontSize = 16, FontColor = Color.Red } };
            var name = new TextColumnBase { FieldName = "Name", FontSize = 14, HeaderFontSize = 18 };
            var price = new TextColumnBase { FieldName = "Price" };
            // CellStyleInternal supplies only what CellStyle leaves unset. CellStyle sets no
            // background, so Gray shows through for price.
            grid.CellStyleInternal.BackgroundColor = Color.Gray;

            // name's own 14 beats the grid's 12, while price has no size of its own and falls back
            // to 12.
            Assert.Equal(14, grid.GetActualCellStyle(name).FontSize);
            Assert.Equal(12, grid.GetActualCellStyle(price).FontSize);
            Assert.Equal(Color.Gray, grid.GetActualCellStyle(price).BackgroundColor);
            // The header font size comes from the column, while the colour, which the column does
            // not set, comes from ColumnHeaderStyle.
            Assert.Equal((18d, Color.Red), (grid.GetActualHeaderStyle(name).FontSize, grid.GetActualHeaderStyle(name).FontColor));
            Assert.Equal(16, grid.GetActualHeaderStyle(price).FontSize);
        }

        [Fact]
        public void CustomCellStyleChangesOneCellAndSelectedCellsStartFromSelectionColours()
        {
            var grid = new DataGridView { CellStyle = new CellStyle { SelectionColor = Color.Blue, SelectionFontColor = Color.White } };
            var view = GridHost.Attach(grid);
            grid.SelectedRowHandle = 0;
            // Only the Name cell of row 1 is coloured, so every other cell shows what the grid
            // would give without the handler.
            EventHandler<CustomCellStyleEventArgs> handler = (s, e) => {
                if(e.RowHandle == 1 && e.FieldName == "Name")
                    e.BackgroundColor = Color.Yellow;
            };
            EventHandler<CustomCellStyleEventArgs> other = (s, e) => { };
            grid.CustomCellStyle += handler;
            grid.CustomCellStyle += other;

            Assert.True(view.ShouldRequestCustomCellStyle);
            // The second argument is a column index: 0 is Name, and 1 is another column, which
            // keeps Color.Default.
            Assert.Equal(Color.Yellow, grid.RaiseCustomCellStyle(1, 0).BackgroundColor);
            Assert.Equal(Color.Default, grid.RaiseCustomCellStyle(1, 1).BackgroundColor);
            // Row 0 is selected, so its style starts from SelectionColor and SelectionFontColor
            // before any handler runs.
            Assert.Equal((Color.Blue, Color.White), (grid.RaiseCustomCellStyle(0, 0).BackgroundColor, grid.RaiseCustomCellStyle(0, 0).FontColor));
            grid.CustomCellStyle -= handler;
            // The view keeps asking for custom styles while any handler is subscribed and stops
            // only after the last one is removed.
            Assert.True(view.ShouldRequestCustomCellStyle);
            grid.CustomCellStyle -= other;
            Assert.False(view.ShouldRequestCustomCellStyle);
        }

        [Fact]
        public void StyleChangesRefreshTheNativeViewExceptWhileTheThemeRefreshes()
        {
            var grid = new DataGridView();
            var view = GridHost.Attach(grid);
            // Each updater gets two edits: replacing a style object and setting a property on the
            // new one both count, as do the border and background changes.
            Action changes = () => {
                grid.CellStyle = new CellStyle();
                grid.CellStyle.FontSize = 20;
                grid.SwipeItemStyle = new SwipeItemStyle();
                grid.SwipeItemStyle.Width = 50;
                // Alternates between Red and Green so every run sets a new value, since assigning
                // an equal colour to a bindable property raises no change.
                grid.BorderColor = grid.BorderColor == Color.Red ? Color.Green : Color.Red;
                grid.BackgroundColor = grid.BorderColor;
            };
            // Reset in finally so that a throwing change cannot leave the global flag set for
            // other tests.
            ThemeManager.IsRefreshing = true;
            try { changes(); }
            finally { ThemeManager.IsRefreshing = false; }
            Assert.Equal((0, 0, 0), (view.AppearanceUpdateCount, view.SwipeItemsAppearanceUpdateCount, view.GridStyleUpdateCount));

            changes();
            // One run gives two appearance updates from the cell style, two swipe item updates,
            // and two grid style updates from the colours.
            Assert.Equal((2, 2, 2), (view.AppearanceUpdateCount, view.SwipeItemsAppearanceUpdateCount, view.GridStyleUpdateCount));
        }

        [Fact]
        public void SwipeItemModelIsGivenOnlyForDataRowsAndAHandlerCanCancel()
        {
            var grid = new DataGridView();
            var items = GridHost.Products();
            GridHost.Attach(grid, items);
            var swipe = new SwipeItem();
            // Cancels the swipe items for the Ham row only.
            grid.SwipeItemShowing += (s, e) => e.Cancel = ((Product)e.Item).Name == "Ham";

            var model = grid.GetSwipeItemModel(1, swipe);
            Assert.Equal((swipe, items[1]), (model.SwipeItem, model.Item));
            // Handle 99 is past the last data row, so there is no model.
            Assert.Null(grid.GetSwipeItemModel(99, swipe));
            // A false result means the handler cancelled, as it does for row 2's item, while row 1
            // is allowed.
            Assert.False(grid.OnSwipeItemShowing(2, false, swipe, items[2]));
            Assert.True(grid.OnSwipeItemShowing(1, true, swipe, items[1]));
            grid.GroupColumn = grid.Columns["Country"];
            // After grouping, handle 0 is a group row, and group rows get no swipe model.
            Assert.Null(grid.GetSwipeItemModel(0, swipe));
        }

        [Fact]
        public void ASwipeItemsOwnValuesOverrideTheSwipeItemStyle()
        {
            var grid = new DataGridView { SwipeItemStyle = new SwipeItemStyle { BackgroundColor = Color.Gray, FontColor = Color.Black, Width = 80, FontSize = 10 } };
            var style = grid.GetActualSwipeItemStyle(new SwipeItem { BackgroundColor = Color.Red, FontColor = Color.White, Width = 120 });
            var plain = grid.GetActualSwipeItemStyle(new SwipeItem());

            // The item does not set FontSize, so the style's 10 comes through.
            Assert.Equal((Color.Red, Color.White, 120d, 10d), (style.BackgroundColor, style.FontColor, style.Width, style.FontSize));
            Assert.Equal((Color.Gray, Color.Black, 80d), (plain.BackgroundColor, plain.FontColor, plain.Width));
        }
    }
}
