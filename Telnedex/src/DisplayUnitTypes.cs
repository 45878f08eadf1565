namespace Telnedex
{
   /// <summary>
   /// Kinds of values shown to the user, each with its display units per unit system
   /// (DisplayUnits). Size and Length are spelled so by the later parts and share the STL
   /// units; Volume shares the material volume units.
   /// </summary>
   public enum DisplayUnitTypes
   {
      STLUnits, MaterialVolumeUnits, SliceHeightUnits,
      Size = STLUnits,
      Length = STLUnits,
      Volume = MaterialVolumeUnits
   }
}
