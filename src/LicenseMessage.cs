/*
 * Builds license warning texts that end either with support contacts taken from the main window's
 * support text or with a period when none are found. The contacts are parsed once into a static
 * cache shared by all three message builders. Reset clears the cache, so the next message parses
 * the text again.
 */
using System;
using ZvitClientInterface.Client;
using ZvitInterface;
using ZvitInterface.Properties;

namespace ZvitClientInterface
{
    public class LicenseMessage
    {
        private static string _SuppContacts;
        public readonly static string ERR_IDD_PROTO = "Підписання документів цього типу сертифікатами КНЕДП ІДД ДПС, заборонено.";
        private static void GetSuppContacts()
        {
            // Parsing is tried only while the cache is null and a main window exists. A text with
            // no colon leaves the cache null, so later calls try again.
            if (_SuppContacts == null && Globals.MainWindow != null)
            {
                var supText = Globals.MainWindow.SuppText;
                var colonIdx = supText?.IndexOf(":") ?? -1;
                if (colonIdx >= 0)
                {
                    // Keeps everything after the first colon and removes NUL characters. For
                    // example, "Tel: 555" has its colon at index 3 and gives the substring " 555".
                    _SuppContacts = supText.Substring(colonIdx + 1, supText.Length - colonIdx - 1).Replace("\0", "");
                }
            }
        }
        public static string GetWarnMessageACSK()
        {
            string str = Resources.CskLicWarning;
            GetSuppContacts();
            if (!string.IsNullOrEmpty(_SuppContacts))
            {
                str += ":\r\n" + _SuppContacts;
            }
            else
            {
                str += ".";
            }
            return str;
        }
        public static string GetWarnMessage()
        {
            // In SEGNO interop mode a fixed message is returned and the contacts are not read.
            if (Client.Globals.InteropMode == PrgInteropMode.SEGNO)
                return "Операція не підтримується, оскільки вона виходить за межі поточної ліцензії";

            string str = DocRst.MsgBuyLicense;
            GetSuppContacts();
            if (!string.IsNullOrEmpty(_SuppContacts))
            {
                // Only this message trims the contacts, which drops the leading space left after
                // the colon.
                str += ":\r\n" + _SuppContacts.Trim();
            }
            else
            {
                str += ".";
            }
            return str;
        }
        public static string GetWarnMessageRet()
        {
            string str = DocRst.BuySendPartnerLicRetDoc;
            GetSuppContacts();
            if (!string.IsNullOrEmpty(_SuppContacts))
            {
                str += ":\r\n" + _SuppContacts;
            }
            else
            {
                str += ".";
            }
            return str;
        }
        public static void Reset()
        {
            _SuppContacts = null;
        }

    }

}
