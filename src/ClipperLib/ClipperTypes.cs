/*
 * Shared enumerations and a struct for the polygon clipping code: the boolean operation, the fill
 * rule, whether a polygon is subject or clip, the offset join style, and a polygon with holes.
 * EdgeSide and Protects are [Flags] sets whose Both member is Left | Right (3).
 */
using System;
using System.Collections.Generic;

namespace ClipperLib
{

    public enum ClipType
    {
        ctIntersection,
        ctUnion,
        ctDifference,
        ctXor,
    }

    enum Direction
    {
        dRightToLeft,
        dLeftToRight,
    }

    [Flags]
    enum EdgeSide
    {
        esNeither = 0,
        esLeft = 1,
        esRight = 2,
        esBoth = esLeft | esRight,
    }

    /// <summary>
    /// outer is the boundary point list and holes holds one point list per hole; both are reference
    /// fields, so default(ExPolygon) leaves them null.
    /// </summary>
    public struct ExPolygon
    {
        public List<IntPoint> outer;
        public List<List<IntPoint>> holes;
    }

    public enum JoinType
    {
        jtSquare,
        jtRound,
        jtMiter,
    }

    public enum PolyFillType
    {
        pftEvenOdd,
        pftNonZero,
        pftPositive,
        pftNegative,
    }

    public enum PolyType
    {
        ptSubject,
        ptClip,
    }

    [Flags]
    enum Protects
    {
        ipNone = 0,
        ipLeft = 1,
        ipRight = 2,
        ipBoth = ipLeft | ipRight,
    }

}
