/*
 * Maps free-text material descriptions to a small color enum, with one mapping for order XML text
 * and another for modeler system codes, so CheckModelerForColor can compare a color against a
 * modeler's loaded material. Every method is static, and the private constructor leaves Instance
 * as the only object.
 */
using System;

namespace OBDAVIA.Library.AutoScheduling
{
    public class MaterialUtil
    {
        private MaterialUtil()
        {
        }

        public enum SupportedColors
        {
            Ivory, White, Black, DarkGray, UNKOWNN
        }

        public enum SupportedMaterials
        {
            M30
        }

        /// <summary>
        /// Lowercases the text and tests substrings in a fixed order, returning the first hit, so
        /// "Ivory/White" yields Ivory; "Dark Gray ABS" becomes "dark gray abs", misses the first
        /// three words and matches DarkGray. A null argument throws at ToLower.
        /// </summary>
        public static MaterialUtil.SupportedColors GetColorFromXML(string materialString)
        {
            string matString = materialString.ToLower();

            //ivory
            if (matString.Contains("ivory"))
            {
                return MaterialUtil.SupportedColors.Ivory;
            }

            //white
            if (matString.Contains("white"))
            {
                return MaterialUtil.SupportedColors.White;
            }

            //black
            if (matString.Contains("black"))
            {
                return MaterialUtil.SupportedColors.Black;
            }

            //dark gray
            if (matString.Contains("dark") && matString.Contains("gray"))
            {
                return MaterialUtil.SupportedColors.DarkGray;
            }

            return MaterialUtil.SupportedColors.UNKOWNN;
        }

        /// <summary>
        /// Uppercases the text and checks codes in the order ivory, black, gray, white, so
        /// "NAT_BLK" yields Ivory; "ABS_M30" and "P430" match only as whole trimmed strings, while
        /// the other codes match anywhere in the text.
        /// </summary>
        public static MaterialUtil.SupportedColors GetColorFromSystem(string materialString)
        {
            string matString = materialString.ToUpper();

            //ivory
            if (matString.Contains("NAT") || matString.Trim().Contains("IVR")  || matString.Trim().Equals("ABS_M30"))
            {
                return MaterialUtil.SupportedColors.Ivory;
            }

            //black
            if (matString.Contains("BLK"))
            {
                return MaterialUtil.SupportedColors.Black;
            }

            //dark gray
            if (matString.Contains("GRY"))
            {
                return MaterialUtil.SupportedColors.DarkGray;
            }

            //white
            if ((matString.Trim().Equals("P430")) || matString.Contains("WHT"))
            {
                return MaterialUtil.SupportedColors.White;
            }

            return MaterialUtil.SupportedColors.UNKOWNN;
        }


        /// <summary>
        /// The argument is ignored, and every input yields M30.
        /// </summary>
        public static MaterialUtil.SupportedMaterials GetMaterial(string materialString)
        {
            //currently using M30 for all colors
            return MaterialUtil.SupportedMaterials.M30;
        }

        public static bool CheckModelerForColor(Modeler modeler, MaterialUtil.SupportedColors color)
        {
            return color == MaterialUtil.GetColorFromSystem(modeler.ModelMaterial);
        }

        public static readonly MaterialUtil Instance = new MaterialUtil();
    }
}
