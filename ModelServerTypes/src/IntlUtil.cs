using System;
using System.IO;
using System.Threading;
using System.Security.Principal;
using System.Globalization;


namespace ModelServerTypes
{
    /// <summary>
    /// Static helpers only; they carry no state, so the Serializable mark has no effect on how they
    /// behave.
    /// </summary>
    [Serializable]
    public class IntlUtil
    {
        // given a filename, try to find a localized form that fits; this should be able to
        // preserve the index.htm, index.en-US.htm, index.fr-FR.HTM (index.fr.HTM), etc.
        //
        public static string LocalizeFilename( string sFullFilename )
        {
            string newname = sFullFilename;

            // Only an existing base file gets a localized lookup; a missing base file is returned
            // unchanged even if a localized copy exists.
            if (File.Exists(sFullFilename))
            {   
                CultureInfo ci = Thread.CurrentThread.CurrentUICulture;
                // First lookup the specific locale
                if (ci.Name != "en-US")
                {
                    // With UI culture fr-FR, C:\web\index.htm becomes C:\web\index.fr-FR.htm.
                    string specificname = IntlUtil.InsertBeforeExtension(newname, ci.Name);
                    if (File.Exists(specificname))
                    {
                        newname = specificname;
                    }
                    else
                    {
                        // If the local was not found,see if the neutral culture has it
                        if (!ci.IsNeutralCulture)
                        {
                            // Falls back to the parent culture, so fr-FR tries index.fr.htm next;
                            // en-US never reaches here and always keeps the base name.
                            string neutralname = 
                                IntlUtil.InsertBeforeExtension(newname, ci.Parent.Name);
                            if (File.Exists(neutralname))
                            {
                                newname = neutralname;
                            }
                        }                        
                    }

                }
            }

            return newname;
        }

        public static string InsertBeforeExtension( string sFilename, string sInsertion )
        {
            // Only the last extension moves: a.b.htm with "fr" gives a.b.fr.htm; a name with no
            // extension just gets ".fr" appended.
            string addendum = string.Format("{0}.{1}{2}", Path.GetFileNameWithoutExtension(sFilename), sInsertion, Path.GetExtension(sFilename));
            string newfilename = Path.Combine(Path.GetDirectoryName(sFilename), addendum);
            return newfilename;
        }
    }
}
