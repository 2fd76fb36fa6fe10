namespace Utils
{
    /// <summary>Scaling of 96-DPI distances to the screen's DPI; the library's Utils.DPIUtil does the work.</summary>
    public static class DPIUtil
    {
        public static int RD(int distance)
        {
            return ZvitClientInterface.Utils.DPIUtil.RD(distance);
        }
    }
}
