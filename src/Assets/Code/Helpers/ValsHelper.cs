using System;

namespace Assets.Code.Helpers
{
    public static class ValsHelper
    {
        private const string s_NameChars = "abcdefghijklmnopqrstuvwxyz0123456789";
        private static readonly Random s_Rand = new Random();

        /// <summary>
        /// n random lower-case letters or digits. For example, 3 may give "k7q".
        /// </summary>
        public static string GetRandName(int n)
        {
            var chars = new char[n];
            for (var i = 0; i < n; i++)
            {
                chars[i] = s_NameChars[s_Rand.Next(s_NameChars.Length)];
            }
            return new string(chars);
        }

        /// <summary>
        /// Only a member's exact name parses; a number or an unknown name gives false.
        /// </summary>
        public static bool TryParseEnum(Type eType, string val, out object res)
        {
            res = null;
            if (string.IsNullOrEmpty(val) || Array.IndexOf(Enum.GetNames(eType), val) < 0)
            {
                return false;
            }
            res = Enum.Parse(eType, val);
            return true;
        }
    }
}
