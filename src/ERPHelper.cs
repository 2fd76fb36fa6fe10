/*
 * Finds add-in windows whose class name starts with a fixed prefix and queries each one over
 * WM_COPYDATA, using a uniquely named shared-memory block per query, for connection info, a
 * database GUID and an EDRPOU string. It then picks one database and binds to its COM local
 * server. GetISPROConnInfo drives the enumeration and filtering, and FindISPRO and InitISPRO
 * choose a GUID, asking the user through a selection form when several remain. SavedISPROGuid and
 * StartupGuid are static state shared across calls. Each query runs in one order: write the buffer
 * size into the block, unlock it, send the message, then lock again and read the reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using DMF.Common;
using medoc;
using ZvitClientInterface.Client;
using ZvitClientInterface.Properties;
using ZvitInterface;
using static DMF.Common.Ole32;

namespace ZvitClientInterface
{
    public class ERPHelper
    {
        /// <summary>
        /// Signature for the function pointer that ResetCallBack resolves from user32 at run time
        /// through GetProcAddress.
        /// </summary>
        private delegate int AllowSetForegroundWindow(int dwProcessId);
        /// <summary>
        /// EnumWindowsProc compares with StartsWith, so any class name that merely begins with this
        /// value also matches.
        /// </summary>
        private const string ISPRO_WND_CLASS_NAME = "W4D4D506D-1528-438f-90F3-EAF10F7E02BC";
        /// <summary>
        /// Locale passed to GetIDsOfNames when resolving a dispatch name.
        /// </summary>
        private const Int32 LOCALE_SYSTEM_DEFAULT = 0x0800;
        /// <summary>
        /// Command codes sent as COPYDATASTRUCT.dwData; GetISPRODataBase, GetISPRODBGUID and
        /// GetISPROEdrpou each send one of them, and the reply text depends on the code.
        /// </summary>
        private static readonly IntPtr CDF_GETCONINFO = new IntPtr(1);
        private static readonly IntPtr CDF_GETCONGUID = new IntPtr(2);
        private static readonly IntPtr CDF_GETISPROEDRPOU = new IntPtr(3);


        /// <summary>
        /// GUID the user chose in the selection form; when it is not empty, InitISPRO reuses it
        /// instead of asking again, and clears it when that database is no longer reported.
        /// </summary>
        public static Guid SavedISPROGuid = Guid.Empty;

        /// <summary>
        /// When it is not empty, GetISPROConnInfo keeps only add-ins reporting this GUID and skips
        /// the EDRPOU check; SetMedocClassFactory does nothing while it is empty.
        /// </summary>
        public static Guid StartupGuid = Guid.Empty;

        /// <summary>
        /// The list is handed to EnumWindows as an IUnknown pointer in lParam, so the static
        /// callback can recover it with GetObjectForIUnknown and append handles. EnumWindows
        /// returns only after every callback has run, so the extra reference can be released right
        /// afterwards.
        /// </summary>
        private static List<IntPtr> GetAll1CAddins()
        {
            List<IntPtr> integers = new List<IntPtr>();
            IntPtr l = Marshal.GetIUnknownForObject(integers);
            WinApi.EnumWindows(EnumWindowsProc, l);
            Marshal.Release(l);
            return integers;
        }

        /// <summary>
        /// The first 4 bytes of the block hold the capacity, 1024, for the receiver. After
        /// SendMessage returns, the reply is read from the block: a 4-byte field that is skipped,
        /// then a length-prefixed UTF-16 string. The result is null when the reply's length field
        /// is out of range.
        /// </summary>
        public static string GetISPRODataBase(IntPtr addin)
        {
            uint nMaxSz = 1024;

            string dbInfo = string.Empty;
            string smName;
            using (SharedMemory sm = NewSharedMemory(nMaxSz, out smName))
            {
                Stream s = sm.Lock();
                try
                {
                    s.Write(BitConverter.GetBytes(nMaxSz), 0, 4);
                }
                finally
                {
                    sm.Unlock();
                }

                // SendMessage does not return until the target window has handled the message, so
                // the reply is read only after this call.
                SendCopyData(addin, smName, CDF_GETCONINFO);

                s = sm.Lock();
                try
                {
                    byte[] lByte = new byte[4];
                    s.Read(lByte, 0, 4);
                    dbInfo = SmReadStringLen(s);
                }
                finally
                {
                    sm.Unlock();
                }
            }

            return dbInfo;
        }

        /// <summary>
        /// Same exchange as GetISPRODataBase, with the command code supplied by the caller; yields
        /// null on a malformed length.
        /// </summary>
        private static string GetSharedString(IntPtr addin, IntPtr command)
        {
            uint nMaxSz = 1024;

            string dbInfo = string.Empty;
            string smName;
            using (SharedMemory sm = NewSharedMemory(nMaxSz, out smName))
            {
                Stream s = sm.Lock();
                try
                {
                    s.Write(BitConverter.GetBytes(nMaxSz), 0, 4);
                }
                finally
                {
                    sm.Unlock();
                }

                SendCopyData(addin, smName, command);

                s = sm.Lock();
                try
                {
                    byte[] lByte = new byte[4];
                    s.Read(lByte, 0, 4);
                    dbInfo = SmReadStringLen(s);
                }
                finally
                {
                    sm.Unlock();
                }
            }

            return dbInfo;

        }
        /// <summary>
        /// Returning true for every window keeps the enumeration going to the end, so all matching
        /// top-level windows are collected. A zero from GetClassName means the name could not be
        /// read, and that window is skipped.
        /// </summary>
        private static bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam)
        {
            StringBuilder sb = new StringBuilder(255);
            if (WinApi.GetClassName(hWnd, sb, sb.Capacity) != 0)
            {
                if (sb.ToString().StartsWith(ISPRO_WND_CLASS_NAME))
                {
                    IList wnds = Marshal.GetObjectForIUnknown(lParam) as IList;
                    wnds.Add(hWnd);
                }
            }

            return true;
        }

        /// <summary>
        /// The name is "M" followed by the 32 hex digits of a new GUID ("N" format has no hyphens),
        /// 33 characters in all, so each query gets its own block; the name is what the target
        /// window receives.
        /// </summary>
        private static SharedMemory NewSharedMemory(uint maxSz, out string name)
        {
            name = "M" + Guid.NewGuid().ToString("N");

            return new SharedMemory(name, maxSz);
        }

        /// <summary>
        /// The payload is the block name as a BSTR. cbData counts its UTF-16 bytes plus a 2-byte
        /// terminator: a 33-character name gives 33*2+2 = 68. The BSTR and the unmanaged struct
        /// copy can be freed right after SendMessage because the message is handled before the call
        /// returns.
        /// </summary>
        private static void SendCopyData(IntPtr wnd, string smName, IntPtr cmd)
        {
            WinApi.COPYDATASTRUCT cdata = new WinApi.COPYDATASTRUCT();
            IntPtr pCData = new IntPtr();

            cdata.lpData = Marshal.StringToBSTR(smName);
            cdata.cbData = (smName.Length * 2) + 2;
            cdata.dwData = cmd;

            pCData = Marshal.AllocHGlobal(Marshal.SizeOf(cdata));
            Marshal.StructureToPtr(cdata, pCData, false);

            WinApi.SendMessage(wnd, WinApi.WM_COPYDATA, IntPtr.Zero, pCData);

            Marshal.FreeBSTR(cdata.lpData);
            Marshal.FreeHGlobal(pCData);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.BitConverter.GetBytes(System.Int32)")]
        private static void SmWriteStringLen(string str, Stream sm)
        {
            int maxLen;
            int availSize = (int)(sm.Length - sm.Position);

            if (availSize < 4)
                throw new Exception("Stream too small!");

            maxLen = str.Length;

            if (maxLen > (availSize - 4 - 2))
            {
                maxLen = availSize - 4 - 2;
            }

            // 2 is null terminator
            if (maxLen < 0)
                throw new Exception("Stream too small!");

            sm.Write(BitConverter.GetBytes((maxLen * 2) + 2), 0, 4);

            byte[] bStr = System.Text.Encoding.Unicode.GetBytes(str);

            sm.Write(bStr, 0, maxLen * 2);

            sm.WriteByte(0);
            sm.WriteByte(0);
        }

        /// <summary>
        /// Reads a 4-byte length that includes a 2-byte terminator, then the UTF-16 text, then
        /// consumes the terminator. A prefix of 8 gives size 6, which is three characters. Returns
        /// null when fewer than 4 bytes remain, when the text would run past the end of the stream,
        /// or when the prefix is below 2.
        /// </summary>
        private static string SmReadStringLen(Stream sm)
        {
            if ((sm.Length - sm.Position) < 4)
                return null;

            byte[] b = new byte[4];

            sm.Read(b, 0, 4);

            int size = BitConverter.ToInt32(b, 0) - 2;

            if (size > (sm.Length - sm.Position))
                return null;

            // 2 is null terminator 
            if (size < 0)
                return null;

            b = new byte[size];
            sm.Read(b, 0, size);
            sm.ReadByte();
            sm.ReadByte();

            return System.Text.Encoding.Unicode.GetString(b);
        }

        /// <summary>
        /// Queries every discovered window, skipping those that report no connection info. With
        /// StartupGuid set, only that GUID passes. Otherwise a non-empty EDRPOU must equal
        /// Globals.CurrentFirmEDRPOU, while an empty one is accepted. The result maps GUID to
        /// connection info and is empty when nothing matches.
        /// </summary>
        public static Dictionary<Guid, string> GetISPROConnInfo()
        {
            Dictionary<Guid, string> connInfos = new Dictionary<Guid, string>();
            List<IntPtr> addinList = GetAll1CAddins();

            foreach (IntPtr addin in addinList)
            {
                string dbInfo = GetISPRODataBase(addin);
                if (string.IsNullOrEmpty(dbInfo))
                    continue;

                Guid isproDbId = GetISPRODBGUID(addin);

                if (StartupGuid != Guid.Empty) //first try to find the same guid as used in SetupIni
                {
                    if (StartupGuid != isproDbId)
                        continue;
                }

                string isproEdrpou = GetISPROEdrpou(addin);

                if ((StartupGuid == Guid.Empty) && !string.IsNullOrEmpty(isproEdrpou)) //double control
                {
                    if (Globals.CurrentFirmEDRPOU != isproEdrpou) //if currentFirmEDRPOU doesn't match continue searching
                        continue;
                }

                // The first add-in reporting a GUID is kept; later ones with the same GUID are skipped.
                if (!connInfos.ContainsKey(isproDbId))
                    connInfos.Add(isproDbId, dbInfo);
            }

            return connInfos;
        }

        private static string GetISPROEdrpou(IntPtr addin)
        {
            return GetSharedString(addin, CDF_GETISPROEDRPOU);
        }



        /// <summary>
        /// Same exchange using the GUID command; the reply text is parsed with the Guid
        /// constructor, so it must be in a format that constructor accepts.
        /// </summary>
        public static Guid GetISPRODBGUID(IntPtr addin)
        {
            uint nMaxSz = 1024;

            Guid DBGuid = Guid.Empty;
            string smName;
            using (SharedMemory sm = NewSharedMemory(nMaxSz, out smName))
            {
                Stream s = sm.Lock();
                try
                {
                    s.Write(BitConverter.GetBytes(nMaxSz), 0, 4);
                }
                finally
                {
                    sm.Unlock();
                }

                SendCopyData(addin, smName, CDF_GETCONGUID);

                s = sm.Lock();
                try
                {
                    byte[] lByte = new byte[4];
                    s.Read(lByte, 0, 4);
                    DBGuid = new Guid(SmReadStringLen(s));
                }
                finally
                {
                    sm.Unlock();
                }
            }

            return DBGuid;
        }

        /// <summary>
        /// With no candidates it returns true with an empty guid; with exactly one, it returns true
        /// with that GUID. With several, the selection form's return value is passed through, and
        /// the choice is cached in SavedISPROGuid only when isclosewindow is set and the GUID is
        /// not empty.
        /// </summary>
        private static bool FindISPRO(out Guid guid)
        {
            guid = Guid.Empty;

            Dictionary<Guid, string> connInfos = new Dictionary<Guid, string>();

            connInfos = GetISPROConnInfo();

            if (connInfos.Count == 1)
            {
                // Runs exactly once here; it only extracts the single key.
                foreach (var item in connInfos)
                {
                    guid = item.Key;
                }
            }
            else if (connInfos.Count > 1)
            {
                bool isclosewindow;
                bool isRez = FormSelectObjFactory.SelectObjFactory(connInfos, out isclosewindow, out guid);
                if (isclosewindow && guid != Guid.Empty)
                    SavedISPROGuid = guid;
                return isRez;
            }

            return true;
        }

        /// <summary>
        /// Uses the cached GUID when one is set. If that GUID is no longer reported, the user is
        /// warned, the cache is cleared and, when more than one candidate exists, the selection
        /// form is shown again.
        /// </summary>
        private static bool InitISPRO()
        {
            bool found = false;

            Guid selectedGuid = SavedISPROGuid;

            if (selectedGuid == Guid.Empty)
            {
                found = FindISPRO(out selectedGuid);
            }
            else
            {
                Dictionary<Guid, string> connInfos = new Dictionary<Guid, string>();
                connInfos = GetISPROConnInfo();
                if (!connInfos.ContainsKey(selectedGuid))
                {
                    MsgBox.Show(Resource.ErrIsproSelectedNotFound, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);                    
                    SavedISPROGuid = Guid.Empty;

                    if (connInfos.Count > 1)
                    {
                        bool isclosewindow;
                        FormSelectObjFactory.SelectObjFactory(connInfos, out isclosewindow, out selectedGuid);
                        if (isclosewindow && selectedGuid != Guid.Empty)
                            SavedISPROGuid = selectedGuid;
                    }
                }
            }

            // found is still false on the cached-GUID path, so there an empty GUID returns without
            // this message; on the FindISPRO path the message appears when the search returned
            // true but produced no GUID, for example when nothing was discovered.
            if (selectedGuid == Guid.Empty)
            {
                if (found)
                    MsgBox.Show(Resource.ErrIsproNotFound, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            // found is reused from here on: it reports whether the COM object was obtained and
            // ResetCallBack succeeded.
            object addinObj = GetISPROAddinObject(selectedGuid);
            found = false;
            if (addinObj != null)
            {
                found = ResetCallBack(addinObj);
                if (found == false)
                    MsgBox.Show("Облікова система зайнята іншими процесами", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            return found;
        }

        /// <summary>
        /// Returns false when no class object can be obtained for the GUID or when ResetCallBack
        /// reports failure.
        /// </summary>
        public static bool ResetERPCallback(Guid guid)
        {
            bool isResetISPro = false;
            object addinObj = GetISPROAddinObject(guid);
            if (addinObj != null)
            {
                isResetISPro = ResetCallBack(addinObj);
            }
            return isResetISPro;
        }

        /// <summary>
        /// First lets any process take the foreground (AllowSetForegroundWindow with ASFW_ANY, -1),
        /// resolved dynamically from user32. Then it calls PingISPro late-bound, and only if that
        /// reports true does it install the class factory name and call ResetISPro, whose result is
        /// returned. A null reply leaves the earlier value: false after PingISPro, true after
        /// ResetISPro.
        /// </summary>
        private static bool ResetCallBack(object addinObj)
        {
            IntPtr lb = WinApi.LoadLibrary("user32.dll");
            if (lb != IntPtr.Zero)
            {
                IntPtr ptr = WinApi.GetProcAddress(lb, "AllowSetForegroundWindow");
                if (ptr != IntPtr.Zero)
                {
                    var allowSetForegroundWindow = (AllowSetForegroundWindow)Marshal.GetDelegateForFunctionPointer(ptr, typeof(AllowSetForegroundWindow));
                    var result = allowSetForegroundWindow(-1);
                }
            }


            bool result0 = false;
            object result1 = null;
            result1 = addinObj.GetType().InvokeMember("PingISPro", System.Reflection.BindingFlags.InvokeMethod, null, addinObj, null);
            if (result1 != null)
                result0 = Convert.ToBoolean(result1);

            if (result0)
            {
                SetMedocClassFactoryEx(addinObj);

                result1 = addinObj.GetType().InvokeMember("ResetISPro", System.Reflection.BindingFlags.InvokeMethod, null, addinObj, null);
                if (result1 != null)
                    result0 = Convert.ToBoolean(result1);
            }

            return result0;

        }

        /// <summary>
        /// Does nothing without a StartupGuid or in M1C interop mode; otherwise it pushes the class
        /// factory name to the add-in for that GUID, provided its COM server can be reached.
        /// </summary>
        public static void SetMedocClassFactory()
        {
            if (StartupGuid == Guid.Empty)
                return;
            if (Globals.InteropMode == PrgInteropMode.M1C)
                return;

            object IsproObj = GetISPROAddinObject(StartupGuid);
            if (IsproObj != null)
                SetMedocClassFactoryEx(IsproObj);
        }

        /// <summary>
        /// Late-bound call passing the name from medoc.Library.GetClassFactoryName; any exception
        /// from the call reaches the caller.
        /// </summary>
        private static void SetMedocClassFactoryEx(object addinObj)
        {
            string classFactoryName = medoc.Library.GetClassFactoryName();
            addinObj.GetType().InvokeMember("SetMedocClassFactory", System.Reflection.BindingFlags.InvokeMethod, null,
                                         addinObj, new object[] { classFactoryName });
        }

        /// <summary>
        /// Asks COM for the class object registered under factoryId in a local server process,
        /// creates one instance through IClassFactory and wraps its IUnknown in a runtime callable
        /// wrapper. Returns null when the class object cannot be obtained, when instance creation
        /// fails or when any step throws.
        /// </summary>
        private static object GetISPROAddinObject(Guid factoryId)
        {
            object addinObj = null;
            try
            {
                object temp;

                try
                {
                    if (CoGetClassObject(factoryId, CLSCTX.CLSCTX_LOCAL_SERVER, IntPtr.Zero, IID_IClassFactory, out temp) !=
                        0)
                        return null;
                }
                catch
                {
                    return null;
                }
                IClassFactory classFactory = temp as IClassFactory;

                IntPtr result;
                if (classFactory.CreateInstance(null, IID_IUnknown, out result) != 0)
                {
                    Marshal.ReleaseComObject(classFactory);
                    return null;
                }

                Marshal.ReleaseComObject(temp);
                Marshal.ReleaseComObject(classFactory);

                // GetUniqueObjectForIUnknown takes its own reference, so the raw pointer from
                // CreateInstance is released right after.
                addinObj = Marshal.GetUniqueObjectForIUnknown(result);

                Marshal.Release(result);
            }
            catch
            {
                if (addinObj != null)
                {
                    Marshal.ReleaseComObject(addinObj);
                    addinObj = null;
                }
            }

            return addinObj;
        }

        private static bool IsDispatchMethodExists(object obj, string name)
        {
            if (!(obj is IDispatch))
                return false;

            Guid iidNULL = new Guid("00000000-0000-0000-0000-000000000000");
            int[] dispIdAP = new int[1];
            return ((IDispatch)obj).GetIDsOfNames(ref iidNULL, new string[] { name }, 1, LOCALE_SYSTEM_DEFAULT, dispIdAP)
                == 0;
        }

        /// <summary>
        /// With no matching add-in there is nothing to bind, and the check passes; otherwise
        /// InitISPRO decides, and it runs discovery again.
        /// </summary>
        public static bool CheckISPROAddins()
        {
            Dictionary<Guid, string> connInfos = new Dictionary<Guid, string>();
            connInfos = GetISPROConnInfo();
            if (connInfos.Count == 0)
                return true;
            return InitISPRO();
        }
    }
}
