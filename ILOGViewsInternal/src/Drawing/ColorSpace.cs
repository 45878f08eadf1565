namespace ILOG.Views.Internal.Drawing
{
  using System.Drawing;

  #region ColorSpaceType
  /// <summary>
  /// Represents the different color representation spaces.
  /// </summary>
  public enum ColorSpaceType
  {
    /// <summary>
    /// Additive color space with different levels of red, green, and blue.
    /// </summary>
    RGB,

    /// <summary>
    /// Color space with an hue, a saturation, and a brightness.
    /// </summary>
    HSB,
    
    /// <summary>
    /// Color space with an hue, a luminance, and a saturation.
    /// </summary>
    HSL
  }

  #endregion

  # region ColorComponentType
  /// <summary>
  /// Represents the different color representation components.
  /// </summary>
  public enum ColorComponentType
  {
    /// <summary>
    /// The blending component.
    /// </summary>
    Alpha,

    /// <summary>
    /// The red component.
    /// </summary>
    Red,

    /// <summary>
    /// The green component.
    /// </summary>
    Green,

    /// <summary>
    /// The blue component.
    /// </summary>
    Blue,

    /// <summary>
    /// The hue component.
    /// </summary>
    Hue,

    /// <summary>
    /// The saturation component in the HSL space.
    /// </summary>
    HSLSaturation,

    /// <summary>
    /// The saturation component in the HSB space.
    /// </summary>
    HSBSaturation,
    
    /// <summary>
    /// The brightness component.
    /// </summary>
    Brightness,
    
    /// <summary>
    /// The luminance component.
    /// </summary>
    Luminance
  }

  #endregion
}
