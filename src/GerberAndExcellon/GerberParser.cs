using System;
using System.Globalization;

namespace GerberAndExcellon
{
    /// <summary>
    /// Reads one line of a Gerber file from left to right. Setting text starts again at its first
    /// character; the end of the line reads as '\0'. Each Get returns false, and consumes nothing,
    /// when what it reads is not there.
    /// </summary>
    public class GerberParser
    {
        private string line = "";
        private int pos;

        public string text
        {
            get { return line; }
            set { line = value; pos = 0; }
        }

        public char CheckChar()
        {
            return pos < line.Length ? line[pos] : '\0';
        }

        public char GetChar()
        {
            char ch = CheckChar();
            if (pos < line.Length) pos++;
            return ch;
        }

        public string GetString(int n)
        {
            string rv = line.Substring(pos, Math.Min(n, line.Length - pos));
            pos += rv.Length;
            return rv;
        }

        public bool GetDigit(out int value)
        {
            value = 0;
            if (char.IsDigit(CheckChar()) == false) return false;
            value = GetChar() - '0';
            return true;
        }

        /// <summary>
        /// Reads an optional sign, then digits, and a decimal point among them when point is set.
        /// Returns "" and stays in place when no digit follows.
        /// </summary>
        private string GetNumberString(bool point)
        {
            int start = pos;
            bool digits = false;
            if (CheckChar() == '-' || CheckChar() == '+') pos++;
            while (char.IsDigit(CheckChar()) || (point && CheckChar() == '.'))
            {
                if (GetChar() == '.') point = false;
                else digits = true;
            }
            if (digits) return line.Substring(start, pos - start);
            pos = start;
            return "";
        }

        public bool GetInt(out int value)
        {
            return int.TryParse(GetNumberString(false), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value);
        }

        public bool GetDouble(out double value)
        {
            return double.TryParse(GetNumberString(true), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Reads a coordinate written without a point. With trailing zeros omitted the digits are
        /// aligned from the left, so they are padded to intdigits + decdigits first; otherwise they
        /// are aligned from the right. Format 2.4: "15" is 15.0 under T and 0.0015 under L.
        /// </summary>
        public bool GetCoordinate(out double value, GerberOmitZeros omitzeros, int intdigits, int decdigits)
        {
            value = 0;
            string s = GetNumberString(false);
            if (s.Length == 0) return false;
            string digits = s.TrimStart('-', '+');
            if (omitzeros == GerberOmitZeros.Trailing) digits = digits.PadRight(intdigits + decdigits, '0');
            value = double.Parse(digits, CultureInfo.InvariantCulture) / Math.Pow(10, decdigits);
            if (s[0] == '-') value = -value;
            return true;
        }
    }
}
