using System.Drawing;

using ClipperLib;

namespace GerberAndExcellon
{
    /// <summary>
    /// Digits before and after the decimal point in drill coordinates, e.g. Inches_2_4 reads 2
    /// integer and 4 fractional digits.
    /// </summary>
    public enum DrillFormat
    {
        Unknown,
        Inches_2_3,
        Inches_2_4,
        Inches_2_5,
        Milimeters_4_2,
        Milimeters_4_3,
        Milimeters_4_4,
    }

}
