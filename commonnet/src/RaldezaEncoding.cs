namespace commonnet
{
    public class RaldezaEncoding
    {
        /// <summary>
        /// True when every character of str is 7-bit ASCII (an empty string is ASCII).
        /// </summary>
        public static bool isAsciiStr(string str)
        {
            foreach (char c in str)
            {
                if (c > 0x7f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
