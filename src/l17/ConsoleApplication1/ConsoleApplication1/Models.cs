/*
 * Plain in-memory classes for the LINQ examples, plus a comparer that orders strings by length
 * alone.
 */
using System.Collections.Generic;

class Category
{
    public string CategoryName { get; set; }
}

class Product
{
    public string ProductName { get; set; }
    public string CategoryName { get; set; }
}

class Book
{
    public string Title { get; set; }
    public string Author { get; set; }
}

class Car
{
    public string Make { get; set; }
    public string Model { get; set; }
}

class LengthComparer : IComparer<string>
{
    public int Compare(string x, string y)
    {
        // Strings of equal length compare as 0; a null argument throws.
        return x.Length.CompareTo(y.Length);
    }
}
