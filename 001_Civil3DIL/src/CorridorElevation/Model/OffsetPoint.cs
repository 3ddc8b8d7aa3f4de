namespace Civil3DIL.CorridorElevation.Model
{
    /// <summary>
    /// World coordinates of a section point plus its offset from the baseline.
    /// </summary>
    public class OffsetPoint
    {
        public double dx, dy, dZ, dOff;

        public OffsetPoint(double x, double y, double z, double off)
        {
            dx = x;
            dy = y;
            dZ = z;
            dOff = off;
        }
    }
}
