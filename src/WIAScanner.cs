/*
 * Acquires one scanned page as BMP bytes through WIA COM automation, either for a device the user
 * picks in the system dialog or for a known device ID. It also lists the device IDs the manager
 * reports. The parameterless Scan only chooses a device and passes its DeviceID to Scan(string),
 * which finds the device again through a fresh device manager, so both paths share the same
 * transfer code. The nested classes only hold numeric constants.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using WIA;
using System.Runtime.InteropServices;


namespace ZvitClientInterface
{
  public  class WIAScanner
    {
        
        public class WIA_PROPERTIES
        {
            public const uint WIA_RESERVED_FOR_NEW_PROPS = 1024;
            public const uint WIA_DIP_FIRST = 2;
            /// <summary>
            /// Each range starts 1024 above the previous one: 1026 here, 2050 for DPC and 3074 for
            /// DPS, which gives 3087 and 3088 for the two document-handling IDs below.
            /// </summary>
            public const uint WIA_DPA_FIRST = WIA_RESERVED_FOR_NEW_PROPS + WIA_DIP_FIRST;
            public const uint WIA_DPC_FIRST = WIA_RESERVED_FOR_NEW_PROPS + WIA_DPA_FIRST;
            // Scanner only device properties (DPS)
            public const uint WIA_DPS_FIRST = WIA_RESERVED_FOR_NEW_PROPS + WIA_DPC_FIRST;
            public const uint WIA_DPS_DOCUMENT_HANDLING_STATUS = WIA_DPS_FIRST + 13;
            public const uint WIA_DPS_DOCUMENT_HANDLING_SELECT = WIA_DPS_FIRST + 14;
        }


        // Source
        public class WIA_DPS_DOCUMENT_HANDLING_STATUS
        {
            public const uint FEED_READY = 0x00000001;

        }

        public class WIA_DPS_DOCUMENT_HANDLING_SELECT
        {
            public const uint FEEDER = 0x00000001;
            public const uint FLATBED = 0x00000002;
        }

        private const string wiaFormatBMP = "{B96B3CAB-0728-11D3-9D7B-0000F81EF32E}"; // BMP
       
        public static byte[] Scan()
        {
            CommonDialog dialog = new CommonDialog();
            Device device;

            try
            {

                 // With the third argument true, cancelling the dialog raises an error, so a
                 // cancelled choice returns null just like any other dialog failure. A null device
                 // without an exception reaches the throw below instead.
                 device = dialog.ShowSelectDevice(WiaDeviceType.ScannerDeviceType, true, true);


            }
            catch
            {
                return null;
            }

            if (device != null)
            {
                return Scan(device.DeviceID);
            }
            else
            {
                throw new Exception("Сканер не знайдено");
            }
        }


        public static byte[] Scan(string scannerId)
        {

            List<Image> images = new List<Image>();

            Type type = Type.GetTypeFromCLSID(Guid.Parse("E1C5D730-7E97-4D8A-9E42-BBAE87C2059F"));
            DeviceManager manager = (DeviceManager)Activator.CreateInstance(type);


         
            Device device = null;
         

            // Devices are matched by exact DeviceID string, and the first match is connected. With
            // no match, the exception below is thrown outside the try block, so it is not
            // rewrapped.
            foreach (DeviceInfo info in manager.DeviceInfos)
            {

                if (info.DeviceID == scannerId)
                {

                    device = info.Connect();
                    break;
                }

            }
          
            if (device == null)
                throw new Exception("Сканер не знайдено");


            // WIA automation collections are indexed from 1, so this takes the device's first
            // item, and only that item is scanned.
            Item scannerItem = device.Items[1];

            ICommonDialog dlg = null;
            ImageFile image = null;

            try
            {
                 dlg = (ICommonDialog)Activator.CreateInstance(Type.GetTypeFromCLSID(Guid.Parse("850D1D11-70F3-4BE5-9A11-77AA6B2BB201")));
                 image = dlg.ShowTransfer(scannerItem, wiaFormatBMP, false) as ImageFile;

                // No image from the transfer gives null, not an exception.
                if (image == null)
                    return null;

                return image.FileData.BinaryData as byte[];

            }
            catch (Exception exc)
            {
               // Any failure during the transfer becomes a plain Exception whose message is a
               // localized prefix, a line break and the original message. The original exception
               // object is not attached.
               throw new Exception($"В процесі сканування виникла помилка:{Environment.NewLine}{exc.Message}");
            }

            finally
            {

            
            }
        }

        /// <summary>
        /// Returns the DeviceID of every device the manager enumerates, in its order and without
        /// filtering by device type. The list is empty when none are present.
        /// </summary>
        public static List<string> GetDevices()
        {
            Type type = Type.GetTypeFromCLSID(Guid.Parse("E1C5D730-7E97-4D8A-9E42-BBAE87C2059F"));
            DeviceManager manager = (DeviceManager)Activator.CreateInstance(type);

            List<string> devices = new List<string>();

            foreach (DeviceInfo info in manager.DeviceInfos)
            {
                devices.Add(info.DeviceID);
            }


            return devices;
        }
    }
}
