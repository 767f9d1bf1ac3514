/*
 * Two-dimensional point whose x and y are unit-tagged values; Set gives both the same unit, while
 * X and Y change only the numbers.
 */
namespace GerberAndExcellon
{ 
    public class PointM
    {
        public MeasuringValue x = new MeasuringValue();
        public MeasuringValue y = new MeasuringValue();
        public PointM(){}
    
        public double X { get { return x.Get();} set { x.Set(value);} }
        public double Y { get { return y.Get();} set { y.Set(value);} }

        public void Set(MeasuringMode mode, double x, double y)
        {
            this.x.Set(x, mode);
            this.y.Set(y, mode);
        }
    }
}
