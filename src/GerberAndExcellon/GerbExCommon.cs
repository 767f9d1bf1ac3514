namespace GerberAndExcellon
{
    public static class GerbExCommon
    {
        /// <summary>
        /// How many millimetres one unit of the mode holds. MeasuringValue never converts Unknown.
        /// </summary>
        private static double Milimeters(MeasuringMode mode)
        {
            switch (mode)
            {
                case MeasuringMode.Inches: return 25.4;
                case MeasuringMode.Centimeters: return 10.0;
                case MeasuringMode.Meters: return 1000.0;
                case MeasuringMode.Thou: return 0.0254;
                default: return 1.0;
            }
        }

        public static double Convert(MeasuringMode mode, double value, MeasuringMode returnmode)
        {
            return value * Milimeters(mode) / Milimeters(returnmode);
        }
    }
}
