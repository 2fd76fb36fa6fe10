using System.Text;

namespace ZvitClientInterface.Classes
{
    /// <summary>
    /// Text of the old DOS program is in the Ukrainian DOS code page 1125 but is decoded as code
    /// page 866, which differs only in bytes F2-F9: there 866 gives Є є Ї ї Ў ў ° ∙ where 1125 has
    /// Ґ ґ Є є І і Ї ї. Transform puts the Ukrainian letters back.
    /// </summary>
    public static class UkrTransform
    {
        private const string From = "ЄєЇїЎў°∙";
        private const string To = "ҐґЄєІіЇї";

        public static string Transform(string text)
        {
            StringBuilder sb = new StringBuilder(text);
            for (int i = 0; i < sb.Length; i++)
            {
                int k = From.IndexOf(sb[i]);
                if (k >= 0)
                    sb[i] = To[k];
            }
            return sb.ToString();
        }
    }
}
