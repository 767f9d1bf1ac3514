/*
 * One drill tool: a diameter value and an id, -1 until assigned.
 */
namespace GerberAndExcellon
{
    public class ExcellonTool
    {
        public MeasuringValue diameter = new MeasuringValue();       
        public int id = -1;
    }
}
