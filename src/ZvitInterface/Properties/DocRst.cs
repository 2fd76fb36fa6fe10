namespace ZvitInterface.Properties
{
    /// <summary>Messages of the document register.</summary>
    public static class DocRst
    {
        /// <summary>Followed by ":" and the support contacts, or by ".".</summary>
        public static string MsgBuyLicense => "Операція виходить за межі поточної ліцензії. Для придбання ліцензії зверніться до служби підтримки";

        /// <summary>Followed by ":" and the support contacts, or by ".".</summary>
        public static string BuySendPartnerLicRetDoc => "Відправлення документа контрагенту виходить за межі поточної ліцензії. Для придбання ліцензії зверніться до служби підтримки";
    }
}
