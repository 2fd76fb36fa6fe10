namespace ZvitInterface
{
    /// <summary>What a certificate is for.</summary>
    public enum CertAppointment
    {
        Unknown = 0,
        Sign = 1,
        CERT_APPOINTMENT_BOTH = 3
    }
}
