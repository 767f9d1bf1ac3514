/*
 * Tests the command-line program end to end on sample files, then separately tests the drill
 * grouping, route ordering and slicing it relies on, each with small hand-worked inputs. The
 * program test captures console output and checks selected lines of it. The slicing tests build a
 * polygon and its bounding rectangle with two helpers, then check both the lines produced and the
 * order in which a walk visits them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

using ClipperLib;
using GerberAndExcellon;
using Xunit;

namespace GerbEx.Tests
{
    public class GerbExTests
    {
        [Fact]
        public void StartReportsTheSamplesAndRefusesBadArguments()
        {
            // The sample files are looked for under the test assembly's base directory.
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples");
            string gbr = Path.Combine(dir, "board.gbr"), drl = Path.Combine(dir, "board.drl");
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // Main writes only to the console, so its output is captured here to check the text.
            Console.SetOut(output);
            int[] rc;
            try
            {
                // One good run, a zero step refused with the usage text, and a missing Gerber file
                // that fails to load.
                rc = new[] {
                    Program.Main(new[] { gbr, drl, "0.1" }),
                    Program.Main(new[] { gbr, drl, "0" }),
                    Program.Main(new[] { Path.Combine(dir, "none.gbr"), drl, "0.1" }) };
            }
            finally
            {
                // Restored in finally, so a throwing Main does not leave the console redirected
                // for other tests.
                Console.SetOut(console);
            }
            Assert.Equal(new[] { 0, 1, 1 }, rc);
            // Console line ends follow the platform, so they are turned into '\n' before matching.
            string text = output.ToString().Replace("\r\n", "\n");
            Assert.Contains("D-code number 11 is Circle, outside diameter 0.06, hole 0.03\n", text);
            Assert.Contains("Elements: 8\nBounds: 0, 0, 1, 0.8 Inches\n", text);
            // From the origin the route goes to (0.2, 0.2), then to (0.8, 0.2) at 0.6, then to
            // (0.8, 0.4) at 0.2, a route of 0.8.
            Assert.Contains("Tool 0.03 Inches, 3 holes:\n  hole 1: 0.2, 0.2\n  hole 2: 0.8, 0.2\n  hole 0: 0.8, 0.4\n  Route 0.8\n", text);
            Assert.Contains("Tool 0.04 Inches, 2 holes:\n", text);
            Assert.Contains("Scan lines:\n  0.1: 0 -> 1\n  0.2: 1 -> 0\n", text);
            Assert.Contains("  0.8: 1 -> 0\n8 scan lines\nUsage: GerbEx", text);
            Assert.Contains("Failed to read file", text);
        }

        [Fact]
        public void DrillHolesGroupByDiameterThenByTool()
        {
            DrillHoleList list = new DrillHoleList();
            // Each hole lies at x equal to its diameter, so ids 0 to 3 carry diameters 2, 1, 2 and
            // 3.
            foreach (double d in new[] { 2.0, 1.0, 2.0, 3.0 })
            {
                MeasuringValue x = new MeasuringValue(d, MeasuringMode.Inches), y = new MeasuringValue(0, MeasuringMode.Inches);
                list.Add(ref x, ref y, d);
            }
            list.Agregate();
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, list.holeagrlist.Select(g => g.d));
            // Groups come sorted by diameter, and the two 2.0 holes share one group.
            Assert.Equal(new[] { 0, 2 }, list.holeagrlist[1].id);

            list.holeagrlist[0].toold = 0.8;
            list.holeagrlist[1].toold = 0.8;
            list.holeagrlist[2].toold = 0.8;
            // All three diameters get the same tool, but the milled one stays in a group of its
            // own.
            list.holeagrlist[2].mill = true;
            list.AgregateByTool();
            Assert.Equal(2, list.holebytool.Count);
            // Ids follow the diameter groups in order: 1 from 1.0, then 0 and 2 from 2.0.
            Assert.Equal(new[] { 1, 0, 2 }, list.holebytool[0].id);
            Assert.Equal(new[] { 3 }, list.holebytool[1].id);
        }

        [Fact]
        public void RouteVisitsNearestNeighbourFirst()
        {
            Optimize2DRoute route = new Optimize2DRoute();
            route.Add(5, 0, 10);
            route.Add(1, 0, 11);
            route.Add(3, 1, 12);
            route.Add(10, 0, 13);
            // Nearest first from (0, 0): (1, 0) at 1, then (3, 1) at √5 beats (5, 0) at 4, then
            // (5, 0) at √5, then (10, 0) at 5.
            route.Solve(new PointF(0, 0));
            Assert.Equal(new[] { 11, 12, 10, 13 }, route.pid);
            Assert.Equal(new[] { new PointF(1, 0), new PointF(3, 1), new PointF(5, 0), new PointF(10, 0) }, route.p);
            // The total of about 9.472 leaves out the first leg from the start point.
            Assert.Equal(2 * System.Math.Sqrt(5) + 5, route.TotalRoute(), 4);
        }

        /// <summary>
        /// Turns flat x, y pairs into the one-polygon list that Slice takes.
        /// </summary>
        static List<List<IntPoint>> Polygon(params long[] xy)
        {
            List<IntPoint> polygon = new List<IntPoint>();
            for (int i = 0; i < xy.Length; i += 2)
                polygon.Add(new IntPoint(xy[i], xy[i + 1]));
            return new List<List<IntPoint>> { polygon };
        }

        static IntRect Rect(long left, long top, long right, long bottom)
        {
            IntRect rect = new IntRect();
            rect.left = left; rect.top = top; rect.right = right; rect.bottom = bottom;
            return rect;
        }

        [Fact]
        public void SliceRectangleGivesLinesStepByStep()
        {
            Slicer slicer = new Slicer();
            IntRect rect = Rect(0, 150, 100, 0);
            List<List<IntPoint>> area = Polygon(0, 0, 100, 0, 100, 150, 0, 150);
            // The first call yields 11 lines, y 150 down to 50, and moves rect.top to 40; the
            // second finishes with 40 down to 10, and y 0 never gets a line.
            Assert.False(slicer.Slice(area, ref rect, 10));
            Assert.Equal(40, rect.top);
            Assert.Equal(11, slicer.lines.Count);
            Assert.True(slicer.Slice(area, ref rect, 10));
            Assert.Equal(Enumerable.Range(1, 15).Reverse().Select(i => i * 10L), slicer.lines.Select(l => l.y));
            Assert.All(slicer.lines, l => Assert.Equal(new[] { 0L, 100L }, new[] { l.xmin, l.xmax }));
        }

        [Fact]
        public void NotchedShapeIsWalkedRowByRow()
        {
            Slicer slicer = new Slicer();
            IntRect rect = Rect(0, 50, 100, 0);
            // A notch 20 wide rising from y 20 to the top splits rows 30 to 50 in two, so 2 whole
            // rows plus 3 split rows make 8 lines.
            Assert.True(slicer.Slice(Polygon(0, 0, 100, 0, 100, 50, 60, 50, 60, 20, 40, 20, 40, 50, 0, 50), ref rect, 10));
            Assert.Equal(8, slicer.lines.Count);

            List<string> walk = new List<string>();
            bool minx;
            double minr;
            int n = slicer.FindFirst(0, 0, out minx);
            while (n != -1)
            {
                long entry = minx ? slicer.lines[n].xmin : slicer.lines[n].xmax;
                long exit = minx ? slicer.lines[n].xmax : slicer.lines[n].xmin;
                walk.Add(slicer.lines[n].y + ":" + entry + "-" + exit);
                n = slicer.FindNext(exit, slicer.lines[n].y, 10, out minr, out minx);
            }
            // The walk goes back and forth across the whole rows, climbs the left column to the
            // top, then takes the right column from the top down.
            Assert.Equal(new[] { "10:0-100", "20:100-0", "30:0-40", "40:40-0", "50:0-40", "50:60-100", "40:100-60", "30:60-100" }, walk);
        }
    }
}
