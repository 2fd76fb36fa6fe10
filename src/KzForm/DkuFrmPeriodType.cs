namespace ZvitClientInterface.KzForm
{
    /// <summary>
    /// Тип періоду для контролю роздрукованих форм
    /// </summary>
    public enum DkuFrmPeriodType
    {
        /// <summary>
        /// Будь який період, який Файла
        /// </summary>
        Any = 0,
        /// <summary>
        /// Квартал
        /// </summary>
        Quarter = 1,
        /// <summary>
        /// Рік
        /// </summary>
        Year = 2,
        /// <summary>
        /// Місяць
        /// </summary>
        Month = 3
    }
}
