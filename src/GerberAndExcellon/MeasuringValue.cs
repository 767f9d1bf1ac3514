/*
 * Pairs a number with the unit it is measured in, converting only when a different known unit is
 * requested.
 */
using System;
using System.Text;

namespace GerberAndExcellon
{
    public enum MeasuringMode
    {
        Unknown = 0,
        Inches = 1,
        Milimeters = 2,
        Centimeters = 3,
        Meters = 4,
        Thou = 5
    }

    public class MeasuringValue
    {
        double value;
        public MeasuringMode mode;

        public MeasuringValue()
        {
            Set(0, MeasuringMode.Unknown);
        }

        public MeasuringValue(double value, MeasuringMode mode)
        {
            Set(value, mode);
        }

        public double Get()
        {
            return value;
        }

        public double Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Returns the stored number unchanged when the units match or either side is Unknown.
        /// Otherwise it calls GerbExCommon.Convert with the stored unit, the number and the
        /// requested unit.
        /// </summary>
        public double Get(MeasuringMode returnmode)
        {
            if (mode == returnmode || mode == MeasuringMode.Unknown || returnmode == MeasuringMode.Unknown)
                return value;
            else
                return GerbExCommon.Convert(mode, value, returnmode);
        }

        /// <summary>
        /// Changes the number but keeps the current unit.
        /// </summary>
        public void Set(double value)
        {
            this.value = value;
        }

        public void Set(double value, MeasuringMode mode)
        {
            this.value = value;
            this.mode = mode;
        }

        /// <summary>
        /// Only the number is printed, with no unit, in the current culture's format.
        /// </summary>
        public override string ToString()
        {
            return value.ToString();
        }
    }
}
