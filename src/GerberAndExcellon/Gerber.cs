/*
 * Reads a Gerber file into a list of aperture definitions and a list of drawn elements (lines,
 * arcs and flashed points), then computes their bounding box. Load resets all parser state and
 * walks the file line by line with one shared GerberParser. Lines starting with '%' hold parameter
 * blocks: aperture definitions, coordinate format, units and macros. Other lines hold program
 * blocks that set the mode, the coordinates and the current aperture, then draw, move or flash.
 * The format and units taken from earlier lines decide how later coordinates and apertures are
 * read and tagged, so block order in the file matters. Success needs an M00, M01 or M02 block, and
 * any parse problem stops the load with a message for GetErrorStr.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace GerberAndExcellon
{
    /// <summary>
    /// How coordinates in the file are read. Only Absolute is accepted, from the format statement
    /// or G90; Incremental there or as G91 stops the load with an error.
    /// </summary>
    public enum GerberCoordinatesType : int
    {
        Absolute = 0,
        Incremental = 1
    }

    /// <summary>
    /// Aperture shapes. The letters C, R, O and P after an AD code number select Circle, Rectangle,
    /// Oval and Polygon, and Unknown remains only on a freshly built aperture.
    /// </summary>
    public enum GerberAperuteType : int
    {
        Unknown = 0,
        Circle = 1,
        Rectangle = 2,
        Oval = 3,
        Polygon = 4
    }

    /// <summary>
    /// Kind of drawn element; None remains only on a GerberElement that has not yet had a Def call.
    /// </summary>
    public enum GerberElementType : int
    {
        None = 0,
        Line = 1,
        Arc = 2,
        Point = 3
    }

    /// <summary>
    /// Set by G01, G02 and G03, and the numbers match those G codes. It decides whether a D01 adds
    /// a line or an arc.
    /// </summary>
    public enum GerberInterpolationType : int
    {
        Linear = 1,
        CW = 2, // clockwise
        CCW = 3 // counterclockwise
    }

    /// <summary>
    /// Zero omission from the FS block: L gives Leading, T gives Trailing, and None is kept when
    /// neither appears. It is handed to every coordinate parse.
    /// </summary>
    public enum GerberOmitZeros : int
    {
        None = 0,
        Leading = 1,
        Trailing = 2
    }

    /// <summary>
    /// One aperture definition from an AD block. Only the fields of its shape are filled in, and
    /// the others stay at zero. Every size is tagged with the units given to the constructor, which
    /// Load takes from the units in effect when the AD block is read.
    /// </summary>
    public class GerberAperure
    {
        private MeasuringMode mm;
        public MeasuringValue outsidediameter = new MeasuringValue();
        public MeasuringValue outsidedimension = new MeasuringValue();
        public MeasuringValue xaxisdimension = new MeasuringValue();
        public MeasuringValue yaxisdimension = new MeasuringValue();
        public MeasuringValue xaxisholedimension = new MeasuringValue();
        public MeasuringValue yaxisholedimension = new MeasuringValue();
        public int dcodenumber;
        public GerberAperuteType type;
        public int numberofsides;
        public double degreesofrotation;

        /// <summary>
        /// mm tags every size the Def methods set later; changing units afterwards does not retag
        /// them.
        /// </summary>
        public GerberAperure(MeasuringMode mm)
        {
            dcodenumber = 0;
            type = GerberAperuteType.Unknown;
            this.mm = mm;
        }

        /// <summary>
        /// Builds a one-line description from the D-code, the shape, the shape's own sizes and the
        /// hole. A nonzero x hole with a nonzero y hole is shown as rectangular: 0.02 and 0.01 give
        /// ", rectangular hole 0.02x0.01". With y zero it gives ", hole 0.02", and a zero x hole
        /// gives ", no hole" whatever y is. An Unknown shape adds no size text.
        /// </summary>
        public string GetText()
        {
            string rv = "";

            rv += "D-code number " + dcodenumber.ToString() + " is " + type.ToString();
            switch(type)
            {
                case GerberAperuteType.Circle: rv += ", outside diameter " + outsidediameter.ToString(); break;
                case GerberAperuteType.Rectangle: rv += ", " + xaxisdimension.ToString() + "x" + yaxisdimension.ToString(); break;
                case GerberAperuteType.Oval: rv += ", " + xaxisdimension.ToString() + "x" + yaxisdimension.ToString(); break;
                case GerberAperuteType.Polygon: rv += ", outside dimension " + outsidedimension.ToString() + ", # of sides " + numberofsides.ToString() + ", rotation " + degreesofrotation.ToString(); break;
            }

            if (xaxisholedimension.Get() != 0) 
                if (yaxisholedimension.Get() != 0)
                    rv += ", rectangular hole " + xaxisholedimension.ToString() + "x" + yaxisholedimension.ToString(); 
                else rv += ", hole " + xaxisholedimension.ToString(); 
            else rv += ", no hole";
 
            return rv;
        }

        /// <summary>
        /// Like the other Def methods, this overwrites the code number, the shape and its sizes in
        /// place; hole sizes of zero mean no hole.
        /// </summary>
        public void DefCircle(int dcodenum, double outsidedia, double xaxisholedim, double yaxisholedim)
        {
            dcodenumber = dcodenum;
            type = GerberAperuteType.Circle;
            outsidediameter.Set(outsidedia, mm);
            xaxisholedimension.Set(xaxisholedim, mm);
            yaxisholedimension.Set(yaxisholedim, mm);
        }

        public void DefRectangle(int dcodenum, double xaxisdim, double yaxisdim, double xaxisholedim, double yaxisholedim)
        {
            dcodenumber = dcodenum;
            type = GerberAperuteType.Rectangle;
            xaxisdimension.Set(xaxisdim, mm);
            yaxisdimension.Set(yaxisdim, mm);
            xaxisholedimension.Set(xaxisholedim, mm);
            yaxisholedimension.Set(yaxisholedim, mm);
        }

        public void DefOval(int dcodenum, double xaxisdim, double yaxisdim, double xaxisholedim, double yaxisholedim)
        {
            dcodenumber = dcodenum;
            type = GerberAperuteType.Oval;
            xaxisdimension.Set(xaxisdim, mm);
            yaxisdimension.Set(yaxisdim, mm);
            xaxisholedimension.Set(xaxisholedim, mm);
            yaxisholedimension.Set(yaxisholedim, mm);
        }

        /// <summary>
        /// Rotation and side count are stored as plain numbers without a units tag, unlike the
        /// sizes.
        /// </summary>
        public void DefPolygon(int dcodenum, double outsidedim, int noofsides, double rotation, double xaxisholedim, double yaxisholedim)
        {
            dcodenumber = dcodenum;
            type = GerberAperuteType.Polygon;
            outsidedimension.Set(outsidedim, mm);
            degreesofrotation = rotation;
            numberofsides = noofsides;
            xaxisholedimension.Set(xaxisholedim, mm);
            yaxisholedimension.Set(yaxisholedim, mm);
        }
    }

    public class GerberElement
    {
        public GerberElementType type;
        public PointM p1 = new PointM();
        public PointM p2 = new PointM();
        public PointM center = new PointM();
        public int aperturenumber;
        public bool cw;

        public GerberElement()
        {
            type = GerberElementType.None;
            aperturenumber = 0;
        }

        public void DefLine(int apertureno, MeasuringMode mode, double x1, double y1, double x2, double y2)
        {
            type = GerberElementType.Line;
            aperturenumber = apertureno;
            // Both end points share the units passed in, which Load takes from the units in effect
            // at the D01.
            p1.Set(mode, x1, y1);
            p2.Set(mode, x2, y2);
        }

        /// <summary>
        /// In the calls from Load, cw is true for G02 and false for G03.
        /// </summary>
        public void DefArc(int apertureno, MeasuringMode mode, double x1, double y1, double x2, double y2, double i, double j, bool cw)
        {
            type = GerberElementType.Arc;
            aperturenumber = apertureno;
            p1.Set(mode, x1, y1);
            p2.Set(mode, x2, y2);
            center.Set(mode, i, j);
            this.cw = cw;
        }

        public void DefPoint(int apertureno, MeasuringMode mode, double x1, double y1)
        {
            type = GerberElementType.Point;
            aperturenumber = apertureno;
            p1.Set(mode, x1, y1);
        }
    }

    /// <summary>
    /// An axis-aligned box whose y axis grows upward: Height is top minus bottom, so top must be
    /// the larger y. For example Set(0, 1, 2, 0) gives Width 2 and Height 1. Valid becomes true
    /// only through Set; the single-edge setters recompute the size but leave Valid as it is.
    /// </summary>
    public class GerberRect
    {
        private double left, top, right, bottom, width, height;
        public bool Valid;

        public GerberRect()
        {
            Valid = false;
        }

        public void Set(double left, double top, double right, double bottom)
        {
            this.top = top;
            this.bottom = bottom;
            this.left = left;
            this.right = right;
            Valid = true;
            CalcWH();
        }

        /// <summary>
        /// Width and height are cached, so every write to an edge must call this to keep them in
        /// step.
        /// </summary>
        private void CalcWH()
        {
            width = right - left;
            height = top - bottom;
        }

        public double Left { 
            get { return left; }
            set { 
                left = value;
                CalcWH();
            }
        }
        
        public double Right
        {
            get { return right; }
            set { 
                right = value;
                CalcWH();
            }
        }
        public double Top
        {
            get { return top; }
            set { 
                top = value;
                CalcWH();
            }
        }
        
        public double Bottom
        {
            get { return bottom; }
            set { 
                bottom = value;
                CalcWH();
            }
        }

        public double Width { 
            get { return width; }
        }

        public double Height { 
            get { return height; }
        }
    }

    //http://www.ucamco.com/en/support/file/3857/rs274xrevisiond_1.pdf
    //http://www.artwork.net/gerber-to-printed-circuit-boards/
    public class Gerber
    {
        private GerberOmitZeros omitzeros;
        private GerberCoordinatesType coordtype;
        /// <summary>
        /// Digits before and after the decimal point for X (also used for I) and for Y (also used
        /// for J), taken from the FS block; Load starts them at 2 and 3.
        /// </summary>
        public int xint, xdec;
        public int yint, ydec;
        /// <summary>
        /// Apertures in definition order. Lookups by D-code return the first match, so a repeated
        /// D-code keeps its first definition.
        /// </summary>
        public List<GerberAperure> aperture = new List<GerberAperure>();
        public List<GerberElement> element = new List<GerberElement>();
        private MeasuringMode dimensionunits;
        /// <summary>
        /// Position reached by the last D01 or D02; it is the start point of the next line or arc.
        /// </summary>
        private double lastxpos, lastypos;
        private double xpos, ypos, ival, jval;
        private bool positionchanged;
        /// <summary>
        /// Mode from the last G01, G02 or G03; it stays in force for later D01 blocks until
        /// changed.
        /// </summary>
        private GerberInterpolationType interpolation;
        private bool multiquadrant;
        /// <summary>
        /// D-code of the selected aperture. It is 0 until a D10 or higher selects one, and no
        /// aperture can have 0 because AD numbers are limited to 10 to 999.
        /// </summary>
        private int apertureno;
        private bool exposure;
        private bool flashmode;
        /// <summary>
        /// Shared reader over the current line: Load puts each line into its text, and every Parse
        /// method advances it.
        /// </summary>
        private GerberParser gp = new GerberParser();
        /// <summary>
        /// One-based number of the line being parsed, shown in error messages.
        /// </summary>
        private int parselinenr;
        private string errorstr = "";
        /// <summary>
        /// Computed only when an M00, M01 or M02 block ends the load; before that, and for a file
        /// with no elements, Valid is false.
        /// </summary>
        private GerberRect bounds = new GerberRect();

        public Gerber()
        {
        }

        /// <summary>
        /// Units currently in effect, from MO, G70 or G71, or inches by default.
        /// </summary>
        public MeasuringMode MeasuringMode
        {
            set { if(dimensionunits != value) { } }
            get { return dimensionunits; }
        }

        /// <summary>
        /// Finds the smallest and largest x and y over all elements, starting from the first
        /// element's p1 so that the origin is not included unless an element reaches it. Every
        /// element contributes p1, and lines also contribute p2; arc end points, arc centers and
        /// aperture sizes are not counted. A single line from (1, 2) to (4, 0) gives left 1, top 2,
        /// right 4 and bottom 0.
        /// </summary>
        private void CalcBounds()
        {
            double maxx = 0, maxy = 0, minx = 0, miny = 0;
            bool first = true;
            foreach (GerberElement ge in element)
            {
                if (first)
                {
                    minx = maxx = ge.p1.x.Get();
                    miny = maxy = ge.p1.y.Get();
                    first = false;
                }
                
                if (ge.p1.x.Get() < minx) minx = ge.p1.x.Get();
                if (ge.p1.x.Get() > maxx) maxx = ge.p1.x.Get();
                if (ge.p1.y.Get() < miny) miny = ge.p1.y.Get();
                if (ge.p1.y.Get() > maxy) maxy = ge.p1.y.Get();
                if (ge.type == GerberElementType.Line)
                {
                    if (ge.p2.x.Get() < minx) minx = ge.p2.x.Get();
                    if (ge.p2.x.Get() > maxx) maxx = ge.p2.x.Get();
                    if (ge.p2.y.Get() < miny) miny = ge.p2.y.Get();
                    if (ge.p2.y.Get() > maxy) maxy = ge.p2.y.Get();
                }
            }
            // With no elements the bounds are marked invalid, and their previous edges are left as
            // they were.
            if (first)
            {
                bounds.Valid = false;
                return;                
            }

            // Top receives the largest y, matching GerberRect's upward y axis.
            bounds.Set(minx, maxy, maxx, miny);
        }

        public GerberRect GetBounds()
        {
            return bounds;
        }

        public string GetErrorStr()
        {
            return errorstr;
        }

        /// <summary>
        /// Reads the optional hole part that may follow an aperture's sizes. The next character
        /// decides: anything other than 'X' means no hole, one size means a round hole, and two
        /// mean a rectangular one. Both outputs are zero when absent. For "X0.02X0.01", xdim
        /// becomes 0.02 and ydim 0.01. The terminating '*' is left for the caller.
        /// </summary>
        private bool ParseXYHoleDim(out double xdim, out double ydim)
        {
            xdim = 0;
            ydim = 0;
            // optional parameters
            if (gp.CheckChar() != 'X') 
                return true;
            gp.GetChar();
            if (gp.GetDouble(out xdim) == false)
            {
                errorstr = "ParseXYHoleDim: Failed to parse aperture x-axis hole dimension" + ErrorInfo();
                return false;
            }
            if (gp.CheckChar() == 'X')
            {
                gp.GetChar();
                if (gp.GetDouble(out ydim) == false)
                {
                    errorstr = "ParseXYHoleDim: Failed to parse aperture y-axis hole dimension" + ErrorInfo();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Parses the rest of a circle definition after the 'C'; for example ",0.06X0.02*" gives a
        /// diameter of 0.06 with a 0.02 hole. The aperture is added only after the closing '*' is
        /// found, so a malformed line adds nothing.
        /// </summary>
        private bool ParseCircle(int dnumber)
        {
            double outsidediameter = 0;
            double xaxisholedim = 0, yaxisholedim = 0;

            char ch = gp.GetChar();
            if (ch != ',')
            {
                errorstr = "ParseCircle: No comma after aperture type" + ErrorInfo();
                return false;
            }
            if (gp.GetDouble(out outsidediameter) == false)
            {
                errorstr = "ParseCircle: Failed to parse diameter" + ErrorInfo();
                return false;
            }
            if (ParseXYHoleDim(out xaxisholedim, out yaxisholedim) == false)
                return false;

            ch = gp.GetChar();
            if (ch == '*') // end of line
            {
                GerberAperure ga = new GerberAperure(dimensionunits);
                ga.DefCircle(dnumber, outsidediameter, xaxisholedim, yaxisholedim);
                aperture.Add(ga);
                return true;
            }

            errorstr = "ParseCircle: Unknown sequence in line" + ErrorInfo();
            return false;
        }

        /// <summary>
        /// Shared by R and O definitions, which have the same form: ",xsize X ysize", optional hole
        /// sizes, then '*'. For ",0.04X0.02*" the x size is 0.04 and the y size 0.02. gat chooses
        /// which Def method is called, and any other value fails after the whole line has been
        /// read.
        /// </summary>
        private bool ParseRectangleOrOval(int dnumber, GerberAperuteType gat)
        {
            double xaxisdim = 0;
            double yaxisdim = 0;
            double xaxisholedim = 0, yaxisholedim = 0;
            char ch;

            ch = gp.GetChar();
            if (ch != ',')
            {
                errorstr = "ParseRectangle: No comma after aperture type" + ErrorInfo();
                return false;
            }
            if (gp.GetDouble(out xaxisdim) == false)
            {
                errorstr = "ParseRectangle: Failed to parse x-axis dimension" + ErrorInfo();
                return false;
            }
            ch = gp.GetChar();
            if (ch != 'X')
            {
                errorstr = "ParseRectangle: Failed to parse dimensions separator" + ErrorInfo();
                return false;
            }
            if (gp.GetDouble(out yaxisdim) == false)
            {
                errorstr = "ParseRectangle: Failed to parse y-axis dimension" + ErrorInfo();
                return false;
            }
            if (ParseXYHoleDim(out xaxisholedim, out yaxisholedim) == false)
                return false;

            ch = gp.GetChar();
            if (ch == '*') // end of line
            {
                GerberAperure ga = new GerberAperure(dimensionunits);
                if (gat == GerberAperuteType.Rectangle)
                {
                    ga.DefRectangle(dnumber, xaxisdim, yaxisdim, xaxisholedim, yaxisholedim);
                } else
                    if (gat == GerberAperuteType.Oval)
                {
                    ga.DefOval(dnumber, xaxisdim, yaxisdim, xaxisholedim, yaxisholedim);
                } else
                {
                    errorstr = "ParseRectangle: Wrong gat parameter" + ErrorInfo();
                    return false;
                }
                aperture.Add(ga);
                return true;
            }

            errorstr = "ParseRectangle: Unknown sequence in line" + ErrorInfo();
            return false;
        }

        /// <summary>
        /// Parses ",outside X sides" with an optional "X rotation"; hole sizes may follow only when
        /// a rotation is present. For ",0.05X6X30*" the outside size is 0.05, with six sides and a
        /// rotation of 30. A side count below 3 or above 12 stops the load.
        /// </summary>
        private bool ParsePolygon(int dnumber)
        {
            double outsidedim = 0;
            int nosides = 0;
            double rotation = 0;
            double xaxisholedim = 0, yaxisholedim = 0;
            char ch;

            ch = gp.GetChar();
            if (ch != ',')
            {
                errorstr = "ParsePolygon: No comma after aperture type" + ErrorInfo();
                return false;
            }
            if (gp.GetDouble(out outsidedim) == false)
            {
                errorstr = "ParsePolygon: Failed to parse outside dimension" + ErrorInfo();
                return false;
            }
            ch = gp.GetChar();
            if (ch != 'X')
            {
                errorstr = "ParsePolygon: Failed to parse number of sides separator" + ErrorInfo();
                return false;
            }
            if (gp.GetInt(out nosides) == false)
            {
                errorstr = "ParsePolygon: Failed to parse number of sides" + ErrorInfo();
                return false;
            }
            if (nosides < 3 || nosides > 12)
            {
                errorstr = "ParsePolygon: Number of sides is outside valid range <3;12>" + ErrorInfo();
                return false;
            }
            if (gp.CheckChar() == 'X')
            {
                gp.GetChar();
                if (gp.GetDouble(out rotation) == false)
                {
                    errorstr = "ParsePolygon: Failed to parse degrees of rotation" + ErrorInfo();
                    return false;
                }
                if (ParseXYHoleDim(out xaxisholedim, out yaxisholedim) == false)
                    return false;
            }

            ch = gp.GetChar();
            if (ch == '*') // end of line
            {
                GerberAperure ga = new GerberAperure(dimensionunits);
                ga.DefPolygon(dnumber, outsidedim, nosides, rotation, xaxisholedim, yaxisholedim);
                aperture.Add(ga);
                return true;
            }

            errorstr = "ParsePolygon: Unknown sequence in line" + ErrorInfo();
            return false;

        }

        private bool ParseDataBlockFormat()
        {
            bool brk;
            char ch;
            while (true)
            {
                ch = gp.GetChar();
                switch (ch)
                {
                    case 'L': omitzeros = GerberOmitZeros.Leading; break;
                    case 'T': omitzeros = GerberOmitZeros.Trailing; break;
                    case 'A': coordtype = GerberCoordinatesType.Absolute; break;
                    case 'I': 
                        coordtype = GerberCoordinatesType.Incremental;
                        errorstr = "Incremental coordinates type not supported" + ErrorInfo();
                        return false;
                    case 'X':
                        brk = gp.GetDigit(out xint) && gp.GetDigit(out xdec);
                        if (brk == false)
                        {
                            errorstr = "Failed to parse x coordinate data format" + ErrorInfo();
                            return false;
                        }
                        break;
                    case 'Y':
                        brk = gp.GetDigit(out yint) && gp.GetDigit(out ydec);
                        if (brk == false)
                        {
                            errorstr = "Failed to parse y coordinate data format" + ErrorInfo();
                            return false;
                        }
                        break;
                }
              
                ch = gp.CheckChar();
                if (ch == '*')
                {
                    ch = gp.GetChar();
                    break;
                }
                else if (ch == '%')
                {
                    errorstr = "Failed to parse data block format - unexpected %" + ErrorInfo();
                    return false;
                }
                else if (ch == '\0')
                {
                    errorstr = "Failed to parse data block format - unexpected end of line" + ErrorInfo();
                    return false;
                }
            }

            return true;
        }

        private bool geAddLineOrArc()
        {
            GerberElement ge = new GerberElement();

            if (GetAperture(apertureno) == null)
            {
                errorstr = "No aperture selected for drawing" + ErrorInfo();
                return false;
            }
            if (GetAperture(apertureno).type != GerberAperuteType.Circle)
            {
                errorstr = "Can't draw lines/circles using different apertures than circle" + ErrorInfo();
                return false;
            }

            if (interpolation == GerberInterpolationType.Linear)
            {
                ge.DefLine(apertureno, dimensionunits, lastxpos, lastypos, xpos, ypos);
                element.Add(ge);
            }
            else if (interpolation == GerberInterpolationType.CW || interpolation == GerberInterpolationType.CCW)
            {
                ge.DefArc(apertureno, dimensionunits, lastxpos, lastypos, xpos, ypos, ival, jval, interpolation == GerberInterpolationType.CW);
                element.Add(ge);
            }
            return true;
        }

        /// <summary>
        /// A D03 flash adds a point at the current position with the selected aperture number; the
        /// last position is not changed.
        /// </summary>
        private void geAddPoint()
        {
            GerberElement ge = new GerberElement();

            ge.DefPoint(apertureno, dimensionunits, xpos, ypos);
            element.Add(ge);
        }

        /// <summary>
        /// True when any defined aperture has this D-code; D10 and above are checked with it before
        /// being selected.
        /// </summary>
        public bool ApertureExists(int nr)
        {
            foreach (GerberAperure ga in aperture)
                if (ga.dcodenumber == nr) return true;

            return false;
        }

        /// <summary>
        /// Linear search by D-code: the first match is returned, or null when no aperture has that
        /// code.
        /// </summary>
        public GerberAperure GetAperture(int nr)
        {
            foreach (GerberAperure ga in aperture)
                if (ga.dcodenumber == nr) return ga;
            return null;
        }

        /// <summary>
        /// Appended to every parse error: the line number and that line's raw text in quotes, on a
        /// line of its own.
        /// </summary>
        private string ErrorInfo()
        {
            return "\r\nline " + parselinenr.ToString() + ": \"" + gp.text + "\"\r\n";
        }

        /// <summary>
        /// Returns true only when a program stop code M00, M01 or M02 is reached; on false,
        /// GetErrorStr holds the reason. Parsing ends at the stop code, so any lines after it are
        /// not read.
        /// </summary>
        public bool Load(string filename)
        {
            string[] lines;

            try
            {
                // Any exception from reading becomes one message. The lines are read whole before
                // any state is changed, so a failed read keeps the earlier result.
                lines = File.ReadAllLines(filename);
            }
            catch
            {
                errorstr = "Failed to read file \"" + filename + "\"\r\n";
                return false;
            }

            aperture.Clear();
            element.Clear();
            bounds.Valid = false;
            // defaults where not explicitly specified in the file
            xint = 2;
            xdec = 3;
            yint = 2;
            ydec = 3;
            dimensionunits = MeasuringMode.Inches;
            lastxpos = 0;
            lastypos = 0;
            xpos = 0;
            ypos = 0;
            ival = 0;
            jval = 0;
            omitzeros = GerberOmitZeros.None;
            coordtype = GerberCoordinatesType.Absolute;
            interpolation = GerberInterpolationType.Linear;
            multiquadrant = false;
            apertureno = 0;
            exposure = false;
            positionchanged = false;

            // incomment marks a G04 comment, so the rest of that line is ignored. parseam marks an
            // AM macro body, which may span several lines until a '%' is found.
            bool incomment = false;
            bool parseam = false;
            parselinenr = 0;

            foreach (string l in lines)
            {
                parselinenr++;
                char ch;
                int iv;
                gp.text = l;
                // Inside an AM macro, each line is consumed character by character until a '%'
                // closes the macro; the rest of that line after the '%' is then parsed normally.
                while (parseam == true)
                {
                    ch = gp.GetChar();
                    if (ch == '%') parseam = false;
                    if (ch == '\0') break;
                }

                // The first character picks the kind of line: empty, a parameter block starting
                // with '%', or program blocks.
                switch (gp.CheckChar())
                {
                    case '\0': break; // empty line
                    
                    // For "%ADD10C,0.010*%" the '%' is taken and AD reads D-code 10. The 'C' then
                    // calls ParseCircle, which consumes up to the '*', and the closing '%' ends
                    // the loop. Several parameter codes may follow one another before the closing
                    // '%', as in "%FSLAX24Y24*MOIN*%".
                    case '%':
                        ch = gp.GetChar();
                        while(true)
                        {
                            // Within an AM body, each loop step takes one character until a '%' or
                            // the end of the line.
                            if (parseam == true)
                                ch = gp.GetChar();
                            else
                            {
                                string stringch = gp.GetString(2);
                                switch (stringch)
                                {
                                    case "AD":
                                        ch = gp.GetChar();
                                        if (ch != 'D')
                                        {
                                            errorstr = "Failed to parse aperture AD" + ErrorInfo();
                                            return false;
                                        }

                                        if (gp.GetInt(out iv) == false)
                                        {
                                            errorstr = "Failed to parse aperture number" + ErrorInfo();
                                            return false;
                                        }
                                        // Aperture numbers must lie between 10 and 999, so they
                                        // never clash with the D01, D02 and D03 operations handled
                                        // below.
                                        if (iv < 10 || iv > 999)
                                        {
                                            errorstr = "Aaperture number " + iv.ToString() + " is outside valid range <10;999>" + ErrorInfo();
                                            return false;
                                        }

                                        ch = gp.GetChar();
                                        switch (ch)
                                        {
                                            // The shape letter comes right after the number, and
                                            // each shape parser reads through the closing '*'
                                            // before adding the aperture.
                                            case 'C': if (ParseCircle(iv) == false) return false; break;
                                            case 'R': if (ParseRectangleOrOval(iv, GerberAperuteType.Rectangle) == false) return false; break;
                                            case 'O': if (ParseRectangleOrOval(iv, GerberAperuteType.Oval) == false) return false; break;
                                            case 'P': if (ParsePolygon(iv) == false) return false; break;
                                            default:
                                                errorstr = "Failed to parse aperture type" + ErrorInfo();
                                                return false;
                                        }
                                        break;

                                    // The digit counts and zero omission set here apply to every
                                    // coordinate read afterwards.
                                    case "FS":
                                        if (ParseDataBlockFormat() == false)
                                            return false;
                                        break;

                                    case "MO":
                                        // MOIN or MOMM switch the units for apertures and elements
                                        // defined after this point; the trailing '*' is then
                                        // taken.
                                        stringch = gp.GetString(2);
                                        if (stringch == "IN")
                                        {
                                            dimensionunits = MeasuringMode.Inches;
                                        }
                                        else if (stringch == "MM")
                                        {
                                            dimensionunits = MeasuringMode.Milimeters;
                                        } else
                                        {
                                            errorstr = "Failed to parse dimension units type" + ErrorInfo();
                                            return false;
                                        }
                                        ch = gp.GetChar();
                                        break;

                                    // The macro body is not parsed; it is skipped here and by the
                                    // loop at the top of Load until its '%'.
                                    case "AM":
                                        parseam = true;
                                        break;

                                    default: // skip unsupported parameter up to the end of the block
                                        while ((ch = gp.GetChar()) != '*')
                                        {
                                            if (ch == '%')
                                            {
                                                errorstr = "Failed to parse data block format - unexpected %" + ErrorInfo();
                                                return false;
                                            }
                                            if (ch == '\0')
                                            {
                                                errorstr = "Failed to parse data block format - unexpected end of line" + ErrorInfo();
                                                return false;
                                            }
                                            ch = gp.CheckChar();
                                        }
                                        break;
                                }
                            }

                            // After each parameter, the next character decides what happens. A '%'
                            // closes the block, and the end of the line is an error unless an AM
                            // body runs on into later lines.
                            ch = gp.CheckChar();
                            if (ch == '%')
                            {
                                parseam = false;
                                break;
                            }
                            if (ch == '\0')
                            {
                                if (parseam == false)
                                {
                                    errorstr = "Unexpected end of line" + ErrorInfo();
                                    return false;
                                }
                                break;
                            }
                        }
                        break;

                    default: // gerber program
                        while (true)
                        {
                            // Each step takes one character; a D, G or M is followed by a code
                            // number, which is read at once.
                            ch = gp.GetChar();
                            int number = 0;
                            if (ch == 'D' || ch == 'G' || ch == 'M')
                            {
                                if (gp.GetInt(out number) == false)
                                {
                                    errorstr = "Failed to parse function code number" + ErrorInfo();
                                    return false;
                                }
                            }

                            switch (ch)
                            {
                                case 'G':
                                    switch (number)
                                    {
                                        case 1: interpolation = GerberInterpolationType.Linear; break;
                                        case 2: interpolation = GerberInterpolationType.CW; break;
                                        case 3: interpolation = GerberInterpolationType.CCW; break;
                                        // G04 starts a comment: the flag makes the loop stop after
                                        // this step, so the rest of the line is ignored.
                                        case 4: incomment = true; break;
                                        case 54: break; // aperture selection prefix
                                        // G70 and G71 change units in the same way as MOIN and
                                        // MOMM.
                                        case 70: dimensionunits = MeasuringMode.Inches; break;
                                        case 71: dimensionunits = MeasuringMode.Milimeters; break;
                                        case 74: multiquadrant = false; break;
                                        case 75: multiquadrant = true; break;
                                        case 90: coordtype = GerberCoordinatesType.Absolute; break;
                                        case 91:
                                            coordtype = GerberCoordinatesType.Incremental;
                                            errorstr = "Incremental coordinates type not supported" + ErrorInfo();
                                            return false;

                                        default:
                                            errorstr = "Unsupported general function code G" + number.ToString() + ErrorInfo();
                                            return false;
                                    };
                                    break;

                                case 'M':
                                    switch (number)
                                    {
                                        // M00, M01 and M02 each end the load successfully once the
                                        // bounding box is computed; other M codes are passed over.
                                        case 0:
                                        case 1:
                                        case 2:
                                            CalcBounds();
                                            return true;
                                    }
                                    break;

                                case 'I':
                                    if (gp.GetCoordinate(out ival, omitzeros, xint, xdec) == false)
                                    {
                                        errorstr = "Failed to parse I distance" + ErrorInfo();
                                        return false;
                                    }
                                    break;

                                case 'J':
                                    if (gp.GetCoordinate(out jval, omitzeros, yint, ydec) == false)
                                    {
                                        errorstr = "Failed to parse J distance" + ErrorInfo();
                                        return false;
                                    }
                                    break;

                                // An X or Y word alone changes only that axis; the other keeps its
                                // earlier value.
                                case 'X':
                                    if (gp.GetCoordinate(out xpos, omitzeros, xint, xdec) == false)
                                    {
                                        errorstr = "Failed to parse x coordinate" + ErrorInfo();
                                        return false;
                                    }
                                    positionchanged = true;
                                    break;

                                case 'Y':
                                    if (gp.GetCoordinate(out ypos, omitzeros, yint, ydec) == false)
                                    {
                                        errorstr = "Failed to parse y coordinate" + ErrorInfo();
                                        return false;
                                    }
                                    positionchanged = true;
                                    break;

                                case 'D':
                                    switch (number)
                                    {
                                        case 1: // interpolate operation
                                            exposure = true;
                                            if(geAddLineOrArc() == false) 
                                                return false;
                                            lastxpos = xpos;
                                            lastypos = ypos;
                                            ival = 0;
                                            jval = 0;
                                            break;
                                            
                                        // Moves without drawing; the next D01 starts here.
                                        case 2:	// move operation
                                            exposure = false;
                                            lastxpos = xpos;
                                            lastypos = ypos;
                                            break;
                                        // Adds a point at the current position. The last position
                                        // is not updated, so a following D01 starts from the last
                                        // D01 or D02 position.
                                        case 3:	// flash operation
                                            geAddPoint();
                                            break;

                                        // D10 and above select an aperture that an AD block must
                                        // already have defined; any other code below 10 stops the
                                        // load.
                                        default:
                                            if (number >= 10)
                                            {
                                                if (ApertureExists(number))
                                                {
                                                    apertureno = number;
                                                } else
                                                {
                                                    errorstr = "Aperture " + number + " doesnt exists" + ErrorInfo();
                                                    return false;
                                                }
                                            }
                                            else
                                            {
                                                errorstr = "Unsupported drawing function code D" + number.ToString() + ErrorInfo();
                                                return false;
                                            }
                                            break;
                                    }
                                    break;

                                // end of data block
                                case '*':
                                    break;

                                default:
                                    break;

                            }

                            // A block ends at '*', whether it was just read or is next in line, or
                            // at the end of the line. Characters other than the letters handled
                            // above are skipped one at a time.
                            if (incomment) { incomment = false; break; } // skip G4 for this line
                            else if (ch == '*' || ch == '\0' || gp.CheckChar() == '*') break;
                        }
                        break;
                }
            }

            // 2 = M02, M-command program stop
            errorstr = "End of program M02 is not detected" + ErrorInfo();
            // Running out of lines without a stop code is a failure, and the reported line is the
            // last one read.
            return false;
        }
    }
}
