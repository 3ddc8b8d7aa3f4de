// Stand-in for the host's API (Autodesk.AutoCAD.Colors): a colour; nothing is drawn here, so it
// keeps no value.
namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod
    {
        ByAci = 195
    }

    public class Color
    {
        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            return new Color();
        }
    }
}
