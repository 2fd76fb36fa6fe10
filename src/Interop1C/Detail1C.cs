namespace ZvitClientInterface.Interop1C
{
    /// <summary>
    /// One member each for the header, row and footer interfaces below.
    /// </summary>
    public enum Detail1CKind
    {
        Header,
        Row,
        Footer
    }
    /// <summary>
    /// Деталізація з 1С
    /// </summary>
    public interface IDetail1C 
    {
        /// <summary>
        /// Kind tells which derived interface an item implements before it is cast.
        /// </summary>
        Detail1CKind Kind { get; }
    }
    /// <summary>
    /// Заголовок таблиці деталізації з 1С
    /// </summary>
    public interface IDetail1CHeader : IDetail1C 
    {
        string Caption { get; set; }
    }
    /// <summary>
    /// Рядок деталізації з 1С
    /// </summary>
    public interface IDetail1CRow : IDetail1C  
    {
        int Id { get; set; }
        string Caption { get; set; }
        string Value { get; set; }
    }
    /// <summary>
    /// Підвал деталізації з 1С (загальні дані)
    /// </summary>
    public interface IDetail1CFooter : IDetail1C 
    {
        string Caption { get; set; }
        string Value { get; set; }
    }
}
