/*
 * Runs the console program's LINQ demo methods and checks what they print, throw or return.
 * Console output is captured in a StringWriter and split into lines for comparison. xUnit creates
 * a new instance of this class for each test, so the constructor redirects output again and Lines
 * sees only that test's text. The last test copies a connection string from the test assembly's
 * .config file into the application settings before querying the database.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ConsoleApplication1.Properties;
using Xunit;

public class ProgramTests
{
    private readonly StringWriter output = new StringWriter();

    public ProgramTests()
    {
        Console.SetOut(output);
    }

    private string[] Lines()
    {
        // Splits on Environment.NewLine, the terminator that Console.WriteLine writes, and drops
        // empty entries, so blank printed lines are not compared.
        return output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
    }

    [Fact]
    public void LeftOuterJoinShowsNoForACategoryWithoutProducts()
    {
        Program.LeftOuterJoin();

        // Grains/Cereals has no matching product, so the left outer join prints "No" in place of a
        // product name.
        Assert.Equal(new[]
        {
            "Category :Beverages, Product = Chai",
            "Category :Condiments, Product = Northwoods Cranberry Sauce",
            "Category :Dairy Products, Product = Butter",
            "Category :Grains/Cereals, Product = No"
        }, Lines());
    }

    [Fact]
    public void DeferredQuerySeesTheChangeAndToArrayDoesNot()
    {
        Program.DifferedAndImmediateExecution();

        Assert.Equal(new[]
        {
            "Orignal array with items less than 4", "1 < 4", "2 < 4", "3 < 4",
            "Results based on differed execution after change number[2] = 7", "1 < 4", "2 < 4",
            "Results based on immediate execution after change number[2] = 7", "1 < 4", "2 < 4", "3 < 4"
        }, Lines());
    }

    [Fact]
    public void OfTypeSkipsTheCarAndFiltersByAuthor()
    {
        Program.OfTypeExtesionMethod();

        Assert.Equal(new[]
        {
            "Book ASP.NET 2.0 Unleashed by Stephen Walther",
            "Book ASP.NET 3.5 Unleashed  by Stephen Walther"
        }, Lines());
    }

    [Fact]
    public void ReturnProjectionsReturnsTheTitles()
    {
        var titles = Program.ReturnProjections();

        // Each item is compared through the anonymous type's ToString, which has the form "{ Title
        // = ... }"; the double space belongs to the second title.
        Assert.Equal(new[] { "{ Title = ASP.NET 2.0 Unleashed }", "{ Title = ASP.NET 3.5 Unleashed  }" },
            titles.Cast<object>().Select(title => title.ToString()));
    }

    [Fact]
    public void DataSetExampleCopiesMatchingRowsAndThrowsWhenNoneMatch()
    {
        var books = new DataTable();
        books.Columns.Add("Title");
        books.Columns.Add("Author");
        books.Rows.Add("Pro ASP.NET 3.5 in C# 2008, Second Edition", "MacDonald and Mario Szpuszta");

        // With only this non-matching row the call must throw; after the row below is added, it
        // must finish without throwing.
        Assert.Throws<InvalidOperationException>(() => Program.DataSetExample(books));

        books.Rows.Add("ASP.NET 3.5 Unleashed", "Stephen Walther");
        Program.DataSetExample(books);
    }

    [Fact]
    public void CastOperatorThrowsOnTheString()
    {
        Assert.Throws<InvalidCastException>(() => Program.CastOperator());

        // Lines printed before the cast fails stay in the writer, so the two numbers are still
        // seen after the exception.
        Assert.Equal(new[] { "1", "2" }, Lines());
    }

    [Fact]
    public void DelayedExceptionsThrowsWhenTheShortWordIsReached()
    {
        Assert.Throws<ArgumentOutOfRangeException>(() => Program.DelayedExceptions());

        // Only the word printed before the exception is reached appears.
        Assert.Equal(new[] { "Resha" }, Lines());
    }

    [Fact]
    public void AnonymousTypesDifferByReferenceAndEqualByValue()
    {
        Program.AnonymousTypeSemantics();

        Assert.Equal(new[]
        {
            "Checking if book1 == book2", "Not same object",
            "Checking if book1.Equals(book2)", "Same object"
        }, Lines());
    }

    [Fact]
    public void SelectManyPrintsEveryLetter()
    {
        Program.SelectManyOperator();

        // Expects each of the 11 characters of "thisisatest" on its own line, "t" through "t".
        Assert.Equal("thisisatest".Select(letter => letter.ToString()), Lines());
    }

    [Fact]
    public void FirstThrowsOnNoMatchAndDefaultIfEmptyGivesNotFound()
    {
        Assert.Throws<InvalidOperationException>(() => Program.DefaultIfEmptyExample());

        Program.DefaultIfEmptyExample1();

        // The throwing call above printed nothing, so only the fallback text is present.
        Assert.Equal(new[] { "Not Found" }, Lines());
    }

    [Fact]
    public void LengthComparerOrdersShorterStringsFirst()
    {
        var titles = new[] { "ASP.NET 2.0 Unleashed", "ASP", "Pro ASP.NET" };

        // Lengths 21, 3 and 11 sort as 3, 11 and 21.
        Assert.Equal(new[] { "ASP", "Pro ASP.NET", "ASP.NET 2.0 Unleashed" }, titles.OrderBy(title => title, new LengthComparer()));
    }

    [Fact]
    public void AsEnumerableExamplePrintsTheFirstBeverage()
    {
        // The config file sits beside the assembly as its path plus ".config"; Single throws
        // unless it has exactly one value element.
        var config = XDocument.Load(typeof(ProgramTests).Assembly.Location + ".config");
        // NorthwindDataContext's constructor reads this setting, so any context created afterwards
        // connects with this value.
        Settings.Default["NORTHWNDConnectionString"] = config.Descendants("value").Single().Value;

        Program.AsEnumerableExample();

        Assert.Equal(new[] { "Chai" }, Lines());
    }
}
