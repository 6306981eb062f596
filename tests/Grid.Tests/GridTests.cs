using DevExpress.XamarinForms.DataGrid;
using Xunit;

namespace Grid.Tests
{
    public class GridTests
    {
        [Fact]
        public void BoundItemsShowInThePicture()
        {
            var view = GridHost.Attach(new DataGridView());

            Assert.Equal(new[] { "Name | Country | Price | Stock", "Olive oil | Spain | 12 | 3" }, view.Picture.Split('\n')[..2]);
        }
    }
}
