CREATE TABLE Categories (CategoryID INT PRIMARY KEY, CategoryName NVARCHAR(15));
CREATE TABLE Products (ProductID INT PRIMARY KEY, ProductName NVARCHAR(40), CategoryID INT);

INSERT INTO Categories VALUES
(1, 'Beverages'), (2, 'Condiments'), (3, 'Confections'), (4, 'Dairy Products'),
(5, 'Grains/Cereals'), (6, 'Meat/Poultry'), (7, 'Produce'), (8, 'Seafood');

INSERT INTO Products VALUES
(1, 'Chai', 1), (2, 'Chang', 1), (3, 'Aniseed Syrup', 2),
(8, 'Northwoods Cranberry Sauce', 2), (11, 'Queso Cabrales', 4), (16, 'Pavlova', 3);
