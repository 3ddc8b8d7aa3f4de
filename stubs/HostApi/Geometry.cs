// Stand-in for the host's API (Autodesk.AutoCAD.Geometry): a 3D point.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return X;
                    case 1: return Y;
                    case 2: return Z;
                    default: throw new ArgumentOutOfRangeException(nameof(index));
                }
            }
        }
    }

    /// <summary>
    /// Here a plain List&lt;Point3d&gt;; AutoCAD's Point3dCollection is a disposable wrapper, not a
    /// List.
    /// </summary>
    public class Point3dCollection : System.Collections.Generic.List<Point3d>
    {
    }
}
