/*
 * Demonstrates individual LINQ operators on in-memory arrays, non-generic ArrayLists, a DataTable
 * and a data context, printing results to the console. Each static method is standalone, builds
 * its own data and shares no state with the others. Several methods show when a query actually
 * runs: definitions are deferred, and results or exceptions only appear on enumeration or on calls
 * such as ToArray, First or ElementAt. Main calls only LeftOuterJoin.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

class Program
{
    public static void LeftOuterJoin()
    {
        Category[] categories = new Category[]{
          new Category() {CategoryName="Beverages"},
          new Category() {CategoryName="Condiments"},
          new Category() {CategoryName="Dairy Products"},
          new Category() {CategoryName="Grains/Cereals"}
        };

        Product[] products = new Product[]
        {
          new Product() {ProductName="Chai", CategoryName="Beverages"},
          new Product() {ProductName="Northwoods Cranberry Sauce", CategoryName="Condiments"},
          new Product() {ProductName="Butter", CategoryName="Dairy Products"},
        };


        // GroupJoin pairs each category with its matching products. DefaultIfEmpty turns an empty
        // group into a single null, which is projected as "No". SelectMany then flattens the
        // groups into rows. Here there are four categories and three products, so four rows are
        // printed, and Grains/Cereals pairs with "No".
        var prodCategories =
            categories.GroupJoin(products, category => category.CategoryName, p => p.CategoryName,
                                 (category, prodcat) => prodcat.DefaultIfEmpty().Select(pc => new { CategoryName = category.CategoryName, ProductName = pc == null ? "No" : pc.ProductName })
                ).SelectMany(s => s);

        foreach (var item in prodCategories)
            Console.WriteLine("Category :{0}, Product = {1}", item.CategoryName, item.ProductName);
    }

    public static void DifferedAndImmediateExecution()
    {
        int[] numbers = { 1, 2, 3, 4, 5, 6 };

        // The source array is fixed at this call, but the filter runs again on every enumeration.
        var smallerThan4 = numbers.Where(n => n < 4);

        Console.WriteLine("Orignal array with items less than 4");
        foreach (int i in smallerThan4)
        {
            Console.WriteLine("{0} < 4", i);
        }

        //changing item
        numbers[2] = 7;

        Console.WriteLine("Results based on differed execution after change number[2] = 7");
        // Re-enumerating reads the changed array, so only 1 and 2 print. The 7 at index 2 now
        // fails n < 4.
        foreach (int i in smallerThan4)
        {
            Console.WriteLine("{0} < 4", i);
        }
        numbers = new int[] { 1, 2, 3, 4, 5, 6 };
        // ToArray runs the query immediately and stores 1, 2, 3. The change below leaves these
        // results unchanged.
        var smallerThan4_1 = (from n in numbers where n < 4 select n).ToArray();

        //changing item
        numbers[2] = 7;

        Console.WriteLine("Results based on immediate execution after change number[2] = 7");
        foreach (int i in smallerThan4_1)
        {
            Console.WriteLine("{0} < 4", i);
        }
    }

    public static void OfTypeExtesionMethod()
    {
        var books = new System.Collections.ArrayList(){
          new Book(){Title = "ASP.NET 2.0 Website Programming: Problem - Design - Solution", Author="Marco Bellinaso"},
          new Book(){Title = "Pro ASP.NET 3.5 in C# 2008, Second Edition", Author="MacDonald and Mario Szpuszta"},
          new Book(){Title = "ASP.NET 2.0 Unleashed", Author="Stephen Walther"},
          new Book(){Title = "ASP.NET 3.5 Unleashed ", Author="Stephen Walther"},
          new Car(){Make = "Toyota", Model = "Corolla"},
    };

        // OfType<Book> skips elements of other types, such as the Car, without throwing. The
        // filter then keeps two books.
        var filtered =
            from book in books.OfType<Book>()
            where book.Author == "Stephen Walther"
            select book;

        foreach (Book b in filtered)
            Console.WriteLine("Book {0} by {1}", b.Title, b.Author);
    }

    public static void QuerySyntax()
    {
        int[] numbers = { 1, 2, 3, 4, 5, 6 };

        //usual syntax
        var smallerThan5 = numbers.Where(n => n < 5);

        //linq query syntax
        var smallerThan52 = (from n in numbers where n < 5 select n);

        // Every variant here selects 1 through 4. None is enumerated, so no filtering actually
        // runs.
        var smallerThan53 = numbers.Where(n => n < 5).Select(n => n);
        Func<int, bool> n_lt_5 = n => n < 5;
        Func<int, int> math_n = n => n;
        var smallerThan54 = numbers.Where(n_lt_5).Select(math_n);

        //can be interpreted by the compiler as the following:
        Expression<Func<int, bool>> where;
        Expression<Func<int, int>> select;
        {
            // Each lambda gets its own ParameterExpression. The trees mirror n => n < 5 and n =>
            // n.
            var n = Expression.Parameter(typeof(int), "n");
            where = Expression.Lambda<Func<int, bool>>(Expression.LessThan(n, Expression.Constant(5, typeof(int))), new ParameterExpression[] { n });
            n = Expression.Parameter(typeof(int), "n");
            select = Expression.Lambda<Func<int, int>>(n, new ParameterExpression[] { n });
        }
        var smallerThan54_2 = numbers.Where(n_lt_5).Select(math_n);

        IEnumerable<int> smallerThan5_4 =
            numbers.Where(n => n < 5).Select(n => n);
    }

    /// <summary>
    /// An anonymous type cannot be named as a return type, so the results leave as an untyped
    /// Array. ToArray forces the query to run before returning.
    /// </summary>
    public static Array ReturnProjections()
    {
        var books = new Book[]{
          new Book()
          {Title = "ASP.NET 2.0 Unleashed", Author="Stephen Walther"},
          new Book(){Title = "ASP.NET 3.5 Unleashed ", Author="Stephen Walther"},         
    };

        var selectTitles =
            from book in books
            select new { Title = book.Title };

        return selectTitles.ToArray();

    }

    public static void DataSetExample(System.Data.DataTable books)
    {
        // AsEnumerable exposes the table's DataRows to LINQ, and Field<string> reads the Author
        // column as a typed value.
        var filtered =
        from book in books.AsEnumerable()
        where book.Field<string>("Author") == "Stephen Walther"
        select book;

        // CopyToDataTable builds a new table with the source rows' schema. It throws
        // InvalidOperationException if no rows match.
        var temporaryTable = filtered.CopyToDataTable<System.Data.DataRow>();

    }

    public static void CastOperator()
    {
        var numbers = new System.Collections.ArrayList();
        numbers.Add(1);
        numbers.Add(2);
        numbers.Add("ASP.NET 3.5 Unleashed");
        // An explicitly typed range variable becomes Cast<int>(). The loop prints 1 and 2, then
        // throws InvalidCastException when it reaches the string.
        var castedToInt =
            from int n in numbers
            select n;
        foreach (int i in castedToInt)
            Console.WriteLine(i);
    }

    public static void DelayedExceptions()
    {
        string[] words = { "Resharper", "is", "great" };
        //Exception should be thrown here / when evaluating navigation / or projection property and inside.
        var test =
            from word in words
            select word.Substring(0, 5);

        // The first word yields its five-character prefix. "is" is shorter than five, so Substring
        // throws ArgumentOutOfRangeException during enumeration, not where the query is defined.
        foreach (string s in test)
            Console.WriteLine(s);
    }

    public static void AnonymousTypeSemantics()
    {
        // Both objects share one anonymous type, because their property names, types and order
        // match.
        var book1 = new { Title = "ASP.NET 3.5 Unleashed", Author = "Stephen Walther" };
        var book2 = new { Title = "ASP.NET 3.5 Unleashed", Author = "Stephen Walther" };

        Console.WriteLine("Checking if book1 == book2");

        // == compares references here, and the two are separate instances, so this prints "Not
        // same object".
        if (book1 == book2)
            Console.WriteLine("Same object");
        else
            Console.WriteLine("Not same object");

        Console.WriteLine("Checking if book1.Equals(book2)");
        // Anonymous types override Equals to compare property values, so this prints "Same
        // object".
        if (book1.Equals(book2))
            Console.WriteLine("Same object");
        else
            Console.WriteLine("Not same object");
    }

    public static void SelectManyOperator()
    {
        string[] words = { "this", "is", "a", "test" };

        // The second from clause becomes SelectMany. It prints each character of every word:
        // eleven lines in all.
        var queryResult =
          from w in words
          from ch in w.ToCharArray()
          select ch;

        foreach (var ch in queryResult)
            Console.WriteLine(ch);
    }

    public static void ConcatAndSelectManyOperator()
    {
        var books = new string[]{
          "ASP.NET 2.0 Website Programming: Problem - Design - Solution",
          "Pro ASP.NET 3.5 in C# 2008, Second Edition",
          "ASP.NET 2.0 Unleashed",
          "ASP.NET 3.5 Unleashed "
        };

        // Both forms produce the same four titles in their original order.
        var filtered1 = books.Take(2).Concat(books.Skip(2));

        var filtered2 = new IEnumerable<string>[] { books.Take(2), books.Skip(2) }.SelectMany(b => b);

    }

    public static void OrderByOperators()
    {
        var books = new Book[]{
          new Book(){Title = "ASP.NET 2.0 Website Programming: Problem - Design - Solution", Author="Marco Bellinaso"},
          new Book(){Title = "ASP.NET 2.0 Unleashed", Author="Stephen Walther"},
          new Book(){Title = "Pro ASP.NET 3.5 in C# 2008, Second Edition", Author="MacDonald and Mario Szpuszta"},
          new Book(){Title = "ASP.NET 3.5 Unleashed ", Author="Stephen Walther"},
    };

        // Sorts by author, with ties broken by title. The sort is deferred until enumeration.
        var titlesSorted = books.OrderBy(b => b.Author).ThenBy(b => b.Title);

    }

    public static void OrderByUsingCustomComparer()
    {
        var books = new Book[]{
          new Book(){Title = "ASP.NET 2.0 Website Programming: Problem - Design - Solution", Author="Marco Bellinaso"},
          new Book(){Title = "ASP.NET 2.0 Unleashed", Author="Stephen Walther"},
          new Book(){Title = "Pro ASP.NET 3.5 in C# 2008, Second Edition", Author="MacDonald and Mario Szpuszta"},
          new Book(){Title = "ASP.NET 3.5 Unleashed ", Author="Stephen Walther"},
    };

        // Title keys are compared with the supplied comparer instead of the default string
        // ordering.
        var titlesSorted = books.OrderBy(b => b.Title, new LengthComparer());
    }

    public static void AsEnumerableExample()
    {
        var northwind = new ConsoleApplication1.NorthwindDataContext();
        var products = northwind.Products.Where(product => product.Category.CategoryName == "Beverages");
        var productsTable = northwind.Products;
        //can be interpreted as
        var productsParameter = Expression.Parameter(typeof(ConsoleApplication1.Product), "product");

        // This is the same filter as the lambda above, built by hand:
        // product.Category.CategoryName == "Beverages" using string's equality operator. Because
        // the table takes an Expression, the provider translates the filter. AsEnumerable switches
        // ElementAt to in-memory LINQ over those results, and ElementAt(0) throws if none match.
        var element = productsTable
          .Where(Expression.Lambda<Func<ConsoleApplication1.Product, bool>>(Expression.Equal(Expression.Property(Expression.Property(productsParameter, typeof(ConsoleApplication1.Product).GetMethod("get_Category")), typeof(ConsoleApplication1.Category).GetMethod("get_CategoryName")), Expression.Constant("Beverages", typeof(string)), false, typeof(string).GetMethod("op_Equality", new Type[]{
          typeof(string),
          typeof(string)}
        )),
        new ParameterExpression[] {
          productsParameter
        }))
          .AsEnumerable ().ElementAt(0);

        Console.WriteLine(element.ProductName);
    }

    public static void DefaultIfEmptyExample()
    {
        var fruits = new string[]{
          "Apple",
          "pear",
          "grapes",
          "orange"
        };


        // No element equals "Banana", so First throws InvalidOperationException.
        var test = (from fruit in fruits where fruit.Equals("Banana") select fruit).First();

        Console.WriteLine(test);
    }

    public static void DefaultIfEmptyExample1()
    {
        var fruits = new string[]{
          "Apple",
          "pear",
          "grapes",
          "orange"
        };

        // On an empty sequence, DefaultIfEmpty supplies the single value "Not Found". First
        // therefore succeeds and prints it.
        var test =
          (from fruit in fruits where fruit.Equals("Banana") select fruit).DefaultIfEmpty("Not Found").First();

        Console.WriteLine(test);
    }
    static void Main(string[] args)
    {
        LeftOuterJoin();
    }
}
