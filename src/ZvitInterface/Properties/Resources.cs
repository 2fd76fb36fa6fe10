namespace ZvitInterface.Properties
{
    /// <summary>Texts of key carriers and licence messages.</summary>
    public static class Resources
    {
        public static string TokenUserPinLocked => "PIN-код користувача заблоковано";

        public static string KeyUni => "Універсальний ключ";

        public static string KeyCrypt => "Ключ шифрування";

        public static string KeySign => "Ключ підпису";

        /// <summary>Followed by ":" and the support contacts, or by ".".</summary>
        public static string CskLicWarning => "Робота з сертифікатами цього надавача послуг виходить за межі поточної ліцензії. Для придбання ліцензії зверніться до служби підтримки";
    }
}
