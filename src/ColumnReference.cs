using System;
using System.Collections.Generic;
using System.Linq;

namespace ExcelFileUtils
{
    internal struct ColumnReference 
    {
      

        /// <summary>
        /// Zero-based column index, so column "A" is stored as 0.
        /// </summary>
        private readonly uint _ColumnIndex;
        
        /// <summary>
        /// Subtracting this from an uppercase ASCII letter maps 'A' to 1 through 'Z' to 26.
        /// </summary>
        private const int AsciiTrim = 64;

        /// <summary>
        /// Equals 26, the base of the letter numbering.
        /// </summary>
        private const int LastChar = 'Z' - AsciiTrim;

        private ColumnReference(uint columnIndex)
        {
            this._ColumnIndex = columnIndex;
        }

        private ColumnReference(string columnName)
        {
            columnName = columnName.ToUpperInvariant();


            // Reads the name as a base-26 number whose digits run from 1 to 26, last letter first,
            // then subtracts one to make it zero-based; "AB" gives 2 + 1*26 = 28, stored as 27.
            _ColumnIndex = (uint)columnName.Reverse()
                                           .Select(ch => ch - AsciiTrim)
                                           .Select((ch, i) => ch * Math.Pow(LastChar, i))
                                           .Sum() - 1;
        }

        public string ColumnName
        {
            get
            {
                // Inverts the parse: shifts back to one-based, then takes off the lowest letter on
                // each pass.
                var index = _ColumnIndex + 1;
                var result = new Stack<char>();

                while (index > 0)
                {
                    var currentLetterNumber = index % LastChar;
                    // There is no zero digit, so a remainder of 0 means 'Z' (26); index 26 yields
                    // "Z" and ends the loop.
                    if (currentLetterNumber == 0)
                        currentLetterNumber = LastChar;

                    result.Push((char)(currentLetterNumber + AsciiTrim));
                    // Drops the letter just pushed and divides out the base; for 28, 'B' is
                    // pushed, leaving 1, which gives 'A'.
                    index = (index - currentLetterNumber) / LastChar;
                }

                // The stack yields the last-pushed, highest letter first, so the letters come out
                // in reading order, here "AB".
                return string.Concat(result);
            }
        }

        public override string ToString()
        {
            return ColumnName;
        }

        public static implicit operator uint(ColumnReference r)
        {
            return r._ColumnIndex;
        }

        public static implicit operator int (ColumnReference r)
        {
            return (int) r._ColumnIndex;
        }

        public static implicit operator string(ColumnReference r)
        {
            return r.ColumnName;
        }

        public static explicit operator ColumnReference(uint index)
        {
            return new ColumnReference(index);
        }
        public static explicit operator ColumnReference(int index)
        {
            return new ColumnReference((uint)index);
        }

        public static explicit operator ColumnReference(string columnName)
        {
            return new ColumnReference(columnName);
        }
    }
}
