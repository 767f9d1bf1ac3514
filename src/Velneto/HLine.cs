using System;

namespace Velneto
{
    /// <summary>
    /// A horizontal scan line at y from xmin to xmax. The ends may be given in either direction;
    /// xmin always holds the smaller.
    /// </summary>
    public class HLine
    {
        public long y, xmin, xmax;

        public HLine(long y, long x1, long x2)
        {
            this.y = y;
            xmin = Math.Min(x1, x2);
            xmax = Math.Max(x1, x2);
        }
    }
}
