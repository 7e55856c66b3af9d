/*
 * Tests ExcelFile's static methods against real .xlsx files, then reopens each file read-only with
 * the Open XML SDK to check the parts that were stored. xUnit builds a new instance for every
 * test, so each test gets its own temp folder from the constructor, and Dispose removes it.
 * NewWorkbook gives each test a fresh file. Read opens the file, runs a query and closes it before
 * the next ExcelFile call reopens it. SheetPart, Cells and Drawing find a sheet's parts by its
 * exact name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using ExcelFileUtils;
using Xunit;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Spreadsheet;

namespace ExcelFileUtils.Tests
{
    public class ExcelFileTests : IDisposable
    {
        /// <summary>
        /// The Guid keeps folders from different test instances apart.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ExcelFileTests-" + Guid.NewGuid());

        public ExcelFileTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // A recursive delete removes every workbook the test wrote.
            Directory.Delete(folder, true);
        }

        private string NewWorkbook(string sheetName = "Data")
        {
            string path = Path.Combine(folder, Guid.NewGuid() + ".xlsx");
            // Asserting here means a later failure cannot come from workbook creation.
            Assert.True(ExcelFile.CreateEmptySpreadsheet(path, sheetName));
            return path;
        }

        private static T Read<T>(string path, Func<SpreadsheetDocument, T> read)
        {
            // The file is opened read-only and disposed when read returns, so ExcelFile can open
            // it again afterward.
            using (SpreadsheetDocument document = SpreadsheetDocument.Open(path, false))
                return read(document);
        }

        private static WorksheetPart SheetPart(SpreadsheetDocument document, string sheetName)
        {
            // First throws when no sheet has that name, and it picks the first match when names
            // repeat.
            Sheet sheet = document.WorkbookPart.Workbook.Sheets.Elements<Sheet>().First(s => s.Name == sheetName);
            return (WorksheetPart)document.WorkbookPart.GetPartById(sheet.Id);
        }

        private static string[] SheetNames(string path)
        {
            return Read(path, d => d.WorkbookPart.Workbook.Sheets.Elements<Sheet>().Select(s => s.Name.Value).ToArray());
        }

        /// <summary>The cells of a sheet in file order, as "A1=text" with shared strings resolved and "#" before numbers.</summary>
        private static string[] Cells(string path, string sheetName = "Data")
        {
            return Read(path, d =>
            {
                // Shared strings are looked up by index, so a cell whose value is "3" shows the
                // fourth item's text, and a number cell holding 42 shows as "#42". DataType is
                // read on every cell, so each cell must have one.
                var strings = d.WorkbookPart.SharedStringTablePart?.SharedStringTable.Elements<SharedStringItem>().ToList();
                return SheetPart(d, sheetName).Worksheet.Descendants<Cell>().Select(c =>
                    c.CellReference + "=" + (c.DataType.Value == CellValues.SharedString
                        ? strings[int.Parse(c.CellValue.Text)].InnerText
                        : "#" + c.CellValue.Text)).ToArray();
            });
        }

        private static DW.WorksheetDrawing Drawing(SpreadsheetDocument document, string sheetName = "Data")
        {
            return SheetPart(document, sheetName).DrawingsPart.WorksheetDrawing;
        }

        private static ExcelFile.ExcelTextBoxProps BoxProps(uint width = 300, uint height = 10)
        {
            // Sizes are in pixels at 96 dpi. A height of 10 is what fitting replaces and what the
            // tests check when fitting is off.
            return new ExcelFile.ExcelTextBoxProps() { X = 150, Y = 45, Width = width, Height = height };
        }

        private static uint FittedLinesHeight(string path, List<ExcelFile.ExcelTextBoxLine> lines, uint width = 300)
        {
            var props = BoxProps(width);
            // Every call adds a box to the Data sheet of the same file, with fitting on.
            Assert.True(ExcelFile.AddTextBox(path, "Data", ref props, ref lines, true));
            return props.Height;
        }

        [Fact]
        public void CreateEmptySpreadsheet_WritesOneEmptySheetWithStylesMarginsAndPageSetup()
        {
            string path = NewWorkbook();

            Assert.Equal(new[] { "Data" }, SheetNames(path));
            Read(path, d =>
            {
                var formats = d.WorkbookPart.WorkbookStylesPart.Stylesheet.CellFormats.Elements<CellFormat>().ToList();
                // Format 0 is the default, format 1 adds border 1, and format 2 adds the bold font
                // 1 to border 1.
                Assert.Equal(3, formats.Count);
                Assert.Equal(new uint[] { 0, 0, 1 }, formats.Select(f => f.FontId.Value));
                Assert.Equal(new uint[] { 0, 1, 1 }, formats.Select(f => f.BorderId.Value));
                var fonts = d.WorkbookPart.WorkbookStylesPart.Stylesheet.Fonts.Elements<Font>().ToList();
                Assert.NotNull(fonts[1].Bold);
                Assert.Equal("Calibri", fonts[0].FontName.Val.Value);

                Worksheet sheet = SheetPart(d, "Data").Worksheet;
                Assert.Empty(sheet.GetFirstChild<SheetData>().Elements());
                Assert.Equal(0.25D, sheet.GetFirstChild<PageMargins>().Left.Value);
                Assert.Equal(OrientationValues.Portrait, sheet.GetFirstChild<PageSetup>().Orientation.Value);
                // The sheet has no printer settings part for the page setup to refer to.
                Assert.Null(sheet.GetFirstChild<PageSetup>().Id);
                // The first sheet gets id 1.
                Assert.Equal(1U, d.WorkbookPart.Workbook.Sheets.Elements<Sheet>().Single().SheetId.Value);
                return 0;
            });
        }

        [Fact]
        public void CreateEmptySpreadsheet_BadPathGivesFalse()
        {
            // The "missing" directory does not exist, so creation fails and returns false instead
            // of throwing.
            Assert.False(ExcelFile.CreateEmptySpreadsheet(Path.Combine(folder, "missing", "book.xlsx"), "Data"));
        }

        [Fact]
        public void InsertWorksheet_AppendsSheetsWithTheNextFreeId()
        {
            string path = NewWorkbook();

            Assert.True(ExcelFile.InsertWorksheet(path, "Second"));
            Assert.True(ExcelFile.InsertWorksheet(path, "Third"));

            Assert.Equal(new[] { "Data", "Second", "Third" }, SheetNames(path));
            // Ids follow the order the sheets were added in.
            Assert.Equal(new uint[] { 1, 2, 3 }, Read(path, d => d.WorkbookPart.Workbook.Sheets.Elements<Sheet>().Select(s => s.SheetId.Value).ToArray()));
            // Writing to the new sheet shows that its worksheet part can be reached through its
            // relationship id.
            Assert.True(ExcelFile.InsertText(path, "Third", "A", 1, "x"));
            Assert.Equal(new[] { "A1=x" }, Cells(path, "Third"));
        }

        [Fact]
        public void RenameSheet_RenamesOnlyTheFirstMatchAndLeavesUnknownNamesAlone()
        {
            string path = NewWorkbook("Same");
            // A duplicate name is accepted, so the rename below has two sheets to choose from.
            Assert.True(ExcelFile.InsertWorksheet(path, "Same"));

            Assert.True(ExcelFile.RenameSheet(path, "Same", "Renamed"));
            Assert.Equal(new[] { "Renamed", "Same" }, SheetNames(path));

            // An unknown source name still returns true and changes nothing.
            Assert.True(ExcelFile.RenameSheet(path, "Nothing", "Other"));
            Assert.Equal(new[] { "Renamed", "Same" }, SheetNames(path));
        }

        [Fact]
        public void InsertText_WritesSharedStringsInCellOrderAndReusesEntries()
        {
            string path = NewWorkbook();

            // Cells are written out of order on purpose. The file keeps them sorted by row and
            // then by column number, so AA1 follows C1.
            Assert.True(ExcelFile.InsertText(path, "Data", "AA", 1, "wide"));
            Assert.True(ExcelFile.InsertText(path, "Data", "C", 1, "same"));
            Assert.True(ExcelFile.InsertText(path, "Data", "A", 1, "first"));
            // A null or empty sheet name falls back to the first sheet, "Data", which is why Cells
            // reads these writes from it.
            Assert.True(ExcelFile.InsertText(path, null, "B", 1, "same"));
            Assert.True(ExcelFile.InsertText(path, "", "B", 5, "fifth row"));
            Assert.True(ExcelFile.InsertText(path, "", "B", 2, "second row"));

            Assert.Equal(new[] { "A1=first", "B1=same", "C1=same", "AA1=wide", "B2=second row", "B5=fifth row" }, Cells(path));
            // There are six writes but only five strings, because "same" is stored once and used
            // by both B1 and C1.
            Assert.Equal(5, Read(path, d => d.WorkbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().Count()));
        }

        [Fact]
        public void CellMethods_UnknownSheetNameGivesFalse()
        {
            string path = NewWorkbook();

            Assert.False(ExcelFile.InsertText(path, "Nope", "A", 1, "x"));
            Assert.False(ExcelFile.AddColumnData(path, "Nope", "A", 1, "x"));
            Assert.False(ExcelFile.AddRowData(path, "Nope", "A", 1, 1, "x"));
            Assert.False(ExcelFile.AddRowData(path, "Nope", "A", 1, 1, new List<string> { "x" }));
            Assert.False(ExcelFile.AdjustColumnWidth(path, "Nope", 1, new List<string> { "A" }));
            // A workbook path that does not exist also gives false.
            Assert.False(ExcelFile.InsertText(Path.Combine(folder, "none.xlsx"), "Data", "A", 1, "x"));
            // None of the failed calls wrote a cell.
            Assert.Empty(Cells(path));
        }

        [Fact]
        public void AddColumnData_WritesDownwardsWithWholeInt32AsNumbers()
        {
            string path = NewWorkbook();

            // Only values that parse as Int32 become numbers. "4.5" and 2147483648, which is one
            // past Int32.MaxValue, stay text.
            Assert.True(ExcelFile.AddColumnData(path, "Data", "B", 2, "a,42,4.5,-7,2147483648,3"));

            Assert.Equal(new[] { "B2=a", "B3=#42", "B4=4.5", "B5=#-7", "B6=2147483648", "B7=#3" }, Cells(path));
        }

        [Fact]
        public void AddRowData_StepsByOffsetAndRollsOverZToAA()
        {
            string path = NewWorkbook();

            // An offset of 0 steps one column, the same as 1, so Y, Z and AA are filled. An offset
            // of 2 skips a column (A, C, E), and AZ rolls over to BA.
            Assert.True(ExcelFile.AddRowData(path, "Data", "Y", 1, 0, "a,b,7"));
            Assert.True(ExcelFile.AddRowData(path, "Data", "A", 2, 2, "x,y,z"));
            Assert.True(ExcelFile.AddRowData(path, "Data", "AZ", 3, 1, "p,q"));

            Assert.Equal(new[] { "Y1=a", "Z1=b", "AA1=#7", "A2=x", "C2=y", "E2=z", "AZ3=p", "BA3=q" }, Cells(path));
        }

        [Fact]
        public void AddRowData_ListWritesOneRowPerElementFromTheStartColumn()
        {
            string path = NewWorkbook();

            // The second element starts a new row, 4, back at column B.
            Assert.True(ExcelFile.AddRowData(path, "Data", "B", 3, 1, new List<string> { "h1,h2", "1,2,3" }));

            Assert.Equal(new[] { "B3=h1", "C3=h2", "B4=#1", "C4=#2", "D4=#3" }, Cells(path));
        }

        [Fact]
        public void AdjustColumnWidth_MeasuresTheShownTextWithTheMeasuredDigitWidth()
        {
            string path = NewWorkbook();
            Assert.True(ExcelFile.InsertText(path, "Data", "B", 1, "0000000000"));
            Assert.True(ExcelFile.AddRowData(path, "Data", "C", 1, 1, "00000"));

            // Widths are measured from row 1 only. D has no cell there, so no Column entry is
            // written for it, and each column gets its own entry with Min equal to Max.
            Assert.True(ExcelFile.AdjustColumnWidth(path, "Data", 1, new List<string> { "B", "C", "D" }));

            var columns = Read(path, d => SheetPart(d, "Data").Worksheet.GetFirstChild<Columns>().Elements<Column>().ToList());
            Assert.Equal(new uint[] { 2, 3 }, columns.Select(c => c.Min.Value));
            Assert.Equal(new uint[] { 2, 3 }, columns.Select(c => c.Max.Value));
            Assert.All(columns, c => Assert.True(c.CustomWidth.Value && c.BestFit.Value));
            // Carlito 11 pt under libgdiplus: ten digits measure 71 px, so (71 + 2 * 5) / 7; the number cell "0"
            // measures 8 px and gives (8 + 10) / 7.
            Assert.Equal(81.0 / 7, columns[0].Width.Value, 3);
            Assert.Equal(18.0 / 7, columns[1].Width.Value, 3);

            // A second call updates the entries it has and keeps new ones in column order.
            Assert.True(ExcelFile.InsertText(path, "Data", "A", 1, "0000000000"));
            // Column A is added ahead of the others, and C's entry is replaced, not duplicated.
            Assert.True(ExcelFile.AdjustColumnWidth(path, "Data", 1, new List<string> { "C", "A" }));

            columns = Read(path, d => SheetPart(d, "Data").Worksheet.GetFirstChild<Columns>().Elements<Column>().ToList());
            Assert.Equal(new uint[] { 1, 2, 3 }, columns.Select(c => c.Min.Value));
            Assert.Equal(new uint[] { 1, 2, 3 }, columns.Select(c => c.Max.Value));
            Assert.Equal(18.0 / 7, columns[2].Width.Value, 3);
        }

        [Fact]
        public void AdjustColumnWidth_MissingRowWritesNoColumns()
        {
            string path = NewWorkbook();

            // Row 5 does not exist, so the call succeeds but no Columns element is created.
            Assert.True(ExcelFile.AdjustColumnWidth(path, "Data", 5, new List<string> { "A" }));

            Assert.Null(Read(path, d => SheetPart(d, "Data").Worksheet.GetFirstChild<Columns>()));
        }

        [Fact]
        public void FreezeRow_FreezesTheRowsAboveAndIgnoresUnknownSheets()
        {
            string path = NewWorkbook();

            // Freezing at row 3 splits off the two rows above it, and the pane and the selection
            // both start at A3.
            Assert.True(ExcelFile.FreezeRow(path, "Data", 3));
            // Unlike the cell methods, an unknown sheet gives true here, and nothing is written.
            Assert.True(ExcelFile.FreezeRow(path, "Nope", 2));

            Read(path, d =>
            {
                SheetView view = SheetPart(d, "Data").Worksheet.SheetViews.Elements<SheetView>().Single();
                Assert.Equal(2D, view.Pane.VerticalSplit.Value);
                Assert.Equal("A3", view.Pane.TopLeftCell.Value);
                Assert.Equal(PaneStateValues.Frozen, view.Pane.State.Value);
                Assert.Equal("A3", view.Elements<Selection>().Single().ActiveCell.Value);
                return 0;
            });
        }

        [Fact]
        public void StringToExcelTextBoxLines_SplitsTrimsAndCopiesTheProps()
        {
            var props = new ExcelFile.ExcelTextProps("Carlito", 14, _bold: true);

            // Splitting handles both \r\n and \n, trims the spaces, and keeps the empty middle
            // line as an empty string.
            var lines = ExcelFile.StringToExcelTextBoxLines(" one \r\n\ntwo", props, ExcelFile.TextAlignmentTypeValues.Center);
            // The lines hold copies of the props, so this change after the call does not reach
            // them.
            props.FontSize = 8;

            Assert.Equal(new[] { "one", "", "two" }, lines.Select(l => l.Text));
            Assert.All(lines, l => Assert.Equal(14, l.TextProps.FontSize));
            Assert.All(lines, l => Assert.True(l.TextProps.Bold));
            Assert.All(lines, l => Assert.Equal(ExcelFile.TextAlignmentTypeValues.Center, l.Alignment));
            // The defaults are left alignment and the Calibri typeface, and null text gives an
            // empty list.
            Assert.Equal(ExcelFile.TextAlignmentTypeValues.Left, ExcelFile.StringToExcelTextBoxLines("a", props).Single().Alignment);
            Assert.Equal("Calibri", ExcelFile.StringToExcelTextBoxLines("a").Single().TextProps.Typeface);
            Assert.Empty(ExcelFile.StringToExcelTextBoxLines(null));
        }

        [Fact]
        public void StringToExcelTextBoxParagraphs_GivesOneDefaultRunPerPiece()
        {
            var paragraphs = ExcelFile.StringToExcelTextBoxParagraphs("first \nsecond");

            Assert.Equal(new[] { "first", "second" }, paragraphs.Select(p => p.TextRuns.Single().Text));
            // Each piece becomes one paragraph holding a single run with the default 11 pt props.
            Assert.All(paragraphs, p => Assert.Equal(11, p.TextRuns.Single().TextProps.FontSize));
            Assert.Empty(ExcelFile.StringToExcelTextBoxParagraphs(null));
        }

        [Fact]
        public void AddTextBox_Lines_WritesAnchoredBoxWithFillOutlineAndFonts()
        {
            string path = NewWorkbook();
            var props = BoxProps();
            props.FillStyle = ExcelFile.ExcelTextBoxFillStyle.Solid;
            props.FillColor = new ExcelFile.RgbColorModelHex("FFFF00");
            props.OutlineStyle = ExcelFile.ExcelTextBoxOutlineStyle.Solid;
            props.OutlineColor = new ExcelFile.RgbColorModelHex("0000FF");
            var lines = ExcelFile.StringToExcelTextBoxLines("Title\nBody", new ExcelFile.ExcelTextProps(_bold: true, _italic: true));
            // This replaces the second line's props entirely, so Body is not italic.
            lines[1].TextProps = new ExcelFile.ExcelTextProps("Carlito", 9, new ExcelFile.RgbColorModelHex("FF0000"));

            Assert.True(ExcelFile.AddTextBox(path, "Data", ref props, ref lines, false));
            // A second call on the same sheet leaves a single Drawing and a single anchor, and
            // with fitting off the height stays 10.
            Assert.True(ExcelFile.AddTextBox(path, "Data", ref props, ref lines, false));

            Assert.Equal(10U, props.Height);
            Read(path, d =>
            {
                Assert.Single(SheetPart(d, "Data").Worksheet.Elements<Drawing>());
                var anchor = Drawing(d).Elements<DW.OneCellAnchor>().Single();
                // X=150 lands in column 2 with 22 px left over, 22 × 9525 = 209550 EMU, which
                // points to 64 px columns. Y=45 lands in row 2 with 5 px left over, 47625 EMU,
                // which points to 20 px rows.
                Assert.Equal("2", anchor.FromMarker.ColumnId.Text);
                Assert.Equal("209550", anchor.FromMarker.ColumnOffset.Text);
                Assert.Equal("2", anchor.FromMarker.RowId.Text);
                Assert.Equal("47625", anchor.FromMarker.RowOffset.Text);
                // 300 × 9525 = 2857500 and 10 × 9525 = 95250. 9525 EMU is one pixel at 96 dpi
                // (914400 / 96).
                Assert.Equal(2857500L, anchor.Extent.Cx.Value);
                Assert.Equal(95250L, anchor.Extent.Cy.Value);

                var shapeProps = anchor.Descendants<DW.ShapeProperties>().Single();
                Assert.Equal("FFFF00", shapeProps.GetFirstChild<A.SolidFill>().RgbColorModelHex.Val.Value);
                // The outline is one pixel wide.
                Assert.Equal(9525, shapeProps.GetFirstChild<A.Outline>().Width.Value);
                Assert.Equal("0000FF", shapeProps.GetFirstChild<A.Outline>().Descendants<A.RgbColorModelHex>().Single().Val.Value);

                var runs = anchor.Descendants<A.Run>().ToList();
                Assert.Equal(new[] { "Title", "Body" }, runs.Select(r => r.Text.Text));
                // Font sizes are stored in hundredths of a point, so 11 pt becomes 1100.
                Assert.Equal(new[] { 1100, 900 }, runs.Select(r => r.RunProperties.FontSize.Value));
                Assert.True(runs[0].RunProperties.Bold.Value);
                Assert.True(runs[0].RunProperties.Italic.Value);
                Assert.False(runs[1].RunProperties.Italic.Value);
                Assert.Equal("Carlito", runs[1].RunProperties.GetFirstChild<A.LatinFont>().Typeface.Value);
                Assert.Equal("FF0000", runs[1].RunProperties.GetFirstChild<A.SolidFill>().RgbColorModelHex.Val.Value);
                return 0;
            });
        }

        [Fact]
        public void AddTextBox_NeedsAnExactSheetName()
        {
            string path = NewWorkbook();
            var props = BoxProps();
            var lines = ExcelFile.StringToExcelTextBoxLines("text");
            var paragraphs = ExcelFile.StringToExcelTextBoxParagraphs("text");

            // Here a null name gives false, unlike InsertText where null picks the first sheet.
            Assert.False(ExcelFile.AddTextBox(path, null, ref props, ref lines, false));
            // "data" does not match "Data", so name matching is case-sensitive.
            Assert.False(ExcelFile.AddTextBox(path, "data", ref props, ref paragraphs, false));
            // A failed call leaves no DrawingsPart behind.
            Assert.Empty(Read(path, d => SheetPart(d, "Data").GetPartsOfType<DrawingsPart>().ToList()));
        }

        [Fact]
        public void AddTextBox_Lines_FitHeightGrowsWithWrappedLines()
        {
            string path = NewWorkbook();
            string text = "A sentence long enough to wrap over several lines, with a well-known hyphen";

            uint one = FittedLinesHeight(path, ExcelFile.StringToExcelTextBoxLines("Short"));
            uint wide = FittedLinesHeight(path, ExcelFile.StringToExcelTextBoxLines(text), 600);
            // The three boxes share one sheet, and only the last one, narrow, remains, so the
            // single Extent belongs to it.
            uint narrow = FittedLinesHeight(path, ExcelFile.StringToExcelTextBoxLines(text), 120);

            // One unwrapped 11 pt line fits in 15 to 30 px.
            Assert.InRange(one, 15U, 30U);
            // Wrapping at 120 px adds more than 30 px over the 600 px layout.
            Assert.True(narrow > wide + 30, narrow + " vs " + wide);
            long cy = Read(path, d => Drawing(d).Descendants<DW.Extent>().Single().Cy.Value);
            // The pixel height becomes EMUs rounded up. For example, 20 px gives 20 / 96 × 914400
            // = 190500.
            Assert.Equal((long)Math.Ceiling(narrow / 96F * 914400F), cy);
        }

        [Fact]
        public void AddTextBox_Paragraphs_WritesEachRunAndAnEmptyParagraphAfterEach()
        {
            string path = NewWorkbook();
            var props = BoxProps();
            var paragraphs = ExcelFile.StringToExcelTextBoxParagraphs("One\nTwo");
            // The first paragraph now holds two runs, and only the added run is italic.
            paragraphs[0].TextRuns.Add(new ExcelFile.ExcelTextBoxRun() { Text = "One b", TextProps = new ExcelFile.ExcelTextProps(_italic: true) });

            Assert.True(ExcelFile.AddTextBox(path, "Data", ref props, ref paragraphs, false));

            Read(path, d =>
            {
                var anchor = Drawing(d).Elements<DW.OneCellAnchor>().Single();
                Assert.Equal("209550", anchor.FromMarker.ColumnOffset.Text);
                var texts = anchor.Descendants<A.Paragraph>().Select(p => p.Descendants<A.Text>().SingleOrDefault()?.Text);
                // An empty paragraph without text follows each written paragraph, which shows up
                // as null.
                Assert.Equal(new[] { "One", "One b", null, "Two", null }, texts);
                var runs = anchor.Descendants<A.Run>().ToList();
                Assert.Equal(new[] { false, true, false }, runs.Select(r => r.RunProperties.Italic.Value));
                return 0;
            });
        }

        [Fact]
        public void AddTextBox_Paragraphs_FitHeightMeasuresRunsAndBlankParagraphs()
        {
            string path = NewWorkbook();
            var props = BoxProps(200, 10);
            var paragraphs = ExcelFile.StringToExcelTextBoxParagraphs("Para one\nPara two is a bit longer");

            Assert.True(ExcelFile.AddTextBox(path, "Data", ref props, ref paragraphs, true));

            // The same text written as lines with a blank line after each paragraph fits to the
            // same height, which matches the empty paragraph added after each one.
            uint asLines = FittedLinesHeight(NewWorkbook(), ExcelFile.StringToExcelTextBoxLines("Para one\n\nPara two is a bit longer\n"), 200);
            Assert.NotEqual(10U, props.Height);
            Assert.Equal(asLines, props.Height);
            long cy = Read(path, d => Drawing(d).Descendants<DW.Extent>().Single().Cy.Value);
            // Cy is the fitted height converted from pixels at 96 dpi to EMUs.
            Assert.Equal((long)(props.Height / 96F * 914400F), cy);
        }
    }
}
