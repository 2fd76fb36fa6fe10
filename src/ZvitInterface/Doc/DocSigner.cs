namespace ZvitInterface.Doc
{
    /// <summary>Captions of the signers of a document (by signing level).</summary>
    public static class DocSigner
    {
        public static string DirCaption => "Директор";

        public static string BuhCaption => "Бухгалтер";

        public static string StampCaption => "Печатка";

        public static string EmployeeCaption => "Працівник";
    }
}
