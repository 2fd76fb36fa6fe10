/*
 * Device kinds passed to WIA as plain integers, so each value must stay as declared; 0 is the
 * unspecified default.
 */
using System;
using System.Runtime.InteropServices;

namespace WIA
{
    /// <summary>
    /// https://docs.microsoft.com/en-us/windows/win32/api/wiaaut/ne-wiaaut-wiadevicetype
    /// </summary>
    [Guid("E1FCB780-C848-4076-9637-7609156F47A2")]
	public enum WiaDeviceType
	{
		UnspecifiedDeviceType = 0,
		ScannerDeviceType = 1,
		CameraDeviceType = 2,
		VideoDeviceType = 3
	}
}
