/*
 * Tests the Gerber and Excellon readers and the measuring values on small files written to
 * temporary paths, checking what they parse and the messages they fail with. The Gerber cases
 * cover aperture text, element kinds, arc data, bounds, zero omission and line-numbered errors.
 * The Excellon cases cover tool tables, holes in both unit modes, mirroring and two load errors.
 */
using System.IO;

using GerberAndExcellon;
using Xunit;

namespace GerbEx.Tests
{
    public class GerberAndExcellonTests
    {
        /// <summary>
        /// Each call writes a new temporary file and returns its path for Load.
        /// </summary>
        internal static string Write(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void GerberLoadReadsAperturesElementsAndBounds()
        {
            Gerber gerber = new Gerber();
            Assert.True(gerber.Load(Write(
                "G04 test*\n%FSLAX24Y24*%\n%MOIN*%\n%ADD10C,0.0100*%\n%ADD11R,0.0600X0.0400X0.0200*%\n" +
                "%ADD12O,0.0500X0.0300*%\n%ADD13P,0.1000X6X30X0.0200X0.0100*%\n" +
                "G54D10*\nX0Y0D02*\nX10000Y0D01*\nY5000D01*\nG03X5000Y10000I-5000J0D01*\nG54D11*\nX20000Y-3000D03*\nM02*\n")),
                gerber.GetErrorStr());

            // The fifth P parameter makes the polygon's hole rectangular, while a circle given one
            // value has no hole.
            Assert.Equal(new[] {
                "D-code number 10 is Circle, outside diameter 0.01, no hole",
                "D-code number 11 is Rectangle, 0.06x0.04, hole 0.02",
                "D-code number 12 is Oval, 0.05x0.03, no hole",
                "D-code number 13 is Polygon, outside dimension 0.1, # of sides 6, rotation 30, rectangular hole 0.02x0.01" },
                gerber.aperture.ConvertAll(a => a.GetText()));
            Assert.Equal("Line Line Arc Point", string.Join(" ", gerber.element.ConvertAll(e => e.type)));
            GerberElement arc = gerber.element[2];
            // The arc runs from (1, 0.5) to (0.5, 1), and center holds the I, J offset as written,
            // -0.5 and 0.
            Assert.Equal(new double[] { 1, 0.5, 0.5, 1, -0.5, 0 }, new[] { arc.p1.X, arc.p1.Y, arc.p2.X, arc.p2.Y, arc.center.X, arc.center.Y });
            Assert.False(arc.cw);
            Assert.Equal(11, gerber.element[3].aperturenumber);
            // Arc end points do not widen the box; the flash does.
            GerberRect b = gerber.GetBounds();
            // The flash at (2, -0.3) counts as its centre alone, and line widths are not added
            // either, so the box is exactly 0 to 2 by -0.3 to 0.5.
            Assert.Equal(new double[] { 0, -0.3, 2, 0.5 }, new[] { b.Left, b.Bottom, b.Right, b.Top });
        }

        [Fact]
        public void GerberTrailingZerosAndNegativeCoordinates()
        {
            Gerber gerber = new Gerber();
            // A block may end with its line instead of '*'.
            Assert.True(gerber.Load(Write("%FSTAX24Y24*%\n%MOMM*%\n%ADD10C,0.1*%\nD10\nX15Y-025D03*\nM02*\n")), gerber.GetErrorStr());
            Assert.Equal(MeasuringMode.Milimeters, gerber.MeasuringMode);
            Assert.Equal(15.0, gerber.element[0].p1.X, 9);
            Assert.Equal(-2.5, gerber.element[0].p1.Y, 9);
            // Coordinates keep the file's mode rather than being converted.
            Assert.Equal(MeasuringMode.Milimeters, gerber.element[0].p1.x.mode);
        }

        /// <summary>
        /// Each case fails on one line, and the message quotes that line with its 1-based number.
        /// The causes are: no M02 before the end, selecting an undefined D11, drawing before any
        /// aperture is chosen, and an incremental FS setting.
        /// </summary>
        [Theory]
        [InlineData("%ADD10C,0.1*%\nD10*\nX1Y1D03*\n", "M02 is not detected", "line 3: \"X1Y1D03*\"")]
        [InlineData("%ADD10C,0.1*%\nD11*\nM02*\n", "Aperture 11 doesnt exists", "line 2: \"D11*\"")]
        [InlineData("%ADD10C,0.1*%\nX1Y1D01*\nM02*\n", "No aperture selected", "line 2: \"X1Y1D01*\"")]
        [InlineData("%FSLIX24Y24*%\nM02*\n", "Incremental coordinates", "line 1: \"%FSLIX24Y24*%\"")]
        public void GerberErrorsNameTheLine(string text, string message, string line)
        {
            Gerber gerber = new Gerber();
            Assert.False(gerber.Load(Write(text)));
            Assert.Contains(message, gerber.GetErrorStr());
            Assert.Contains(line, gerber.GetErrorStr());
        }

        [Fact]
        public void GerberUnreadableFileFails()
        {
            Gerber gerber = new Gerber();
            // A path inside a directory that does not exist makes the read itself fail.
            Assert.False(gerber.Load(Path.Combine(Path.GetTempPath(), "no-such-dir", "x.gbr")));
            Assert.Contains("Failed to read file", gerber.GetErrorStr());
        }

        [Fact]
        public void ExcellonLoadReadsToolsAndHolesAndMirrors()
        {
            Excellon excellon = new Excellon();
            // M72 sets inches, and six-digit coordinates read as 2.4 with leading zeros kept, so
            // X010000 is 1.0 and Y001000 is 0.1. The X1Y1 after M30 adds no hole.
            Assert.True(excellon.Load(Write("M48\nM72\nT1C0.035\nT2C0.04\n%\nT1\nX010000Y020000\nX015000\nT2\nX-005000Y001000\nM30\nX1Y1\n")),
                excellon.GetErrorStr());
            Assert.Equal(0.04, excellon.GetTool(2).diameter.Get(MeasuringMode.Inches));
            // An undefined tool id gives null, which Program checks for.
            Assert.Null(excellon.GetTool(3));
            Assert.Equal(new[] { 1, 1, 2 }, excellon.hole.ConvertAll(h => h.toolid));
            // The line with X alone keeps the last Y.
            Assert.Equal(new double[] { 1, 2, 1.5, 2, -0.5, 0.1 },
                new[] { excellon.hole[0].pos.X, excellon.hole[0].pos.Y, excellon.hole[1].pos.X, excellon.hole[1].pos.Y, excellon.hole[2].pos.X, excellon.hole[2].pos.Y });
            Assert.Equal(MeasuringMode.Inches, excellon.hole[2].pos.x.mode);
            excellon.MirrorX();
            // MirrorX negates each hole's X.
            Assert.Equal(new double[] { -1, -1.5, 0.5 }, excellon.hole.ConvertAll(h => h.pos.X));
        }

        [Fact]
        public void ExcellonM71ReadsMilimeters()
        {
            Excellon excellon = new Excellon();
            // M71 sets millimetres, so X0025400 reads as 25.4 mm, which is one inch.
            Assert.True(excellon.Load(Write("M48\nM71\nT1C0.8\n%\nT1\nX0025400Y0012700\nM30\n")), excellon.GetErrorStr());
            Assert.Equal(0.8, excellon.GetTool(1).diameter.Get(MeasuringMode.Milimeters), 9);
            Assert.Equal(1.0, excellon.hole[0].pos.x.Get(MeasuringMode.Inches), 9);
        }

        /// <summary>
        /// A tool defined before M71 or M72 fails, and so does a hole given as X1Y1 after M72.
        /// Unlike Gerber errors, each message is compared exactly and carries no line.
        /// </summary>
        [Theory]
        [InlineData("M48\nT1C0.035\n", "Unable to add tool when measuring mode is unknown")]
        [InlineData("M48\nM72\nT1C0.035\n%\nT1\nX1Y1\n", "Unable to determine drill format")]
        public void ExcellonErrors(string text, string message)
        {
            Excellon excellon = new Excellon();
            Assert.False(excellon.Load(Write(text)));
            Assert.Equal(message, excellon.GetErrorStr());
        }

        [Fact]
        public void MeasuringValueConvertsUnlessUnknown()
        {
            Assert.Equal(25.4, new MeasuringValue(1, MeasuringMode.Inches).Get(MeasuringMode.Milimeters), 9);
            Assert.Equal(2.0, new MeasuringValue(50.8, MeasuringMode.Milimeters).Get(MeasuringMode.Inches), 9);
            // 1000 thou make one inch.
            Assert.Equal(1.0, new MeasuringValue(1000, MeasuringMode.Thou).Get(MeasuringMode.Inches), 9);
            // Unknown on either side returns the number unchanged.
            Assert.Equal(3.0, new MeasuringValue(3, MeasuringMode.Unknown).Get(MeasuringMode.Milimeters));
            Assert.Equal(3.0, new MeasuringValue(3, MeasuringMode.Inches).Get(MeasuringMode.Unknown));
        }
    }
}
