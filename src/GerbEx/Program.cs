/*
 * Reads a Gerber file and an Excellon drill file named on the command line and prints what it
 * finds, returning 1 at the first failure and 0 at the end. The Gerber's measuring mode becomes
 * the unit for drill sizes and hole positions. Holes are grouped by diameter, given one tool per
 * diameter and routed tool by tool from the origin. The board's bounding box is then scaled to
 * integers, sliced into horizontal lines and walked line to line.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

using Velneto;

using GerberAndExcellon;

using ClipperLib;

namespace GerbEx
{
    /// <summary>
    /// Loads a Gerber and a drill file, routes the holes tool by tool and slices the board's area
    /// into scan lines, printing each result.
    /// </summary>
    static class Program
    {
        public static int Main(string[] args)
        {
            double step = 0;
            // The step is parsed with the invariant culture, so "0.1" means one tenth under any
            // locale; a zero or negative step prints the usage before any file is read.
            if (args.Length < 3 || !double.TryParse(args[2], NumberStyles.Float, CultureInfo.InvariantCulture, out step) || step <= 0)
            {
                Console.WriteLine("Usage: GerbEx <gerber file> <drill file> <slice step>  (slice step > 0, in the Gerber's units)");
                return 1;
            }

            Gerber gerber = new Gerber();
            if (gerber.Load(args[0]) == false)
            {
                Console.WriteLine(gerber.GetErrorStr());
                return 1;
            }
            // Every later length is converted into this mode, and MeasuringValue.Get returns a
            // value unchanged when either side is Unknown.
            MeasuringMode units = gerber.MeasuringMode;
            foreach (GerberAperure ga in gerber.aperture)
                Console.WriteLine(ga.GetText());
            GerberRect bounds = gerber.GetBounds();
            Console.WriteLine("Elements: " + gerber.element.Count);
            Console.WriteLine("Bounds: " + bounds.Left + ", " + bounds.Bottom + ", " + bounds.Right + ", " + bounds.Top + " " + units);

            Excellon excellon = new Excellon();
            if (excellon.Load(args[1]) == false)
            {
                Console.WriteLine(excellon.GetErrorStr());
                return 1;
            }
            DrillHoleList holes = new DrillHoleList();
            foreach (ExcellonHole hole in excellon.hole)
            {
                ExcellonTool tool = excellon.GetTool(hole.toolid);
                if (tool == null)
                {
                    Console.WriteLine("No tool T" + hole.toolid + " for the hole at " + hole.pos.X + ", " + hole.pos.Y);
                    return 1;
                }
                // The diameter is converted into the Gerber's mode, so tool sizes print in the
                // same units as the bounds.
                holes.Add(ref hole.pos.x, ref hole.pos.y, tool.diameter.Get(units));
            }
            holes.Agregate();
            // Each size is drilled by a bit of its own.
            foreach (DrillHoleAgregation dha in holes.holeagrlist)
                dha.toold = dha.d;
            // AgregateByTool groups by the toold just set, so each diameter ends up as one tool
            // group.
            holes.AgregateByTool();
            foreach (DrillHoleAgregation dha in holes.holebytool)
            {
                Optimize2DRoute route = new Optimize2DRoute();
                foreach (int id in dha.id)
                    route.Add((float)holes.holelist[id].x.Get(units), (float)holes.holelist[id].y.Get(units), id);
                // For the sample board's 0.03 tool, starting at the origin gives holes 1, 2, 0 and
                // a route of 0.6 + 0.2 = 0.8, because TotalRoute leaves out the leg from the start
                // point.
                route.Solve(new PointF(0, 0));
                Console.WriteLine("Tool " + dha.toold + " " + units + ", " + route.p.Count + " holes:");
                for (int i = 0; i < route.p.Count; i++)
                    Console.WriteLine("  hole " + route.pid[i] + ": " + route.p[i].X + ", " + route.p[i].Y);
                Console.WriteLine("  Route " + route.TotalRoute());
            }

            // The board's area in integers of the Gerber's own coordinate resolution.
            double scale = Math.Pow(10, gerber.xdec);
            IntRect rect = new IntRect();
            rect.left = (long)Math.Round(bounds.Left * scale);
            rect.top = (long)Math.Round(bounds.Top * scale);
            rect.right = (long)Math.Round(bounds.Right * scale);
            rect.bottom = (long)Math.Round(bounds.Bottom * scale);
            List<IntPoint> board = new List<IntPoint>();
            board.Add(new IntPoint(rect.left, rect.bottom));
            board.Add(new IntPoint(rect.left, rect.top));
            board.Add(new IntPoint(rect.right, rect.top));
            board.Add(new IntPoint(rect.right, rect.bottom));
            List<List<IntPoint>> area = new List<List<IntPoint>>();
            area.Add(board);
            // At four decimals a step of 0.1 becomes 1000, and the floor of 1 keeps a tiny step
            // from rounding to zero.
            long slicestep = Math.Max(1, (long)Math.Round(step * scale));

            Slicer slicer = new Slicer();
            // Slice returns false while part of the rectangle remains, lowering rect.top each
            // time, so it is called until it reports done.
            while (slicer.Slice(area, ref rect, slicestep) == false) { }
            Console.WriteLine("Scan lines:");
            bool minx;
            double minr;
            int count = 0;
            // minx tells whether the chosen line is entered at xmin; the walk starts from the
            // origin.
            int n = slicer.FindFirst(0, 0, out minx);
            while (n != -1)
            {
                HLine line = slicer.lines[n];
                long entry = minx ? line.xmin : line.xmax;
                long exit = minx ? line.xmax : line.xmin;
                Console.WriteLine("  " + line.y / scale + ": " + entry / scale + " -> " + exit / scale);
                count++;
                // The next line is searched from where this one ends, so the rows alternate
                // direction, as in 0 -> 1 then 1 -> 0 on the sample board; -1 ends the walk.
                n = slicer.FindNext(exit, line.y, slicestep, out minr, out minx);
            }
            Console.WriteLine(count + " scan lines");
            return 0;
        }
    }
}
