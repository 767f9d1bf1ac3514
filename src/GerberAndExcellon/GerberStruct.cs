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

    public enum GerberAperuteType
    {
        Unknown,
        Circle,
        Rectangle,
        Oval,
        Polygon,
    }

    public enum GerberCoordinatesType
    {
        Absolute,
        Incremental,
    }

    public enum GerberElementType
    {
        None,
        Line,
        Point,
        Arc,
    }

    public enum GerberInterpolationType
    {
        Linear,
        CW,
        CCW,
    }

    /// <summary>
    /// Which zeros a coordinate omits; this decides how a short digit string is aligned.
    /// </summary>
    public enum GerberOmitZeros
    {
        None,
        Leading,
        Trailing,
    }

    public enum MeasuringMode
    {
        Unknown,
        Inches,
        Mils,
        Centimeters,
        Milimeters,
    }

}
