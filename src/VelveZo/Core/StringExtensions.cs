using System.Text;

namespace VelveZo.Core
{
    public static class StringExtensions
    {
        /// <summary>
        /// A field name as the editor shows it: "m_" or "_" dropped, words split and the first
        /// letter upper-cased. For example "lineKeys" gives "Line Keys", "_objID2" gives "Obj ID 2".
        /// </summary>
        public static string Nicify(this string s)
        {
            if (s.StartsWith("m_"))
                s = s.Substring(2);
            s = s.TrimStart('_');

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (i > 0 && c != '_')
                {
                    char p = s[i - 1];
                    bool nextLower = i + 1 < s.Length && char.IsLower(s[i + 1]);
                    if ((char.IsUpper(c) && (char.IsLower(p) || char.IsDigit(p) || (char.IsUpper(p) && nextLower)))
                        || (char.IsDigit(c) && char.IsLetter(p)))
                        sb.Append(' ');
                }
                sb.Append(c == '_' ? ' ' : (i == 0 ? char.ToUpper(c) : c));
            }
            return sb.ToString();
        }
    }
}
