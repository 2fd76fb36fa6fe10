/*
 * Declares the WIA ICommonDialog COM interface for late-bound calls through IDispatch, covering
 * image acquisition, device selection and item transfer. Because the interface is
 * InterfaceIsIDispatch, each member is reached by its DispId, so those numbers, not the order of
 * the methods, must match the COM type.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WIA
{
    //https://docs.microsoft.com/en-us/windows/win32/api/wiaaut/nn-wiaaut-icommondialog
    /// <summary>
    /// visit http://msdn.microsoft.com/en-us/library/ms630827.aspx for more details
    /// </summary>
	[ComImport()]
	[Guid("B4760F13-D9F3-4DF8-94B5-D225F86EE9A1")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ICommonDialog
	{
		#region Methods

		/// <summary>
		/// Optional argument values are copied into each call site when the calling code is built,
		/// so editing a default here changes nothing for callers until they are rebuilt.
		/// </summary>
		[DispId(2)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ImageFile ShowAcquireImage([In]WiaDeviceType DeviceType = WiaDeviceType.UnspecifiedDeviceType, [In]WiaImageIntent Intent = WiaImageIntent.UnspecifiedIntent, [In]WiaImageBias Bias = WiaImageBias.MaximizeQuality, [In, MarshalAs(UnmanagedType.BStr)]string FormatID = "{00000000-0000-0000-0000-000000000000}", [In]bool AlwaysSelectDevice = false, [In]bool UseCommonUI = true, [In]bool CancelError = false);

		/// <summary>
		/// Returns the Device as a COM interface pointer; DispId 3, not the method name, is what
		/// routes the call.
		/// </summary>
		[DispId(3)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Device ShowSelectDevice([In]WiaDeviceType DeviceType = WiaDeviceType.UnspecifiedDeviceType, [In]bool AlwaysSelectDevice = false, [In] bool CancelError = false);

		/// <summary>
		/// Transfers an image from the given item of a connected device in the given format.
		/// </summary>
		[DispId(7)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object ShowTransfer([In, MarshalAs(UnmanagedType.Interface)]Item Item, [In, MarshalAs(UnmanagedType.BStr)]string FormatID = "{00000000-0000-0000-0000-000000000000}", [In]bool CancelError = false);
		#endregion
	}
}
