using System.Collections.Generic;
using DevExpress.XamarinForms.DataGrid;
using NativeView;

namespace Grid.Tests
{
    public class Product
    {
        public string Name { get; set; }
        public string Country { get; set; }
        public int Price { get; set; }
        public int? Stock { get; set; }
    }

    /// <summary>
    /// The host's part: Xamarin.Forms started on the Android stand-in, the grid initialized, and a grid
    /// attached to its native view as a renderer would.
    /// </summary>
    static class GridHost
    {
        static GridHost()
        {
            Xamarin.Forms.Forms.Init(new Android.App.Activity(), null);
            Initializer.Init();
        }

        public static List<Product> Products() => new List<Product> {
            new Product { Name = "Olive oil", Country = "Spain", Price = 12, Stock = 3 },
            new Product { Name = "Cheese", Country = "France", Price = 9, Stock = null },
            new Product { Name = "Ham", Country = "Spain", Price = 30, Stock = 1 },
            new Product { Name = "Wine", Country = "France", Price = 15, Stock = 8 },
        };

        public static GridNativeView Attach(DataGridView grid, object items = null)
        {
            grid.ItemsSource = items ?? Products();
            return GridNativeView.Attach(grid);
        }
    }
}
