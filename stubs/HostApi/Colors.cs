// Stand-in for the host's API (Autodesk.AutoCAD.Colors): an indexed colour.
namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod
    {
        ByAci = 195
    }

    public class Color
    {
        private Color(short colorIndex)
        {
            ColorIndex = colorIndex;
        }

        public short ColorIndex { get; }

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            return new Color(colorIndex);
        }
    }
}
