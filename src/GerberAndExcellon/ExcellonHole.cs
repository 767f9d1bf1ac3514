/*
 * One drill hole: a position and a tool id, -1 until assigned.
 */
namespace GerberAndExcellon
{
    public class ExcellonHole
    {
        public PointM pos = new PointM();
        public int toolid = -1;
    }
}
