/*
 * Gives fixed Ukrainian display names for five document operations (import, creation, moving,
 * copying and restoring); each getter returns the same literal every time.
 */
namespace ZvitInterface
{
    /// <summary>Names of operations on documents.</summary>
    public static class EnumResource
    {
        public static string DocImp => "Імпорт документа";

        public static string DocCreate => "Створення документа";

        public static string DocMove => "Перенесення документа";

        public static string DocCopy => "Копіювання документа";

        public static string DocRestore => "Відновлення документа";
    }
}
