/*
 * Maps the Products and Categories tables for LINQ to SQL. The context takes its connection string
 * from application settings, and each Product reaches its Category through the CategoryID foreign
 * key.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ConsoleApplication1
{
    public class NorthwindDataContext : DataContext
    {
        public NorthwindDataContext()
            : base(Properties.Settings.Default.NORTHWNDConnectionString, new AttributeMappingSource())
        {
        }

        public Table<Product> Products
        {
            get { return GetTable<Product>(); }
        }
    }

    [Table(Name = "Products")]
    public class Product
    {
        /// <summary>
        /// Field named by the Association's Storage; LINQ to SQL fills it, and Category reads and
        /// writes through its Entity.
        /// </summary>
        private EntityRef<Category> _Category;

        [Column(IsPrimaryKey = true)]
        public int ProductID { get; set; }

        [Column]
        public string ProductName { get; set; }

        [Column]
        public int? CategoryID { get; set; }

        [Association(Storage = "_Category", ThisKey = "CategoryID", IsForeignKey = true)]
        public Category Category
        {
            get { return _Category.Entity; }
            set { _Category.Entity = value; }
        }
    }

    [Table(Name = "Categories")]
    public class Category
    {
        [Column(IsPrimaryKey = true)]
        public int CategoryID { get; set; }

        [Column]
        public string CategoryName { get; set; }
    }
}
