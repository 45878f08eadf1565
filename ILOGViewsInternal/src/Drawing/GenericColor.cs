/*
 * Holds one color in RGB, HSL and HSB forms at once and records which space it was built from.
 * Each constructor keeps the given form exactly and derives the other two through the RGB value,
 * so the derived forms carry 8-bit rounding. SetColorComponent returns a new value built in the
 * space that owns the changed component rather than changing this one. Equals and GetHashCode use
 * only the form of the origin space. ToString and Parse round-trip through an "HSL { ... }" or
 * "HSB { ... }" wrapper, or through ColorConverter text for RGB.
 */
using global::System;

namespace ILOG.Views.Internal.Drawing
{
	using global::System.ComponentModel;
	using global::System.Drawing;

	[TypeConverter(typeof (GenericColorConverter))]
	internal struct GenericColor
	{
		Color _rgb;
		HSLColor _hsl;
		HSBColor _hsb;
		/// <summary>
		/// Origin space. It selects the form that Equals, GetHashCode and ToString use, and the
		/// space in which a Hue change is applied.
		/// </summary>
		ColorSpaceType _type;

		GenericColor(Color rgb) {
			_rgb = rgb;
			_hsl = HSLColor.FromColor(rgb);
			_hsb = HSBColor.FromColor(rgb);
			_type = ColorSpaceType.RGB;
		}

		/// <summary>
		/// The HSB value is kept as given. RGB is computed from it and HSL from that RGB, so _hsl
		/// reflects 8-bit rounding while _hsb does not.
		/// </summary>
		GenericColor(HSBColor hsb) {
			_rgb = hsb.ToColor();
			_hsl = HSLColor.FromColor(_rgb);
			_hsb = hsb;
			_type = ColorSpaceType.HSB;
		}

		/// <summary>
		/// Mirror of the HSB constructor: HSL is kept exactly, and HSB is derived through the
		/// rounded RGB value.
		/// </summary>
		GenericColor(HSLColor hsl) {
			_rgb = hsl.ToColor();
			_hsl = hsl;
			_hsb = HSBColor.FromColor(_rgb);
			_type = ColorSpaceType.HSL;
		}

		public static GenericColor FromColor(Color rgb) => new GenericColor(rgb);

		public static GenericColor FromHSBColor(HSBColor hsb) => new GenericColor(hsb);

		public static GenericColor FromHSLColor(HSLColor hsl) => new GenericColor(hsl);

		public ColorSpaceType ColorSpaceType {
			get => _type;
		}

		// casting operators

		public static implicit operator Color(GenericColor color) => color.ToColor();

		public static implicit operator HSLColor(GenericColor color) => color.ToHSLColor();

		public static implicit operator HSBColor(GenericColor color) => color.ToHSBColor();

		public HSLColor ToHSLColor() => _hsl;

		public HSBColor ToHSBColor() => _hsb;

		public Color ToColor() => _rgb;

		/// <summary>
		/// Red, green and blue are scaled from 0–255 to 0–1, so R = 51 gives 0.2. Alpha is read
		/// from the HSL form. An unknown type returns 0, whereas SetColorComponent throws for one.
		/// </summary>
		public float GetColorComponent(ColorComponentType type) {
			switch (type) {
				case ColorComponentType.Red:
					return ToColor().R / 255.0f;
				case ColorComponentType.Green:
					return ToColor().G / 255.0f;
				case ColorComponentType.Blue:
					return ToColor().B / 255.0f;
				case ColorComponentType.Alpha:
					return ToHSLColor().A;
				case ColorComponentType.Hue:
					return ToHSLColor().H;
				case ColorComponentType.HSLSaturation:
					return ToHSLColor().S;
				case ColorComponentType.Luminance:
					return ToHSLColor().L;
				case ColorComponentType.HSBSaturation:
					return ToHSBColor().S;
				case ColorComponentType.Brightness:
					return ToHSBColor().B;
				default:
					return 0.0f;
			}
		}

		public GenericColor SetColorComponent(ColorComponentType type, float v) {
			switch (type) {
				case ColorComponentType.Red: {
					Color current = ToColor();
					// v is truncated, not rounded: 0.5 gives (int)127.5 = 127. A v outside 0–1
					// yields a channel outside 0–255, which Color.FromArgb rejects with an
					// ArgumentException.
					Color updated = Color.FromArgb(current.A, (int) (v * 255.0f), current.G, current.B);
					return FromColor(updated);
				}						
				case ColorComponentType.Green: {
					Color current = ToColor();
					Color updated = Color.FromArgb(current.A, current.R, (int) (v * 255.0f), current.B);
					return FromColor(updated);
				}						
				case ColorComponentType.Blue: {
					Color current = ToColor();
					Color updated = Color.FromArgb(current.A, current.R, current.G, (int) (v * 255.0f));
					return FromColor(updated);
				}						
				// Alpha is set through the HSL form, so the result's origin becomes HSL even when
				// this color came from RGB or HSB.
				case ColorComponentType.Alpha: {
					HSLColor hsl = ToHSLColor();
					HSLColor updated = HSLColor.FromAhsl(v, hsl.H, hsl.S, hsl.L);
					return FromHSLColor(updated);
				}						
				// Hue exists in both HSL and HSB. It stays in HSL only when the color came from
				// HSL; for an RGB or HSB origin it is set in HSB.
				case ColorComponentType.Hue:
					if (ColorSpaceType == ColorSpaceType.HSL) {
						HSLColor hsl = ToHSLColor();
						HSLColor updated = HSLColor.FromAhsl(hsl.A, v, hsl.S, hsl.L);
						return FromHSLColor(updated);
					}
					else {
						HSBColor hsb = ToHSBColor();
						HSBColor updated = HSBColor.FromAhsb(hsb.A, v, hsb.S, hsb.B);
						return FromHSBColor(updated);
					}
				case ColorComponentType.HSLSaturation: {
					HSLColor hsl = ToHSLColor();
					HSLColor updated = HSLColor.FromAhsl(hsl.A, hsl.H, v, hsl.L);
					return FromHSLColor(updated);
				}						
				case ColorComponentType.Luminance: {
					HSLColor hsl = ToHSLColor();
					HSLColor updated = HSLColor.FromAhsl(hsl.A, hsl.H, hsl.S, v);
					return FromHSLColor(updated);
				}						
				case ColorComponentType.HSBSaturation: {
					HSBColor hsb = ToHSBColor();
					HSBColor updated = HSBColor.FromAhsb(hsb.A, hsb.H, v, hsb.B);
					return FromHSBColor(updated);
				}						
				case ColorComponentType.Brightness: {
					HSBColor hsb = ToHSBColor();
					HSBColor updated = HSBColor.FromAhsb(hsb.A, hsb.H, hsb.S, v);
					return FromHSBColor(updated);
				}						
				default:
					throw new ArgumentException("Bad Color Component");
			}
		}

		/// <summary>
		/// The origin space is checked first, so two colors with identical RGB but different origin
		/// spaces are not equal.
		/// </summary>
		public bool Equals(GenericColor color) {
			if (_type != color.ColorSpaceType)
				return false;
			switch (_type) {
				case ColorSpaceType.RGB:
					return _rgb.Equals(color._rgb);
				case ColorSpaceType.HSL:
					return _hsl.Equals(color._hsl);
				case ColorSpaceType.HSB:
					return _hsb.Equals(color._hsb);
				default:
					return false;
			}
		}

		public override bool Equals(object o) => (o is GenericColor) ? Equals((GenericColor) o) : false;

		/// <summary>
		/// Hashes the same form that Equals compares, so equal colors hash alike.
		/// </summary>
		public override int GetHashCode() {
			switch (_type) {
				case ColorSpaceType.RGB:
					return _rgb.GetHashCode();
				case ColorSpaceType.HSL:
					return _hsl.GetHashCode();
				case ColorSpaceType.HSB:
					return _hsb.GetHashCode();
				default:
					return 0;
			}
		}

		/// <summary>
		/// HSB colors come out as, for example, "HSB { 128, 255, 255 }", using the component text
		/// of the stored struct. Parse reads that form back.
		/// </summary>
		public override String ToString() {
			if (_type == ColorSpaceType.RGB) {
				ColorConverter converter = new ColorConverter();
				return converter.ConvertToString(_rgb);
			}
			else {
				String type;
				String value;
				if (_type == ColorSpaceType.HSL) {
					type = "HSL";
					value = _hsl.ToString();
				}
				else if (_type == ColorSpaceType.HSB) {
					type = "HSB";
					value = _hsb.ToString();
				}
				else
					return "Unknown Color Model";
				return type + " { " + value + " }";
			}
		}

		public static GenericColor Parse(String value) {
			String s = value.ToString().Trim();
			int i = 0;
			try {
				// Looks for '{'. Running past the end throws IndexOutOfRangeException, which here
				// means there is no wrapper, and the whole string goes to ColorConverter.
				while (s[i] != '{')
					i++;
			}
			catch (IndexOutOfRangeException) {
				ColorConverter converter = new ColorConverter();
				Object ro = converter.ConvertFrom(s);
				if (ro is Color)
					return FromColor((Color) ro);
				throw new ArgumentException("Cannot convert to a GenericColor object");
			}

			// Text before the brace names the space. For "HSB { 128, 255, 255 }", type is "HSB",
			// and once the closing brace is found, v is "128, 255, 255".
			String type = s.Substring(0, i).Trim();
			i++;
			int j = i;
			try {
				while (s[j] != '}')
					j++;
			}
			catch (IndexOutOfRangeException) {
				throw new ArgumentException("Cannot convert to a GenericColor object");
			}

			String v = s.Substring(i, j - i).Trim();
			switch (type) {
				case "HSL":
					return FromHSLColor(HSLColor.Parse(v));
				case "HSB":
					return FromHSBColor(HSBColor.Parse(v));
			}
			// Any other prefix is ignored and the braced text goes to ColorConverter, so "X { Red
			// }" yields an RGB red.
			ColorConverter cc = new ColorConverter();
			Object obj = cc.ConvertFrom(v);
			if (obj is Color)
				return FromColor((Color) obj);
			throw new ArgumentException("Cannot convert to a GenericColor object");
		}
	}
}
