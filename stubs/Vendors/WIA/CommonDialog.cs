// Stands in for WIA automation's CommonDialog (wiaaut.dll): this machine has no WIA service, so no device is there to select.
using System.Runtime.InteropServices;

namespace WIA
{
    public class CommonDialog
    {
        private const int WIA_S_NO_DEVICE_AVAILABLE = unchecked((int)0x80210015);

        /// <summary>
        /// The device kind is the program's own WIA.WiaDeviceType, declared in the library that
        /// uses this one, so it comes in as an object. Like WIA with no device attached, it answers
        /// "no device available".
        /// </summary>
        public Device ShowSelectDevice(object DeviceType, bool AlwaysSelectDevice, bool CancelError)
        {
            throw new COMException("No WIA device is available.", WIA_S_NO_DEVICE_AVAILABLE);
        }
    }
}
