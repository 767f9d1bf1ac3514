using System;
using System.Collections.Generic;
using System.Linq;

using System.Drawing;

//this algoritm solves a classic problem to find a tour through a
//set of cities visiting each exactly once.

namespace GerbEx
{
    /// <summary>
    /// Orders points into a greedy nearest-neighbour tour, keeping each point's id in step in pid.
    /// </summary>
    class Optimize2DRoute
    {

        public List<PointF> p=new List<PointF>();
        public List<int> pid=new List<int>();


        public Optimize2DRoute()
        {
        }

        public void Clear()
        {
            p.Clear();
            pid.Clear();
        }

        public void Add(float x, float y, int id)
        {
            p.Add(new PointF(x,y));
            pid.Add(id);
        }

        public void Add(float x, float y)
        {
            p.Add(new PointF(x,y));
            // Without an explicit id, the point's index at insertion is used.
            pid.Add(p.Count-1);
        }

        float PointDistance(PointF p1, PointF p2)
        {
            return ((float)Math.Sqrt((p1.X-p2.X)*(p1.X-p2.X)+(p1.Y-p2.Y)*(p1.Y-p2.Y)));
        }

        /// <summary>
        /// Sums the open path in list order; no closing leg back to the first point. Zero for fewer
        /// than two points.
        /// </summary>
        public float TotalRoute()
        {
            float tl=0;
            for(int i=0;i<p.Count-1;i++)
            {
                tl+=PointDistance(p[i],p[i+1]);
            }

            return (tl);
        }

        /// <summary>Find the nearest node to the node pref</summary>
        /// <param name="points">List of aviable points</param>
        /// <param name="pref">Reference point</param>
        /// <returns></returns>
        int FindNearestPoint(ref List<PointF> points, PointF pref)
        {
            bool first=true;
            float mind=0;
            int mini=-1;

            for(int i=0;i<points.Count;i++)
            {
                float d=PointDistance(pref,points[i]);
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
            return (mini);
        }

        public void Solve(PointF start)
        {
            //the tour is built starting at the city nearest to the start point
            //and proceeding to its nearest neighbor. Then, it proceeds from this
            //second city to its nearest neighbor not already visited ... Generally,
            //when the tour reaches a city, it proceeds to the nearest city not
            //already visited.

            List<PointF> pnew=new List<PointF>();
            List<int> pidnew=new List<int>();

            // Two or fewer points are left in their given order.
            if (p.Count<=2)
                return;

            //select the first city
            int n=FindNearestPoint(ref p,start);

            //compute its coordinate
            PointF pref=new PointF(p[n].X,p[n].Y); 

            pnew.Add(pref);
            pidnew.Add(pid[n]);
            p.RemoveAt(n);
            pid.RemoveAt(n);

            // Each pick removes a point from p, so the loop ends when p is empty; p and pid are
            // then replaced by the new order.
            do
            {
                //find the nearest  node to last pnew added
                n=FindNearestPoint(ref p,pref);

                //compute its coordinate
                pref=new PointF(p[n].X,p[n].Y);

                pnew.Add(pref);
                pidnew.Add(pid[n]);
                p.RemoveAt(n);
                pid.RemoveAt(n);

            } while(p.Count!=0);

            p=pnew;
            pid=pidnew;
        }

    }
}
