/*
 * Reads an Excellon drill file line by line into a list of tools and a list of holes. Load clears
 * earlier results and follows the measuring mode set by M71 or M72. Lines between M48 and M95 or %
 * are header tool definitions; after the header, T lines select a tool and X or Y lines add holes.
 * The digit count of the first coordinate fixes the drill format and the divisor used for every
 * later coordinate. On failure Load returns false and leaves a message for GetErrorStr, and
 * MirrorX negates the X of each loaded hole.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.IO;
namespace GerberAndExcellon
{
    public class Excellon
    {
        /// <summary>
        /// Changed only by M71 and M72 lines; each tool and hole is stored with the mode that is
        /// current when its line is parsed.
        /// </summary>
        private MeasuringMode measuringmode;
        /// <summary>
        /// Stays Unknown until the first coordinate line and is not derived again afterwards, so
        /// later coordinates reuse the first line's scale.
        /// </summary>
        private DrillFormat drillformat;
        public List<ExcellonTool> tool = new List<ExcellonTool>();
        public List<ExcellonHole> hole = new List<ExcellonHole>();
        /// <summary>
        /// Set before each false return from Load, and cleared once the file has been read.
        /// </summary>
        private string errorstr = "";
        public string GetErrorStr() { return errorstr; }
        public Excellon()
        {


        }
        public void MirrorX()
        {
            foreach (ExcellonHole hole in this.hole)
            {
                hole.pos.X = -hole.pos.X;
            }
        }
        private void AddTool(double diameter, MeasuringMode mode, int id)
        {
            ExcellonTool tool = new ExcellonTool();
            tool.diameter.Set(diameter, mode);
            tool.id = id;
            this.tool.Add(tool);
        }
        /// <summary>
        /// Linear search that returns the first tool with a matching id, or null if there is none;
        /// with duplicate ids, the earlier tool wins.
        /// </summary>
        public ExcellonTool GetTool(int id)
        {
            foreach (ExcellonTool tool in this.tool)
            {
                if (tool.id == id) return tool;
            }
            return null;
        }
        private void AddHole(double x, double y, MeasuringMode mode, int toolid)
        {
            ExcellonHole hole = new ExcellonHole();
            hole.pos.x.Set(x, mode);
            hole.pos.y.Set(y, mode);
            hole.toolid = toolid;
            this.hole.Add(hole);
        }
        /// <summary>
        /// Returns the run of digits and dots right after the first occurrence of letter, with a
        /// minus allowed only as its first character. For "X-012Y034", 'X' gives "-012" and 'Y'
        /// gives "034". A missing letter gives "", which ParseLetterValue rejects.
        /// </summary>
        private string GetLetterValueString(string str, char letter)
        {
            int i = str.IndexOf(letter);
            if (i == -1) return "";
            i++;
            int j;
            for (j = 0; i + j < str.Length; ++j)
            {
                char c = str[i + j];
                if (char.IsDigit(c) || c == '.' || (j==0 && c == '-')) continue;
                break;
            }
            return str.Substring(i, j);
        }
        /// <summary>
        /// Cuts the text to maxlen characters before parsing. The invariant culture makes '.' the
        /// decimal point whatever the machine's locale. Returns false with val at 0 for empty or
        /// unparsable text.
        /// </summary>
        private bool ParseLetterValue(string str, out double val, int maxlen)
        {
            val = 0.0;
            if (str.Length == 0) return false;			//Ukoliko je prazan string, nema se sto
            //parsirati, pa se vraca false.
            if (str.Length > maxlen) str = str.Substring(0, maxlen);	//Ukoliko je duzi od max length,
            //u string se pise samo maksimalna duzina.
            try
            {
                val = double.Parse(str, CultureInfo.InvariantCulture);
            }
            catch
            {
                return false;
            }
            return true;
        }
        private bool ParseLetterValue(string str, out double val)
        {
            return ParseLetterValue(str, out val, 10);
        }
        public bool Load(string filename)
        {
            double tmpval;
            double toolval;
            string[] lines;
            try
            {
                lines = System.IO.File.ReadAllLines(filename);
            }
            catch
            {
                errorstr = "Failed to read file " + filename;
                return false;
            }
            // Clearing happens only after a successful read, so a read failure leaves the previous
            // tools and holes in place.
            tool.Clear();
            hole.Clear();
            errorstr = "";
            measuringmode = MeasuringMode.Unknown;
            drillformat = DrillFormat.Unknown;
            // Divisor for the integer-coded coordinates; it stays 1.0 until the drill format is
            // detected.
            double postScale = 1.0;
            bool inpart = false;        //Flag za headers
            // Holes that appear before any tool selection line are stored with tool id -1.
            int toolid = -1;
            // Kept across lines, so a line giving only X or only Y reuses the other coordinate
            // from the previous hole.
            PointM pos = new PointM();
            foreach (string line in lines)
            {
                // Matches are on the whole line, so a command followed by other text or spaces
                // does not match.
                if (line == "M71")
                {
                    measuringmode = MeasuringMode.Milimeters;
                    continue;
                }
                if (line == "M72")
                {
                    measuringmode = MeasuringMode.Inches;
                    continue;
                }
                if (line == "M48")
                {
                    inpart = true;
                    continue;
                }
                // Everything after M30 is ignored.
                if (line == "M30") break;
                if (inpart)
                {
                    if (line == "M95" || line == "%")
                    {
                        inpart = false;
                        continue;
                    }
                    // For "T1C0.8", the T value gives id 1 and the C value gives diameter 0.8 in
                    // the current mode. Other header lines fall past the body check below and are
                    // ignored.
                    if (line.Length > 0 && line[0] == 'T')
                    {
                        if (measuringmode == MeasuringMode.Unknown)
                        {
                            errorstr = "Unable to add tool when measuring mode is unknown";
                            return false;
                        }
                        if (ParseLetterValue(GetLetterValueString(line, 'T'), out toolval)
                             &&
                            ParseLetterValue(GetLetterValueString(line, 'C'), out tmpval))
                        {
                            AddTool(tmpval, measuringmode, (int)toolval);
                            continue;
                        }
                        errorstr = "Error adding tool " + line;
                        return false;
                    }
                }
                if (!inpart && line.Length > 0)
                {
                    if (line[0] == 'T')
                    {
                        // Only the first two characters after T are parsed, so "T05" selects tool
                        // 5.
                        if (ParseLetterValue(GetLetterValueString(line, 'T'), out tmpval, 2))
                        {
                            toolid = (int)tmpval;
                            continue;
                        }
                        errorstr = "Error changing tool to " + line;
                        return false;
                    }
                    if (line[0] == 'X' || line[0] == 'Y')
                    {
                        if (drillformat == DrillFormat.Unknown)
                        {
                            // The digit count, with any sign left out, chooses the format. For
                            // example, in inches "X012500" has 6 digits, so the format is
                            // Inches_2_4 and 12500 / 10000 gives 1.25.
                            string valstr = GetLetterValueString(line, line[0]);
                            int len = valstr.Length;
                            if (valstr.Length > 0 && valstr[0] == '-') len--;

                            switch (measuringmode)
                            {
                                case MeasuringMode.Inches:
                                    switch (len)
                                    {
                                        case 5: drillformat = DrillFormat.Inches_2_3; postScale = 1000.0; break;
                                        case 6: drillformat = DrillFormat.Inches_2_4; postScale = 10000.0; break;
                                        case 7: drillformat = DrillFormat.Inches_2_5; postScale = 100000.0; break;
                                        default:
                                            errorstr = "Unable to determine drill format";
                                            return false;
                                    }
                                    break;
                                case MeasuringMode.Milimeters:
                                    switch (len)
                                    {
                                        case 6: drillformat = DrillFormat.Milimeters_4_2; postScale = 100.0; break;
                                        case 7: drillformat = DrillFormat.Milimeters_4_3; postScale = 1000.0; break;
                                        case 8: drillformat = DrillFormat.Milimeters_4_4; postScale = 10000.0; break;
                                        default:
                                            errorstr = "Unable to determine drill format"; return false;
                                    }
                                    break;
                                default:
                                    errorstr = "Unable to determine drill format when measuring mode is unknown";
                                    return false;
                            }
                        }
                        // Each letter present replaces the stored coordinate. The other coordinate
                        // is kept, and a hole is added even when neither value parses.
                        if (ParseLetterValue(GetLetterValueString(line, 'X'), out tmpval)) pos.x.Set(tmpval / postScale);
                        if (ParseLetterValue(GetLetterValueString(line, 'Y'), out tmpval)) pos.y.Set(tmpval / postScale);
                        AddHole(pos.x.Get(), pos.y.Get(), measuringmode, toolid);
                    }
                }
            }
            return true;
        }
    }
}
