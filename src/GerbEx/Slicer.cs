/*
 * Cuts a polygon area into horizontal segments at fixed y steps and then hands those segments out
 * in nearest-neighbour order. Slice intersects the area with a rectangle each step and stores
 * every result edge lying on the current top as an HLine, adding a matching false entry to used.
 * FindFirst clears every used flag and returns the unused line closest to a point. FindNext then
 * returns the next closest unused line until it reports -1. The expected order is Slice, then
 * FindFirst, then repeated FindNext; Clear empties both lists together.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Velneto;

using ClipperLib;
using System.Windows.Forms;

namespace GerbEx
{
    class Slicer
    {
        /// <summary>
        /// Filled by Slice; index i here matches used[i], so anything adding lines directly must
        /// grow used too, or the lookups index past its end.
        /// </summary>
        public List<HLine> lines=new List<HLine>();
        /// <summary>
        /// Marks lines already returned by FindFirst or FindNext; FindFirst resets all of them.
        /// </summary>
        List<bool> used=new List<bool>();

        public Slicer()
        {
        }

        /// <summary>
        /// Distance from (x, y) to the nearer of the line's two end points, (xmin, y) and (xmax,
        /// y).
        /// </summary>
        double Dist(long x, long y, int lineid)
        {
            double d1=Math.Sqrt((x-lines[lineid].xmin)*(x-lines[lineid].xmin)+(y-lines[lineid].y)*(y-lines[lineid].y));
            double d2=Math.Sqrt((x-lines[lineid].xmax)*(x-lines[lineid].xmax)+(y-lines[lineid].y)*(y-lines[lineid].y));
            return Math.Min(d1,d2);
        }



        /// <summary>
        /// Returns the nearest unused line, marks it used, and reports in minr the distance to its
        /// nearer end and in minx whether that end is xmin. Returns -1 with minr 0 and minx true
        /// when no unused line is left.
        /// </summary>
        public int FindNext(long x, long y, double r, out double minr, out bool minx)
        {
            bool first=true;
            // Set once the current best is within r and on a different y from the query point;
            // after that the search is locked as described below.
            bool rfixe=false;
            double mind=0;
            int mini=-1;

            minr=0;
            minx=true;

            for(int i=0;i<lines.Count;i++)
            {
                if (!used[i])
                {
                    double d=Dist(x, y, i);
                    if (first)
                    {
                        first=false;
                        mind=d;
                        mini=i;
                        if ((mind <= r)&&(y!=lines[mini].y))
                        {
                            rfixe=true;
                        }
                    }
                    else
                    {
                        if (d<mind)
                        {
                            // While locked, a closer line replaces the best only if the current
                            // best's y still differs from y.
                            if (rfixe)
                            {
                                if ( y!=lines[mini].y )
                                {
                                        mind=d;
                                        mini=i;
                                };
                            }
                            else
                            {
                           
                                mind=d;
                                mini=i;
                                if ((mind <= r)&&(y!=lines[mini].y))
                                {
                                    rfixe=true;
                                }
                            }
                         }
                    }
                }
                

            }

            if (mini != -1)
            {
                used[mini]=true;

                double dmin=Math.Sqrt((x-lines[mini].xmin)*(x-lines[mini].xmin)+(y-lines[mini].y)*(y-lines[mini].y));
                double dmax=Math.Sqrt((x-lines[mini].xmax)*(x-lines[mini].xmax)+(y-lines[mini].y)*(y-lines[mini].y));

                // A tie between the two ends goes to xmin, so minx is true.
                if (dmin<=dmax)
                {
                    minx=true;
                    minr=dmin;
                }
                else
                {
                    minx=false;
                    minr=dmax;
                }
            }
            
            return (mini);
        }


        /// <summary>
        /// Starts a new walk: clears every used flag, then returns the nearest line with no radius
        /// rule. Strict &lt; keeps the lower index on equal distances; returns -1 and minx true
        /// when lines is empty.
        /// </summary>
        public int FindFirst(long x, long y, out bool minx)
        {
            for(int i=0;i<used.Count;i++)
                used[i]=false;

            bool first=true;
            double mind=0;
            int mini=-1;
            minx=true;
            for(int i=0;i<lines.Count;i++)
            {
                if (!used[i])
                {
                    double d=Dist(x, y, i);
                    if (first)
                    {
                        first=false;
                        mind=d;
                        mini=i;
                    }
                    else
                    {
                        if (d<mind)
                        {
                            mind=d;
                            mini=i;
                        }
                    }
                }
            }
            if (mini != -1)
            {
                used[mini]=true;
                double dmin=Math.Sqrt((x-lines[mini].xmin)*(x-lines[mini].xmin)+(y-lines[mini].y)*(y-lines[mini].y));
                double dmax=Math.Sqrt((x-lines[mini].xmax)*(x-lines[mini].xmax)+(y-lines[mini].y)*(y-lines[mini].y));

                if (dmin<=dmax)
                    minx=true;
                else
                    minx=false;
            }

            return(mini);
        }

        public void Clear()
        {
            lines.Clear();
            used.Clear();
        }

   

       

        /// <summary>
        /// Slices downward from rect.top, one slicestep per pass, and appends the segments found to
        /// lines. Returns false after eleven passes without reaching rect.bottom, keeping the lines
        /// already added.
        /// </summary>
        public bool Slice(List<List<IntPoint>> areatoslice, ref IntRect rect, long slicestep)
        {
            Clipper polyclipper=new Clipper();
            List<List<IntPoint>> polysolver=new List<List<IntPoint>>();

            int overdraw=0;
            // With top 100, bottom 0 and step 30, passes run at 100, 70, 40 and 10, then top
            // becomes -20 and the loop ends. A zero or negative step never lowers top, so only the
            // pass limit ends the loop.
            while(rect.top>=rect.bottom)
            {
                // The clip rectangle covers the whole span from rect.bottom up to the current top,
                // not just a thin band.
                List<IntPoint> band=new List<IntPoint>();
                band.Add(new IntPoint(rect.left,rect.bottom));
                band.Add(new IntPoint(rect.left,rect.top));
                band.Add(new IntPoint(rect.right,rect.top));
                band.Add(new IntPoint(rect.right,rect.bottom));

                polyclipper.Clear();
                polyclipper.AddPolygons(areatoslice,PolyType.ptSubject);
                polyclipper.AddPolygon(band,PolyType.ptClip);
                // NonZero for both inputs makes overlapping area polygons count as filled instead
                // of cancelling.
                if (polyclipper.Execute(ClipType.ctIntersection, polysolver,PolyFillType.pftNonZero,PolyFillType.pftNonZero))
                {
                    foreach (List<IntPoint> lin in polysolver)
                    {
                        for(int i=0;i<lin.Count;i++)
                        {
                            // Wraps to point 0 so the closing edge of each polygon is also
                            // checked.
                            int nexti=i+1;
                            if (nexti >=lin.Count)
                                nexti=0;
                            // Only horizontal edges on the current top are kept; their two x
                            // values are stored in polygon order, not sorted.
                            if ((lin[i].Y==lin[nexti].Y)&&(lin[i].Y==rect.top))
                            {
                                lines.Add(new HLine(rect.top,lin[i].X,lin[nexti].X));
                                used.Add(false);
                            }
                        }
                    }
                }

                // rect is passed by ref, so the caller sees top lowered past the last pass.
                rect.top-=slicestep;
                overdraw++;
                if (overdraw>10)
                    return(false);
            }


            return (true);
        }

    }

}
