/*
 * Declares the ole32 and COM pieces needed to get a class factory from an out-of-process server.
 * CoGetClassObject, called with CLSCTX_LOCAL_SERVER and IID_IClassFactory, gives an object that
 * can be cast to IClassFactory. Its CreateInstance then returns a raw interface pointer for the
 * requested IID. The IDispatch declaration lets a caller turn member names into DISPIDs through
 * GetIDsOfNames.
 */
using System;
using System.Runtime.InteropServices;

namespace DMF.Common
{
    /// <summary>COM activation through ole32 and the COM interfaces used with it.</summary>
    public static class Ole32
    {
        public static readonly Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");

        public static readonly Guid IID_IClassFactory = new Guid("00000001-0000-0000-C000-000000000046");

        [Flags]
        public enum CLSCTX : uint
        {
            CLSCTX_LOCAL_SERVER = 0x4
        }

        [ComImport]
        [Guid("00000001-0000-0000-C000-000000000046")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IClassFactory
        {
            /// <summary>
            /// PreserveSig makes the call return the HRESULT instead of throwing; ppvObject is an
            /// unmanaged interface pointer that the caller owns and releases.
            /// </summary>
            [PreserveSig]
            int CreateInstance([MarshalAs(UnmanagedType.IUnknown)] object pUnkOuter, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IntPtr ppvObject);
        }

        /// <summary>IDispatch; the first two slots keep the vtable order for GetIDsOfNames.</summary>
        [ComImport]
        [Guid("00020400-0000-0000-C000-000000000046")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IDispatch
        {
            [PreserveSig]
            int GetTypeInfoCount(out int pctinfo);

            [PreserveSig]
            int GetTypeInfo(int iTInfo, int lcid, out IntPtr ppTInfo);

            /// <summary>
            /// rgszNames is marshalled as an array of wide-string pointers; rgDispId must hold
            /// cNames entries, which are filled in the same order as the names.
            /// </summary>
            [PreserveSig]
            int GetIDsOfNames(ref Guid riid, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] rgszNames, int cNames, int lcid, [Out] int[] rgDispId);
        }

        [DllImport("ole32.dll")]
        public static extern int CoGetClassObject([MarshalAs(UnmanagedType.LPStruct)] Guid rclsid, CLSCTX dwClsContext, IntPtr pServerInfo, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppv);
    }
}
