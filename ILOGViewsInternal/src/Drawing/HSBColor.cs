/*
 * Stores a color as alpha, hue, saturation and brightness floats and converts to and from 8-bit
 * ARGB. RGBtoHSB and HSBtoRGB do the math. The FromArgb, FromColor and ToColor overloads funnel
 * into them, passing a four-element {a, h, s, b} float array or a packed ARGB int. ToString and
 * Parse use comma-separated 0–255 text with an optional leading alpha.
 */
using global::System;

namespace ILOG.Views.Internal.Drawing
{
	using global::System.Collections;
	using global::System.ComponentModel;
	using global::System.Drawing;
	using global::System.Reflection;

	[TypeConverter(typeof (HSBColorConverter))]
	internal struct HSBColor
	{
		/// <summary>
		/// Components are in 0–1 when built from ARGB or parsed. The FromAhsb overloads store
		/// whatever they are given, without clamping.
		/// </summary>
		float _a;
		float _h;
		float _s;
		float _b;

		HSBColor(float a, float h, float s, float b) {
			_a = a;
			_h = h;
			_s = s;
			_b = b;
		}

		public float A {
			get => _a;
		}

		public float H {
			get => _h;
		}

		public float S {
			get => _s;
		}

		public float B {
			get => _b;
		}

		public Color ToColor() => ToColor(_a, _h, _s, _b);

		// casting operators

		public static implicit operator Color(HSBColor color) => color.ToColor();

		// constructors

		public static HSBColor FromAhsb(float h, float s, float b) => new HSBColor(1.0f, h, s, b);

		public static HSBColor FromAhsb(float a, float h, float s, float b) => new HSBColor(a, h, s, b);

		/// <summary>
		/// Reads indices 0–3 as alpha, hue, saturation and brightness. An array shorter than four
		/// throws IndexOutOfRangeException.
		/// </summary>
		public static HSBColor FromAhsb(float[] ahsb) => new HSBColor(ahsb[0], ahsb[1], ahsb[2], ahsb[3]);

		public static HSBColor FromColor(Color color) => FromArgb(color.A, color.R, color.G, color.B);

		public static HSBColor FromArgb(int r, int g, int b) => FromArgb(255, r, g, b);

		public static HSBColor FromArgb(int a, int r, int g, int b) {
			float[] ahsb = RGBtoHSB(a, r, g, b, null);
			return FromAhsb(ahsb);
		}

		// static methods

		public static Color ToColor(float h, float s, float b) => Color.FromArgb(HSBtoRGB(1.0f, h, s, b));

		public static Color ToColor(float a, float h, float s, float b) => Color.FromArgb(HSBtoRGB(a, h, s, b));

		public static Color ToColor(float[] ahsb) => Color.FromArgb(HSBtoRGB(ahsb[0], ahsb[1], ahsb[2], ahsb[3]));

		public static float[] ColortoHSB(Color color, float[] hsbvals) => RGBtoHSB(color.A, color.R, color.G, color.B, hsbvals);

		public static float[] RGBtoHSB(int r, int g, int b, float[] hsbvals) => RGBtoHSB(255, r, g, b, hsbvals);

		/// <summary>
		/// Fills hsbvals, or a new four-element array when it is null, with alpha/255 and with hue,
		/// saturation and brightness in 0–1. Example: r=255, g=128, b=0 gives cmax 255 and cmin 0,
		/// so brightness is 1 and saturation is 1. Red is the maximum, so hue = bluec − greenc = 1
		/// − 127/255 ≈ 0.502, and dividing by 6 gives ≈ 0.0837.
		/// </summary>
		public static float[] RGBtoHSB(int a, int r, int g, int b, float[] hsbvals) // HSB => h, s, b
		{
			if (hsbvals == null)
				hsbvals = new float[4];
			float hue, saturation;
			int cmax = (r > g) ? r : g;
			if (b > cmax)
				cmax = b;
			int cmin = (r < g) ? r : g;
			if (b < cmin)
				cmin = b;

			float brightness = ((float) cmax) / 255.0f;
			if (cmax != 0)
				saturation = (((float) (cmax - cmin)) / ((float) cmax));
			else
				saturation = 0.0f;
			// Grays, including black where cmax is 0 and the division is skipped, get hue 0. This
			// also keeps cmax − cmin from being used as a zero divisor below.
			if (saturation == 0.0f)
				hue = 0.0f;
			else {
				float redc = ((float) (cmax - r)) / ((float) (cmax - cmin));
				float greenc = ((float) (cmax - g)) / ((float) (cmax - cmin));
				float bluec = ((float) (cmax - b)) / ((float) (cmax - cmin));
				// Hue is computed in sixths: red maximum gives −1..1, green maximum 1..3 and blue
				// maximum 3..5. Dividing by 6 and adding 1 to negative results maps it into 0..1.
				if (r == cmax)
					hue = bluec - greenc;
				else if (g == cmax)
					hue = 2.0f + redc - bluec;
				else
					hue = 4.0f + greenc - redc;
				hue = hue / 6.0f;
				if (hue < 0)
					hue = hue + 1.0f;
			}
			hsbvals[0] = ((float) a) / 255.0f;
			hsbvals[1] = hue; // h
			hsbvals[2] = saturation; // s
			hsbvals[3] = brightness; // b
			return hsbvals;
		}

		public static int HSBtoRGB(float h, float s, float b) => HSBtoRGB(1.0f, h, s, b);

		/// <summary>
		/// Returns a packed ARGB int for Color.FromArgb(int). Hue is reduced to its fractional
		/// part, so 1.25 acts like 0.25, then scaled to 0..6. The integer part picks the sector and
		/// var_i the position within it. Example: h=0.0837, s=1, b=1 gives var_h ≈ 0.502, so sector
		/// 0. Then r = 255, g = 0.502*255 + 0.5 → 128 and blue = 0, which recovers the RGB example
		/// above.
		/// </summary>
		public static int HSBtoRGB(float a, float h, float s, float b) {
			int alpha, r, g, t;
			// Alpha is truncated while the channels below are rounded with +0.5, so a = 0.5 gives
			// 127.
			alpha = ((int) (a * 255.0f));
			r = 0;
			g = 0;
			t = 0;
			// Zero saturation yields a gray at brightness b, and hue is ignored.
			if (s == 0) {
				int gray = ((int) (b * 255.0f + 0.5f));
				t = gray;
				g = gray;
				r = gray;
			}
			else {
				float var_h = ((h - ((float) Math.Floor(h))) * 6.0f);
				float var_i = (var_h - ((float) Math.Floor(var_h)));
				float var_1 = (b * (1.0f - s));
				float var_2 = (b * (1.0f - s * var_i));
				float var_3 = (b * (1.0f - s * (1.0f - var_i)));

				switch ((int) var_h) {
					case 0:
						r = ((int) (b * 255.0f + 0.5f));
						g = ((int) (var_3 * 255.0f + 0.5f));
						t = ((int) (var_1 * 255.0f + 0.5f));
						break;
					case 1:
						r = ((int) (var_2 * 255.0f + 0.5f));
						g = ((int) (b * 255.0f + 0.5f));
						t = ((int) (var_1 * 255.0f + 0.5f));
						break;
					case 2:
						r = ((int) (var_1 * 255.0f + 0.5f));
						g = ((int) (b * 255.0f + 0.5f));
						t = ((int) (var_3 * 255.0f + 0.5f));
						break;
					case 3:
						r = ((int) (var_1 * 255.0f + 0.5f));
						g = ((int) (var_2 * 255.0f + 0.5f));
						t = ((int) (b * 255.0f + 0.5f));

						break;
					case 4:
						r = ((int) (var_3 * 255.0f + 0.5f));
						g = ((int) (var_1 * 255.0f + 0.5f));
						t = ((int) (b * 255.0f + 0.5f));

						break;
					case 5:
						r = ((int) (b * 255.0f + 0.5f));
						g = ((int) (var_1 * 255.0f + 0.5f));
						t = ((int) (var_2 * 255.0f + 0.5f));

						break;
				}
			}
			// t holds the blue channel. Alpha occupies bits 24–31, so with alpha 255 the int is
			// negative, which Color.FromArgb accepts.
			return (alpha << 24) | (r << 16) | (g << 8) | t;
		}

		public static int HSBtoRGB(float[] ahsb) => HSBtoRGB(ahsb[0], ahsb[1], ahsb[2], ahsb[3]);

		public bool Equals(HSBColor color) => (_a == color._a) && (_h == color._h) && (_s == color._s) && (_b == color._b);

		public override bool Equals(object o) => (o is HSBColor) ? Equals((HSBColor) o) : false;

		/// <summary>
		/// Weights the components by 1000, 100, 10 and 1, then truncates. Equal colors get equal
		/// hashes, though distinct colors can collide.
		/// </summary>
		public override int GetHashCode() => (int) (_a * 1000.0F + _h * 100.0F + _s * 10.0F + _b);

		/// <summary>
		/// Each component is scaled to 0–255 and rounded. Alpha is written first only when it is
		/// not exactly 1, giving "h, s, b" or "a, h, s, b".
		/// </summary>
		public override String ToString() {
			byte h = (byte) Math.Round(((float) (H * 255)));
			byte s = (byte) Math.Round(((float) (S * 255)));
			byte b = (byte) Math.Round(((float) (B * 255)));
			String color = h + ", " + s + ", " + b;
			if (A != 1.0f) {
				byte a = (byte) Math.Round(((float) (A * 255)));
				color = a + ", " + color;
			}

			return color;
		}

		/// <summary>
		/// Splits on commas and drops empty parts, so "10,,20,30" reads as three values. Each part
		/// must be an integer from 0 to 255 in invariant format, surrounding spaces allowed, or
		/// Byte.Parse throws. Three values mean alpha 255, and with four the first is alpha. For
		/// example, "128, 255, 255" gives h = 128/255 ≈ 0.502.
		/// </summary>
		public static HSBColor Parse(String value) {
			String s = value.Trim();
			String[] values = StringUtil.Split(s, ',');
			if ((values.Length == 3) || (values.Length == 4)) {
				System.Globalization.NumberFormatInfo numberFormatInfo = System.Globalization.CultureInfo.InvariantCulture.NumberFormat;
				byte a = 255;
				int i = 0;
				if (values.Length == 4)
					a = System.Byte.Parse(values[i++], numberFormatInfo);
				byte h = System.Byte.Parse(values[i++], numberFormatInfo);
				byte s2 = System.Byte.Parse(values[i++], numberFormatInfo);
				byte b = System.Byte.Parse(values[i++], numberFormatInfo);
				return FromAhsb(a / 255.0f, h / 255.0f, s2 / 255.0f, b / 255.0f);
			}

			throw new ArgumentException("Cannot convert string to an HSBColor");
		}
	}
}
