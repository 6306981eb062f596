/*
 * Checks that a grid's layout, saved to XML by one DataGridView and restored into another, brings
 * back columns, summaries, swipe items, styles, filter and advanced column definitions. It also
 * checks how RestoreCollectionsMode treats columns and summaries the target grid already holds.
 * The AdvancedColumnLayout tests pin which definition edits raise LayoutChanged and how
 * definitions take the layout's BindingContext. Grids are attached through GridHost only when a
 * test needs rendered rows or update counts.
 */
using System.Linq;
using DevExpress.XamarinForms.DataGrid;
using DevExpress.XamarinForms.DataGrid.Internal;
using Xamarin.Forms;
using Xunit;
using SwipeItem = DevExpress.XamarinForms.DataGrid.SwipeItem;

namespace Grid.Tests
{
    public class LayoutTests
    {
        [Fact]
        public void RestoredLayoutBringsBackColumnsSummariesSwipeItemStyleAndFilter()
        {
            var source = new DataGridView { FilterString = "[Price] > 10", CellStyle = new CellStyle { FontSize = 20 } };
            source.Columns.Add(new TextColumnBase { FieldName = "Name", Caption = "Product" });
            source.Columns.Add(new AutoCompleteColumn { FieldName = "Price", Caption = "Cost", SortIndex = 0 });
            source.TotalSummaries.Add(new GridColumnSummary { FieldName = "Price", Type = SummaryType.Sum });
            source.GroupSummaries.Add(new GridColumnSummary { FieldName = "Name", Type = SummaryType.Count });
            source.EndSwipeItems.Add(new SwipeItem { Caption = "Delete" });
            // The XML is saved before any target grid exists, so everything asserted below has to
            // travel through this string.
            string xml = source.SaveLayoutToXml();

            var grid = new DataGridView();
            var view = GridHost.Attach(grid);
            // Restoring after Attach makes the attached view redraw from the restored filter, sort
            // and summaries, which the picture check at the end reads.
            grid.RestoreLayoutFromXml(xml);

            // Both the column order and each column's concrete type survive, not only the field
            // names and captions.
            Assert.Equal(new[] { "TextColumnBase Product", "AutoCompleteColumn Cost" }, grid.Columns.Select(c => c.GetType().Name + " " + c.Caption));
            Assert.Equal(0, grid.Columns["Price"].SortIndex);
            Assert.Equal(("Price", SummaryType.Sum), (grid.TotalSummaries.Single().FieldName, grid.TotalSummaries.Single().Type));
            Assert.Equal(("Name", SummaryType.Count), (grid.GroupSummaries.Single().FieldName, grid.GroupSummaries.Single().Type));
            Assert.Equal("Delete", grid.EndSwipeItems.Single().Caption);
            Assert.Equal(20, grid.CellStyle.FontSize);
            Assert.Equal("[Price] > 10", grid.FilterString);
            // Filter and sort both apply here. Cheese, at 9, is filtered out, and the other rows
            // are ordered by Price 12, 15 and 30. Sum=57 is 12 + 15 + 30 under the Cost column,
            // and the Name column has no summary, so its footer cell is blank.
            Assert.Equal(new[] { "Product | Cost", "Olive oil | 12", "Wine | 15", "Ham | 30", " | Sum=57" }, view.Picture.Split('\n'));
        }

        // Restoring into a grid that is not attached yet must not fail either.
        [Theory]
        [InlineData(RestoreCollectionsMode.Replace, "Name,Price", false)]
        [InlineData(RestoreCollectionsMode.Apply, "Country,Name,Price", true)]
        [InlineData(RestoreCollectionsMode.Skip, "", false)]
        public void RestoreCollectionsModeDecidesWhatHappensToExistingColumns(RestoreCollectionsMode mode, string fields, bool reused)
        {
            // Each InlineData row gives the sorted field names left after restore and whether the
            // grid's own Name column object survives. Replace swaps in the saved Name and Price
            // and drops the old Name instance. Apply keeps Country, reuses the existing Name
            // column and adds Price. The Skip row expects no columns at all.
            var source = new DataGridView();
            source.Columns.Add(new TextColumnBase { FieldName = "Name", Caption = "N" });
            source.Columns.Add(new TextColumnBase { FieldName = "Price" });
            var grid = new DataGridView { RestoreCollectionsMode = mode };
            // Kept as a reference so the test can check identity and whether the saved caption N
            // was copied onto this very instance.
            var name = new TextColumnBase { FieldName = "Name" };
            grid.Columns.Add(name);
            grid.Columns.Add(new TextColumnBase { FieldName = "Country" });

            grid.RestoreLayoutFromXml(source.SaveLayoutToXml());

            // Sorted so the check ignores column order and compares only the set of fields.
            Assert.Equal(fields, string.Join(",", grid.Columns.Select(c => c.FieldName).OrderBy(f => f)));
            Assert.Equal(reused, grid.Columns.Contains(name));
            // Only a reused column takes the saved caption; a dropped one keeps its unset caption.
            Assert.Equal(reused ? "N" : null, name.Caption);
        }

        [Fact]
        public void ATotalSummaryThatApplyKeepsStillRefreshesTheTotals()
        {
            // Apply keeps the grid's own summaries even though the restored layout carries none.
            var grid = new DataGridView { RestoreCollectionsMode = RestoreCollectionsMode.Apply };
            var view = GridHost.Attach(grid);
            grid.TotalSummaries.Add(new GridColumnSummary { FieldName = "Price", Type = SummaryType.Max });

            // The saved layout comes from an empty grid, so nothing in it replaces the Max
            // summary.
            grid.RestoreLayoutFromXml(new DataGridView().SaveLayoutToXml());
            ((ICellDataProvider)grid).SetValue("Price", 0, 100);

            // One refresh after a single value edit shows that the kept summary is still tied to
            // data changes after the restore.
            Assert.Equal(1, view.TotalSummariesUpdateCount);
        }

        [Fact]
        public void ApplyReusesOnlyAColumnOfTheSameType()
        {
            // The names match here but the types differ, so Apply must not treat the saved column
            // as the existing one.
            var source = new DataGridView();
            source.Columns.Add(new AutoCompleteColumn { FieldName = "Name" });
            var grid = new DataGridView { RestoreCollectionsMode = RestoreCollectionsMode.Apply };
            var name = new TextColumnBase { FieldName = "Name" };
            grid.Columns.Add(name);

            grid.RestoreLayoutFromXml(source.SaveLayoutToXml());

            // The existing TextColumnBase stays and the saved AutoCompleteColumn is added beside
            // it, so two columns share FieldName Name.
            Assert.Equal(new[] { "TextColumnBase", "AutoCompleteColumn" }, grid.Columns.Select(c => c.GetType().Name));
        }

        [Fact]
        public void DefinitionChangesRaiseLayoutChangedAndOtherChangesDoNot()
        {
            var layout = new AdvancedColumnLayout();
            int changes = 0;
            // changes counts every LayoutChanged raise across both phases of the test.
            layout.LayoutChanged += (s, e) => changes++;
            var first = new ColumnDefinition();
            layout.ColumnDefinitions.Add(first);
            layout.RowDefinitions.Add(new RowDefinition());
            first.Width = new GridLength(2, GridUnitType.Star);
            layout.RowDefinitions[0].Height = GridLength.Auto;
            layout.ColumnDefinitions[0] = new ColumnDefinition();
            layout.RowDefinitions.RemoveAt(0);
            layout.ColumnDefinitions.Clear();
            // Seven raises in all: the two adds, the width and height edits, the indexer
            // replacement, RemoveAt and Clear.
            Assert.Equal(7, changes);

            // Re-adding first raises the eighth change, and replacing it again raises the ninth.
            layout.ColumnDefinitions.Add(first);
            layout.ColumnDefinitions[0] = new ColumnDefinition();
            // first is no longer in the layout, so its width change must not raise, and neither
            // may a BindingContext change on a held definition.
            first.Width = GridLength.Auto;
            layout.ColumnDefinitions[0].BindingContext = "other";
            Assert.Equal(9, changes);
        }

        [Fact]
        public void DefinitionsGetTheLayoutsBindingContext()
        {
            var layout = new AdvancedColumnLayout();
            var removed = new RowDefinition();
            layout.RowDefinitions.Add(removed);
            // The context is set after the row was added but before the column was added, so both
            // orders must hand it on.
            layout.BindingContext = "context";
            layout.ColumnDefinitions.Add(new ColumnDefinition());
            layout.RowDefinitions.Remove(removed);

            Assert.Equal("context", layout.ColumnDefinitions[0].BindingContext);
            // Removing a definition takes the layout's context away from it again.
            Assert.Null(removed.BindingContext);
        }

        [Fact]
        public void DefinitionsRoundTripAsGridLengthText()
        {
            // Advanced layout definitions are saved as GridLength text, one Item element for each
            // width or height.
            var source = new DataGridView { AdvancedColumnLayout = new AdvancedColumnLayout() };
            source.AdvancedColumnLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            source.AdvancedColumnLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            source.AdvancedColumnLayout.RowDefinitions.Add(new RowDefinition { Height = 100 });
            string xml = source.SaveLayoutToXml();
            var grid = new DataGridView();

            grid.RestoreLayoutFromXml(xml);

            // A star width is written as 2*, Auto as Auto, and an absolute height as its plain
            // number.
            Assert.All(new[] { "2*", "Auto", "100" }, text => Assert.Contains("<Item>" + text + "</Item>", xml));
            // Parsing the text back yields equal GridLength values, with both unit and magnitude
            // intact.
            Assert.Equal(new[] { new GridLength(2, GridUnitType.Star), GridLength.Auto }, grid.AdvancedColumnLayout.ColumnDefinitions.Select(d => d.Width));
            Assert.Equal(new GridLength(100), grid.AdvancedColumnLayout.RowDefinitions.Single().Height);
        }
    }
}
