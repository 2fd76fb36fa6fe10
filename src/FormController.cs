/*
 * Keeps a window's position, size, taskbar flag and window state between runs. FormController
 * hooks the form's Load event to read a small XML file and its FormClosed event to write it. The
 * file name is the CRC-32 of the form's Name in the folder from Globals.GetFormLocalPath, so forms
 * sharing a Name share one file. MainFormInvokeEventArgs is separate event data carrying a form
 * type, a method name and arguments.
 */
using System;
using System.Xml;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using DMF.Common;
using DMF.Config;
using ZvitInterface.Utl;
using System.Text;
using System.IO;
using ZvitClientInterface.Client;

namespace ZvitClientInterface
{
    public class FormController
    {
        private Form _Form;
        /// <summary>
        /// Filled by LoadView; an element missing from the file leaves its field at 0, false or
        /// Normal, and that value is still applied.
        /// </summary>
        private int _LocationX,
            _LocationY,
            _SizeWidth,
            _SizeHeight;
        private Boolean _ShowInTaskBar;
        private FormWindowState _WindowState;
        private readonly String FV_SETTINGS = "settings";
        private readonly String FV_LOCX = "locx";
        private readonly String FV_LOCY = "locy";
        private readonly String FV_SIZEW = "sizew";
        private readonly String FV_SIZEH = "sizeh";
        private readonly String FV_VISTASK = "vistask";
        private readonly String FV_WINSTATE = "winstate";
        private String _SettingsFileName;


        /// <summary>
        /// The file name is fixed here, so renaming the form later does not move its settings.
        /// </summary>
        public FormController(Form frm)
        {
            _Form = frm;
            _SettingsFileName = GetSettingsFileName();
            frm.Load += new EventHandler(frm_Load);
            frm.FormClosed += new FormClosedEventHandler(frm_FormClosed);
        }

        private void frm_FormClosed(object sender, FormClosedEventArgs e)
        {
            SaveView();
        }

        private void frm_Load(object sender, EventArgs e)
        {
            LoadView();
        }

        /// <summary>
        /// ASCII encoding turns every non-ASCII character into '?', so names that differ only in
        /// such characters hash alike and share a file.
        /// </summary>
        private string GetSettingsFileName()
        {
            Crc32 crc = new Crc32();
            String p = String.Empty;
            p += _Form.Name;
            UInt32 hash = crc.ComputeChecksum(Encoding.ASCII.GetBytes(p));
            return Path.Combine(Globals.GetFormLocalPath(), hash.ToString() + ".xml");
        }

        /// <summary>
        /// Writes a settings root with one element per value, replacing any earlier file.
        /// </summary>
        private void SaveView()
        {

            using (XmlWriter writer = new
                   XmlTextWriter(_SettingsFileName, Encoding.UTF8))
            {

                //writing the entry
                writer.WriteStartDocument();
                //writing the root element
                writer.WriteStartElement(FV_SETTINGS);
                //wrting a child node
                writer.WriteStartElement(FV_LOCX);
                writer.WriteValue(_Form.Location.X);
                writer.WriteEndElement();
                //Closing the node

                writer.WriteStartElement(FV_LOCY);
                writer.WriteValue(_Form.Location.Y);
                writer.WriteEndElement();

                writer.WriteStartElement(FV_SIZEW);
                writer.WriteValue(_Form.Size.Width);
                writer.WriteEndElement();

                writer.WriteStartElement(FV_SIZEH);
                writer.WriteValue(_Form.Size.Height);
                writer.WriteEndElement();

                writer.WriteStartElement(FV_VISTASK);
                // Written as the form's current taskbar setting, restored on load.
                writer.WriteValue(_Form.ShowInTaskbar);
                writer.WriteEndElement();

                writer.WriteStartElement(FV_WINSTATE);
                // Stored as the enum name, for example "Maximized", and read back with Enum.Parse.
                // A minimized form is stored as Normal, so it opens where the user can reach it.
                writer.WriteValue((_Form.WindowState == FormWindowState.Minimized ? FormWindowState.Normal : _Form.WindowState).ToString());
                writer.WriteEndElement();

                writer.WriteEndElement();

                //Ending the document
                writer.WriteEndDocument();
            }
        }

        /// <summary>
        /// Nothing is applied until every value is read, so a value that fails to parse leaves the
        /// form unchanged; the exception is swallowed. With no file, the designer's values stay.
        /// </summary>
        private void LoadView()
        {
            if (!File.Exists(_SettingsFileName))
            {
                return;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlUtils.Load(doc, _SettingsFileName);
                XmlNodeList nodeList = doc.SelectNodes(@"//" + FV_SETTINGS + @"/" + FV_LOCX);
                if (nodeList != null && nodeList[0] != null)
                {
                    _LocationX = Convert.ToInt32(nodeList[0].InnerText);
                }
                nodeList = doc.SelectNodes(@"//" + FV_SETTINGS + @"/" + FV_LOCY);
                if (nodeList != null && nodeList[0] != null)
                {
                    _LocationY = Convert.ToInt32(nodeList[0].InnerText);
                }

                nodeList = doc.SelectNodes(@"//" + FV_SETTINGS + @"/" + FV_SIZEW);
                if (nodeList != null && nodeList[0] != null)
                {
                    _SizeWidth = Convert.ToInt32(nodeList[0].InnerText);
                }
                nodeList = doc.SelectNodes(@"//" + FV_SETTINGS + @"/" + FV_SIZEH);
                if (nodeList != null && nodeList[0] != null)
                {
                    _SizeHeight = Convert.ToInt32(nodeList[0].InnerText);
                }

                nodeList = doc.SelectNodes(@"//" + FV_SETTINGS + @"/" + FV_VISTASK);
                if (nodeList != null && nodeList[0] != null)
                {
                    _ShowInTaskBar = Convert.ToBoolean(nodeList[0].InnerText);
                }

                nodeList = doc.SelectNodes(@"//" + FV_SETTINGS + @"/" + FV_WINSTATE);
                if (nodeList != null && nodeList[0] != null)
                {
                    _WindowState = (FormWindowState)Enum.Parse(typeof(FormWindowState), nodeList[0].InnerText);
                }
                
                // Bounds apply only if the saved rectangle starts at a non-negative point and fits
                // the primary working area's width and height. With a working width of 1920, x
                // 1500 plus width 600 reaches 2100, so the default bounds stay. The taskbar flag
                // and window state apply either way.
                if (_LocationX >= 0 && _LocationY >= 0)
                {
                    if (_LocationX + _SizeWidth <= Screen.PrimaryScreen.WorkingArea.Width)
                    {
                        if (_LocationY + _SizeHeight <= Screen.PrimaryScreen.WorkingArea.Height)
                        {
                            _Form.Location = new System.Drawing.Point(_LocationX, _LocationY);
                            _Form.Size = new System.Drawing.Size(_SizeWidth, _SizeHeight);
                        }
                    }
                }
                _Form.ShowInTaskbar = _ShowInTaskBar;
                _Form.WindowState = _WindowState;

            }
            catch
            {
            }
        }

    }

    /// <summary>
    /// Event data naming a form type, a method name and its arguments, set through the two-argument
    /// constructor or the setters.
    /// </summary>
    public class MainFormInvokeEventArgs : EventArgs
    {
        public Type _InvokeForm
        {
            get;
            set;
        }
        public String _InvokeMethodName { get; set; }
        public Object[] _FormInvokeArgs { get; set; }
        public MainFormInvokeEventArgs() { }
        public MainFormInvokeEventArgs(Type invokeForm, String invokeMethod)
        {
            _InvokeForm = invokeForm;
            _InvokeMethodName = invokeMethod;
        }
    }
}
