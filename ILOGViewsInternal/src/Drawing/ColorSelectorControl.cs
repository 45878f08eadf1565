/*
 * Gives HSL colors, and two other color types, a text form for property editing, and converts HSL
 * values to and from System.Drawing.Color. StringTypeConverter accepts any string as a source and
 * writes any value back through its ToString. Each subclass sends string input to its own type's
 * Parse. HSLColor holds alpha, hue, saturation and lightness as floats. RGBtoHSL yields each of
 * them in 0..1, while FromAhsl stores whatever it is given. ToColor packs them through HSLtoRGB
 * into one ARGB int, and ToString and Parse give a comma-separated byte form that round-trips
 * through the converter.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace ILOG.Views.Internal.Drawing
{
    /// <summary>
    /// Base for the color converters. Strings are always accepted as a source, and converting to
    /// string uses the value's own ToString, so the text form is whatever each color type writes
    /// there. Subclasses only supply ConvertFrom.
    /// </summary>
    internal abstract class StringTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof (string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            return destinationType == typeof (string) ? value.ToString() : base.ConvertTo(context, culture, value, destinationType);
        }
    }

    internal class HSLColorConverter : StringTypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Parse throws ArgumentException when the component count is wrong. Non-string values
            // fall through to the base TypeConverter, which does not convert them.
            return value is string ? HSLColor.Parse((string) value) : base.ConvertFrom(context, culture, value);
        }
    }

    internal class HSBColorConverter : StringTypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            return value is string ? HSBColor.Parse((string)value) : base.ConvertFrom(context, culture, value);
        }
    }

    internal class GenericColorConverter : StringTypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            return value is string ? GenericColor.Parse((string)value) : base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// The attribute makes TypeDescriptor and property grids use HSLColorConverter, so a value
    /// edited as text such as "128, 0, 255, 128" goes through ToString and Parse.
    /// </summary>
    [TypeConverter(typeof (HSLColorConverter))]
    internal struct HSLColor
    {
        private float _a;
        private float _h;
        private float _l;
        private float _s;

        /// <summary>
        /// Arguments go in the order alpha, hue, saturation, lightness. Outside code builds
        /// instances only through the static FromAhsl, FromArgb and FromColor methods.
        /// </summary>
        private HSLColor(float a, float h, float s, float l)
        {
            _a = a;
            _h = h;
            _s = s;
            _l = l;
        }

        public float A
        {
            get { return _a; }
        }

        public float H
        {
            get { return _h; }
        }

        public float S
        {
            get { return _s; }
        }

        public float L
        {
            get { return _l; }
        }

        public Color ToColor()
        {
            return ToColor(_a, _h, _s, _l);
        }

        public static implicit operator Color(HSLColor color)
        {
            return color.ToColor();
        }

        public static HSLColor FromAhsl(float h, float s, float l)
        {
            return new HSLColor(1, h, s, l);
        }

        public static HSLColor FromAhsl(float a, float h, float s, float l)
        {
            return new HSLColor(a, h, s, l);
        }

        /// <summary>
        /// The array must hold at least four entries in the layout RGBtoHSL fills: alpha, hue,
        /// saturation, lightness.
        /// </summary>
        public static HSLColor FromAhsl(float[] ahsl)
        {
            return new HSLColor(ahsl[0], ahsl[1], ahsl[2], ahsl[3]);
        }

        public static HSLColor FromColor(Color color)
        {
            return FromArgb(color.A, color.R, color.G, color.B);
        }

        public static HSLColor FromArgb(int r, int g, int b)
        {
            return FromArgb(255, r, g, b);
        }

        /// <summary>
        /// Example: FromArgb(255, 255, 0, 0) gives alpha 1, hue 0, saturation 1 and lightness 0.5.
        /// </summary>
        public static HSLColor FromArgb(int a, int r, int g, int b)
        {
            float[] hsl = RGBtoHSL(a, r, g, b, null);
            return FromAhsl(hsl);
        }

        public static Color ToColor(float h, float s, float l)
        {
            return Color.FromArgb(HSLtoRGB(1, h, s, l));
        }

        public static Color ToColor(float a, float h, float s, float l)
        {
            return Color.FromArgb(HSLtoRGB(a, h, s, l));
        }

        public static Color ToColor(float[] ahsl)
        {
            return Color.FromArgb(HSLtoRGB(ahsl[0], ahsl[1], ahsl[2], ahsl[3]));
        }

        /// <summary>
        /// When hslvals is non-null it is filled and returned instead of a new array, so callers
        /// can reuse one buffer.
        /// </summary>
        public static float[] ColortoHSL(Color color, float[] hslvals)
        {
            return RGBtoHSL(color.A, color.R, color.G, color.B, hslvals);
        }

        public static float[] RGBtoHSL(int r, int g, int b, float[] hslvals)
        {
            return RGBtoHSL(255, r, g, b, hslvals);
        }

        /// <summary>
        /// Returns four floats, each in 0..1: alpha, hue as a fraction of a full turn, saturation
        /// and lightness. A supplied hslvals must have at least four entries.
        /// </summary>
        public static float[] RGBtoHSL(int a, int r, int g, int b, float[] hslvals)
        {
            float h, s;
            float l;
            float maxVal;
            float minVal;
            float delta;
            float rr, gg, bb;
            float rc, gc, bc;

            if (hslvals == null)
                hslvals = new float[4];

            // Here's the algorithm, straight out of Foley and Vam Dam
            rr = r/255f; /* Red */
            gg = g/255f; /* Green */
            bb = b/255f; /* Blue */

            maxVal = rr > gg ? rr : gg;
            if (bb > maxVal)
                maxVal = bb;

            minVal = rr < gg ? rr : gg;
            if (bb < minVal)
                minVal = bb;

            delta = maxVal - minVal;
            // Lightness is the midpoint of the strongest and weakest channels.
            l = (maxVal + minVal)/2;

            // Equal channels mean a gray, which has no hue, so hue and saturation are both set to
            // zero.
            if (minVal == maxVal)
            {
                s = 0;
                h = 0;
            }
            else
            {
                // Saturation divides the spread by the distance to black or to white, whichever is
                // nearer. Pure red has max 1, min 0 and l 0.5, which is not below 0.5, so s = 1 /
                // (2 - 1 - 0) = 1.
                if (l < 0.5f)
                    s = delta/(maxVal + minVal);
                else
                    s = delta/(2 - maxVal - minVal);

                // Each channel's distance below the maximum, scaled by the spread, places the hue
                // inside the sector of the dominant channel.
                rc = (maxVal - rr)/delta;
                gc = (maxVal - gg)/delta;
                bc = (maxVal - bb)/delta;

                // Red-dominant hues fall between -1 and 1 sixths of a turn, green-dominant ones
                // between 1 and 3, and blue-dominant ones between 3 and 5. Pure green gives rc = 1
                // and bc = 1, so h = 2 + 1 - 1 = 2, then 120 degrees, then 1/3.
                if (rr == maxVal)
                    h = bc - gc;
                else if (gg == maxVal)
                    h = 2 + rc - bc;
                else if (bb == maxVal)
                    h = 4 + gc - rc;
                else
                    h = 0;

                h *= 60;

                // A red-dominant color with more blue than green comes out negative and is wrapped
                // into 0..360 before being scaled to a fraction.
                if (h < 0)
                    h += 360;

                h = h/360;
            }

            hslvals[0] = a / 255f; // Ignore double rounding error because value is only forwarded
            hslvals[1] = h;
            hslvals[2] = s;
            hslvals[3] = l;
            return hslvals;
        }

        /// <summary>
        /// Computes one channel from the lower bound (first argument), the upper bound (second) and
        /// the hue offset for that channel. After a single wrap into 0..1 the curve rises over the
        /// first sixth, stays at the upper bound until one half, falls until two thirds and stays
        /// at the lower bound after that.
        /// </summary>
        private static int InternalToRGB(float t1, float t2, float t3)
        {
            float result;

            // A single wrap is enough because callers pass a hue in 0..1 shifted by at most one
            // third.
            if (t3 < 0)
                t3 += 1;
            else if (t3 > 1)
                t3 -= 1;

            if ((6 * t3) < 1)
                result = (t1 + (t2 - t1)*6*t3);
            else if ((2 * t3) < 1)
                result = (t2);
            else if ((3 * t3) < 2)
                result = (t1 + (t2 - t1)*(2f/3 - t3)*6);
            else
                result = t1;
            // The cast truncates toward zero, so 0.5 becomes 127 and not 128.
            return (int) ( // Ignore double rounding error because value is only forwarded
                          255*
                          result);
        }

        public static int HSLtoRGB(float h, float s, float l)
        {
            return HSLtoRGB(1f, h, s, l);
        }

        /// <summary>
        /// Returns a packed ARGB int for Color.FromArgb(int), with alpha truncated from a * 255.
        /// </summary>
        public static int HSLtoRGB(float a, float h, float s, float l)
        {
            int alpha = (int) (255*a);

            int r, g, b;

            // With zero saturation the hue is ignored, and every channel becomes l * 255
            // truncated.
            if (s == 0)
            {
                int lbyte = (int) (255*l);
                b = g = r = lbyte;
            }
            else
            {
                float temp2;
                float temp1;

                // temp1 is the upper bound and temp2 the lower bound of the channel range, placed
                // symmetrically around l. For h 0, s 1, l 0.5 they are 1 and 0: red's offset 1/3
                // lands on the plateau, giving 255, while green at 0 and blue at 2/3 both give 0.
                if (l < 0.5f)
                    temp1 = l*(1.0f + s);
                else
                    temp1 = l + s - l*s;

                temp2 = 2*l - temp1;

                r = InternalToRGB(temp2, temp1, h + 1.0f/3);
                g = InternalToRGB(temp2, temp1, h);
                b = InternalToRGB(temp2, temp1, h - 1.0f/3);
            }
            // With alpha above 127 the shifted value sets the sign bit, so opaque colors come out
            // as negative ints, which Color.FromArgb accepts.
            return (alpha << 24) | (r << 16) | (g << 8) | b;
        }

        public static int HSLtoRGB(float[] ahsl)
        {
            return HSLtoRGB(ahsl[0], ahsl[1], ahsl[2], ahsl[3]);
        }

        /// <summary>
        /// Uses exact float comparison, so the same color reached by two routes that round
        /// differently compares unequal.
        /// </summary>
        public bool Equals(HSLColor color)
        {
            return _a == color._a && _h == color._h && _s == color._s && _l == color._l;
        }

        public override bool Equals(object o)
        {
            return o is HSLColor ? Equals((HSLColor) o) : false;
        }

        public override int GetHashCode()
        {
            // Uses the same four fields as Equals, so equal values always get equal hashes.
            return (int) (_a*1000 + _h*100 + _s*10 + _l);
        }

        /// <summary>
        /// Each component is scaled to 0..255 and rounded. Alpha is prefixed only when A is not
        /// exactly 1, giving the three- or four-part form Parse accepts. FromAhsl(0.5f, 0, 1, 0.5f)
        /// writes "128, 0, 255, 128", because Math.Round sends 127.5 to the even 128.
        /// </summary>
        public override string ToString()
        {
            byte h = (byte) Math.Round(H*255);
            byte s = (byte) Math.Round(S*255);
            byte l = (byte) Math.Round(L*255);
            string s3 = h + ", " + s + ", " + l;
            if (A != 1)
            {
                byte a = (byte) Math.Round(A*255);
                s3 = a + ", " + s3;
            }
            return s3;
        }

        /// <summary>
        /// Accepts three parts (hue, saturation, lightness, with alpha 255) or four parts (alpha
        /// first). Each part is parsed as a byte with the invariant culture and divided by 255.
        /// byte.Parse throws on text that is not a number or is above 255.
        /// </summary>
        public static HSLColor Parse(string value)
        {
            string b = value.Trim();
            string[] components = StringUtil.Split(b, new char[] { ',' });
            if (components.Length == 3 || components.Length == 4)
            {
                System.Globalization.NumberFormatInfo nf = System.Globalization.CultureInfo.InvariantCulture.NumberFormat;
                byte alpha = 255;
                int index = 0;
                if (components.Length == 4)
                    alpha = byte.Parse(components[index++], nf);
                byte h = byte.Parse(components[index++], nf);
                byte s = byte.Parse(components[index++], nf);
                byte l = byte.Parse(components[index++], nf);
                return FromAhsl(alpha/255f, h/255f, s/255f, l/255f);
            }
            throw new ArgumentException("Cannot convert string to an HSLColor");
        }
    }
}
