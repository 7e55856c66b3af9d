/*
 * Builds and edits .xlsx workbooks by path through the Open XML SDK. It can create a workbook with
 * a fixed stylesheet and one sheet, add and rename sheets, and write text or comma-separated
 * values into cells through the shared string table. It can also size columns to their text,
 * freeze rows and place one text box drawing. A static constructor measures digit widths with GDI
 * once, and the static fields it sets drive column widths and text box anchors. Each file-editing
 * method opens the document, finds its sheet, edits it and returns false instead of throwing.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Spreadsheet;
using Font = DocumentFormat.OpenXml.Spreadsheet.Font;
using Color = DocumentFormat.OpenXml.Spreadsheet.Color;

namespace ExcelFileUtils
{
    /// <summary>
    /// All state is static and is set once by the static constructor, before the first access to a
    /// static member. A failure inside that constructor surfaces as a TypeInitializationException
    /// on that first access. Text measuring goes through System.Drawing and Gdi32 P/Invoke calls.
    /// </summary>
    public static class ExcelFile
    {
        /// <summary>
        /// Width in pixels assumed for every column when a text box X position is turned into a
        /// column index and offset. The static constructor sets it to (max_char_width + 1) * 8, for
        /// example 64 when the widest digit is 7 pixels.
        /// </summary>
        private static int ColumnWidthPixels; 
        /// <summary>
        /// Column width in characters implied by ColumnWidthPixels once cell_padding is removed and
        /// the rest is divided by max_char_width. With a 7-pixel digit and 5 pixels of padding that
        /// is (64 - 5) / 7, about 8.43.
        /// </summary>
        private static float ColumnWidthChars;

        /// <summary>
        /// Holds a hex RGB string such as 000000, which the drawing writers copy into DrawingML
        /// color elements. Instances are shared by reference: the default constructors and the
        /// ExcelTextProps copy constructor hand the same object to several properties. Changing Val
        /// through one property therefore changes every property that holds that object.
        /// </summary>
        public class RgbColorModelHex
        {
            public RgbColorModelHex(string val) { Val = val; }
            public string Val { get; set; }
        }

        /// <summary>
        /// Font settings for one text box line or run. CalculateTextBoxHeight turns Typeface,
        /// FontSize, Bold, Italic, Underline and Strike into a GDI+ font for measuring wrapped
        /// text. The drawing writers turn the same fields into DrawingML run properties, so the
        /// measured and written text use the same settings.
        /// </summary>
        public class ExcelTextProps
        {
            /// <summary>
            /// A call with no arguments binds here rather than to the optional-parameter
            /// constructor, because C# prefers the candidate that omits no optional parameters.
            /// UnderlineColor receives the same object as FontColor.
            /// </summary>
            public ExcelTextProps()
            {
                Typeface = "Calibri";
                FontSize = 11;
                FontColor = new RgbColorModelHex("000000");
                Bold = false;
                Italic = false;
                Strike = ExcelFile.TextStrikeValues.NoStrike;
                Underline = ExcelFile.TextUnderlineValues.None;
                UnderlineColor = FontColor;
            }
            /// <summary>
            /// Every argument is optional. A null font color becomes a new black color. A null
            /// underline color reuses the font color object, so recoloring one also recolors the
            /// other.
            /// </summary>
            public ExcelTextProps(string _typeface = "Calibri", int _fontsize = 11, ExcelFile.RgbColorModelHex _fontcolor = null,
                                  bool _bold = false, bool _italic = false, ExcelFile.TextStrikeValues _strike = ExcelFile.TextStrikeValues.NoStrike,
                                  ExcelFile.TextUnderlineValues _underline = ExcelFile.TextUnderlineValues.None, ExcelFile.RgbColorModelHex _underlinecolor = null)
            {
                Typeface = _typeface;
                FontSize = _fontsize;
                FontColor = _fontcolor == null ? new RgbColorModelHex("000000") : _fontcolor;
                Bold = _bold;
                Italic = _italic;
                Strike = _strike;
                Underline = _underline;
                UnderlineColor = _underlinecolor == null ? FontColor : _underlinecolor;
            }
            /// <summary>
            /// Shallow copy: value fields are copied, but FontColor and UnderlineColor still point
            /// at the source's color objects. ExcelTextBoxLine uses this constructor, so a line
            /// keeps its own font, size and style flags but shares its colors with the props it was
            /// built from.
            /// </summary>
            public ExcelTextProps(ExcelFile.ExcelTextProps textProps)
            {
                Typeface = textProps.Typeface;
                FontSize = textProps.FontSize;
                FontColor = textProps.FontColor;
                Bold = textProps.Bold;
                Italic = textProps.Italic;
                Strike = textProps.Strike;
                Underline = textProps.Underline;
                UnderlineColor = textProps.UnderlineColor;
            }
            public string Typeface { get; set; }
            public int FontSize { get; set; }
            public RgbColorModelHex FontColor { get; set; }
            public bool Bold { get; set; }
            public bool Italic { get; set; }
            public ExcelFile.TextStrikeValues Strike { get; set; }
            public ExcelFile.TextUnderlineValues Underline { get; set; }
            public RgbColorModelHex UnderlineColor { get; set; }
        }
        
        /// <summary>
        /// Both drawing writers cast this enum by number to the DrawingML alignment enum. The
        /// position of each member therefore decides which alignment it becomes, and reordering or
        /// inserting members changes the output.
        /// </summary>
        public enum TextAlignmentTypeValues
        {
            Left,
            Center,
            Right,
            Justified,
            JustifiedLow,
            Distributed,
            ThaiDistributed
        }

        /// <summary>
        /// Cast by number to the DrawingML strike enum when runs are written. Any value other than
        /// NoStrike also adds Strikeout to the GDI+ style used for measuring.
        /// </summary>
        public enum TextStrikeValues
        {
            NoStrike,
            SingleStrike,
            DoubleStrike
        }

        /// <summary>
        /// Cast by number to the DrawingML underline enum, so member order matters. None sits first
        /// with value 0. The line writer adds an underline fill only when the cast value is above
        /// 0, and any value other than None adds Underline to the measuring style.
        /// </summary>
        public enum TextUnderlineValues
        {
            None,
            Words,
            Single,
            Double,
            Heavy,
            Dotted,
            HeavyDotted,
            Dash,
            DashHeavy,
            DashLong,
            DashLongHeavy,
            DotDash,
            DotDashHeavy,
            DotDotDash,
            DotDotDashHeavy,
            Wavy,
            WavyHeavy,
            WavyDouble
        }

        /// <summary>
        /// Only None versus any other value is tested; any other value writes a solid fill in
        /// FillColor.
        /// </summary>
        public enum ExcelTextBoxFillStyle
        {
            None,
            Solid
        }

        /// <summary>
        /// Only None versus any other value is tested; any other value writes an outline in
        /// OutlineColor, OutlineWidthPts and OutlineLineStyle.
        /// </summary>
        public enum ExcelTextBoxOutlineStyle
        {
            None,
            Solid
        }

        /// <summary>
        /// Cast by number to the DrawingML compound line enum for the outline, so member order
        /// decides the mapping.
        /// </summary>
        public enum CompoundLineValues
        {
            Single,
            Double,
            ThickThin,
            ThinThick,
            Triple
        }

        /// <summary>
        /// Geometry and look of the text box. X, Y, Width and Height are screen pixels, turned into
        /// EMU at 96 pixels per inch, and X and Y also pick the anchor cell. When AddTextBox fits
        /// the height, Height is overwritten with the computed value, and the caller sees it
        /// through its props object.
        /// </summary>
        public class ExcelTextBoxProps
        {
            /// <summary>
            /// X, Y, Width and Height start at 0. The defaults give no fill, no outline and a 0.75
            /// pt single line. OutlineColor gets the very FillColor object, so editing
            /// FillColor.Val also recolors the outline until OutlineColor is replaced.
            /// </summary>
            public ExcelTextBoxProps()
            {
                FillStyle = ExcelFile.ExcelTextBoxFillStyle.None;
                OutlineStyle = ExcelFile.ExcelTextBoxOutlineStyle.None;
                OutlineWidthPts = 0.75f;
                OutlineLineStyle = ExcelFile.CompoundLineValues.Single;
                FillColor = new RgbColorModelHex("FFFFFF");
                OutlineColor = FillColor;
            }

            public uint X { get; set; }
            public uint Y { get; set; }
            public uint Width { get; set; }
            public uint Height { get; set; }
            public ExcelFile.ExcelTextBoxFillStyle FillStyle { get; set; }
            public ExcelFile.ExcelTextBoxOutlineStyle OutlineStyle { get; set; }
            public RgbColorModelHex FillColor { get; set; }
            public RgbColorModelHex OutlineColor { get; set; }
            public float OutlineWidthPts { get; set; }
            public ExcelFile.CompoundLineValues OutlineLineStyle { get; set; }
        }

        /// <summary>
        /// One line of text box text with its own props and alignment. Each line becomes one
        /// DrawingML paragraph holding a single run, and one unit of input for height fitting.
        /// </summary>
        public class ExcelTextBoxLine
        {
            /// <summary>
            /// Text starts null. CalculateTextBoxHeight trims Text, so a null Text makes height
            /// fitting throw and AddTextBox return false.
            /// </summary>
            public ExcelTextBoxLine()
            {
                TextProps = new ExcelTextProps();
                Alignment = ExcelFile.TextAlignmentTypeValues.Left;
                Text = null;
            }
            /// <summary>
            /// The props are copied, so later edits to the caller's font, size or style flags do
            /// not reach this line; colors are still shared.
            /// </summary>
            public ExcelTextBoxLine(ExcelFile.ExcelTextProps textProps, ExcelFile.TextAlignmentTypeValues alignment)
            {
                TextProps = new ExcelFile.ExcelTextProps(textProps);
                Alignment = alignment;
                Text = null;
            }

            public ExcelFile.ExcelTextProps TextProps { get; set; }
            public ExcelFile.TextAlignmentTypeValues Alignment { get; set; }
            public string Text { get; set; }
        }

        /// <summary>
        /// One run of a paragraph. The paragraph drawing writer and the paragraph height
        /// calculation both turn every run into its own paragraph, using the run's own alignment
        /// and props.
        /// </summary>
        public class ExcelTextBoxRun
        {
            public ExcelTextBoxRun()
            {
                TextProps = new ExcelTextProps();
                Alignment = ExcelFile.TextAlignmentTypeValues.Left;
            }
            public ExcelFile.ExcelTextProps TextProps { get; set; }
            public ExcelFile.TextAlignmentTypeValues Alignment { get; set; }
            public string Text { get; set; }
        }

        /// <summary>
        /// Ordered runs that the paragraph writer emits as consecutive DrawingML paragraphs,
        /// followed by one empty paragraph.
        /// </summary>
        public class ExcelTextBoxParagraph
        {
            public ExcelTextBoxParagraph()
            {
                TextRuns = new List<ExcelTextBoxRun>();
                Alignment = ExcelFile.TextAlignmentTypeValues.Left;
            }
            public List<ExcelFile.ExcelTextBoxRun> TextRuns;
            public ExcelFile.TextAlignmentTypeValues Alignment { get; set; }
        }

        /// <summary>
        /// The normal font is used for the digit measurement in the static constructor, the two
        /// stylesheet fonts and column-width measurement. Changing it changes all three together.
        /// </summary>
        private static string NormalFontName = "Calibri";
        private static float NormalFontSize = 11.0F;
        /// <summary>
        /// Widest single-digit advance in pixels, found by the static constructor. It is the
        /// divisor for every column width AdjustColumnWidth writes.
        /// </summary>
        private static int max_char_width = 0;
        /// <summary>
        /// Pixel padding for one side of a cell, derived from max_char_width by the static
        /// constructor. AdjustColumnWidth adds it twice to each measured text width.
        /// </summary>
        private static int cell_padding = 0;

        /// <summary>
        /// Measures each digit 0-9 in the normal font through a GDI device context and keeps the
        /// widest advance in max_char_width. From that it derives ColumnWidthPixels, cell_padding
        /// and ColumnWidthChars. It runs once, before the first access to a static member of
        /// ExcelFile.
        /// </summary>
        static ExcelFile()
        {
            Console.WriteLine("Constructor");

            char[] checkDigits = new char[10] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

            // One font serves all ten digits. A new bitmap and Graphics for each digit give each
            // measurement its own device context.
            using (System.Drawing.Font font = new System.Drawing.Font(NormalFontName, NormalFontSize, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point))
            {
                foreach (var c in checkDigits)
                {
                    using (System.Drawing.Bitmap bm = new System.Drawing.Bitmap(200, 200, PixelFormat.Format24bppRgb))
                    {
                        using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(bm))
                        {
                            // GDI text extents need a device context with the font selected.
                            // SelectObject returns the previously selected object, and that object
                            // is put back before the context is released.
                            IntPtr hDC = gr.GetHdc();
                            IntPtr hFont = Win32.SelectObject(hDC, font.ToHfont());
                            Win32.SIZE sizepair;
                            Win32.SIZE sizesingle;
                            // The digit is measured doubled and single, and the difference is
                            // taken. This leaves the advance that one more copy adds and removes
                            // any fixed amount that a whole string's extent includes once. For
                            // example, extents of 15 and 8 pixels give 7.
                            Win32.GetTextExtentPoint32(hDC, c.ToString() + c.ToString(), 2, out sizepair);
                            Win32.GetTextExtentPoint32(hDC, c.ToString(), 1, out sizesingle);
                            if (sizepair.cx - sizesingle.cx > max_char_width)
                                max_char_width = sizepair.cx - sizesingle.cx;
                            Win32.SelectObject(hDC, hFont);
                            gr.ReleaseHdc();
                        }
                    }
                }
            }

            // Example with a widest digit of 7 pixels: (7 + 1) * 8 = 64 pixels per column.
            ColumnWidthPixels = (max_char_width + 1) * 8;
            // Same example: 2 * (8 / 4) + 1.5 = 5.5, truncated by the int cast to 5 pixels.
            cell_padding = (int)(2 * ((float)(max_char_width + 1) / 4.0F) + 1.5F);   // trial-and-error estimation
            // Same example: (64 - 5) / 7, about 8.43 characters, computed in float.
            ColumnWidthChars = (float)(ColumnWidthPixels - cell_padding) / max_char_width;
        }

        /// <summary>
        /// P/Invoke declarations for the two Gdi32 calls the static constructor makes; Gdi32.dll is
        /// a Windows library.
        /// </summary>
        private class Win32
        {
            [DllImport("Gdi32.dll")]
            public static extern bool GetTextExtentPoint32(IntPtr hdc, string lpString, int cbString, out SIZE lpSize);

            [DllImport("Gdi32.dll")]
            public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

            /// <summary>
            /// Same layout as the Win32 SIZE structure, two 32-bit integers filled by
            /// GetTextExtentPoint32: cx is the width and cy the height, in logical units.
            /// </summary>
            public struct SIZE
            {
                public int cx;
                public int cy;
            }
        }

        /// <summary>
        /// Creates a new workbook file at docName. It writes a stylesheet, one empty worksheet
        /// named sheetName, fixed page margins and a portrait page setup. It returns false if any
        /// step throws.
        /// </summary>
        public static bool CreateEmptySpreadsheet(string docName, string sheetName)
        {
            bool ret = true;
            try
            {
                // create a spreadsheet
                using (SpreadsheetDocument spDoc = SpreadsheetDocument.Create(docName, SpreadsheetDocumentType.Workbook))
                {
                    // create a basic workbook
                    WorkbookPart workbookPart = spDoc.AddWorkbookPart();
                    // The Workbook root must exist before the Sheets list is appended to it
                    // further down.
                    workbookPart.Workbook = new Workbook();

                    // add a workbook styles part
                    WorkbookStylesPart wbspStyles = workbookPart.AddNewPart<WorkbookStylesPart>();
                    // The cell writers here set no StyleIndex, so their cells take cell format 0
                    // of this stylesheet.
                    GenerateWorkbookStylesPartContent(wbspStyles);

                    // add empty worksheet
                    WorksheetPart wsPart = workbookPart.AddNewPart<WorksheetPart>();
                    // SheetData goes in first, and the margins and page setup are appended after
                    // it, in the element order the worksheet format uses.
                    wsPart.Worksheet = new Worksheet(new SheetData());
                    PageMargins wsMargins = new PageMargins()
                    {
                        Left = 0.25D,
                        Right = 0.25D,
                        Top = 0.75D,
                        Bottom = 0.75D,
                        Header = 0.3D,
                        Footer = 0.3D
                    };
                    PageSetup wsSetup = new PageSetup()
                    {
                        FitToWidth = (UInt32Value)0U,
                        FitToHeight = (UInt32Value)0U,
                        Orientation = OrientationValues.Portrait
                    };
                    wsPart.Worksheet.Append(wsMargins);
                    wsPart.Worksheet.Append(wsSetup);
                    // Sheets is appended once the worksheet part exists, so the new Sheet can name
                    // that part by its relationship id.
                    Sheets sheets = spDoc.WorkbookPart.Workbook.AppendChild<Sheets>(new Sheets());

                    // add sheet
                    Sheet sheet = new Sheet()
                    {
                        Id = spDoc.WorkbookPart.GetIdOfPart(wsPart),
                        SheetId = (UInt32Value)1U,
                        Name = sheetName
                    };
                    sheets.Append(sheet);
                    workbookPart.Workbook.Save();
                    spDoc.Close();
                }
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Sets the widths of the named columns from the text of their cells in one row. Each
        /// cell's displayed text is measured with GDI+ in the normal font. The result becomes a
        /// width in characters that also covers padding on both sides. An empty sheetName selects
        /// the sheet whose relationship id orders first. A missing row leaves the sheet unchanged
        /// and still returns true, and missing or empty cells are skipped.
        /// </summary>
        public static bool AdjustColumnWidth(string docName, string sheetName, uint rowIndex, List<string> columnNames)
        {
            bool ret = true;
            try
            {
                // open spreadsheet for read + write
                using (SpreadsheetDocument document = SpreadsheetDocument.Open(docName, true))
                {
                    // get spreadsheet worksheet part
                    Sheet theSheet = null;
                    if (sheetName != null && sheetName.Length > 0)
                    {
                        // First throws when no sheet has that name, and the catch below then makes
                        // the method return false.
                        theSheet = document.WorkbookPart.Workbook
                                    .GetFirstChild<Sheets>()
                                    .Elements<Sheet>().Where(s => s.Name == sheetName).First();
                    }
                    else
                    {
                        theSheet = document.WorkbookPart.Workbook
                                    .GetFirstChild<Sheets>()
                                    .Elements<Sheet>().OrderBy(x => x.Id).First();
                    }
                    WorksheetPart wsPart = (WorksheetPart)document.WorkbookPart.GetPartById(theSheet.Id);

                    // look for Columns child element, create it if not found
                    SheetData sheetData = wsPart.Worksheet.GetFirstChild<SheetData>();
                    // The row is looked up by exact RowIndex and is null when it has never been
                    // written.
                    var row = sheetData.Elements<Row>().Where(r => r.RowIndex == rowIndex).Count() > 0 ?
                                sheetData.Elements<Row>().Where(r => r.RowIndex == rowIndex).First() : null;
                    if (row != null)
                    {
                        Columns colSizes = wsPart.Worksheet.GetFirstChild<Columns>();
                        // Records whether the Columns element is new, because only a new one still
                        // has to be placed in the worksheet.
                        bool newColumns = false;
                        // A Columns element is created only when none exists.
                        if (colSizes == null)
                        {
                            colSizes = new Columns();
                            newColumns = true;
                        }
                        // Each name is matched to the cell reference columnName + rowIndex,
                        // compared exactly. The case of the name must therefore match the stored
                        // references: B and 5 match B5, but b does not.
                        foreach (var columnName in columnNames)
                        {
                            var cell = row.Elements<Cell>().Where(c => c.CellReference.Value == columnName + rowIndex).Count() > 0 ?
                                        row.Elements<Cell>().Where(c => c.CellReference.Value == columnName + rowIndex).First() : null;
                            if (cell != null)
                            {
                                // Shared-string and boolean cells are measured as the text they
                                // display, not as their stored index or 0/1.
                                string cellValue = GetCellValue(document, cell);
                                if (cellValue.Length > 0)
                                {
                                    // GenericTypographic drops the extra padding GDI+ adds to
                                    // measurements by default. NoWrap keeps the text on one line,
                                    // so the result is the plain width of the text.
                                    StringFormat format = new StringFormat(StringFormat.GenericTypographic);
                                    format.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
                                    using (System.Drawing.Bitmap bm = new System.Drawing.Bitmap(10, 10))
                                    {
                                        using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(bm))
                                        {
                                            // Set correct unit of measure to accurately measure string width
                                            gr.TextRenderingHint = TextRenderingHint.AntiAlias;
                                            // Pixel units make the measurement comparable with
                                            // max_char_width and cell_padding, which are both in
                                            // pixels.
                                            gr.PageUnit = GraphicsUnit.Pixel;
                                            var widthInPixels = new System.Drawing.SizeF(0, 0);
                                            using (System.Drawing.Font font = new System.Drawing.Font(new System.Drawing.FontFamily(NormalFontName), NormalFontSize, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point))
                                            {
                                                widthInPixels = gr.MeasureString(cellValue, font, System.Int32.MaxValue, format);
                                                // One is added to the converted column number before
                                                // it serves as the Min and Max of a Column entry,
                                                // which count from 1 in the file format.
                                                var colIndex = (uint)((ColumnReference)columnName) + 1;
                                                // Width in characters is the rounded-up text pixels
                                                // plus padding on both sides, divided by the widest
                                                // digit. For example, 50.3 pixels with padding 5 and
                                                // a 7-pixel digit give (51 + 10) / 7, about 8.71.
                                                var colWidth = (float)((Math.Ceiling(widthInPixels.Width) + (2 * cell_padding)) / max_char_width);
                                                // An entry that covers the column takes the new
                                                // width. Otherwise the new entry goes before the
                                                // first later one, so entries stay ordered and
                                                // never overlap.
                                                var column = colSizes.Elements<Column>().FirstOrDefault(c => c.Max >= colIndex);
                                                // Example: with entries for columns 1-3 and 6,
                                                // column 2 changes the width of the 1-3 entry, so
                                                // all three columns take it. Column 4 gets a new 4-4
                                                // entry inserted before the 6 entry. When no later
                                                // entry exists, the reference is null and the new
                                                // entry goes last.
                                                if (column != null && column.Min <= colIndex)
                                                    column.Width = colWidth;
                                                else
                                                    colSizes.InsertBefore(new Column() { Min = colIndex, Max = colIndex, Width = colWidth, BestFit = true, CustomWidth = true }, column);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // A new Columns element is placed before SheetData, where the format
                        // expects it, and only if at least one width was set. An existing one is
                        // already in place.
                        if (newColumns && colSizes.HasChildren)
                            wsPart.Worksheet.InsertBefore<Columns>(colSizes, sheetData);
                        wsPart.Worksheet.Save();
                    }
                }
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Returns the text a cell shows, for measuring. Shared-string cells resolve to their item
        /// text, boolean cells become TRUE or FALSE, and other cells return their inner text
        /// unchanged. A cell with no inner text yields an empty string. If a shared-string index
        /// cannot be parsed or found, the raw index text is returned.
        /// </summary>
        private static string GetCellValue(SpreadsheetDocument document, Cell cell)
        {
            string value = string.Empty;
            if (cell.InnerText.Length > 0)
            {
                value = cell.InnerText;
                if (cell.DataType != null)
                {
                    switch (cell.DataType.Value)
                    {
                        case CellValues.SharedString:
                            int id = -1;
                            if (Int32.TryParse(value, out id))
                            {
                                SharedStringItem item = GetSharedStringItemById(document.WorkbookPart, id);
                                if (item != null)
                                    value = item.InnerText;
                            }
                            break;
                        case CellValues.Boolean:
                            // Any stored value other than 0 is shown as TRUE.
                            if (value == "0")
                                value = "FALSE";
                            else
                                value = "TRUE";
                            break;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Returns the item at a zero-based position in the shared string table. It returns null
        /// when the index is out of range or the workbook has no shared string part, because the
        /// exception ElementAt or the null part raises is swallowed.
        /// </summary>
        private static SharedStringItem GetSharedStringItemById(WorkbookPart workbookPart, int id)
        {
            SharedStringItem item = null;
            try
            {
                item = workbookPart.SharedStringTablePart
                                   .SharedStringTable
                                   .Elements<SharedStringItem>()
                                   .ElementAt(id);
            }
            catch { }
            return item;
        }

        /// <summary>
        /// Adds an empty worksheet with the given name at the end of the sheet list. Nothing is
        /// saved explicitly here; the change is written by the document's default auto-save when it
        /// is disposed.
        /// </summary>
        public static bool InsertWorksheet(string docName, string sheetName)
        {
            bool ret = true;
            try
            {
                using (SpreadsheetDocument document = SpreadsheetDocument.Open(docName, true))
                {
                    // Add Sheet
                    WorksheetPart wsPart = document.WorkbookPart.AddNewPart<WorksheetPart>();
                    wsPart.Worksheet = new Worksheet(new SheetData());

                    Sheets sheets = document.WorkbookPart.Workbook.GetFirstChild<Sheets>();
                    string relationshipId = document.WorkbookPart.GetIdOfPart(wsPart);

                    // Get a unique ID for the new sheet.
                    uint sheetId = 1;
                    // The new SheetId is one more than the largest one in use, so ids stay unique
                    // even after sheets are removed. For example, existing SheetIds 1, 2 and 5
                    // give 6.
                    if (sheets.Elements<Sheet>().Count() > 0)
                        sheetId = sheets.Elements<Sheet>().Select(s => s.SheetId.Value).Max() + 1;

                    // Append the new worksheet and associate it with the workbook.
                    Sheet sheet = new Sheet() { Id = relationshipId, SheetId = sheetId, Name = sheetName };
                    sheets.Append(sheet);
                }
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Freezes the rows above rowIndex in the first sheet view of the chosen sheet, so row
        /// rowIndex is the first row that scrolls. An empty sheetName picks the sheet whose
        /// relationship id orders first. A name that matches no sheet leaves the file unchanged and
        /// returns true.
        /// </summary>
        public static bool FreezeRow(string docName, string sheetName, uint rowIndex)
        {
            bool ret = true;
            try
            {
                using (SpreadsheetDocument document = SpreadsheetDocument.Open(docName, true))
                {
                    Sheet theSheet = null;
                    if (sheetName != null && sheetName.Length > 0)
                    {
                        theSheet = document.WorkbookPart.Workbook.GetFirstChild<Sheets>().Elements<Sheet>().Where(s => s.Name == sheetName).
                                    FirstOrDefault();
                    }
                    else
                    {
                        theSheet = document.WorkbookPart.Workbook.GetFirstChild<Sheets>().Elements<Sheet>().OrderBy(x => x.Id).FirstOrDefault();
                    }
                    if (theSheet != null)
                    {
                        WorksheetPart wsPart = (WorksheetPart)document.WorkbookPart.GetPartById(theSheet.Id);
                        SheetView theView = null;
                        // With no SheetViews at all, a new container and a default view are built.
                        // The view is attached only after its pane and selection are added.
                        if (wsPart.Worksheet.SheetViews == null)
                        {
                            wsPart.Worksheet.SheetViews = new SheetViews();
                            theView = new SheetView()
                            {
                                ShowFormulas = false,
                                ShowGridLines = true,
                                ShowRowColHeaders = true,
                                ShowZeros = true,
                                RightToLeft = false,
                                TabSelected = true,
                                ShowOutlineSymbols = true,
                                DefaultGridColor = true,
                                View = SheetViewValues.Normal,
                                TopLeftCell = "A1",
                                ColorId = (UInt32Value)64U,
                                ZoomScale = (UInt32Value)100U,
                                ZoomScaleNormal = (UInt32Value)100U,
                                ZoomScalePageLayoutView = (UInt32Value)100U,
                                WorkbookViewId = (UInt32Value)0U
                            };
                        }
                        else
                        {
                            // SheetViews exists but may hold no SheetView. First then throws, and
                            // a default view is built instead.
                            try
                            {
                                theView = wsPart.Worksheet.GetFirstChild<SheetViews>().Elements<SheetView>().First();
                            }
                            catch
                            {
                                theView = new SheetView()
                                {
                                    ShowFormulas = false,
                                    ShowGridLines = true,
                                    ShowRowColHeaders = true,
                                    ShowZeros = true,
                                    RightToLeft = false,
                                    TabSelected = true,
                                    ShowOutlineSymbols = true,
                                    DefaultGridColor = true,
                                    View = SheetViewValues.Normal,
                                    TopLeftCell = "A1",
                                    ColorId = (UInt32Value)64U,
                                    ZoomScale = (UInt32Value)100U,
                                    ZoomScaleNormal = (UInt32Value)100U,
                                    ZoomScalePageLayoutView = (UInt32Value)100U,
                                    WorkbookViewId = (UInt32Value)0U
                                };
                            }
                        }

                        // VerticalSplit counts the rows kept above the split. Example: rowIndex 2
                        // freezes row 1 and makes A2 the top-left cell of the scrolling pane.
                        var frozenPane = new Pane() {
                                VerticalSplit = (double)(rowIndex - 1),
                                TopLeftCell = "A" + rowIndex,
                                ActivePane = PaneValues.BottomLeft,
                                State = PaneStateValues.Frozen
                            };
                        // Assigning Pane replaces any pane the view already had.
                        theView.Pane = frozenPane;
                        var frozenSelection = new Selection()
                        {
                            Pane = PaneValues.BottomLeft,
                            ActiveCell = "A" + rowIndex
                        };
                        // Each call appends another Selection; Selection elements already in the
                        // view are kept.
                        theView.Append(frozenSelection);
                        // A view without a parent is one built in either branch above, so it is
                        // attached now. A view read from the file is already in place.
                        if (theView.Parent == null)
                            wsPart.Worksheet.SheetViews.Append(theView);
                        wsPart.Worksheet.Save();
                    }
                }
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Writes text into one cell as a shared string. The text is found in or added to the
        /// shared string table. The cell is found or created in row and column order and then given
        /// the string's index. An empty sheetName selects the sheet whose relationship id orders
        /// first, and an unknown name makes the method return false.
        /// </summary>
        public static bool InsertText(string docName, string sheetName, string columnName, uint rowIndex, string text)
        {
            bool ret = true;
            try
            {
                // open spreadsheet for read + write
                using (SpreadsheetDocument document = SpreadsheetDocument.Open(docName, true))
                {
                    // get the Sheet with the given name, or the first one
                    Sheet theSheet = null;
                    if (sheetName != null && sheetName.Length > 0)
                    {
                        theSheet = document.WorkbookPart.Workbook
                                    .GetFirstChild<Sheets>()
                                    .Elements<Sheet>().Where(s => s.Name == sheetName).First();
                    }
                    else
                    {
                        theSheet = document.WorkbookPart.Workbook
                                    .GetFirstChild<Sheets>()
                                    .Elements<Sheet>().OrderBy(x => x.Id).First();
                    }

                    SharedStringTablePart shareStringPart;
                    // Reuses the workbook's shared string part, or adds one when the workbook has
                    // none yet. InsertSharedStringItem creates the table inside it if it is
                    // missing.
                    if (document.WorkbookPart.GetPartsOfType<SharedStringTablePart>().Count() > 0)
                        shareStringPart = document.WorkbookPart.GetPartsOfType<SharedStringTablePart>().First();
                    else
                        shareStringPart = document.WorkbookPart.AddNewPart<SharedStringTablePart>();

                    // Insert the text into the SharedStringTablePart.
                    int index = InsertSharedStringItem(text, shareStringPart);

                    // Insert cell into worksheet
                    WorksheetPart wsPart = (WorksheetPart)document.WorkbookPart.GetPartById(theSheet.Id);
                    // This helper already saves the worksheet once, before the value is set; the
                    // save further down writes the value.
                    Cell cell = InsertCellInWorksheet(columnName, rowIndex, wsPart);

                    // Set the value of cell
                    cell.CellValue = new CellValue(index.ToString());
                    // The SharedString type tells readers that the cell value is an index into the
                    // shared string table, not the text itself.
                    cell.DataType = new EnumValue<CellValues>(CellValues.SharedString);

                    // Save the worksheet.
                    wsPart.Worksheet.Save();
                }
            }
            catch
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Writes comma-separated values down one column, one value per row, starting at
        /// startRowIndex. A value that parses as a 32-bit integer is stored as a number. Any other
        /// value, including an empty one, is stored as a shared string. Rows and cells are created
        /// as needed in sorted order. Example: "Name,42,x" at column C from row 3 puts Name in C3,
        /// 42 in C4 and x in C5.
        /// </summary>
        public static bool AddColumnData(string docName, string sheetName, string columnName, uint startRowIndex, string data)
        {
            bool ret = true;
            try
            {
                // open spreadsheet for read + write
                using (SpreadsheetDocument document = SpreadsheetDocument.Open(docName, true))
                {
                    // get the Sheet with the given name, or the first one
                    Sheet theSheet = null;
                    if (sheetName != null && sheetName.Length > 0)
                    {
                        theSheet = document.WorkbookPart.Workbook
                                    .GetFirstChild<Sheets>()
                                    .Elements<Sheet>().Where(s => s.Name == sheetName).First();
                    }
                    else
                    {
                        theSheet = document.WorkbookPart.Workbook
                                    .GetFirstChild<Sheets>()
                                    .Elements<Sheet>().OrderBy(x => x.Id).First();
                    }

                    SharedStringTablePart shareStringPart;
                    if (document.WorkbookPart.GetPartsOfType<SharedStringTablePart>().Count() > 0)
                        shareStringPart = document.WorkbookPart.GetPartsOfType<SharedStringTablePart>().First();
                    else
                        shareStringPart = document.WorkbookPart.AddNewPart<SharedStringTablePart>();

                    // find WorkSheet and it's Data section on the file
                    WorksheetPart wsPart = (WorksheetPart)document.WorkbookPart.GetPartById(theSheet.Id);
                    // This SheetData is passed to GetRow, which inserts new rows into it in
                    // ascending order.
                    var sheetData = wsPart.Worksheet.GetFirstChild<SheetData>();

                    // get all values from data (comma-separated)
                    string[] values = data.Split(new char[] { ',' });

                    // insert column data
                    uint rIndex = startRowIndex;
                    // Split does not trim, so " x" is stored with its leading space. " 7" still
                    // parses as the number 7, because integer parsing allows surrounding white
                    // space.
                    foreach(string value in values)
                    {
                        // insert row
                        var row = GetRow(ref sheetData, rIndex);

                        // insert cell value into worksheet (row)
                        var cell = GetRowCell(ref row, columnName, rIndex);

                        // Insert the text into the SharedStringTablePart if it's not a number.
                        int newValue;
                        // Decimals and numbers outside the 32-bit range fail this parse and are
                        // stored as text.
                        if (Int32.TryParse(value, out newValue))
                        {
                            cell.CellValue = new CellValue(newValue);
                            cell.DataType = new EnumValue<CellValues>(CellValues.Number);
                        }
                        else
                        {
                            // Equal strings share one table entry, because InsertSharedStringItem
                            // returns the index of an existing match.
                            int index = InsertSharedStringItem(value, shareStringPart);

                            // Set the value of cell
                            cell.CellValue = new CellValue(index.ToString());
                            cell.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                        }

                        // increment row index
                        rIndex++;
                    }

                    // finalize
                    wsPart.Worksheet.Save();
                }
            }
            catch
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Returns the column name after columnName. It converts the name through ColumnReference
        /// to a number, adds one and converts back.
        /// </summary>
        private static string GetNextColumnName(string columnName)
        {
            ColumnReference col = (ColumnReference)columnName;
            col = (ColumnReference)((uint)col + 1);
            return col.ColumnName;
        }

        /// <summary>
        /// Writes comma-separated values across one row from startColumnName, stepping
        /// column_offset columns between values; an offset of 0 is treated as 1. Example: start B,
        /// offset 2 and "x,1,y" fill columns B, D and F of the row. Numbers and strings are stored
        /// as in AddColumnData.
        /// </summary>
        public static bool AddRowData(string docName, string sheetName, string startColumnName, uint rowIndex, 
                                      uint column_offset, string data)
        {
            bool ret = true;
            try
            {
                // open spreadsheet for read + write
                using (SpreadsheetDocument document = SpreadsheetDocument.Open(docName, true))
                {
                    // get the Sheet with the given name, or the first one
                    Sheet theSheet = null;
                    if (sheetName != null && sheetName.Length > 0)
                    {
                        theSheet = document.WorkbookPart.Workbook
                                    .GetFirstChild<Sheets>()
                                    .Elements<Sheet>().Where(s => s.Name == sheetName).First();
                    }
                    else
                    {
                        theSheet = document.WorkbookPart.Workbook
                                    .GetFirstChild<Sheets>()
                                    .Elements<Sheet>().OrderBy(x => x.Id).First();
                    }

                    SharedStringTablePart shareStringPart;
                    if (document.WorkbookPart.GetPartsOfType<SharedStringTablePart>().Count() > 0)
                        shareStringPart = document.WorkbookPart.GetPartsOfType<SharedStringTablePart>().First();
                    else
                        shareStringPart = document.WorkbookPart.AddNewPart<SharedStringTablePart>();

                    // find WorkSheet and it's Data section on the file
                    WorksheetPart wsPart = (WorksheetPart)document.WorkbookPart.GetPartById(theSheet.Id);
                    var sheetData = wsPart.Worksheet.GetFirstChild<SheetData>();

                    // get all values from data (comma-separated)
                    string[] values = data.Split(new char[] { ',' });

                    // insert cell row data
                    uint colOffset = column_offset > 0 ? column_offset : 1;
                    // cName moves on after every value, so it always names the column for the next
                    // value.
                    string cName = startColumnName;
                    foreach (string value in values)
                    {
                        // insert row
                        var row = GetRow(ref sheetData, rowIndex);

                        // insert cell value into worksheet (row)
                        var cell = GetRowCell(ref row, cName, rowIndex);

                        // Insert the text into the SharedStringTablePart if it's not a number.
                        int newValue;
                        if (Int32.TryParse(value, out newValue))
                        {
                            cell.CellValue = new CellValue(newValue);
                            cell.DataType = new EnumValue<CellValues>(CellValues.Number);
                        }
                        else
                        {
                            int index = InsertSharedStringItem(value, shareStringPart);

                            // Set the value of cell
                            cell.CellValue = new CellValue(index.ToString());
                            cell.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                        }

                        // get next column name
                        for (int i = 0; i < (int)colOffset; i++)
                        {
                            // Steps colOffset columns, one column name at a time.
                            cName = GetNextColumnName(cName);
                        }
                    }

                    // finalize
                    wsPart.Worksheet.Save();
                }
            }
            catch
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// List form: each entry is one row of comma-separated values. Rows are written from
        /// startRowIndex downward, one per entry, and each starts again at startColumnName.
        /// Example: entries "a,b" and "1,2" from A5 fill A5, B5, A6 and B6. Value handling and
        /// column stepping match the single-row form.
        /// </summary>
        public static bool AddRowData(string docName, string sheetName, string startColumnName, uint startRowIndex, 
                                      uint column_offset, List<string> data)
        {
            bool ret = true;
            try
            {
                // open spreadsheet for read + write
                using (SpreadsheetDocument document = SpreadsheetDocument.Open(docName, true))
                {
                    // get the Sheet with the given name, or the first one
                    Sheet theSheet = null;
                    if (sheetName != null && sheetName.Length > 0)
                    {
                        theSheet = document.WorkbookPart.Workbook
                                    .GetFirstChild<Sheets>()
                                    .Elements<Sheet>().Where(s => s.Name == sheetName).First();
                    }
                    else
                    {
                        theSheet = document.WorkbookPart.Workbook
                                    .GetFirstChild<Sheets>()
                                    .Elements<Sheet>().OrderBy(x => x.Id).First();
                    }

                    SharedStringTablePart shareStringPart;
                    if (document.WorkbookPart.GetPartsOfType<SharedStringTablePart>().Count() > 0)
                        shareStringPart = document.WorkbookPart.GetPartsOfType<SharedStringTablePart>().First();
                    else
                        shareStringPart = document.WorkbookPart.AddNewPart<SharedStringTablePart>();

                    // find WorkSheet and it's Data section on the file
                    WorksheetPart wsPart = (WorksheetPart)document.WorkbookPart.GetPartById(theSheet.Id);
                    var sheetData = wsPart.Worksheet.GetFirstChild<SheetData>();

                    // loop through list elements: each element correspond to a a set of one or many values to be inserted 
                    //                             at the same row (comma-separated)
                    foreach (var d in data)
                    {
                        // get all values from data (comma-separated)
                        string[] values = d.Split(new char[] { ',' });

                        // insert cell row data
                        uint colOffset = column_offset > 0 ? column_offset : 1;
                        // Reset for each entry so every row starts in the same column.
                        string cName = startColumnName;
                        foreach (string value in values)
                        {
                            // insert row
                            var row = GetRow(ref sheetData, startRowIndex);

                            // insert cell value into worksheet (row)
                            var cell = GetRowCell(ref row, cName, startRowIndex);

                            // Insert the text into the SharedStringTablePart if it's not a number.
                            int newValue;
                            if (Int32.TryParse(value, out newValue))
                            {
                                cell.CellValue = new CellValue(newValue);
                                cell.DataType = new EnumValue<CellValues>(CellValues.Number);
                            }
                            else
                            {
                                int index = InsertSharedStringItem(value, shareStringPart);

                                // Set the value of cell
                                cell.CellValue = new CellValue(index.ToString());
                                cell.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                            }

                            // get next column name
                            for (int i = 0; i < (int)colOffset; i++)
                            {
                                cName = GetNextColumnName(cName);
                            }
                        }

                        // increment row index
                        startRowIndex++;
                    }

                    // finalize
                    wsPart.Worksheet.Save();
                }
            }
            catch
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Renames the first sheet whose name equals strOldSheetName exactly, then saves the
        /// workbook. No match leaves the file unchanged and still returns true. Each child of
        /// Sheets is cast to Sheet, so any other child element makes the cast throw and the method
        /// return false.
        /// </summary>
        public static bool RenameSheet(string docName, string strOldSheetName, string strNewSheetName)
        {
            bool ret = true;

            try
            {
                using (SpreadsheetDocument document = SpreadsheetDocument.Open(docName, true))
                {
                    // find sheets and rename theone with old name
                    foreach (OpenXmlElement o in document.WorkbookPart.Workbook.GetFirstChild<Sheets>())
                    {
                        Sheet sheet = (Sheet)o;
                        if (strOldSheetName == (string)sheet.Name)
                        {
                            sheet.Name = strNewSheetName;
                            document.WorkbookPart.Workbook.Save();
                            break;
                        }
                    }
                }
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Splits text into text box lines; every line uses a copy of textProps and left alignment.
        /// </summary>
        public static List<ExcelTextBoxLine> StringToExcelTextBoxLines(string text, ExcelFile.ExcelTextProps textProps)
        {
            return StringToExcelTextBoxLines(text, textProps, ExcelFile.TextAlignmentTypeValues.Left);
        }

        /// <summary>
        /// Splits on newline characters and trims each piece. Carriage returns from CR LF endings
        /// and indentation are dropped, and an empty line between two lines becomes an entry with
        /// empty text. Each line gets its own copy of textProps. A null text throws inside the try
        /// and yields an empty list.
        /// </summary>
        public static List<ExcelTextBoxLine> StringToExcelTextBoxLines(string text, ExcelFile.ExcelTextProps textProps, 
                                                                       ExcelFile.TextAlignmentTypeValues alignment = ExcelFile.TextAlignmentTypeValues.Left)
        {
            List<ExcelFile.ExcelTextBoxLine> lines = new List<ExcelFile.ExcelTextBoxLine>();
            try
            {
                string[] wrappedLines = text.Split(new char[] { '\n' });

                foreach (var wrappedLine in wrappedLines)
                {
                    // add new line trimmed
                    ExcelFile.ExcelTextBoxLine bl = new ExcelTextBoxLine(textProps, alignment);
                    bl.Text = wrappedLine.Trim();
                    lines.Add(bl);
                }
            }
            catch { }
            return lines;
        }

        /// <summary>
        /// Same split with default props: 11 pt Calibri, black, no emphasis.
        /// </summary>
        public static List<ExcelTextBoxLine> StringToExcelTextBoxLines(string text)
        {
            ExcelTextProps textProps = new ExcelTextProps();
            return StringToExcelTextBoxLines(text, textProps, ExcelFile.TextAlignmentTypeValues.Left);
        }

        /// <summary>
        /// Turns each newline-separated piece, trimmed, into a paragraph holding one run with
        /// default props. A null text yields an empty list.
        /// </summary>
        public static List<ExcelTextBoxParagraph> StringToExcelTextBoxParagraphs(string text)
        {
            List<ExcelFile.ExcelTextBoxParagraph> lines = new List<ExcelFile.ExcelTextBoxParagraph>();
            try
            {
                string[] wrappedLines = text.Split(new char[] { '\n' });

                foreach (var wrappedLine in wrappedLines)
                {
                    // add new line
                    ExcelFile.ExcelTextBoxParagraph p = new ExcelTextBoxParagraph();
                    ExcelFile.ExcelTextBoxRun r = new ExcelTextBoxRun();
                    r.Text = wrappedLine.Trim();
                    p.TextRuns.Add(r);
                    lines.Add(p);
                }
            }
            catch { }
            return lines;
        }

        /// <summary>
        /// Replaces the sheet's text box with one built from textBoxLines; when fitHeight is set,
        /// textBoxProps.Height is first recomputed from the wrapped text. The sheet must be named
        /// exactly: there is no fallback to the first sheet, and an unknown name returns false. Any
        /// drawing reference and drawings part under relationship id rId1 are removed first, so the
        /// shapes in that part are replaced by this single box.
        /// </summary>
        public static bool AddTextBox(string docName, string sheetName, ref ExcelTextBoxProps textBoxProps,
                                      ref List<ExcelTextBoxLine> textBoxLines, bool fitHeight)
        {
            bool ret = true;

            try
            {
                // Height is computed before the file is opened, so a measuring failure returns
                // false without touching the file.
                if (fitHeight)
                    CalculateTextBoxHeight(ref textBoxProps, textBoxLines);

                using (SpreadsheetDocument document = SpreadsheetDocument.Open(docName, true))
                {
                    var theSheet = document.WorkbookPart.Workbook
                                            .GetFirstChild<Sheets>()
                                            .Elements<Sheet>().Where(s => s.Name == sheetName);

                    // Do not proceed if sheet not found
                    if (theSheet.Count() == 0)
                        return false;

                    // find WorkSheet and it's Data section on the file
                    var sheetIdString = theSheet.First().Id.Value;

                    // given the sheetIdString, lookup the actual sheet part
                    WorksheetPart wsPart = (WorksheetPart)document.WorkbookPart.GetPartById(sheetIdString);

                    // Search for drawings element
                    var drawing = wsPart.Worksheet.Elements<Drawing>().Where(s => s.Id == "rId1");

                    // check if drawing element exists and remove it if so
                    // The query is re-run on every pass, so each removal is seen before the next
                    // check.
                    while (drawing.Count() > 0)
                    {
                        drawing.ElementAt(0).Remove();
                    }

                    // save worksheet
                    wsPart.Worksheet.Save();

                    // checks if drawings part with given id exists
                    try
                    {
                        // GetPartById throws when no part has id rId1, and the empty catch treats
                        // that as nothing to delete. The id must be free before the new part is
                        // added under it.
                        var drawingsPart = (DrawingsPart)wsPart.GetPartById("rId1");
                        wsPart.DeletePart("rId1");
                        // save worksheet
                        wsPart.Worksheet.Save();
                    }
                    catch { }
                    
                    // adds and generates new textbox to be appended to worksheet
                    GenerateDrawingsPart1Content(wsPart.AddNewPart<DrawingsPart>("rId1"), ref textBoxProps, ref textBoxLines);

                    // append textbox to worksheet
                    Drawing newDrawing = new Drawing() { Id = "rId1" };
                    // Append places the drawing reference last in the worksheet, after the page
                    // margins and setup that CreateEmptySpreadsheet writes. The worksheet is not
                    // saved again after this; the change is written by the document's default
                    // auto-save when it is disposed.
                    wsPart.Worksheet.Append(newDrawing);
                }
            }
            catch
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Paragraph form of the text box writer. It does the same rId1 replacement, but both the
        /// height fitting and the drawing content are built from paragraphs and their runs.
        /// </summary>
        public static bool AddTextBox(string docName, string sheetName, ref ExcelTextBoxProps textBoxProps,
                                      ref List<ExcelTextBoxParagraph> textBoxParagraphs, bool fitHeight)
        {
            bool ret = true;

            try
            {
                // The paragraph height calculation counts one line per run plus one blank line per
                // paragraph, the same lines the paragraph writer emits.
                if (fitHeight)
                    CalculateTextBoxHeight(ref textBoxProps, textBoxParagraphs);

                using (SpreadsheetDocument document = SpreadsheetDocument.Open(docName, true))
                {
                    var theSheet = document.WorkbookPart.Workbook
                                            .GetFirstChild<Sheets>()
                                            .Elements<Sheet>().Where(s => s.Name == sheetName);

                    // Do not proceed if sheet not found
                    if (theSheet.Count() == 0)
                        return false;

                    // find WorkSheet and it's Data section on the file
                    var sheetIdString = theSheet.First().Id.Value;

                    // given the sheetIdString, lookup the actual sheet part
                    WorksheetPart wsPart = (WorksheetPart)document.WorkbookPart.GetPartById(sheetIdString);

                    // Search for drawings element
                    var drawing = wsPart.Worksheet.Elements<Drawing>().Where(s => s.Id == "rId1");

                    // check if drawing element exists and remove it if so
                    while (drawing.Count() > 0)
                    {
                        drawing.ElementAt(0).Remove();
                    }

                    // save worksheet
                    wsPart.Worksheet.Save();

                    // checks if drawings part with given id exists
                    try
                    {
                        var drawingsPart = (DrawingsPart)wsPart.GetPartById("rId1");
                        wsPart.DeletePart("rId1");
                        // save worksheet
                        wsPart.Worksheet.Save();
                    }
                    catch { }
                    
                    // adds and generates new textbox to be appended to worksheet
                    GenerateDrawingsPart1Content(wsPart.AddNewPart<DrawingsPart>("rId1"), ref textBoxProps, ref textBoxParagraphs);

                    // append textbox to worksheet
                    Drawing newDrawing = new Drawing() { Id = "rId1" };
                    wsPart.Worksheet.Append(newDrawing);
                }
            }
            catch
            {
                ret = false;
            }

            return ret;
        }

        // Generates content of workbookStylesPart1.
        private static void GenerateWorkbookStylesPartContent(WorkbookStylesPart workbookStylesPart1)
        {
            // Builds the stylesheet for new workbooks. It has fonts 0 (regular) and 1 (bold) in
            // the normal font, fills 0 (none) and 1 (gray125), and borders 0 (none) and 1 (thin on
            // four sides). Cell formats are 0 (plain), 1 (bordered) and 2 (bold and bordered).
            // Each Count is written by hand to match the children appended, so adding an entry
            // means raising its Count too.
            Stylesheet stylesheet1 = new Stylesheet() { MCAttributes = new MarkupCompatibilityAttributes() { Ignorable = "x14ac" } };
            // mc:Ignorable names x14ac, so readers that do not know that namespace may skip its
            // markup.
            stylesheet1.AddNamespaceDeclaration("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
            stylesheet1.AddNamespaceDeclaration("x14ac", "http://schemas.microsoft.com/office/spreadsheetml/2009/9/ac");

            Fonts fonts1 = new Fonts() { Count = (UInt32Value)2U, KnownFonts = true };

            Font font1 = new Font();
            FontSize fontSize1 = new FontSize() { Val = NormalFontSize };
            Color color1 = new Color() { Theme = (UInt32Value)1U };
            FontName fontName1 = new FontName() { Val = NormalFontName };
            FontFamilyNumbering fontFamilyNumbering1 = new FontFamilyNumbering() { Val = 2 };
            FontScheme fontScheme1 = new FontScheme() { Val = FontSchemeValues.Minor };

            font1.Append(fontSize1);
            font1.Append(color1);
            font1.Append(fontName1);
            font1.Append(fontFamilyNumbering1);
            font1.Append(fontScheme1);

            // Font 1 differs from font 0 only by Bold; cell format 2 points at it.
            Font font2 = new Font();
            Bold bold1 = new Bold();
            FontSize fontSize2 = new FontSize() { Val = NormalFontSize };
            Color color2 = new Color() { Theme = (UInt32Value)1U };
            FontName fontName2 = new FontName() { Val = NormalFontName };
            FontFamilyNumbering fontFamilyNumbering2 = new FontFamilyNumbering() { Val = 2 };
            FontScheme fontScheme2 = new FontScheme() { Val = FontSchemeValues.Minor };

            font2.Append(bold1);
            font2.Append(fontSize2);
            font2.Append(color2);
            font2.Append(fontName2);
            font2.Append(fontFamilyNumbering2);
            font2.Append(fontScheme2);

            fonts1.Append(font1);
            fonts1.Append(font2);

            // The first two fills are the pair the format reserves, none and gray125, so custom
            // fills would start at index 2.
            Fills fills1 = new Fills() { Count = (UInt32Value)2U };

            Fill fill1 = new Fill();
            PatternFill patternFill1 = new PatternFill() { PatternType = PatternValues.None };

            fill1.Append(patternFill1);

            Fill fill2 = new Fill();
            PatternFill patternFill2 = new PatternFill() { PatternType = PatternValues.Gray125 };

            fill2.Append(patternFill2);

            fills1.Append(fill1);
            fills1.Append(fill2);

            Borders borders1 = new Borders() { Count = (UInt32Value)2U };

            Border border1 = new Border();
            LeftBorder leftBorder1 = new LeftBorder();
            RightBorder rightBorder1 = new RightBorder();
            TopBorder topBorder1 = new TopBorder();
            BottomBorder bottomBorder1 = new BottomBorder();
            DiagonalBorder diagonalBorder1 = new DiagonalBorder();

            border1.Append(leftBorder1);
            border1.Append(rightBorder1);
            border1.Append(topBorder1);
            border1.Append(bottomBorder1);
            border1.Append(diagonalBorder1);

            // Border 1, thin on all four sides, is used by cell formats 1 and 2.
            Border border2 = new Border();

            LeftBorder leftBorder2 = new LeftBorder() { Style = BorderStyleValues.Thin };
            Color color3 = new Color() { Indexed = (UInt32Value)64U };

            leftBorder2.Append(color3);

            RightBorder rightBorder2 = new RightBorder() { Style = BorderStyleValues.Thin };
            Color color4 = new Color() { Indexed = (UInt32Value)64U };

            rightBorder2.Append(color4);

            TopBorder topBorder2 = new TopBorder() { Style = BorderStyleValues.Thin };
            Color color5 = new Color() { Indexed = (UInt32Value)64U };

            topBorder2.Append(color5);

            BottomBorder bottomBorder2 = new BottomBorder() { Style = BorderStyleValues.Thin };
            Color color6 = new Color() { Indexed = (UInt32Value)64U };

            bottomBorder2.Append(color6);
            DiagonalBorder diagonalBorder2 = new DiagonalBorder();

            border2.Append(leftBorder2);
            border2.Append(rightBorder2);
            border2.Append(topBorder2);
            border2.Append(bottomBorder2);
            border2.Append(diagonalBorder2);

            borders1.Append(border1);
            borders1.Append(border2);

            CellStyleFormats cellStyleFormats1 = new CellStyleFormats() { Count = (UInt32Value)1U };
            CellFormat cellFormat1 = new CellFormat() { NumberFormatId = (UInt32Value)0U, FontId = (UInt32Value)0U, FillId = (UInt32Value)0U, BorderId = (UInt32Value)0U };

            cellStyleFormats1.Append(cellFormat1);

            // A cell's StyleIndex selects one of these formats. Formats 1 and 2 set ApplyBorder,
            // and 2 also sets ApplyFont, so the border and font they reference take effect.
            CellFormats cellFormats1 = new CellFormats() { Count = (UInt32Value)3U };
            CellFormat cellFormat2 = new CellFormat() { NumberFormatId = (UInt32Value)0U, FontId = (UInt32Value)0U, FillId = (UInt32Value)0U, BorderId = (UInt32Value)0U, FormatId = (UInt32Value)0U };
            CellFormat cellFormat3 = new CellFormat() { NumberFormatId = (UInt32Value)0U, FontId = (UInt32Value)0U, FillId = (UInt32Value)0U, BorderId = (UInt32Value)1U, FormatId = (UInt32Value)0U, ApplyBorder = true };
            CellFormat cellFormat4 = new CellFormat() { NumberFormatId = (UInt32Value)0U, FontId = (UInt32Value)1U, FillId = (UInt32Value)0U, BorderId = (UInt32Value)1U, FormatId = (UInt32Value)0U, ApplyFont = true, ApplyBorder = true };

            cellFormats1.Append(cellFormat2);
            cellFormats1.Append(cellFormat3);
            cellFormats1.Append(cellFormat4);

            // The one named style, Normal, points at cell style format 0, which every cell format
            // above inherits through FormatId 0.
            CellStyles cellStyles1 = new CellStyles() { Count = (UInt32Value)1U };
            CellStyle cellStyle1 = new CellStyle() { Name = "Normal", FormatId = (UInt32Value)0U, BuiltinId = (UInt32Value)0U };

            cellStyles1.Append(cellStyle1);
            DifferentialFormats differentialFormats1 = new DifferentialFormats() { Count = (UInt32Value)0U };
            TableStyles tableStyles1 = new TableStyles() { Count = (UInt32Value)0U, DefaultTableStyle = "TableStyleMedium2", DefaultPivotStyle = "PivotStyleLight16" };

            StylesheetExtensionList stylesheetExtensionList1 = new StylesheetExtensionList();

            StylesheetExtension stylesheetExtension1 = new StylesheetExtension() { Uri = "{EB79DEF2-80B8-43e5-95BD-54CBDDF9020C}" };
            stylesheetExtension1.AddNamespaceDeclaration("x14", "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");
            DocumentFormat.OpenXml.Office2010.Excel.SlicerStyles slicerStyles1 = new DocumentFormat.OpenXml.Office2010.Excel.SlicerStyles() { DefaultSlicerStyle = "SlicerStyleLight1" };

            stylesheetExtension1.Append(slicerStyles1);

            StylesheetExtension stylesheetExtension2 = new StylesheetExtension() { Uri = "{9260A510-F301-46a8-8635-F512D64BE5F5}" };
            stylesheetExtension2.AddNamespaceDeclaration("x15", "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main");
            DocumentFormat.OpenXml.Office2013.Excel.TimelineStyles timelineStyles1 = new DocumentFormat.OpenXml.Office2013.Excel.TimelineStyles() { DefaultTimelineStyle = "TimeSlicerStyleLight1" };

            stylesheetExtension2.Append(timelineStyles1);

            stylesheetExtensionList1.Append(stylesheetExtension1);
            stylesheetExtensionList1.Append(stylesheetExtension2);

            // Children are appended in the order the stylesheet schema requires: fonts, fills,
            // borders, cell style formats, cell formats, cell styles, differential formats, table
            // styles, then extensions.
            stylesheet1.Append(fonts1);
            stylesheet1.Append(fills1);
            stylesheet1.Append(borders1);
            stylesheet1.Append(cellStyleFormats1);
            stylesheet1.Append(cellFormats1);
            stylesheet1.Append(cellStyles1);
            stylesheet1.Append(differentialFormats1);
            stylesheet1.Append(tableStyles1);
            stylesheet1.Append(stylesheetExtensionList1);

            workbookStylesPart1.Stylesheet = stylesheet1;
        }

        /// <summary>
        /// Greedy word wrap. Words split on spaces are added to the current line while its GDI+
        /// width, rounded to whole pixels, stays within width. A word that overflows moves to a new
        /// line. If it has a hyphen after its first character and the first piece fits, it is split
        /// after that hyphen instead. A word too wide for an empty line stays whole on its own
        /// line. The lines are returned joined by newline characters.
        /// </summary>
        private static string WordWrapLine(string line, string FontName, float FontSize, FontStyle style, float width)
        {
            string ret = "";

            string[] words = line.Split(new char[] { ' ' });
            string cLine = "";
            string tmpLine = "";

            StringFormat format = new StringFormat(StringFormat.GenericTypographic);
            format.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
            System.Drawing.SizeF widthInPixels = new System.Drawing.SizeF(0, 0);

            using (System.Drawing.Bitmap bm = new System.Drawing.Bitmap(10, 10))
            {
                using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(bm))
                {
                    // Set correct unit of measure to accurately measure string width
                    gr.TextRenderingHint = TextRenderingHint.AntiAlias;
                    gr.PageUnit = GraphicsUnit.Pixel;
                    for (int c = 0; c < words.Length; c++)
                    {
                        // Add next word
                        var nextWord = words.ElementAt(c);
                        if (nextWord.Length > 0)
                        {
                            while (true)
                            {
                                // tmpLine keeps the line as it was before this word, so it can be
                                // emitted if adding the word overflows.
                                tmpLine = cLine;
                                cLine += nextWord;
                                // A new font is created and disposed for each measurement.
                                using (System.Drawing.Font font = new System.Drawing.Font(FontName, FontSize, style, System.Drawing.GraphicsUnit.Point))
                                {
                                    widthInPixels = gr.MeasureString(cLine, font, System.Int32.MaxValue, format);
                                    // Both widths are rounded to whole pixels before comparing, so
                                    // a line measuring 100.4 pixels still fits a width of 100.
                                    if ((int)(widthInPixels.Width + 0.5) > (int)(width + 0.5))
                                    {
                                        // Search for hyphens on the current word only
                                        var cIndex = nextWord.IndexOf('-');
                                        // A hyphen at position 0 is not a break point; only a
                                        // hyphen after at least one character splits the word.
                                        if (cIndex > 0)
                                        {
                                            // Check if adding hyphen fits within the width
                                            var tmpstr = nextWord.Substring(0, cIndex + 1);
                                            // Example: the line "see " plus "well-known"
                                            // overflows, so "see well-" is measured. If it fits,
                                            // it is emitted and "known" starts the next line.
                                            widthInPixels = gr.MeasureString(tmpLine + tmpstr, font, System.Int32.MaxValue, format);
                                            if ((int)(widthInPixels.Width + 0.5) > (int)(width + 0.5))
                                            {
                                                // word does not fit even on an empty line
                                                if (tmpLine.Length == 0)
                                                    break;
                                                // The earlier words go out as a line with trailing
                                                // spaces removed, and the loop retries the same word
                                                // on an empty line.
                                                ret = ret + tmpLine.TrimEnd() + "\n";
                                                cLine = "";
                                                tmpLine = "";
                                                continue;
                                            }
                                            else
                                            {
                                                // The remainder after the hyphen is retried from an
                                                // empty line and may split again at its own next
                                                // hyphen.
                                                ret = ret + tmpLine + tmpstr + "\n";
                                                cLine = "";
                                                tmpLine = "";
                                                nextWord = nextWord.Substring(cIndex + 1);
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            // word does not fit even on an empty line
                                            if (tmpLine.Length == 0)
                                                break;
                                            ret = ret + tmpLine.TrimEnd() + "\n";
                                            cLine = "";
                                            tmpLine = "";
                                            continue;
                                        }
                                    }
                                    // Reached when the word fits, or when it is too wide even for
                                    // an empty line; either way it stays on the current line.
                                    break;
                                }
                            }
                        }
                        // The separating space is added even after skipped empty words, so runs of
                        // spaces inside a line are kept. Trailing spaces are trimmed when a line
                        // is emitted.
                        if (c < words.Length - 1)
                            cLine += " ";
                    }
                    if (cLine.Length > 0)
                    {
                        ret = ret + cLine.TrimEnd() + "\n";
                    }
                    // Drops the last newline. For an empty input line nothing was added, so ret is
                    // empty and Substring(0, -1) throws ArgumentOutOfRangeException.
                    ret = ret.Substring(0, ret.Length - 1);
                }
            }
            return ret;
        }

        /// <summary>
        /// Same wrapping as the string form, but the lines are returned as a list. totHeight
        /// receives the sum of one measured height per emitted line. An empty input returns an
        /// empty list and a height of 0.
        /// </summary>
        private static List<string> WordWrapLine(string line, string FontName, float FontSize, FontStyle style, float width, ref float totHeight)
        {
            List<string> ret = new List<string>();

            string[] words = line.Split(new char[] { ' ' });
            string cLine = "";
            string tmpLine = "";

            StringFormat format = new StringFormat(StringFormat.GenericTypographic);
            format.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
            float totalHeight = 0;
            System.Drawing.SizeF widthInPixels = new System.Drawing.SizeF(0, 0);

            using (System.Drawing.Bitmap bm = new System.Drawing.Bitmap(10, 10))
            {
                using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(bm))
                {
                    // Set correct unit of measure to accurately measure string width
                    gr.TextRenderingHint = TextRenderingHint.AntiAlias;
                    gr.PageUnit = GraphicsUnit.Pixel;
                    for (int c = 0; c < words.Length; c++)
                    {
                        // Add next word
                        var nextWord = words.ElementAt(c);
                        if (nextWord.Length > 0)
                        {
                            while (true)
                            {
                                tmpLine = cLine;
                                cLine += nextWord;
                                using (System.Drawing.Font font = new System.Drawing.Font(FontName, FontSize, style, System.Drawing.GraphicsUnit.Point))
                                {
                                    widthInPixels = gr.MeasureString(cLine, font, System.Int32.MaxValue, format);
                                    if ((int)(widthInPixels.Width + 0.5) > (int)(width + 0.5))
                                    {
                                        // Search for hyphens on the current word only
                                        var cIndex = nextWord.IndexOf('-');
                                        if (cIndex > 0)
                                        {
                                            // Check if adding hyphen fits within the width
                                            var tmpstr = nextWord.Substring(0, cIndex + 1);
                                            widthInPixels = gr.MeasureString(tmpLine + tmpstr, font, System.Int32.MaxValue, format);
                                            if ((int)(widthInPixels.Width + 0.5) > (int)(width + 0.5))
                                            {
                                                // word does not fit even on an empty line
                                                if (tmpLine.Length == 0)
                                                    break;
                                                ret.Add(tmpLine.TrimEnd());
                                                // Each emitted line adds the height of the latest
                                                // measurement, which is a single unwrapped line in
                                                // this font.
                                                totalHeight += widthInPixels.Height;
                                                cLine = "";
                                                tmpLine = "";
                                                continue;
                                            }
                                            else
                                            {
                                                ret.Add(tmpLine + tmpstr);
                                                totalHeight += widthInPixels.Height;
                                                cLine = "";
                                                tmpLine = "";
                                                nextWord = nextWord.Substring(cIndex + 1);
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            // word does not fit even on an empty line
                                            if (tmpLine.Length == 0)
                                                break;
                                            ret.Add(tmpLine.TrimEnd());
                                            totalHeight += widthInPixels.Height;
                                            cLine = "";
                                            tmpLine = "";
                                            continue;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                        if (c < words.Length - 1)
                            cLine += " ";
                    }
                    if (cLine.Length > 0)
                    {
                        ret.Add(cLine.TrimEnd());
                        // The last line adds the height from the final measurement made in the
                        // loop.
                        totalHeight += widthInPixels.Height;
                    }
                    totHeight = totalHeight;
                }
            }
            return ret;
        }

        /// <summary>
        /// Sets textBoxProps.Height in pixels so the lines fit once wrapped to the box width. Each
        /// line adds its wrapped GDI+ height plus the font's external leading per wrapped line, and
        /// blank lines add one full line spacing. Spacing from the font's design metrics adjusts
        /// the first and last lines, and fixed insets are added at the end.
        /// </summary>
        private static void CalculateTextBoxHeight(ref ExcelTextBoxProps textBoxProps, List<ExcelTextBoxLine> textBoxLines)
        {
            // 9.6 pixels is 0.1 inch at 96 pixels per inch, the same as the 91440 EMU left and
            // right insets the drawing writers set. Subtracting it twice gives the wrap width, for
            // example 300 - 19.2 = 280.8 for a 300-pixel box.
            const float globalOffset = 9.6F;
            // The 4.8-pixel top and bottom amounts (0.05 inch at 96 pixels per inch) are added
            // once at the end, and the sum is rounded up. For example, a text height of 40.3 gives
            // ceil(49.9) = 50.
            const float topOffset = 4.8F;
            const float bottomOffset = 4.8F;

            // Calculate available space for each line of text in the text box
            float availableWidth = textBoxProps.Width - (globalOffset * 2);

            // Adjust final textbox height by measuring height by first and last lines
            float totalHeight = 0;
            // i counts lines, blank ones included, so the first and last entries of the list can
            // get their spacing adjustments.
            int i = 0;
            foreach (var line in textBoxLines)
            {
                // The GDI+ style mirrors the props the drawing writer emits, so measuring uses the
                // same emphasis the run is written with.
                FontStyle style = FontStyle.Regular;
                if (line.TextProps.Bold)
                    style |= FontStyle.Bold;
                if (line.TextProps.Italic)
                    style |= FontStyle.Italic;
                if (line.TextProps.Underline != TextUnderlineValues.None)
                    style |= FontStyle.Underline;
                if (line.TextProps.Strike != TextStrikeValues.NoStrike)
                    style |= FontStyle.Strikeout;

                // Text is trimmed before use; a line whose Text is null throws, which AddTextBox
                // turns into a false return.
                string wrappedText;

                using (System.Drawing.Bitmap bm = new System.Drawing.Bitmap(10, 10))
                {
                    using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(bm))
                    {
                        // create actual font from font props
                        using (System.Drawing.Font font = new System.Drawing.Font(line.TextProps.Typeface, line.TextProps.FontSize, style, System.Drawing.GraphicsUnit.Point))
                        {
                            // measure height offset between GDI+ and excel font paragraph spacing
                            wrappedText = line.Text.Trim();
#region spacingCompensation

                            // Remember to always special-case simple values
                            float fontPixelHeight = font.FontFamily.GetEmHeight(style);

                            // Calculate the font's actual size (from points to pixels)
                            float fontPixelSize = font.Size / 72f * gr.DpiX;

                            // Calculate desired em height from the measurements we took above
                            // This will be the size we need the font to be to get the measurements we want
                            float desiredEmSize = fontPixelSize / fontPixelHeight;

                            // Get the internal leading area, which is essentially pixel padding above the height of the text
                            int emHeightCellAscent = font.FontFamily.GetCellAscent(style) ;
                            // Calculate the desired ascent by multiplying the value from GDI+ 
                            // (the value from GDI+ doesn't seem to work for some reason),
                            // by the correct size for the font
                            float cellAscent = desiredEmSize * emHeightCellAscent;
                         
                            // Design units become pixels through desiredEmSize. For a font with an
                            // em of 2048 units at 11 pt and 96 dpi, the pixel size is 11 / 72 * 96
                            // = 14.67. One unit is then about 0.00716 pixel, so a descent of 512
                            // units is about 3.67 pixels.
                            int emHeightCellDescent = font.FontFamily.GetCellDescent(style) ;
                            // Same thing for descent
                            float cellDescent = desiredEmSize * emHeightCellDescent;
                            
                            // Now we need to calculate font's internal leading, which is the distance from ascent to descent
                            int emHeightLineSpacing = font.FontFamily.GetLineSpacing(style) ;
                            // 'combinedHeight' is the total pixel height of the font minus the space above descent
                            float combinedHeight = cellAscent + cellDescent;
                            // Excess of spacing above/below ascent/descent
                            // We will 'compensate' it later
                            float topBottomSpacingExcess = combinedHeight - fontPixelSize;

                            // here goes the magic spacing, but not available through GDI+
                            float magicSpacing = desiredEmSize * emHeightLineSpacing;

                            // External leading is the distance from below descent to the top of the next ascent
                            float externalLeading = magicSpacing - combinedHeight;
#endregion
                            // Only the first line adds the excess of ascent plus descent over the
                            // font size, and the last line adds one external leading. With a
                            // single line, the first case wins and the leading is not added here.
                            if (i == 0)
                                totalHeight += topBottomSpacingExcess;
                            else if (i == textBoxLines.Count() - 1)
                                totalHeight += externalLeading;
                            // A blank line adds one full line spacing from the font metrics and
                            // skips wrapping, because wrapping empty text yields no lines.
                            if (wrappedText == "")
                            {
                                totalHeight += magicSpacing;
                                i++;
                                continue;    // empty lines not counted on word wrapping
                            }

                            float totHeight = 0;
                            // Wraps at availableWidth in this line's own font and style; totHeight
                            // receives the summed GDI+ heights of the wrapped lines.
                            var lines = WordWrapLine(wrappedText, line.TextProps.Typeface, line.TextProps.FontSize, style, availableWidth, ref totHeight);
                            // Adds the wrapped heights plus one external leading per wrapped line.
                            // For example, three wrapped lines of 18 pixels with 1.5 pixels of
                            // leading add 54 + 4.5 = 58.5.
                            totalHeight += totHeight + lines.Count() * externalLeading;
                        }
                    }
                }
                i++;
            }

            // update textbox structure
            textBoxProps.Height = (uint)(Math.Ceiling((double)(totalHeight + topOffset + bottomOffset)));
        }

        /// <summary>
        /// Paragraph form. Measures the lines that the paragraph drawing builder writes: one per
        /// run with its own props, then a blank default line for the empty paragraph after each
        /// input paragraph.
        /// </summary>
        private static void CalculateTextBoxHeight(ref ExcelTextBoxProps textBoxProps, List<ExcelTextBoxParagraph> textBoxParagraphs)
        {
            List<ExcelTextBoxLine> textBoxLines = new List<ExcelTextBoxLine>();
            foreach (var paragraph in textBoxParagraphs)
            {
                foreach (var run in paragraph.TextRuns)
                    textBoxLines.Add(new ExcelTextBoxLine(run.TextProps, run.Alignment) { Text = run.Text });
                // The blank line uses default props, 11 pt, the same size as the 1100 end
                // properties the writer gives each separating paragraph.
                textBoxLines.Add(new ExcelTextBoxLine() { Text = "" });
            }
            CalculateTextBoxHeight(ref textBoxProps, textBoxLines);
        }

        /// <summary>
        /// Returns the zero-based index of text in the shared string table, appending it when no
        /// item's inner text equals it. Example: with items a and b, c is appended and gets 2,
        /// while a returns 0. The search is linear, so a new text walks the whole table.
        /// </summary>
        private static int InsertSharedStringItem(string text, SharedStringTablePart shareStringPart)
        {
            // If the part does not contain a SharedStringTable, create one.
            if (shareStringPart.SharedStringTable == null)
            {
                // A newly added shared string part has no table yet; the first call creates it.
                shareStringPart.SharedStringTable = new SharedStringTable();
            }

            int i = 0;

            // Iterate through all the items in the SharedStringTable. If the text already exists, return its index.
            foreach (SharedStringItem item in shareStringPart.SharedStringTable.Elements<SharedStringItem>())
            {
                if (item.InnerText == text)
                {
                    return i;
                }

                i++;
            }

            // The text does not exist in the part. Create the SharedStringItem and return its index.
            shareStringPart.SharedStringTable.AppendChild(new SharedStringItem(new DocumentFormat.OpenXml.Spreadsheet.Text(text)));
            // The table part is written right after each new item is appended.
            shareStringPart.SharedStringTable.Save();

            // After a full pass, i equals the item count, which is the index of the item just
            // appended.
            return i;
        }

        // Given a worksheet and a row index, return the Row.
        private static Row GetRow(ref SheetData sheetData, uint rowIndex)
        {
            // Returns the row with rowIndex, creating it when it is absent.
            Row row;
            if (sheetData.Elements<Row>().Where(r => r.RowIndex == rowIndex).Count() != 0)
            {
                row = sheetData.Elements<Row>().Where(r => r.RowIndex == rowIndex).First();
            }
            else
            {
                // Example: with rows 1, 3 and 7, asking for 5 inserts it before 7, and asking for
                // 9 appends it.
                row = new Row() { RowIndex = rowIndex };
                // Rows stay in ascending order: the new row goes before the first higher one, or
                // last when there is none.
                sheetData.InsertBefore(row, sheetData.Elements<Row>().FirstOrDefault(r => r.RowIndex > rowIndex));
            }
            return row;
        }

        // Given a Row object and a column name, it will return the cell
        private static Cell GetRowCell(ref Row row, string columnName, uint rowIndex)
        {
            // Construct the cell reference.
            string cellReference = columnName + rowIndex;

            // If the Row element contains a Cell element that already refers to the cell object we are trying to add, return it.
            if (row.Elements<Cell>().Where(c => c.CellReference.Value == columnName + rowIndex).Count() > 0)
            {
                // The match is exact and case-sensitive, so b and B name different cells here,
                // although the insertion order below ignores case.
                return row.Elements<Cell>().Where(c => c.CellReference.Value == cellReference).First();
            }

            // Cells must be in sequential order according to CellReference. Determine where to insert the new cell.
            Cell refCell = null;
            // Every cell in the row needs a CellReference, since its Value is read for each one.
            foreach (Cell cell in row.Elements<Cell>())
            {
                // All cells of a row share its number, so a longer reference is a later column,
                // and references of the same length compare case-insensitively. For example, B1
                // goes before C1 and before AA1.
                if (cell.CellReference.Value.Length >= cellReference.Length)
                {
                    if (cell.CellReference.Value.Length > cellReference.Length ||
                        string.Compare(cell.CellReference.Value, cellReference, true) > 0)
                    {
                        refCell = cell;
                        // The first later cell is enough, because the cells are kept in order.
                        break;
                    }
                }
            }

            // The new cell has a reference but no value or type yet; callers set both.
            Cell newCell = new Cell() { CellReference = cellReference };
            // With no later cell, refCell is null and the new cell goes at the end of the row.
            row.InsertBefore(newCell, refCell);
            return newCell;
        }

        // Inserts a cell to a existing worksheet (DOM + content).
        private static Cell InsertCellInWorksheet(string columnName, uint rowIndex, WorksheetPart worksheetPart)
        {
            // Combines GetRow and GetRowCell for a single cell, and saves the worksheet before the
            // caller fills in the value.
            Worksheet worksheet = worksheetPart.Worksheet;
            SheetData sheetData = worksheet.GetFirstChild<SheetData>();

            // if the worksheet does not contain a row with the specified row index, insert one.
            Row row = GetRow(ref sheetData, rowIndex);

            // get a cell
            Cell cell = GetRowCell(ref row, columnName, rowIndex);

            // Save the worksheet.
            worksheet.Save();
            return cell;
        }

        /// <summary>
        /// Builds the drawing part for one text box anchored at one cell. The anchor cell and
        /// offsets come from X and Y, and the size from Width and Height. Each ExcelTextBoxLine
        /// becomes a paragraph with one run of its props, followed by one empty 11 pt paragraph.
        /// Fill and outline are written only when their styles are not None.
        /// </summary>
        private static void GenerateDrawingsPart1Content(DrawingsPart drawingsPart1, ref ExcelTextBoxProps textBoxProps, ref List<ExcelTextBoxLine> textBoxLines)
        {
            DW.WorksheetDrawing worksheetDrawing1 = new DW.WorksheetDrawing();
            worksheetDrawing1.AddNamespaceDeclaration("xdr", "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing");
            worksheetDrawing1.AddNamespaceDeclaration("a", "http://schemas.openxmlformats.org/drawingml/2006/main");

            DW.OneCellAnchor oneCellAnchor1 = new DW.OneCellAnchor();
            DW.FromMarker fromMarker1 = new DW.FromMarker();
            DW.ColumnId columnId1 = new DW.ColumnId();

            // calculate colmodId and offset on pixels
            uint colIndex = (uint)((float)textBoxProps.X / ExcelFile.ColumnWidthPixels );
            // X is split into whole columns of ColumnWidthPixels plus leftover pixels, turned into
            // EMU at 96 pixels per inch. Example: X = 150 with 64-pixel columns gives column 2 and
            // 22 pixels, so 22 / 96 * 914400 = 209550 EMU.
            uint colOffset = (uint)((float)(textBoxProps.X % ExcelFile.ColumnWidthPixels) / (float)96 * 914400F);
            columnId1.Text = colIndex.ToString();

            DW.ColumnOffset columnOffset1 = new DW.ColumnOffset();
            columnOffset1.Text = colOffset.ToString();

            DW.RowId rowId1 = new DW.RowId();

            // calculate rowIndex and offset on pixels
            uint rowIndex = (uint)((float)textBoxProps.Y / (float)20);
            // Rows are taken as 20 pixels high. Example: Y = 45 gives row 2 with 5 pixels left, so
            // 5 / 96 * 914400 = 47625 EMU.
            uint rowOffset = (uint)((float)(textBoxProps.Y % 20) / (float)96 * 914400F);
            rowId1.Text = rowIndex.ToString();

            DW.RowOffset rowOffset1 = new DW.RowOffset();
            rowOffset1.Text = rowOffset.ToString();

            fromMarker1.Append(columnId1);
            fromMarker1.Append(columnOffset1);
            fromMarker1.Append(rowId1);
            fromMarker1.Append(rowOffset1);

            // Screen pixels per inch, for turning pixels into EMU at 914400 per inch.
            float xPixelsPerInch = 96F;
            float yPixelsPerInch = 96F;

            // Each pixel is 9525 EMU, so a 300-pixel width gives 2857500. Math.Ceiling lifts any
            // float shortfall to the next whole EMU.
            long xWidth = (long)Math.Ceiling(((float)textBoxProps.Width / xPixelsPerInch) * 914400F);
            long yWidth = (long)Math.Ceiling(((float)textBoxProps.Height / yPixelsPerInch) * 914400F);

            // The anchor's Extent and the shape's Extents below carry the same size.
            DW.Extent extent1 = new DW.Extent() { Cx = xWidth, Cy = yWidth };
            DW.Shape shape1 = new DW.Shape() { Macro = "", TextLink = "" };

            DW.NonVisualShapeProperties nonVisualShapeProperties1 = new DW.NonVisualShapeProperties();
            DW.NonVisualDrawingProperties nonVisualDrawingProperties1 = new DW.NonVisualDrawingProperties() { Id = (UInt32Value)3U, Name = "TextBox 1" };

            A.NonVisualDrawingPropertiesExtensionList nonVisualDrawingPropertiesExtensionList1 = new A.NonVisualDrawingPropertiesExtensionList();

            A.NonVisualDrawingPropertiesExtension nonVisualDrawingPropertiesExtension1 = new A.NonVisualDrawingPropertiesExtension() { Uri = "{FF2B5EF4-FFF2-40B4-BE49-F238E27FC236}" };
            OpenXmlUnknownElement openXmlUnknownElement1 = OpenXmlUnknownElement.CreateOpenXmlUnknownElement("<a16:creationId xmlns:a16=\"http://schemas.microsoft.com/office/drawing/2014/main\" id=\"{A2B9B4C4-1ABA-D1DB-14C7-5FF0DB365779}\" />");
            nonVisualDrawingPropertiesExtension1.Append(openXmlUnknownElement1);

            A.NonVisualDrawingPropertiesExtension nonVisualDrawingPropertiesExtension2 = new A.NonVisualDrawingPropertiesExtension() { Uri = "{147F2762-F138-4A5C-976F-8EAC2B608ADB}" };
            OpenXmlUnknownElement openXmlUnknownElement2 = OpenXmlUnknownElement.CreateOpenXmlUnknownElement("<a16:predDERef xmlns:a16=\"http://schemas.microsoft.com/office/drawing/2014/main\" pred=\"{00000000-0008-0000-0000-000002000000}\" />");
            nonVisualDrawingPropertiesExtension2.Append(openXmlUnknownElement2);

            nonVisualDrawingPropertiesExtensionList1.Append(nonVisualDrawingPropertiesExtension1);
            nonVisualDrawingPropertiesExtensionList1.Append(nonVisualDrawingPropertiesExtension2);

            nonVisualDrawingProperties1.Append(nonVisualDrawingPropertiesExtensionList1);

            DW.NonVisualShapeDrawingProperties nonVisualShapeDrawingProperties1 = new DW.NonVisualShapeDrawingProperties() { TextBox = true };

            nonVisualShapeProperties1.Append(nonVisualDrawingProperties1);
            nonVisualShapeProperties1.Append(nonVisualShapeDrawingProperties1);

            DW.ShapeProperties shapeProperties1 = new DW.ShapeProperties();

            A.Transform2D transform2D1 = new A.Transform2D();
            // The shape transform repeats the position as absolute EMU from X and Y, while the
            // anchor above gives it relative to a cell.
            long xOffset = (long)Math.Ceiling(((float)textBoxProps.X / xPixelsPerInch) * 914400F);
            long yOffset = (long)Math.Ceiling(((float)textBoxProps.Y / yPixelsPerInch) * 914400F);
            A.Offset offset1 = new A.Offset() { X = xOffset, Y = yOffset };
            A.Extents extents1 = new A.Extents() { Cx = xWidth, Cy = yWidth };

            transform2D1.Append(offset1);
            transform2D1.Append(extents1);

            A.PresetGeometry presetGeometry1 = new A.PresetGeometry() { Preset = A.ShapeTypeValues.Rectangle };
            A.AdjustValueList adjustValueList1 = new A.AdjustValueList();

            presetGeometry1.Append(adjustValueList1);

            A.ExtensionList extensionList1 = new A.ExtensionList();

            A.Extension extension1 = new A.Extension() { Uri = "{C807C97D-BFC1-408E-A445-0C87EB9F89A2}" };
            OpenXmlUnknownElement openXmlUnknownElement3 = OpenXmlUnknownElement.CreateOpenXmlUnknownElement("<ask:lineSketchStyleProps xmlns:ask=\"http://schemas.microsoft.com/office/drawing/2018/sketchyshapes\"><ask:type><ask:lineSketchNone /></ask:type></ask:lineSketchStyleProps>");

            extension1.Append(openXmlUnknownElement3);

            extensionList1.Append(extension1);

            shapeProperties1.Append(transform2D1);
            shapeProperties1.Append(presetGeometry1);

            DW.ShapeStyle shapeStyle1;
            A.LineReference lineReference1;
            A.FillReference fillReference1;
            A.EffectReference effectReference1;
            A.FontReference fontReference1;
            DW.TextBody textBody1;
            A.BodyProperties bodyProperties1;
            A.ListStyle listStyle1;
            A.Paragraph paragraph1;
            A.EndParagraphRunProperties endParagraphRunProperties1;
            DW.ClientData clientData1;

            if (textBoxProps.FillStyle != ExcelTextBoxFillStyle.None)
            {
                A.SolidFill solidFill1 = new A.SolidFill();
                A.RgbColorModelHex rgbColorModelHex1 = new A.RgbColorModelHex() { Val = textBoxProps.FillColor.Val };
                solidFill1.Append(rgbColorModelHex1);
                shapeProperties1.Append(solidFill1);
            }

            if (textBoxProps.OutlineStyle != ExcelTextBoxOutlineStyle.None)
            {
                // Points become EMU at 12700 per point, so the default 0.75 pt is 0.75 / 72 *
                // 914400 = 9525.
                int outlineWidth = (int)((textBoxProps.OutlineWidthPts / 72.0F) * 914400F);
                // OutlineLineStyle is cast by number to the DrawingML compound line enum.
                A.Outline outline1 = new A.Outline() { Width = outlineWidth, CompoundLineType = (A.CompoundLineValues)textBoxProps.OutlineLineStyle };
                A.SolidFill solidFill2 = new A.SolidFill();
                A.RgbColorModelHex rgbColorModelHex2 = new A.RgbColorModelHex() { Val = textBoxProps.OutlineColor.Val };
                solidFill2.Append(rgbColorModelHex2);
                outline1.Append(solidFill2);
                shapeProperties1.Append(outline1);
            }

            shapeStyle1 = new DW.ShapeStyle();
            lineReference1 = new A.LineReference() { Index = (UInt32Value)0U };
            fillReference1 = new A.FillReference() { Index = (UInt32Value)0U };
            effectReference1 = new A.EffectReference() { Index = (UInt32Value)0U };
            fontReference1 = new A.FontReference() { Index = A.FontCollectionIndexValues.Minor };
            shapeStyle1.Append(lineReference1);
            shapeStyle1.Append(fillReference1);
            shapeStyle1.Append(effectReference1);
            shapeStyle1.Append(fontReference1);

            textBody1 = new DW.TextBody();
            // Square wrap with 91440 EMU left and right insets, 0.1 inch or 9.6 pixels each, which
            // CalculateTextBoxHeight subtracts from the width. Text is anchored at the top.
            bodyProperties1 = new A.BodyProperties() { Wrap = A.TextWrappingValues.Square, LeftInset = 91440, RightInset = 91440, RightToLeftColumns = false, Anchor = A.TextAnchoringTypeValues.Top };
            listStyle1 = new A.ListStyle();

            textBody1.Append(bodyProperties1);
            textBody1.Append(listStyle1);

            // Insert Paragraphs
            foreach (var line in textBoxLines)
            {
                A.Paragraph p = new A.Paragraph();
                A.ParagraphProperties pp1 = new A.ParagraphProperties() { Alignment = (A.TextAlignmentTypeValues)line.Alignment };
                A.LineSpacing ls = new A.LineSpacing();
                // DrawingML percentages are in thousandths of a percent, so 100000 is 100%, single
                // line spacing.
                A.SpacingPercent sp = new A.SpacingPercent() { Val = 100000};
                ls.Append(sp);
                pp1.Append(ls);

                A.Run r1 = new A.Run();

                A.RunProperties rp1 = new A.RunProperties() { Language = "en-US" };
                // DrawingML run sizes are in hundredths of a point, so 11 becomes 1100.
                rp1.FontSize = line.TextProps.FontSize * 100;
                rp1.Underline = (A.TextUnderlineValues)line.TextProps.Underline;
                rp1.Bold = line.TextProps.Bold;
                rp1.Italic = line.TextProps.Italic;
                rp1.Strike = (A.TextStrikeValues)line.TextProps.Strike;
                rp1.Spacing = -1;

                // An underline fill is written only when the cast underline value is above 0, that
                // is, for any member other than None.
                if ((int)rp1.Underline.Value > 0)
                {
                    A.UnderlineFill uf1 = new A.UnderlineFill();
                    A.SolidFill sf1a = new A.SolidFill();
                    A.RgbColorModelHex rgbColorModelHex1a = new A.RgbColorModelHex() { Val = line.TextProps.UnderlineColor.Val };
                    sf1a.Append(rgbColorModelHex1a);
                    uf1.Append(sf1a);
                    rp1.Append(uf1);
                }

                A.SolidFill sf1 = new A.SolidFill();
                A.RgbColorModelHex rgbColorModelHex3 = new A.RgbColorModelHex() { Val = line.TextProps.FontColor.Val };
                sf1.Append(rgbColorModelHex3);
                rp1.Append(sf1);

                A.LatinFont lf1 = new A.LatinFont() { Typeface = line.TextProps.Typeface };
                // +mn-lt refers to the theme's minor Latin font and is used for the run's East
                // Asian text.
                A.EastAsianFont eaf1 = new A.EastAsianFont() { Typeface = "+mn-lt" };
                rp1.Append(lf1);
                rp1.Append(eaf1);

                A.Text t1 = new A.Text();
                // Text is written as stored, without the trimming the height calculation applies.
                t1.Text = line.Text;

                p.Append(pp1);

                r1.Append(rp1);
                r1.Append(t1);

                p.Append(r1);
                textBody1.Append(p);
            }

            // A final empty paragraph with 11 pt end properties follows all the lines.
            paragraph1 = new A.Paragraph();
            endParagraphRunProperties1 = new A.EndParagraphRunProperties() { Language = "en-US", FontSize = 1100 };

            paragraph1.Append(endParagraphRunProperties1);

            textBody1.Append(paragraph1);

            shape1.Append(nonVisualShapeProperties1);
            shape1.Append(shapeProperties1);
            shape1.Append(shapeStyle1);
            shape1.Append(textBody1);

            clientData1 = new DW.ClientData();

            // Anchor children go in the order the format requires: from marker, extent, shape,
            // then client data.
            oneCellAnchor1.Append(fromMarker1);
            oneCellAnchor1.Append(extent1);
            oneCellAnchor1.Append(shape1);
            oneCellAnchor1.Append(clientData1);

            worksheetDrawing1.Append(oneCellAnchor1);

            drawingsPart1.WorksheetDrawing = worksheetDrawing1;
        }

        /// <summary>
        /// Paragraph form of the drawing writer. Each run of each paragraph becomes its own
        /// DrawingML paragraph, and an empty 11 pt paragraph follows the runs of each input
        /// paragraph. Unlike the line form, positions and sizes are truncated to whole EMU rather
        /// than rounded up, and the shape id is 2.
        /// </summary>
        private static void GenerateDrawingsPart1Content(DrawingsPart drawingsPart1, ref ExcelTextBoxProps textBoxProps, ref List<ExcelTextBoxParagraph> textBoxParagraphs)
        {
            DW.WorksheetDrawing worksheetDrawing1 = new DW.WorksheetDrawing();
            worksheetDrawing1.AddNamespaceDeclaration("xdr", "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing");
            worksheetDrawing1.AddNamespaceDeclaration("a", "http://schemas.openxmlformats.org/drawingml/2006/main");

            DW.OneCellAnchor oneCellAnchor1 = new DW.OneCellAnchor();
            DW.FromMarker fromMarker1 = new DW.FromMarker();
            DW.ColumnId columnId1 = new DW.ColumnId();

            // calculate colmodId and offset on pixels
            uint colIndex = (uint)((float)textBoxProps.X / ExcelFile.ColumnWidthPixels );
            // Same column and row split as the line form: whole columns of ColumnWidthPixels, rows
            // of 20 pixels, and leftovers in EMU.
            uint colOffset = (uint)((float)(textBoxProps.X % ExcelFile.ColumnWidthPixels) / (float)96 * 914400F);
            columnId1.Text = colIndex.ToString();

            DW.ColumnOffset columnOffset1 = new DW.ColumnOffset();
            columnOffset1.Text = colOffset.ToString();

            DW.RowId rowId1 = new DW.RowId();

            // calculate rowIndex and offset on pixels
            uint rowIndex = (uint)((float)textBoxProps.Y / (float)20);
            uint rowOffset = (uint)((float)(textBoxProps.Y % 20) / (float)96 * 914400F);
            rowId1.Text = rowIndex.ToString();

            DW.RowOffset rowOffset1 = new DW.RowOffset();
            rowOffset1.Text = rowOffset.ToString();

            fromMarker1.Append(columnId1);
            fromMarker1.Append(columnOffset1);
            fromMarker1.Append(rowId1);
            fromMarker1.Append(rowOffset1);

            // Screen pixels per inch, for turning pixels into EMU at 914400 per inch.
            float xPixelsPerInch = 96F;
            float yPixelsPerInch = 96F;

            // Whole pixels are whole multiples of 9525 EMU, so the cast only drops whatever
            // fraction float rounding leaves.
            long xWidth = (long)(((float)textBoxProps.Width / xPixelsPerInch) * 914400F);
            long yWidth = (long)(((float)textBoxProps.Height / yPixelsPerInch) * 914400F);

            DW.Extent extent1 = new DW.Extent() { Cx = xWidth, Cy = yWidth };
            DW.Shape shape1 = new DW.Shape() { Macro = "", TextLink = "" };

            DW.NonVisualShapeProperties nonVisualShapeProperties1 = new DW.NonVisualShapeProperties();
            DW.NonVisualDrawingProperties nonVisualDrawingProperties1 = new DW.NonVisualDrawingProperties() { Id = (UInt32Value)2U, Name = "TextBox 1" };

            A.NonVisualDrawingPropertiesExtensionList nonVisualDrawingPropertiesExtensionList1 = new A.NonVisualDrawingPropertiesExtensionList();

            A.NonVisualDrawingPropertiesExtension nonVisualDrawingPropertiesExtension1 = new A.NonVisualDrawingPropertiesExtension() { Uri = "{FF2B5EF4-FFF2-40B4-BE49-F238E27FC236}" };
            OpenXmlUnknownElement openXmlUnknownElement1 = OpenXmlUnknownElement.CreateOpenXmlUnknownElement("<a16:creationId xmlns:a16=\"http://schemas.microsoft.com/office/drawing/2014/main\" id=\"{79DC34E4-616A-4E4A-8FC9-2065903DEACF}\" />");
            nonVisualDrawingPropertiesExtension1.Append(openXmlUnknownElement1);

            nonVisualDrawingPropertiesExtensionList1.Append(nonVisualDrawingPropertiesExtension1);

            nonVisualDrawingProperties1.Append(nonVisualDrawingPropertiesExtensionList1);

            DW.NonVisualShapeDrawingProperties nonVisualShapeDrawingProperties1 = new DW.NonVisualShapeDrawingProperties() { TextBox = true };

            nonVisualShapeProperties1.Append(nonVisualDrawingProperties1);
            nonVisualShapeProperties1.Append(nonVisualShapeDrawingProperties1);

            DW.ShapeProperties shapeProperties1 = new DW.ShapeProperties();

            A.Transform2D transform2D1 = new A.Transform2D();
            long xOffset = (long)(((float)textBoxProps.X / xPixelsPerInch) * 914400F);
            long yOffset = (long)(((float)textBoxProps.Y / yPixelsPerInch) * 914400F);
            A.Offset offset1 = new A.Offset() { X = xOffset, Y = yOffset };
            A.Extents extents1 = new A.Extents() { Cx = xWidth, Cy = yWidth };

            transform2D1.Append(offset1);
            transform2D1.Append(extents1);

            A.PresetGeometry presetGeometry1 = new A.PresetGeometry() { Preset = A.ShapeTypeValues.Rectangle };
            A.AdjustValueList adjustValueList1 = new A.AdjustValueList();

            presetGeometry1.Append(adjustValueList1);

            A.ExtensionList extensionList1 = new A.ExtensionList();

            A.Extension extension1 = new A.Extension() { Uri = "{C807C97D-BFC1-408E-A445-0C87EB9F89A2}" };
            OpenXmlUnknownElement openXmlUnknownElement3 = OpenXmlUnknownElement.CreateOpenXmlUnknownElement("<ask:lineSketchStyleProps xmlns:ask=\"http://schemas.microsoft.com/office/drawing/2018/sketchyshapes\"><ask:type><ask:lineSketchNone /></ask:type></ask:lineSketchStyleProps>");

            extension1.Append(openXmlUnknownElement3);

            extensionList1.Append(extension1);

            shapeProperties1.Append(transform2D1);
            shapeProperties1.Append(presetGeometry1);

            DW.ShapeStyle shapeStyle1;
            A.LineReference lineReference1;
            A.FillReference fillReference1;
            A.EffectReference effectReference1;
            A.FontReference fontReference1;
            DW.TextBody textBody1;
            A.BodyProperties bodyProperties1;
            A.ListStyle listStyle1;
            A.Paragraph paragraph1;
            A.EndParagraphRunProperties endParagraphRunProperties1;
            DW.ClientData clientData1;

            if (textBoxProps.FillStyle != ExcelTextBoxFillStyle.None)
            {
                A.SolidFill solidFill1 = new A.SolidFill();
                A.RgbColorModelHex rgbColorModelHex1 = new A.RgbColorModelHex() { Val = textBoxProps.FillColor.Val };
                solidFill1.Append(rgbColorModelHex1);
                shapeProperties1.Append(solidFill1);
            }

            if (textBoxProps.OutlineStyle != ExcelTextBoxOutlineStyle.None)
            {
                int outlineWidth = (int)((textBoxProps.OutlineWidthPts / 72.0F) * 914400F);
                A.Outline outline1 = new A.Outline() { Width = outlineWidth, CompoundLineType = (A.CompoundLineValues)textBoxProps.OutlineLineStyle };
                A.SolidFill solidFill2 = new A.SolidFill();
                A.RgbColorModelHex rgbColorModelHex2 = new A.RgbColorModelHex() { Val = textBoxProps.OutlineColor.Val };
                solidFill2.Append(rgbColorModelHex2);
                outline1.Append(solidFill2);
                shapeProperties1.Append(outline1);
            }

            shapeStyle1 = new DW.ShapeStyle();
            lineReference1 = new A.LineReference() { Index = (UInt32Value)0U };
            fillReference1 = new A.FillReference() { Index = (UInt32Value)0U };
            effectReference1 = new A.EffectReference() { Index = (UInt32Value)0U };
            fontReference1 = new A.FontReference() { Index = A.FontCollectionIndexValues.Minor };
            shapeStyle1.Append(lineReference1);
            shapeStyle1.Append(fillReference1);
            shapeStyle1.Append(effectReference1);
            shapeStyle1.Append(fontReference1);

            textBody1 = new DW.TextBody();
            bodyProperties1 = new A.BodyProperties() { Wrap = A.TextWrappingValues.Square, LeftInset = 91440, RightInset = 91440, RightToLeftColumns = false, Anchor = A.TextAnchoringTypeValues.Top };
            listStyle1 = new A.ListStyle();

            textBody1.Append(bodyProperties1);
            textBody1.Append(listStyle1);

            // Insert Paragraph and Runs
            foreach (var paragraph in textBoxParagraphs)
            {
                // Each run becomes its own paragraph with the run's alignment, so the runs of one
                // input paragraph appear on separate lines.
                foreach (var line in paragraph.TextRuns)
                {
                    A.Paragraph p = new A.Paragraph();
                    A.ParagraphProperties pp1 = new A.ParagraphProperties() { Alignment = (A.TextAlignmentTypeValues)line.Alignment };
                    A.LineSpacing ls = new A.LineSpacing();
                    A.SpacingPercent sp = new A.SpacingPercent() { Val = 100000 };
                    ls.Append(sp);
                    pp1.Append(ls);

                    A.Run r1 = new A.Run();

                    A.RunProperties rp1 = new A.RunProperties() { Language = "en-US" };
                    rp1.FontSize = line.TextProps.FontSize * 100;
                    rp1.Underline = (A.TextUnderlineValues)line.TextProps.Underline;
                    rp1.Bold = line.TextProps.Bold;
                    rp1.Italic = line.TextProps.Italic;
                    rp1.Strike = (A.TextStrikeValues)line.TextProps.Strike;
                    rp1.Spacing = -1;

                    // The test compares with None directly, which selects the same cases as the
                    // numeric test in the line form.
                    if (rp1.Underline.Value != A.TextUnderlineValues.None)
                    {
                        A.UnderlineFill uf1 = new A.UnderlineFill();
                        A.SolidFill sf1a = new A.SolidFill();
                        A.RgbColorModelHex rgbColorModelHex1a = new A.RgbColorModelHex() { Val = line.TextProps.UnderlineColor.Val };
                        sf1a.Append(rgbColorModelHex1a);
                        uf1.Append(sf1a);
                        rp1.Append(uf1);
                    }

                    A.SolidFill sf1 = new A.SolidFill();
                    A.RgbColorModelHex rgbColorModelHex3 = new A.RgbColorModelHex() { Val = line.TextProps.FontColor.Val };
                    sf1.Append(rgbColorModelHex3);
                    rp1.Append(sf1);

                    A.LatinFont lf1 = new A.LatinFont() { Typeface = line.TextProps.Typeface };
                    A.EastAsianFont eaf1 = new A.EastAsianFont() { Typeface = "+mn-lt" };
                    rp1.Append(lf1);
                    rp1.Append(eaf1);

                    A.Text t1 = new A.Text();
                    t1.Text = line.Text;

                    p.Append(pp1);

                    r1.Append(rp1);
                    r1.Append(t1);

                    p.Append(r1);
                    textBody1.Append(p);
                }

                // This empty paragraph after each input paragraph's runs is the blank line the
                // paragraph height calculation adds.
                paragraph1 = new A.Paragraph();
                endParagraphRunProperties1 = new A.EndParagraphRunProperties() { Language = "en-US", FontSize = 1100 };

                paragraph1.Append(endParagraphRunProperties1);

                textBody1.Append(paragraph1);
            }

            shape1.Append(nonVisualShapeProperties1);
            shape1.Append(shapeProperties1);
            shape1.Append(shapeStyle1);
            shape1.Append(textBody1);

            clientData1 = new DW.ClientData();

            oneCellAnchor1.Append(fromMarker1);
            oneCellAnchor1.Append(extent1);
            oneCellAnchor1.Append(shape1);
            oneCellAnchor1.Append(clientData1);

            worksheetDrawing1.Append(oneCellAnchor1);

            drawingsPart1.WorksheetDrawing = worksheetDrawing1;
        }
    }
}
