// Stand-in for the CAD host's Autodesk.AutoCAD.Colors: a colour by layer, by block, by index (ACI)
// or by red, green and blue. A true colour's index is the nearest of the basic indexes 1-9.
using System;
using System.Linq;

namespace Autodesk.AutoCAD.Colors
{
    /// <summary>
    /// This enum stops short of AutoCAD's: the values 198 and 199 (LayerOff and LayerFrozen) are
    /// missing.
    /// </summary>
    public enum ColorMethod { ByLayer = 192, ByBlock = 193, ByColor = 194, ByAci = 195, ByPen = 196, Foreground = 197, None = 200 }

    public sealed class Color
    {
        private static readonly int[][] basic =
        {
            new[] { 1, 255, 0, 0 }, new[] { 2, 255, 255, 0 }, new[] { 3, 0, 255, 0 }, new[] { 4, 0, 255, 255 }, new[] { 5, 0, 0, 255 },
            new[] { 6, 255, 0, 255 }, new[] { 7, 255, 255, 255 }, new[] { 8, 128, 128, 128 }, new[] { 9, 192, 192, 192 }
        };

        private ColorMethod method;
        private short index;
        private byte red, green, blue;

        private Color() { }

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            var method = colorIndex == 256 ? ColorMethod.ByLayer : colorIndex == 0 ? ColorMethod.ByBlock : colorMethod;
            if (colorMethod == ColorMethod.ByLayer) colorIndex = 256;
            if (colorMethod == ColorMethod.ByBlock) colorIndex = 0;
            return new Color { method = method, index = colorIndex };
        }

        public static Color FromRgb(byte red, byte green, byte blue)
        {
            var nearest = basic.OrderBy(b => Sq(b[1] - red) + Sq(b[2] - green) + Sq(b[3] - blue)).First();
            return new Color { method = ColorMethod.ByColor, index = (short)nearest[0], red = red, green = green, blue = blue };
        }

        public static Color FromColor(System.Drawing.Color value) => FromRgb(value.R, value.G, value.B);

        private static int Sq(int v) => v * v;

        public short ColorIndex => index;
        internal bool IsByColor => method == ColorMethod.ByColor;

        public override bool Equals(object obj) => obj is Color c && c.method == method && c.index == index && c.red == red && c.green == green && c.blue == blue;
        public override int GetHashCode() => (int)method ^ index << 8 ^ red << 16 ^ green << 20 ^ blue << 24;
        public override string ToString() => IsByColor ? red + "," + green + "," + blue : method == ColorMethod.ByLayer ? "BYLAYER" : method == ColorMethod.ByBlock ? "BYBLOCK" : index.ToString();
    }
}
