/*
 * Drives each ExcelFile operation once against a single workbook, in an order where later steps
 * depend on earlier ones: the file is created with "Sheet1", a "Notes" sheet is added, and
 * "Sheet1" becomes "Sales", so every later call must name "Sales". Each call's bool result is
 * printed, and a false result does not stop the calls after it. The text box step ends by printing
 * the height that fitting wrote back into the props.
 */
using System;
using System.Collections.Generic;
using ExcelFileUtils;

namespace Example
{
    /// <summary>
    /// Builds a small workbook at the path given as the first argument and prints each call's result.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // With no argument the workbook is written as example.xlsx in the current directory.
            string path = args.Length > 0 ? args[0] : "example.xlsx";

            Console.WriteLine("CreateEmptySpreadsheet: " + ExcelFile.CreateEmptySpreadsheet(path, "Sheet1"));
            Console.WriteLine("InsertWorksheet: " + ExcelFile.InsertWorksheet(path, "Notes"));
            Console.WriteLine("RenameSheet: " + ExcelFile.RenameSheet(path, "Sheet1", "Sales"));
            Console.WriteLine("AddRowData (header): " + ExcelFile.AddRowData(path, "Sales", "A", 1, 1, "Region,Quarter,Amount"));
            // Fills A2, A3 and A4 downward, under the header written to row 1.
            Console.WriteLine("AddColumnData: " + ExcelFile.AddColumnData(path, "Sales", "A", 2, "North,South,East"));
            // Each list element becomes its own row starting again at column B, so "Q1,1200" fills
            // B2 and C2, and "Q3,1430" fills B4 and C4.
            Console.WriteLine("AddRowData (rows): " + ExcelFile.AddRowData(path, "Sales", "B", 2, 1,
                new List<string> { "Q1,1200", "Q2,950", "Q3,1430" }));
            Console.WriteLine("InsertText: " + ExcelFile.InsertText(path, "Notes", "A", 1, "Figures in thousands"));
            Console.WriteLine("AdjustColumnWidth: " + ExcelFile.AdjustColumnWidth(path, "Sales", 1, new List<string> { "A", "B", "C" }));
            Console.WriteLine("FreezeRow: " + ExcelFile.FreezeRow(path, "Sales", 2));

            var props = new ExcelFile.ExcelTextBoxProps()
            {
                X = 250, Y = 10, Width = 220,
                FillStyle = ExcelFile.ExcelTextBoxFillStyle.Solid,
                FillColor = new ExcelFile.RgbColorModelHex("FFF2CC"),
                OutlineStyle = ExcelFile.ExcelTextBoxOutlineStyle.Solid,
                OutlineColor = new ExcelFile.RgbColorModelHex("BF9000")
            };
            // Each line gets its own copy of the bold props, so making the second line not bold
            // leaves the title line bold.
            var lines = ExcelFile.StringToExcelTextBoxLines("Sales summary\nAmounts are shown per region and quarter, before tax.",
                new ExcelFile.ExcelTextProps(_bold: true));
            lines[1].TextProps.Bold = false;
            // Passing true asks for the height to be fitted to the text, and that height is
            // written back through the ref props.
            Console.WriteLine("AddTextBox: " + ExcelFile.AddTextBox(path, "Sales", ref props, ref lines, true));
            Console.WriteLine("Text box height: " + props.Height);
        }
    }
}
