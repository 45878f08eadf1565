/*
 * Holds one candidate orientation as three angles, with two images, a grid row and column, a name
 * and an explanation. AngleList turns the nonzero angles into a short signed, culture-separated
 * label such as "+90 X, -90 Y".
 */
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using System.Globalization;

namespace Telnedex.Parts.STLPacking
{
    public class OrientationInfo
    {
        public double OrientX { get; set; }
        public double OrientY { get; set; }
        public double OrientZ { get; set; }
        public BitmapSource Image { get; set; }
        public BitmapSource ImageSmall { get; set; }
        public string Name { get; set; }
        public string Explanation { get; set; }
        public string AngleList
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                bool first = true;

                // Normalizes the half-turn so it reads the same either way: X or Y of -180 becomes
                // 180, and Z of 180 becomes -180, which later prints as +180 Y after negation.
                double x = OrientX == -180d ? 180d : OrientX;
                double y = OrientY == -180d ? 180d : OrientY;
                double z = OrientZ == 180d ? -180d : OrientZ;

                // Each nonzero angle is appended in the order X, then OrientZ under the Y label,
                // then OrientY under the Z label, separated by the current culture's list
                // separator and a space.
                if (OrientX != 0d)
                {
                    if (!first) // No separator before the first angle
                    {
                        sb.Append(string.Format("{0} ", CultureInfo.CurrentCulture.TextInfo.ListSeparator));
                    }

                    first = false;

                    // The format forces an explicit sign and the int cast truncates toward zero;
                    // for example, OrientX of -180 was turned into 180 above and prints "+180 X".
                    sb.AppendFormat("{0:+#;-#} X", (int)x);
                }

                if (OrientZ != 0d)
                {
                    if (!first)  // No separator before the first angle
                    {
                        sb.Append(string.Format("{0} ", CultureInfo.CurrentCulture.TextInfo.ListSeparator));
                    }

                    first = false;
                    // OrientZ is shown negated under the Y label, so OrientZ -90 prints "+90 Y";
                    // with OrientX 90 and OrientY 0 in a comma-separator culture the result is
                    // "+90 X, +90 Y".
                    sb.AppendFormat("{0:+#;-#} Y", (int)(-1 * z));
                }

                if (OrientY != 0d)
                {
                    if (!first)  // No separator before the first angle
                    {
                        sb.Append(string.Format("{0} ", CultureInfo.CurrentCulture.TextInfo.ListSeparator));
                    }

                    first = false;
                    sb.AppendFormat("{0:+#;-#} Z", (int)y);
                }

                return sb.ToString();
            }
        }

        public int Row { get; set; }

        public int Column { get; set; }

        public OrientationInfo(double orientX, double orientY, double orientZ,
            int row, int col, BitmapSource image, BitmapSource imageSmall, string name, string explanation)
        {
            OrientX = orientX;
            OrientY = orientY;
            OrientZ = orientZ;
            Row = row;
            Column = col;
            Image = image;
            ImageSmall = imageSmall;
            Name = name;
            Explanation = explanation;
        }
    }
}
