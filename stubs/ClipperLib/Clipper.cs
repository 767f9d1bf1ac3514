// Stand-in for the old ClipperLib API: only the members this project calls, each handing the
// clipping itself to the Clipper2 package (Clipper64).
using System.Collections.Generic;

using Clipper2Lib;

namespace ClipperLib
{
    public struct IntPoint
    {
        public long X, Y;

        public IntPoint(long X, long Y)
        {
            this.X = X;
            this.Y = Y;
        }
    }

    public struct IntRect
    {
        public long left, top, right, bottom;
    }

    public class Clipper
    {
        private Clipper64 clipper = new Clipper64();

        public void Clear()
        {
            clipper.Clear();
        }

        public void AddPolygon(List<IntPoint> polygon, PolyType polytype)
        {
            Path64 path = new Path64();
            foreach (IntPoint p in polygon)
                path.Add(new Point64(p.X, p.Y));
            if (polytype == PolyType.ptSubject)
                clipper.AddSubject(path);
            else
                clipper.AddClip(path);
        }

        public void AddPolygons(List<List<IntPoint>> polygons, PolyType polytype)
        {
            foreach (List<IntPoint> polygon in polygons)
                AddPolygon(polygon, polytype);
        }

        /// <summary>
        /// Replaces the solution's contents. Clipper2 takes one fill rule, so the subject's is used.
        /// Its ClipType starts with NoClip, one before ctIntersection's counterpart.
        /// </summary>
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            Paths64 result = new Paths64();
            bool succeeded = clipper.Execute((Clipper2Lib.ClipType)((int)clipType + 1), (FillRule)subjFillType, result);
            solution.Clear();
            foreach (Path64 path in result)
            {
                List<IntPoint> polygon = new List<IntPoint>();
                foreach (Point64 p in path)
                    polygon.Add(new IntPoint(p.X, p.Y));
                solution.Add(polygon);
            }
            return succeeded;
        }
    }
}
