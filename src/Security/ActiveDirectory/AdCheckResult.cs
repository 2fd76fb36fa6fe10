namespace ZvitClientInterface.Security.ActiveDirectory
{
    /// <summary>
    /// Ответный DTO-объект операции проверки учетной записи Active Directory.
    /// </summary>
    public class AdCheckResult
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Set independently of IsSuccess; nothing here ties the two values together.
        /// </summary>
        public bool CanRetry { get; set; }
    }
}
