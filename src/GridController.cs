/*
 * Manages an UltraGrid's user-facing state: column layout (position, width, visibility, caption,
 * sort, group-by), the filter row, type-to-find navigation and a text search dialog. Layout is
 * persisted in one of two ways chosen by the constructor. In grid mode it goes to an XML file
 * whose name comes from a CRC of the control chain. In config mode, when an RstCommonConfig is
 * given, it goes through the config's FieldDescription objects into a companion .cmn.cfg file. The
 * _DtController table mirrors column state for the column-settings dialog; SaveDTController writes
 * the dialog's edits back before SaveView persists them. Constructors hook grid key and filter
 * events, and Dispose detaches them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using Infragistics.Win;
using Infragistics.Win.SupportDialogs.FilterUIProvider;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
using Infragistics.Win.UltraWinToolbars;
using ZvitClientInterface.Client;
using ZvitInterface;
using ZvitInterface.RstCommon;
using ZvitInterface.Utl;
using DMF.Config;
using System.Xml.Linq;

namespace ZvitClientInterface
{
    /// <summary>
    /// Most public members branch on _Cfg. Config mode keeps column state in _Cfg.Fields and
    /// _Cfg.Groups and ignores the grid XML. Grid mode keeps it in the settings XML and in the
    /// layout snapshots taken from the grid.
    /// </summary>
    public class GridController : Component
    {
        /// <summary>
        /// Culture captured by the constructors from DMFEnvironment.AppCulture. FilterOff puts it
        /// back on the current thread after FilterOn has switched the thread culture.
        /// </summary>
        private CultureInfo currentCulture;
        /// <summary>
        /// Menu-style filter provider that is assigned to the layout only while a DateTime column's
        /// filter is set up. Its AfterMenuPopulate handler removes some date entries and relabels
        /// the rest.
        /// </summary>
        private UltraGridFilterUIProvider ultraGridFilterDateUIProvider;
        private UltraGrid _Grid;
        private RstCommonConfig _Cfg;
        /// <summary>
        /// Layout snapshot taken by the grid constructor, and again at the start of each LoadView
        /// before stored settings are applied. DefaultDTController reloads its Summaries category
        /// to reset the grid.
        /// </summary>
        private UltraGridDisplayLayout _GridDisplayLayoutDef;
        /// <summary>
        /// Layout snapshot taken after settings have been applied. The string indexer reads
        /// position, width, hidden state and caption from this snapshot, not from the live grid.
        /// </summary>
        private UltraGridDisplayLayout _GridDisplayLayoutLoad;
        /// <summary>
        /// Keys of the columns that the settings dialog offers in grid mode; CreateDTController
        /// skips any column not in this list. It is filled either from the columns visible at
        /// construction or from the params list given to the constructor.
        /// </summary>
        private List<string> _ColumnList;
        /// <summary>
        /// One row per column shown in the settings dialog, with BandKey, Key, Pos, Visible and
        /// Caption. Config mode adds Group and GrpKey when any field has a visual group.
        /// </summary>
        private DataTable _DtController;
        /// <summary>
        /// Full path of the grid XML. In config mode its directory and base name also locate the
        /// .cmn.cfg file, even though that XML itself is not written.
        /// </summary>
        private string _SettingsFileName;
        /// <summary>
        /// When true, SaveView writes to _SettingsFileName unchanged. When false, the first
        /// grid-mode save switches to the user-specific name from GetSettingsFileName(true) and
        /// sets this flag.
        /// </summary>
        private bool _UseSameNameForSaving;
        /// <summary>
        /// Checksum text of the concatenated control names, from the grid up to its top parent. It
        /// is computed on the first call of GetSettingsFileName and reused afterwards, so later
        /// renames of controls do not change the file name.
        /// </summary>
        private string _CrcString;
        /// <summary>
        /// Cell in which the current type-to-find prefix was started. When the active cell is a
        /// different cell, Grid_KeyPress starts a fresh prefix.
        /// </summary>
        private UltraGridCell _currentCell;
        private IContainer components;
        /// <summary>
        /// The search dialog. Search creates it only when none exists or the old one is disposed,
        /// so at most one is open per controller.
        /// </summary>
        private FormGridSearch _frm;

        /// <summary>
        /// When set, config-mode LoadView configures every band and not only band 0. For grids with
        /// more than one band it also makes AllowHideEmptyColumns report false.
        /// </summary>
        public bool GridWithChildBand { get; set; }

        /// <summary>
        /// Enables width tracking across FilterOn and FilterOff. Columns that grew while the filter
        /// row was shown get their earlier width back, unless the user resized them afterwards.
        /// </summary>
        public bool RestoreMinimalWidthAfterFilter { get; set; }

        public string SettingsFileName { set { _SettingsFileName = value; } }

        public bool UseSameNameForSaving { set { _UseSameNameForSaving = value; } }

        /// <summary>
        /// Once the settings dialog has run and set HideEmptyColumnsIsSet, assignments are silently
        /// ignored. The value chosen in the dialog therefore takes precedence over any later code
        /// setting this property.
        /// </summary>
        public bool HideEmptyColumns
        {
            get
            {
                return _HideEmptyColumns;
            }
            set
            {
                if (_HideEmptyColumnsIsSet)
                {
                    return;
                }
                _HideEmptyColumns = value;
            }
        }

        public bool HideEmptyColumnsIsSet
        {
            get { return _HideEmptyColumnsIsSet; }
        }

        /// <summary>
        /// Returns false whenever the grid has more than one band and GridWithChildBand is set,
        /// whatever value was stored. In every other case it returns the stored flag.
        /// </summary>
        public bool AllowHideEmptyColumns
        {
            get
            {
                if (this._Grid.DisplayLayout.Bands.Count > 1 && GridWithChildBand)
                {
                    return false;
                }
                return _AllowHideEmptyColumns;
            }
            set
            {
                _AllowHideEmptyColumns = value;
            }
        }
        
        /// <summary>
        /// Column keys that CreateDTController leaves out of the settings table in both modes. A
        /// null list means no column is left out.
        /// </summary>
        public List<string> HiddenColumns { get; set; }

        /// <summary>
        /// True in config mode, meaning the controller was built with an RstCommonConfig.
        /// </summary>
        public bool RstCommonConfigUsed
        {
            get { return _Cfg != null; }
        }

        /// <summary>
        /// Uppercased prefix typed so far for type-to-find. It is cleared on a new cell, after a
        /// pause of more than one second, or when a full scan finds no match.
        /// </summary>
        private string _filterString = string.Empty;

        /// <summary>
        /// Time of the last key handled by Grid_KeyPress. A key arriving more than 1000 ms later
        /// starts a new prefix.
        /// </summary>
        DateTime _LastSearchTime = DateTime.MinValue;

        /// <summary>
        /// When true, SaveView writes the sorted-cols section and LoadView re-applies sorting and
        /// group-by from it.
        /// </summary>
        private bool _StoreSort = true;
        /// <summary>
        /// When true, group and column entries (position, width, visibility, caption) are written
        /// by SaveView and read by LoadView. When false, the groups and cols elements are still
        /// written but contain no such entries.
        /// </summary>
        private bool _StoreColProps = true;

        /// <summary>
        /// Prefix that was in force before the last pause. If the new prefix does not start with
        /// it, the scan restarts from row 0.
        /// </summary>
        string _OldFindString = string.Empty;
        /// <summary>
        /// Captions and hidden flags per column key, recorded by SaveCaptions and written back by
        /// DefaultDTController. When a key occurs in several bands, the value from the first band
        /// read is kept.
        /// </summary>
        Dictionary<string, string> mapCaptions = new Dictionary<string, string>();
        Dictionary<string, bool> mapHidden = new Dictionary<string, bool>();

        /// <summary>
        /// Fields the check delegate disables permanently, each mapped to the Excluded value it had
        /// before being forced to true. SaveCommonCfgParams writes that earlier value, so the
        /// forced state is not stored in the file.
        /// </summary>
        Dictionary<string, bool> _PermanentlyExcludedFields = new Dictionary<string, bool>();

        /// <summary>
        /// Band-0 column widths recorded by FilterOn. Entries still present when FilterOff runs are
        /// written back by RestoreMinimalColumnWidth.
        /// </summary>
        Dictionary<string, int> columnWidthBeforeFilter = new Dictionary<string, int>();
        /// <summary>
        /// Widths of the columns that StoreColumnsWithChangedWidth found changed since FilterOn.
        /// SkipRowsWithChangedWidth compares the current widths against these values.
        /// </summary>
        Dictionary<string, int> columnWidthAfterFilter = new Dictionary<string, int>();

        /// <summary>
        /// Designer constructor. No grid is attached and no events are hooked, so grid-dependent
        /// members need a grid assigned through the Grid property first.
        /// </summary>
        public GridController()
        {
            _InitUser = Globals.UserID;
            InitializeComponent();
            _InitUser = Globals.UserID;
        }

        /// <summary>
        /// Adds this component to the container, so disposing the container disposes the controller
        /// too. No grid is attached.
        /// </summary>
        public GridController(IContainer container)
        {
            container.Add(this);
            _InitUser = Globals.UserID;
            InitializeComponent();
        }

        /// <summary>
        /// Delegates to the grid-mode constructor, which snapshots the layout and hooks the grid.
        /// </summary>
        public GridController(UserControl owner, UltraGrid grid)
            : this(grid)
        {
        }

        /// <summary>
        /// Grid-mode constructor that limits the settings dialog to the given keys, which replace
        /// the list built from visible columns.
        /// </summary>
        public GridController(UltraGrid grid, params string[] listColumns)
            : this(grid)
        {
            // The list is sorted after copying, and the table is rebuilt from it. Keys that match
            // no grid column simply produce no row in the table.
            _ColumnList = new List<string>(listColumns);
            _ColumnList.Sort();
            CreateDTController();
        }

        /// <summary>
        /// Config-mode constructor. Settings come from cfg and the .cmn.cfg file. The initial
        /// _GridDisplayLayoutDef snapshot is not taken here, and DefaultDTController uses that
        /// snapshot only in grid mode.
        /// </summary>
        public GridController(UltraGrid grid, RstCommonConfig cfg, CheckColPropsDelegate checkColProps)
        {
            _InitUser = Globals.UserID;
            _Grid = grid;
            _Cfg = cfg;
            _CheckColPropsHandler = checkColProps;
            // _Grid must already be assigned here, because the file name is a checksum over the
            // grid's control chain. The name must also be known before LoadCommonCfgParams derives
            // the .cmn.cfg path from it.
            _SettingsFileName = GetSettingsFileName(false);
            // Updates the FieldDescriptions in cfg only. The grid itself is changed later, when
            // LoadView applies those descriptions.
            LoadCommonCfgParams();
            // Copy is added to the allowed multi-cell operations so the Ctrl+C handler can copy.
            // Default and Reserved are replaced by Copy alone; any other value keeps its flags and
            // gains Copy.
            if (_Grid.DisplayLayout.Override.AllowMultiCellOperations == AllowMultiCellOperation.Reserved ||
                _Grid.DisplayLayout.Override.AllowMultiCellOperations == AllowMultiCellOperation.Default)
            {
                _Grid.DisplayLayout.Override.AllowMultiCellOperations = AllowMultiCellOperation.Copy;
            }
            else
            {
                _Grid.DisplayLayout.Override.AllowMultiCellOperations |= AllowMultiCellOperation.Copy;
            }            
            // Built after loading, so the table reflects the Excluded and position values read
            // from the file and forced by the check delegate.
            CreateDTController();
            _GridDisplayLayoutLoad = new UltraGridDisplayLayout();
            _GridDisplayLayoutLoad.Load(_Grid.DisplayLayout, PropertyCategories.All);
            // Type-to-find is not attached to InputGrid grids. Dispose applies the same test when
            // it detaches the handler.
            if (!(grid is InputGrid))
            {
                _Grid.KeyPress += Grid_KeyPress;
            }
            _Grid.KeyDown += _Grid_KeyDown;
            _Grid.BeforeRowFilterChanged += Grid_BeforeRowFilterChanged;
            // This handler is hooked only in config mode; the grid-mode constructor does not
            // attach it.
            _Grid.FilterCellValueChanged += _Grid_FilterCellValueChanged;
            ultraGridFilterDateUIProvider = new UltraGridFilterUIProvider();
            ultraGridFilterDateUIProvider.AfterMenuPopulate += ultraGridFilterDateUIProvider_AfterMenuPopulate;
            currentCulture = DMFEnvironment.AppCulture;
            // currentCulture must be assigned before this call, because FilterOff puts it back on
            // the thread. Passing false starts with no filter row and cleared filters without
            // touching the main-window buttons.
            FilterOff(false);
        }

        /// <summary>
        /// Switches update, add-new (template row on top when editable) and delete together on the
        /// whole layout. Per-band overrides are left unchanged.
        /// </summary>
        public void SetReadOnly(bool readOnly)
        {
            UltraGrid grid = Grid;
            grid.DisplayLayout.Override.AllowUpdate = readOnly ? DefaultableBoolean.False : DefaultableBoolean.True;
            grid.DisplayLayout.Override.AllowAddNew = readOnly ? AllowAddNew.No : AllowAddNew.TemplateOnTop;
            grid.DisplayLayout.Override.AllowDelete = readOnly ? DefaultableBoolean.False : DefaultableBoolean.True;
        }

        /// <summary>
        /// The callback returns false to stop the iteration before the remaining rows.
        /// </summary>
        public delegate bool ProcSelectedRowsDelegate(UltraGridRow row);
        public delegate bool ProcSelectedRowsPrmDelegate<T>(UltraGridRow row, T userData);

        /// <summary>
        /// These instance wrappers do nothing while no grid is attached.
        /// </summary>
        public void ForEachSelectedRow(ProcSelectedRowsDelegate proc)
        {
            if (_Grid != null)
            {
                ForEachSelectedRow<object>(_Grid, null, (row, p) => proc(row));
            }
        }

        public void ForEachSelectedRow<T>(T userData, ProcSelectedRowsPrmDelegate<T> proc)
        {
            if (_Grid != null)
            {
                ForEachSelectedRow(_Grid, userData, proc);
            }
        }

        public static void ForEachSelectedRow(UltraGrid grid, ProcSelectedRowsDelegate proc)
        {
            ForEachSelectedRow<object>(grid, null, (row, p) => proc(row));
        }

        /// <summary>
        /// Chooses the rows to visit by priority. First the rows of selected cells, each visited
        /// once; else the selected rows; else the active cell's row; else the active row. Non-data
        /// rows are skipped. Example: cells selected in rows 5, 5 and 7 call proc for row 5 and
        /// then row 7.
        /// </summary>
        public static void ForEachSelectedRow<T>(UltraGrid grid, T userData, ProcSelectedRowsPrmDelegate<T> proc)
        {
            if (grid.Selected != null)
            {
                if (grid.Selected.Cells != null && grid.Selected.Cells.Count > 0)
                {
                    // Several selected cells of one row give the row once.
                    foreach (UltraGridRow row in grid.Selected.Cells.Cast<UltraGridCell>().Select(c => c.Row).Distinct())
                    {
                        if (row != null && row.IsDataRow)
                        {
                            if (!proc(row, userData))
                            {
                                break;
                            }
                        }
                    }
                }
                else if (grid.Selected.Rows != null && grid.Selected.Rows.Count > 0)
                {
                    foreach (UltraGridRow row in grid.Selected.Rows)
                    {
                        if (row.IsDataRow)
                        {
                            if (!proc(row, userData))
                            {
                                break;
                            }
                        }
                    }
                }
                else if (grid.ActiveCell != null)
                {
                    // On the fallback paths the callback runs at most once, and its return value
                    // is not used.
                    if (grid.ActiveCell.Row != null && grid.ActiveCell.Row.IsDataRow)
                    {
                        proc(grid.ActiveCell.Row, userData);
                    }
                }
                else if (grid.ActiveRow != null && grid.ActiveRow.IsDataRow)
                {
                    proc(grid.ActiveRow, userData);
                }
            }
            else if (grid.ActiveCell != null)
            {
                if (grid.ActiveCell.Row != null && grid.ActiveCell.Row.IsDataRow)
                {
                    proc(grid.ActiveCell.Row, userData);
                }
            }
            else if (grid.ActiveRow != null && grid.ActiveRow.IsDataRow)
            {
                proc(grid.ActiveRow, userData);
            }
        }

        /// <summary>
        /// When a band-0 filter cell is emptied while its column still has conditions, the cell's
        /// operator is reset to the column default, so the next value typed uses the default
        /// operator.
        /// </summary>
        private void _Grid_FilterCellValueChanged(object sender, FilterCellValueChangedEventArgs e)
        {
            if (_Grid.DisplayLayout.Bands[0].ColumnFilters[e.FilterCell.Column].FilterConditions.Count > 0)
            {
                if (e.FilterCell.Value == null || e.FilterCell.Value == DBNull.Value)
                {
                    e.FilterCell.ResetFilterOperatorToDefaultValue();
                }
            }
        }

        /// <summary>
        /// Reads the .cmn.cfg file next to the settings file into _Cfg. It updates field exclusion,
        /// position, width, sort and group-by, and group positions, then applies the check
        /// delegate. Fields not listed in the file keep their config values. Nothing is read when
        /// there is no settings name or no file, but the delegate rules still apply.
        /// </summary>
        private void LoadCommonCfgParams()
        {
            if (string.IsNullOrEmpty(_SettingsFileName)) { return; }
            // Example: a settings path dir\123_5.xml gives dir\123_5.cmn.cfg.
            string cfgFullPathName = Path.Combine(
                Path.GetDirectoryName(_SettingsFileName),
                Path.GetFileNameWithoutExtension(_SettingsFileName) + ".cmn.cfg");
            // Names of all fields listed in the file, excluded or not. The list is sorted later so
            // BinarySearch can tell whether a field was ever stored.
            List<string> visibleFields = new List<string>();
            if (File.Exists(cfgFullPathName))
            {
                try
                {
                    // Both migration helpers may rewrite the file on disk before it is read here.
                    // They insert the missing SIDESIGN or NEED_APPROVE entry after SUMWITHOUTPDV.
                    TryAddSIDESIGNcolumnToCfg(cfgFullPathName);
                    TryAddNEEDAPPROVEcolumnToCfg(cfgFullPathName);
                    using (FileStream fs = File.OpenRead(cfgFullPathName))
                    {
                        XmlDocument doc = XmlUtils.Load(fs);
                        foreach (XmlNode node in doc.SelectNodes("/fields/field"))
                        {
                            // Each field node is expected to carry name, excluded, pos and width.
                            // Only XmlException is handled below, so a missing attribute or a
                            // badly formatted number propagates to the caller.
                            string name = node.Attributes["name"].Value;
                            bool excluded = bool.Parse(node.Attributes["excluded"].Value);
                            int pos = int.Parse(node.Attributes["pos"].Value);
                            int width = int.Parse(node.Attributes["width"].Value);
                            // Entries whose lookup in _Cfg.Fields yields null are skipped, so
                            // names that the config no longer knows do no harm.
                            FieldDescription fd = _Cfg.Fields[name];
                            if (fd != null)
                            {
                                fd.Excluded = excluded;
                                fd.VisiblePosition = pos;
                                fd.Width = width;
                                visibleFields.Add(name);
                                // The sort and group attributes can only set flags here; when an
                                // attribute is absent, a flag that is already true in the config
                                // stays true.
                                if (node.Attributes["asc"] != null) { fd.SortedAsc = true; }
                                if (node.Attributes["desc"] != null) { fd.SortedDesc = true; }
                                if (node.Attributes["groupby"] != null)
                                {
                                    fd.GroupByColumn = true;
                                    // groupbyindx is the column's place among group-by columns. It
                                    // defaults to 0 when the attribute is missing.
                                    fd.GroupByColumnIndx = node.Attributes["groupbyindx"] != null ?
                                    Convert.ToInt32(node.Attributes["groupbyindx"].Value) : 0;
                                }
                            }
                        }
                        // Group positions are matched by exact ordinal name. Group names unknown
                        // to the config are ignored.
                        foreach (XmlNode node in doc.SelectNodes("/fields/groups/group"))
                        {
                            if (node.Attributes["name"] != null && node.Attributes["pos"] != null)
                            {
                                string groupName = node.Attributes["name"].Value;
                                foreach (VisibleGroup vg in _Cfg.Groups)
                                {
                                    if (string.CompareOrdinal(groupName, vg.Name) == 0)
                                    {
                                        vg.Pos = int.Parse(node.Attributes["pos"].Value);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (XmlException)
                {
                    // Only XML syntax errors delete the file. The next load then works from config
                    // defaults, and the next save writes a fresh file.
                    File.Delete(cfgFullPathName);
                }
            }
            // Sorting is required because the BinarySearch below assumes an ordered list.
            visibleFields.Sort();
            // Cleared on each load, so entries from an earlier call don't survive and the Add
            // below cannot collide with them.
            _PermanentlyExcludedFields.Clear();
            // Without a check delegate, no field is forced hidden and none is recorded as
            // permanently excluded.
            if (_CheckColPropsHandler != null)
            {
                foreach (FieldDescription fd in _Cfg.Fields)
                {
                    if (fd.Visual)
                    {
                        //Не все доступны пользователю
                        bool disabledByDefault, disabledPermanently;
                        _CheckColPropsHandler(fd.Name, out disabledByDefault, out disabledPermanently);
                        bool currExcluded = fd.Excluded;
                        // A field is forced hidden when it is disabled permanently, or when it is
                        // disabled by default and absent from the file. Example: a
                        // default-disabled field that the user stored as visible stays visible;
                        // one never stored becomes hidden.
                        if (disabledPermanently || disabledByDefault && visibleFields.BinarySearch(fd.Name) < 0)
                        {
                            fd.Excluded = true;
                        }
                        // The value recorded here is the Excluded state before forcing.
                        // SaveCommonCfgParams writes it back, so a later change of the permission
                        // keeps the user's choice.
                        if (disabledPermanently)
                        {
                            _PermanentlyExcludedFields.Add(fd.Name, currExcluded);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Migrates an existing .cmn.cfg. When no SIDESIGN field exists and a SUMWITHOUTPDV field
        /// does, every field at or after the next position moves one place right, and a visible
        /// SIDESIGN entry of width 60 takes that position. Example: SUMWITHOUTPDV at pos 4 moves
        /// pos 5 and 6 to 6 and 7, and SIDESIGN gets pos 5. Exceptions are swallowed, and the file
        /// is written only after all changes are made in memory.
        /// </summary>
        private static void TryAddSIDESIGNcolumnToCfg(string cfgFullPathName)
        {
            try
            {
                XElement xe = XElement.Load(cfgFullPathName);

                IEnumerable<XElement> summElements = from m in xe.Descendants("field")
                                                     where (string)m.Attribute("name") == SIDESIGN
                                                     select m;

                // The field counts as present if any descendant field element carries the name.
                bool noOrgColumn = summElements == null || summElements.ToList<XElement>().Count == 0;
                if (noOrgColumn)
                {
                    IEnumerable<XElement> elements = from el in xe.Elements("field")
                                                     where (string)el.Attribute("name") == SUMWITHOUTPDV
                                                     select el;
                    // The anchor lookup and the shift consider only direct child field elements of
                    // the root. The presence test above searches all descendants.
                    XAttribute[] attrs = elements.Attributes("pos").ToArray();
                    if (attrs.Count() > 0)
                    {
                        int iPos = Convert.ToInt32(attrs[0].Value) + 1;

                        // The (int) cast on pos throws if any child field lacks the attribute. The
                        // catch below then abandons the migration without saving.
                        IEnumerable<XElement> fldCollection = from el in xe.Elements("field")
                                                              where (int)el.Attribute("pos") >= iPos
                                                              select el;

                        foreach (XElement el in fldCollection)
                        {
                            int p = Convert.ToInt32(el.Attribute("pos").Value) + 1;
                            el.Attribute("pos").Value = p.ToString();
                        }

                        XAttribute[] attrsAdd = new XAttribute[]{
                                                            new XAttribute("name",SIDESIGN),
                                                            new XAttribute("excluded","False"),
                                                            new XAttribute("pos", iPos),
                                                            new XAttribute("width", "60")};

                        // The new element goes right after the first SUMWITHOUTPDV element in
                        // document order. The loader orders columns by the pos values, not by
                        // document position.
                        XElement xval = new XElement("field", attrsAdd);
                        xe.Descendants("field").Where(m => (string)m.Attribute("name") == SUMWITHOUTPDV).
                                                FirstOrDefault()?.AddAfterSelf(xval);
                        xe.Save(cfgFullPathName);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Same migration as for SIDESIGN, but for NEED_APPROVE. LoadCommonCfgParams runs it
        /// second, so on a file missing both fields NEED_APPROVE takes the slot right after
        /// SUMWITHOUTPDV and SIDESIGN moves one place further right.
        /// </summary>
        private static void TryAddNEEDAPPROVEcolumnToCfg(string cfgFullPathName)
        {
            try
            {
                XElement xe = XElement.Load(cfgFullPathName);

                IEnumerable<XElement> summElements = from m in xe.Descendants("field")
                                                     where (string)m.Attribute("name") == NEED_APPROVE
                                                     select m;

                bool noOrgColumn = summElements == null || summElements.ToList<XElement>().Count == 0;
                if (noOrgColumn)
                {
                    IEnumerable<XElement> elements = from el in xe.Elements("field")
                                                     where (string)el.Attribute("name") == SUMWITHOUTPDV
                                                     select el;
                    XAttribute[] attrs = elements.Attributes("pos").ToArray();
                    if (attrs.Count() > 0)
                    {
                        int iPos = Convert.ToInt32(attrs[0].Value) + 1;

                        IEnumerable<XElement> fldCollection = from el in xe.Elements("field")
                                                              where (int)el.Attribute("pos") >= iPos
                                                              select el;

                        foreach (XElement el in fldCollection)
                        {
                            int p = Convert.ToInt32(el.Attribute("pos").Value) + 1;
                            el.Attribute("pos").Value = p.ToString();
                        }

                        XAttribute[] attrsAdd = new XAttribute[]{
                                                            new XAttribute("name",NEED_APPROVE),
                                                            new XAttribute("excluded","False"),
                                                            new XAttribute("pos", iPos),
                                                            new XAttribute("width", "60")};

                        XElement xval = new XElement("field", attrsAdd);
                        xe.Descendants("field").Where(m => (string)m.Attribute("name") == SUMWITHOUTPDV).
                                                FirstOrDefault()?.AddAfterSelf(xval);

                        xe.Save(cfgFullPathName);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// True once a .cmn.cfg exists for the current settings name. The check goes to disk on
        /// every read.
        /// </summary>
        public bool IsCommonParamsSaved
        {
            get 
            {
                string cfgFullPathName = Path.Combine(
                    Path.GetDirectoryName(_SettingsFileName),
                    Path.GetFileNameWithoutExtension(_SettingsFileName) + ".cmn.cfg");
                return File.Exists(cfgFullPathName);
            }
        }


        /// <summary>
        /// Replaces the .cmn.cfg with all visual fields and all groups of _Cfg. The format is the
        /// one LoadCommonCfgParams reads: excluded as True/False text, pos, width, optional asc,
        /// desc, groupby and groupbyindx attributes, then a groups element inside fields.
        /// </summary>
        private void SaveCommonCfgParams()
        {
            using (FileStream fs = new FileStream(
                        Path.Combine(
                            Path.GetDirectoryName(_SettingsFileName),
                            Path.GetFileNameWithoutExtension(_SettingsFileName) + ".cmn.cfg"
                        ),
                        FileMode.Create,
                        FileAccess.Write))
            {
                using (XmlWriter xmlWriter = new XmlTextWriter(fs, System.Text.Encoding.UTF8))
                {
                    xmlWriter.WriteStartDocument();
                    xmlWriter.WriteStartElement("fields");
                    foreach (FieldDescription rfi in _Cfg.Fields)
                    {
                        if (rfi.Visual)
                        {
                            xmlWriter.WriteStartElement("field");
                            xmlWriter.WriteAttributeString("name", rfi.Name);

                            if (_PermanentlyExcludedFields.ContainsKey(rfi.Name))
                            {
                                //Восстанавливаем значение Excluded, вычисленное еще
                                //до проверки _CheckColPropsHandler (во время проверки
                                //rfi.Excluded принудительно устанавливается в true)
                                xmlWriter.WriteAttributeString("excluded",
                                    _PermanentlyExcludedFields[rfi.Name].ToString());
                            }
                            else
                            {
                                xmlWriter.WriteAttributeString("excluded", rfi.Excluded.ToString());
                            }

                            // The position and width written here are the values SaveView or
                            // SaveDTController last copied into the FieldDescription. They are not
                            // read from the grid at this point.
                            xmlWriter.WriteAttributeString("pos", rfi.VisiblePosition.ToString());
                            xmlWriter.WriteAttributeString("width", rfi.Width.ToString());
                            if (rfi.SortedAsc) { xmlWriter.WriteAttributeString("asc", "1"); }
                            if (rfi.SortedDesc) { xmlWriter.WriteAttributeString("desc", "1"); }
                            if (rfi.GroupByColumn)
                            {
                                xmlWriter.WriteAttributeString("groupby", "1");
                                xmlWriter.WriteAttributeString("groupbyindx", rfi.GroupByColumnIndx.ToString());
                            }
                            xmlWriter.WriteEndElement();
                        }
                    }
                    // The groups element is nested inside fields, matching the
                    // /fields/groups/group path used by both readers.
                    xmlWriter.WriteStartElement("groups");
                    foreach (VisibleGroup vg in _Cfg.Groups)
                    {
                        xmlWriter.WriteStartElement("group");
                        xmlWriter.WriteAttributeString("name", vg.Name);
                        xmlWriter.WriteAttributeString("pos", vg.Pos.ToString());
                        xmlWriter.WriteEndElement();
                    }
                    xmlWriter.WriteEndElement(); //groups
                    xmlWriter.WriteEndElement(); //fields
                    xmlWriter.WriteEndDocument();
                }
            }
        }

        /// <summary>
        /// Grid-mode constructor. It snapshots the layout twice before any settings are applied,
        /// records captions, builds the column list from visible columns and hooks events. Stored
        /// settings are applied only when LoadView runs.
        /// </summary>
        public GridController(UltraGrid grid)
        {
            _InitUser = Globals.UserID;
            _Grid = grid;

            if (_Grid.DisplayLayout.Override.AllowMultiCellOperations == AllowMultiCellOperation.Reserved ||
                _Grid.DisplayLayout.Override.AllowMultiCellOperations == AllowMultiCellOperation.Default)
            {
                _Grid.DisplayLayout.Override.AllowMultiCellOperations = AllowMultiCellOperation.Copy;
            }
            else
            {
                _Grid.DisplayLayout.Override.AllowMultiCellOperations |= AllowMultiCellOperation.Copy;
            }

            //Исходное состояние грида
            _GridDisplayLayoutDef = new UltraGridDisplayLayout();
            _GridDisplayLayoutDef.Load(grid.DisplayLayout, PropertyCategories.All);
            // Records the designer captions and hidden flags, which DefaultDTController writes
            // back later.
            SaveCaptions();
            //Полное состояние грида без заполнения 
            _GridDisplayLayoutLoad = new UltraGridDisplayLayout();
            _GridDisplayLayoutLoad.Load(_Grid.DisplayLayout, PropertyCategories.All);

            // The column list must exist before CreateDTController, which skips any column not in
            // it.
            FirstColumnList();
            CreateDTController();
            if (!(grid is InputGrid))
            {
                _Grid.KeyPress += Grid_KeyPress;
            }
            _Grid.KeyDown += _Grid_KeyDown;
            _Grid.BeforeRowFilterChanged += Grid_BeforeRowFilterChanged;
            // GetSettingsFileName(false) sets _UseSameNameForSaving when a user-specific file
            // already exists, so later saves go to that same file.
            _SettingsFileName = GetSettingsFileName(false);
            ultraGridFilterDateUIProvider = new UltraGridFilterUIProvider();
            ultraGridFilterDateUIProvider.AfterMenuPopulate += ultraGridFilterDateUIProvider_AfterMenuPopulate;
            currentCulture = DMFEnvironment.AppCulture;
            FilterOff(false);
        }

        /// <summary>
        /// Ctrl+C copies the selection with its column headers. Setting Handled keeps the key from
        /// further processing by the grid.
        /// </summary>
        void _Grid_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.C && e.Modifiers == Keys.Control)
            {
                _Grid.PerformAction(UltraGridAction.CopyWithHeaders, false, false);
                e.Handled = true;
            }
        }

        /// <summary>
        /// true attaches Grid_FilterRow and makes Grid_BeforeRowFilterChanged clear and recopy
        /// child-band filters; false detaches it. Calling it twice with true subscribes the handler
        /// twice.
        /// </summary>
        public void SetFilerRowEnabled(bool isEnabled)
        {            
            if (isEnabled)
            {
                _Grid.FilterRow += Grid_FilterRow;
                _ClearChildBandFilters = true;
            }
            else
            {
                _Grid.FilterRow -= Grid_FilterRow;
                _ClearChildBandFilters = false;
            }
        }

        public DataTable DtController
        {
            get
            {
                return _DtController;
            }
        }

        /// <summary>
        /// The setter only replaces the reference. Event handlers, snapshots and the settings table
        /// stay tied to the previous grid.
        /// </summary>
        public UltraGrid Grid
        {
            get
            {
                return _Grid;
            }
            set
            {
                _Grid = value;
            }
        }

        public bool StoreSort
        {
            get
            {
                return _StoreSort;
            }
            set
            { 
                _StoreSort = value;
            }
        }

        public bool StoreColsProps
        {
            get
            {
                return _StoreColProps;
            }
            set
            {
                _StoreColProps = value;
            }
        }


        /// <summary>
        /// When true, LoadView reads only widths from the column entries and ignores position,
        /// hidden state and caption.
        /// </summary>
        private bool _StoreColWidthOnly = false;

        public bool StoreColWidthOnly
        {
            get
            {
                return _StoreColWidthOnly;
            }
            set
            {
                _StoreColWidthOnly = value;
            }
        }


        /// <summary>
        /// Per-key hidden values that SaveView writes in place of the grid's current Hidden flag.
        /// Group-by columns are still written as visible.
        /// </summary>
        public Dictionary<string, bool> OuterHiddenSettings { get; set; }


        /// <summary>
        /// Creates the container that Dispose disposes.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
        }


        /// <summary>
        /// Cached answer for CanEnableMainWindowButtons. null means it has not been computed yet.
        /// </summary>
        private bool? _CanEnableMainWindowButtons;
        /// <summary>
        /// Whether this grid may drive the main window's filter buttons, which is true when its
        /// nearest parent Form is Globals.MainWindow. When no Form is found it returns true without
        /// caching, so a grid not yet parented is checked again on the next read. The setter
        /// overrides the cached answer.
        /// </summary>
        public bool CanEnableMainWindowButtons
        {
            get
            {
                if (!_CanEnableMainWindowButtons.HasValue)
                {
                    Control parent = _Grid.Parent;
                    Form parentForm = null;
                    while (parent != null && parentForm == null)
                    {
                        parentForm = parent as Form;
                        parent = parent.Parent;
                    }
                    if (parentForm == null)
                    {
                        return true;
                    }
                    _CanEnableMainWindowButtons = Globals.MainWindow == parentForm;
                }
                return _CanEnableMainWindowButtons.Value;
            }
            set
            {
                _CanEnableMainWindowButtons = value;
            }
        }

        /// <summary>
        /// Sets the main window's filter_on and filter_off toolbar buttons. Each flag drives both
        /// Enabled and Visible of its button. When both flags are false, the on button stays
        /// visible but disabled. Nothing happens when there is no main window or neither button
        /// exists.
        /// </summary>
        public static void SetActiveFilterOperation(bool filterOn, bool filterOff)
        {
            if (Globals.MainWindow != null)
            {
                ButtonTool btnTool;
                ButtonTool toolButtonFilterOn = Globals.MainWindow.GetButtonToolByName("filter_on");
                ButtonTool toolButtonFilterOff = Globals.MainWindow.GetButtonToolByName("filter_off");
                // Either button's ToolbarsManager serves to batch the updates between BeginUpdate
                // and EndUpdate.
                btnTool = toolButtonFilterOn ?? toolButtonFilterOff;
                if (btnTool == null)
                {
                    return;
                }
                try
                {
                    btnTool.ToolbarsManager.BeginUpdate();
                    if (toolButtonFilterOn != null)
                    {
                        if (filterOn || filterOff)
                        {
                            toolButtonFilterOn.SharedProps.Enabled = toolButtonFilterOn.SharedProps.Visible = filterOn;
                        }
                        else
                        {
                            toolButtonFilterOn.SharedProps.Visible = true;
                            toolButtonFilterOn.SharedProps.Enabled = false;
                        }
                    }
                    if (toolButtonFilterOff != null)
                    {
                        toolButtonFilterOff.SharedProps.Enabled = toolButtonFilterOff.SharedProps.Visible = filterOff;
                    }
                }
                finally
                {
                    btnTool.ToolbarsManager.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Synchronizes the toolbar with the grid. A shown filter row offers only off. Rows with no
        /// filter row offer only on. No rows and no filter row show on disabled. Nothing changes
        /// when this grid may not drive the main-window buttons.
        /// </summary>
        public void ActualizeFilterState()
        {
            if (_Grid != null && _Grid.Rows != null)
            {
                int rowsCount;
                ICollection ds = Grid.DataSource as ICollection;
                // The row count comes from the data source when it is an ICollection, and
                // otherwise from the grid's top-level rows, which are counted after filtering.
                if (ds != null)
                {
                    rowsCount = ds.Count;
                }
                else
                {
                    rowsCount = _Grid.Rows.Count;
                }
                if (rowsCount == 0)
                {
                    if (CanEnableMainWindowButtons)
                    {
                        if (Grid.Rows.FilterRow != null && !Grid.Rows.FilterRow.Hidden)
                        {
                            SetActiveFilterOperation(false, true);
                        }
                        else
                        {
                            SetActiveFilterOperation(false, false);
                        }
                    }
                }
                else
                {
                    if (CanEnableMainWindowButtons)
                    {
                        if (_Grid.Rows.FilterRow != null && !_Grid.Rows.FilterRow.Hidden)
                        {
                            SetActiveFilterOperation(false, true);
                        }
                        else
                        {
                            SetActiveFilterOperation(true, false);
                        }
                    }
                }
            }
        }

        public void FilterOn()
        {
            FilterOn(true);
        }

        public void FilterOn(bool refreshMainMenu)
        {
            FilterOn(refreshMainMenu, false);
        }

        /// <summary>
        /// Shows the filter row on band 0 and sets up filter operators for band 0 and, when
        /// present, band 1. It then enters edit mode in the filter cell of the active column, or
        /// else of the leftmost visible column. setOperationAccordingToDataTypes limits numeric and
        /// date columns to comparison operators.
        /// </summary>
        public void FilterOn(bool refreshMainMenu, bool setOperationAccordingToDataTypes)
        {
            BandsCollection lstBands = GetBands();
            if (lstBands == null) { return; }

            // Widths are recorded before the filter row appears, so StoreColumnsWithChangedWidth
            // can later detect columns that grew.
            if (RestoreMinimalWidthAfterFilter)
            {
                columnWidthAfterFilter.Clear();
                columnWidthBeforeFilter.Clear();
                foreach (UltraGridColumn col in lstBands[0].Columns)
                {
                    columnWidthBeforeFilter[col.Key] = col.Width;
                }
            }

            // The thread culture stays switched until FilterOff sets it back to currentCulture.
            Thread.CurrentThread.CurrentCulture = DMFEnvironment.AppCulture;

            _Grid.DisplayLayout.Bands[0].Override.FilterUIType = FilterUIType.FilterRow;
            _Grid.DisplayLayout.Override.EditCellAppearance.BackColor = Color.DarkGray;

            SetBandFilterOn(lstBands[0], setOperationAccordingToDataTypes);
            if (lstBands.Count > 1)
            {
                SetBandFilterOn(lstBands[1], setOperationAccordingToDataTypes);
            }

            // If no column is visible the key is null, no filter cell matches, and only the filter
            // row itself is activated.
            string columnKey = string.Empty;
            UltraGridCell currentCell = _Grid.ActiveCell;
            if (currentCell != null)
            {
                columnKey = currentCell.Column.Key;
            }
            else
            {
                //ключ первой слева видимой колонки
                columnKey = (from col in _Grid.Rows.Band.Columns.Cast<UltraGridColumn>()
                             where !col.Hidden
                             orderby col.Header.VisiblePosition
                             select col.Key).FirstOrDefault();
            }
            _Grid.Rows.FilterRow.Activate();
            foreach (UltraGridCell c in _Grid.Rows.FilterRow.Cells)
            {
                if (c.Column.Key == columnKey)
                {
                    c.Activate();
                    _Grid.PerformAction(UltraGridAction.EnterEditMode);
                    break;
                }
            }
            // refreshMainMenu false leaves the toolbar alone, for callers that update it
            // themselves.
            if (refreshMainMenu && CanEnableMainWindowButtons)
            {
                SetActiveFilterOperation(false, true);
            }
        }

        /// <summary>
        /// Call this after filtering has resized columns. A band-0 column whose width differs from
        /// its FilterOn value is kept for restoring and recorded in columnWidthAfterFilter;
        /// unchanged columns are dropped. Example: Name 100 at FilterOn and 140 now keeps Name→100
        /// and adds Name→140.
        /// </summary>
        public void StoreColumnsWithChangedWidth()
        {
            if (RestoreMinimalWidthAfterFilter && columnWidthBeforeFilter.Count >= 1)
            {
                BandsCollection lstBands = GetBands();
                if (lstBands == null) { return; }
                foreach (UltraGridColumn col in lstBands[0].Columns)
                {
                    // Every band-0 column must have been recorded by FilterOn for this lookup to
                    // succeed.
                    if (columnWidthBeforeFilter[col.Key] != col.Width)
                    {
                        columnWidthAfterFilter.Add(col.Key, col.Width);
                    }
                    else
                    {
                        columnWidthBeforeFilter.Remove(col.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Drops from the restore list any column whose width now differs from the value recorded
        /// after filtering, meaning one resized again. FilterOff then keeps that width. Example:
        /// Name recorded at 140 and now 180 is not reset to 100.
        /// </summary>
        public void SkipRowsWithChangedWidth()
        {
            if (RestoreMinimalWidthAfterFilter)
            {
                BandsCollection lstBands = GetBands();
                foreach (KeyValuePair<string, int> kvp in columnWidthAfterFilter)
                {
                    if (kvp.Value != lstBands[0].Columns[kvp.Key].Width)
                    {
                        columnWidthBeforeFilter.Remove(kvp.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Writes back the FilterOn widths that are still listed; FilterOff calls it last. The
        /// dictionaries are cleared only by the next FilterOn.
        /// </summary>
        private void RestoreMinimalColumnWidth()
        {
            if (RestoreMinimalWidthAfterFilter)
            {
                BandsCollection lstBands = GetBands();
                foreach (KeyValuePair<string, int> kvp in columnWidthBeforeFilter)
                {
                    lstBands[0].Columns[kvp.Key].Width = kvp.Value;
                }
            }
        }

        /// <summary>
        /// Sets up each column's filter. Every column defaults to Contains, and numeric and date
        /// columns may be limited to comparisons. Config fields with ValList or ValChoise then
        /// stop, keeping library defaults for the rest. DateTime columns use the menu provider.
        /// Booleans and check boxes get Equals and NotEquals with the column editor. Other types
        /// get all operators in a combo with the operator hidden.
        /// </summary>
        private void SetBandFilterOn(UltraGridBand band, bool setOperationsAccordingToDataTypes)
        {
            if (band != null)
            {
                foreach (ColumnFilter filter in band.ColumnFilters)
                {
                    filter.Column.FilterOperatorDefaultValue = FilterOperatorDefaultValue.Contains;

                    if (setOperationsAccordingToDataTypes)
                    {
                        // Only these seven exact types are treated as numeric or date. Nullable
                        // types and other integer widths keep the drop-down items they already
                        // have.
                        if (filter.Column.DataType == typeof(Int16) ||
                            filter.Column.DataType == typeof(Int32) ||
                            filter.Column.DataType == typeof(Int64) ||
                            filter.Column.DataType == typeof(float) ||
                            filter.Column.DataType == typeof(double) ||
                            filter.Column.DataType == typeof(decimal) ||
                            filter.Column.DataType == typeof(DateTime))
                        {
                            filter.Column.FilterOperatorDropDownItems =
                                FilterOperatorDropDownItems.Equals |
                                FilterOperatorDropDownItems.NotEquals |
                                FilterOperatorDropDownItems.LessThan |
                                FilterOperatorDropDownItems.LessThanOrEqualTo |
                                FilterOperatorDropDownItems.GreaterThan |
                                FilterOperatorDropDownItems.GreaterThanOrEqualTo;
                        }
                    }
                    
                    //Special filters
                    if (_Cfg != null)
                    {
                        // Config fields backed by a value list or choice keep whatever operand
                        // style and operators they already have.
                        FieldDescription fd = _Cfg.Fields[filter.Column.Key];
                        if (fd != null)
                        {
                            if (fd.ValList != null || fd.ValChoise != null)
                            {
                                continue;
                            }
                        }
                        
                    }

                    if (filter.Column.DataType == typeof(DateTime))
                    {
                        // The date provider is assigned only when the layout has none, so a
                        // provider set elsewhere is kept.
                        if (_Grid.DisplayLayout.Override.FilterUIProvider == null)
                        {
                            _Grid.DisplayLayout.Override.FilterUIProvider = ultraGridFilterDateUIProvider;
                        }
                        filter.Column.FilterOperandStyle = FilterOperandStyle.FilterUIProvider;
                    }
                    else if (filter.Column.DataType == typeof(int))
                    {
                        filter.Column.FilterOperatorDefaultValue = FilterOperatorDefaultValue.Contains;
                    }
                    else if (filter.Column.DataType == typeof(System.Boolean) 
                        || filter.Column.Style == ColumnStyle.CheckBox
                        || filter.Column.Style == ColumnStyle.TriStateCheckBox
                        )
                    {
                        filter.Column.FilterOperatorDropDownItems = FilterOperatorDropDownItems.Equals | FilterOperatorDropDownItems.NotEquals;
                        filter.Column.FilterOperandStyle = FilterOperandStyle.UseColumnEditor;
                        if (filter.Column.FilterOperatorLocation == FilterOperatorLocation.Default)
                        {
                            filter.Column.FilterOperatorLocation = FilterOperatorLocation.Hidden;
                        }
                    }
                    else
                    {
                        // A default operand style becomes a combo and a default operator location
                        // becomes hidden; explicit settings on the column are left as they are.
                        filter.Column.FilterOperatorDropDownItems = FilterOperatorDropDownItems.All;
                        if (filter.Column.FilterOperandStyle == FilterOperandStyle.Default)
                        {
                            filter.Column.FilterOperandStyle = FilterOperandStyle.Combo;
                        }
                        if (filter.Column.FilterOperatorLocation == FilterOperatorLocation.Default)
                        {
                            filter.Column.FilterOperatorLocation = FilterOperatorLocation.Hidden;
                        }
                        // Subscribed for each generic column every time FilterOn runs. The handler
                        // itself removes before adding its ValueList subscription.
                        _Grid.BeforeRowFilterDropDownPopulate += _Grid_BeforeRowFilterDropDown;
                    }
                }
            }
        }

        /// <summary>
        /// Localizes the date filter menu. It relabels Clear Filter, removes the quarter, year,
        /// year-to-date and period entries from the Date Filters submenu, then relabels the
        /// remaining tools recursively.
        /// </summary>
        private void ultraGridFilterDateUIProvider_AfterMenuPopulate(object sender, AfterMenuPopulateEventArgs e)
        {
            foreach (FilterTool tool in e.MenuItems)
            {
                if (tool.Id != null)
                {
                    if (tool.Id == "Clear Filter")
                    {
                        tool.DisplayText = "Очистити фільтр";
                    }
                    else if (tool.Id == "Date Filters")
                    {
                        // Each excluded Id is removed at most once, and the inner loop breaks
                        // right after Remove, so the tool collection is not enumerated after it
                        // changes.
                        FilterMenuTool menu = tool as FilterMenuTool;
                        List<string> exclude = new List<string>();
                        exclude.Add("NextQuarter");
                        exclude.Add("ThisQuarter");
                        exclude.Add("LastQuarter");
                        exclude.Add("NextYear");
                        exclude.Add("ThisYear");
                        exclude.Add("LastYear");
                        exclude.Add("YearToDate");
                        exclude.Add("All Dates in the Period");
                        foreach (string id in exclude)
                        {
                            foreach (FilterTool ft in menu.Tools)
                            {
                                if (ft.Id == id)
                                {
                                    menu.Tools.Remove(ft);
                                    break;
                                }
                            }
                        }

                        CustomizeFilterDateTool(tool);
                    }
                }
            }
        }

        /// <summary>
        /// Visits nested menu tools first, depth-first, then sets a localized DisplayText for the
        /// tool's own Id. Ids without a case keep the library's text.
        /// </summary>
        private void CustomizeFilterDateTool(FilterTool filter_tool)
        {
            if (filter_tool is FilterMenuTool)
            {
                FilterMenuTool sub_menu = filter_tool as FilterMenuTool;
                if (sub_menu.Tools.Count > 0)
                {
                    foreach (FilterTool tool in sub_menu.Tools)
                    {
                        CustomizeFilterDateTool(tool);
                    }
                }
            }

            if (filter_tool.Id == "Date Filters")
            {
                filter_tool.DisplayText = "Фільтр за датою";
            }
            else if (filter_tool.Id == "Equals")
            {
                filter_tool.DisplayText = "Дорівнює";
            }
            else if (filter_tool.Id == "Before")
            {
                filter_tool.DisplayText = "Менше";
            }
            else if (filter_tool.Id == "After")
            {
                filter_tool.DisplayText = "Більше";
            }
            else if (filter_tool.Id == "Between")
            {
                filter_tool.DisplayText = "Між";
            }
            else if (filter_tool.Id == "Tomorrow")
            {
                filter_tool.DisplayText = "За завтрашній день";
            }
            else if (filter_tool.Id == "Today")
            {
                filter_tool.DisplayText = "За сьогоднішній день";
            }
            else if (filter_tool.Id == "Yesterday")
            {
                filter_tool.DisplayText = "За вчорашній день";
            }
            else if (filter_tool.Id == "NextWeek")
            {
                filter_tool.DisplayText = "За наступний тиждень";
            }
            else if (filter_tool.Id == "ThisWeek")
            {
                filter_tool.DisplayText = "За поточний тиждень";
            }
            else if (filter_tool.Id == "LastWeek")
            {
                filter_tool.DisplayText = "За попередній тиждень";
            }
            else if (filter_tool.Id == "NextMonth")
            {
                filter_tool.DisplayText = "За наступний місяць";
            }
            else if (filter_tool.Id == "ThisMonth")
            {
                filter_tool.DisplayText = "За поточний місяць";
            }
            else if (filter_tool.Id == "LastMonth")
            {
                filter_tool.DisplayText = "За попередній місяць";
            }
            else if (filter_tool.Id == "NextQuarter")
            {
                filter_tool.DisplayText = "За наступний квартал";
            }
            else if (filter_tool.Id == "ThisQuarter")
            {
                filter_tool.DisplayText = "За поточний квартал";
            }
            else if (filter_tool.Id == "LastQuarter")
            {
                filter_tool.DisplayText = "За попередній квартал";
            }
            else if (filter_tool.Id == "NextYear")
            {
                filter_tool.DisplayText = "За наступний рік";
            }
            else if (filter_tool.Id == "ThisYear")
            {
                filter_tool.DisplayText = "За поточний рік";
            }
            else if (filter_tool.Id == "LastYear")
            {
                filter_tool.DisplayText = "За попередній рік";
            }
            else if (filter_tool.Id == "YearToDate")
            {
                filter_tool.DisplayText = "Рік в дату";
            }
            else if (filter_tool.Id == "All Dates in the Period")
            {
                filter_tool.DisplayText = "Всі дати в періоді";
            }
            else if (filter_tool.Id == "Quarter1")
            {
                filter_tool.DisplayText = "За I квартал";
            }
            else if (filter_tool.Id == "Quarter2")
            {
                filter_tool.DisplayText = "За II квартал";
            }
            else if (filter_tool.Id == "Quarter3")
            {
                filter_tool.DisplayText = "За III квартал";
            }
            else if (filter_tool.Id == "Quarter4")
            {
                filter_tool.DisplayText = "За IV квартал";
            }
            else if (filter_tool.Id == "January")
            {
                filter_tool.DisplayText = "За січень";
            }
            else if (filter_tool.Id == "February")
            {
                filter_tool.DisplayText = "За лютий";
            }
            else if (filter_tool.Id == "March")
            {
                filter_tool.DisplayText = "За березень";
            }
            else if (filter_tool.Id == "April")
            {
                filter_tool.DisplayText = "За квітень";
            }
            else if (filter_tool.Id == "May")
            {
                filter_tool.DisplayText = "За травень";
            }
            else if (filter_tool.Id == "June")
            {
                filter_tool.DisplayText = "За червень";
            }
            else if (filter_tool.Id == "July")
            {
                filter_tool.DisplayText = "За липень";
            }
            else if (filter_tool.Id == "August")
            {
                filter_tool.DisplayText = "За серпень";
            }
            else if (filter_tool.Id == "September")
            {
                filter_tool.DisplayText = "За вересень";
            }
            else if (filter_tool.Id == "October")
            {
                filter_tool.DisplayText = "За жовтень";
            }
            else if (filter_tool.Id == "November")
            {
                filter_tool.DisplayText = "За листопад";
            }
            else if (filter_tool.Id == "December")
            {
                filter_tool.DisplayText = "За грудень";
            }
            else if (filter_tool.Id == "Custom Filter")
            {
                filter_tool.DisplayText = "Фільтр користувача";
            }
        }

        public void FilterOff()
        {
            FilterOff(true);
        }

        /// <summary>
        /// Hides the filter row by resetting FilterUIType on the layout and the first two bands. It
        /// then clears filters on every band, removes the date provider, restores the thread
        /// culture, updates the toolbar when asked, and finally restores pre-filter widths.
        /// </summary>
        public void FilterOff(bool refreshMainMenu)
        {
            BandsCollection lstBands = GetBands();
            if (lstBands == null) { return; }

            // Each override is written only when it differs from Default, so a grid already at
            // defaults is not touched.
            if (_Grid.DisplayLayout.Override.FilterUIType != FilterUIType.Default)
            {
                _Grid.DisplayLayout.Override.FilterUIType = FilterUIType.Default;
            }
            if (_Grid.DisplayLayout.Bands[0].Override.FilterUIType != FilterUIType.Default)
            {
                _Grid.DisplayLayout.Bands[0].Override.FilterUIType = FilterUIType.Default;
            }
            if (_Grid.DisplayLayout.Bands.Count > 1)
            {
                if (_Grid.DisplayLayout.Bands[1].Override.FilterUIType != FilterUIType.Default)
                {
                    _Grid.DisplayLayout.Bands[1].Override.FilterUIType = FilterUIType.Default;
                }
            }

            // Band 0 is cleared first and then every other band, including filters that
            // Grid_FilterRow copied from band 0.
            SetBandFilterOff(lstBands[0]);
            if (_Grid.DisplayLayout.Bands.Count > 1)
            {
                for (int i = 1; i < _Grid.DisplayLayout.Bands.Count; i++)
                {
                    SetBandFilterOff(lstBands[i]);
                }
            }

            // Removing the provider means the next FilterOn assigns the date provider again for
            // DateTime columns.
            if (_Grid.DisplayLayout.Override.FilterUIProvider != null)
            {
                _Grid.DisplayLayout.Override.FilterUIProvider = null;
            }

            Thread.CurrentThread.CurrentCulture = currentCulture;
            if (refreshMainMenu && CanEnableMainWindowButtons)
            {
                SetActiveFilterOperation(true, false);
            }
            // Widths are restored after the filter row is gone, so the restored values are not
            // affected by filter-row sizing.
            RestoreMinimalColumnWidth();
        }

        /// <summary>
        /// Exceptions from ClearAllFilters are swallowed, so FilterOff continues with the remaining
        /// bands.
        /// </summary>
        private void SetBandFilterOff(UltraGridBand band)
        {
            if (band != null)
            {
                if (band.ColumnFilters.Count != 0)
                {
                    try
                    {
                        band.ColumnFilters.ClearAllFilters();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Removing before adding leaves exactly one DrawValueListItem subscription on the value
        /// list, however often the dropdown opens.
        /// </summary>
        private void _Grid_BeforeRowFilterDropDown(object sender, BeforeRowFilterDropDownPopulateEventArgs e)
        {
            e.ValueList.DrawValueListItem -= ValueList_DrawValueListItem;
            e.ValueList.DrawValueListItem += ValueList_DrawValueListItem;
        }


        /// <summary>
        /// Draws the special entries of a filter dropdown in bold: the custom and blanks items, and
        /// the non-blanks item with a black line along its bottom edge. Candidates are items
        /// starting with '(', which are then compared with the library's customizable resource
        /// strings.
        /// </summary>
        void ValueList_DrawValueListItem(object sender, DrawValueListItemEventArgs e)
        {
            if (e.ValueListItem.DisplayText == null)
            {
                return;
            }
            // The first-character test avoids the resource lookups for ordinary value items.
            if ((e.ValueListItem.DisplayText).Length > 0 && e.ValueListItem.DisplayText[0] == '(')
            {
                Infragistics.Shared.ResourceCustomizer rc = Infragistics.Win.UltraWinGrid.Resources.Customizer;
                var fd = e.ValueListItem.Appearance.FontData;
                if (e.ValueListItem.DisplayText == rc.GetCustomizedString("RowFilterDropDownCustomItem") ||
                e.ValueListItem.DisplayText == rc.GetCustomizedString("RowFilterDropDownBlanksItem"))
                {
                    fd.Bold = DefaultableBoolean.True;
                }
                else if (e.ValueListItem.DisplayText == rc.GetCustomizedString("RowFilterDropDownNonBlanksItem"))
                {
                    fd.Bold = DefaultableBoolean.True;
                    e.DrawItemEventArgs.Graphics.DrawLine(Pens.Black,
                                                          new Point(e.DrawItemEventArgs.Bounds.Left, e.DrawItemEventArgs.Bounds.Bottom - 1),
                                                          new Point(e.DrawItemEventArgs.Bounds.Right, e.DrawItemEventArgs.Bounds.Bottom - 1));
                }
            }
        }

        /// <summary>
        /// Deletes the file that GetSettingsFileName(false) resolves to: the user-specific file if
        /// one exists, otherwise the shared one. Errors are ignored. A side effect is that
        /// _UseSameNameForSaving may become true.
        /// </summary>
        public void DeleteFromLocalStorage()
        {
            string fileName = GetSettingsFileName(false);
            try
            {
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }
            catch { }
        }

        /// <summary>
        /// Builds '&lt;crc&gt;_&lt;user&gt;.xml' in the local grid folder, where crc is a CRC32
        /// over the concatenated Name of the grid and all its parents, and user is the id captured
        /// at construction. For saving, that name is returned. For loading, it is returned only if
        /// the file exists, which also marks it as the save target; otherwise '&lt;crc&gt;.xml' is
        /// returned.
        /// </summary>
        private string GetSettingsFileName(bool forSave)
        {
            string fileName;
            if (_CrcString == null)
            {
                Crc32 crc32 = new Crc32();
                string concatName = "";
                // The names run from the grid outward to the topmost parent. Renaming or moving
                // the grid, or any parent, changes the file name.
                for (Control ctl = _Grid; ctl != null; ctl = ctl.Parent)
                {
                    concatName += ctl.Name;
                }
                // ASCII encoding turns each non-ASCII character into '?', so names that differ
                // only in such characters give the same checksum.
                uint crc = crc32.ComputeChecksum(ASCIIEncoding.ASCII.GetBytes(concatName));
                _CrcString = crc.ToString();
            }
            fileName = _CrcString + "_" + this._InitUser.ToString() + ".xml";
            string settingsPath = Globals.GetGridLocalPath();
            // Example: crc 3735 and user 12 load 3735_12.xml if it exists, and otherwise fall back
            // to 3735.xml without a user suffix.
            if (!forSave)
            {
                if (!File.Exists(Path.Combine(settingsPath, fileName)))
                {
                    fileName = Path.Combine(settingsPath, _CrcString + ".xml");
                }
                else
                {
                    fileName = Path.Combine(settingsPath, fileName);
                    _UseSameNameForSaving = true;
                }
            }
            else
            {
                fileName = Path.Combine(settingsPath, fileName);
            }
            return fileName;
        }

        public void SaveView()
        {
            SaveView(false);
        }

        public void SaveView(bool saveFilter)
        {
            SaveView(saveFilter, true, false);
        }

        public void SaveViewFirstBand()
        {
            SaveView(false,true,true);
        }

        /// <summary>
        /// Persists the layout. In config mode it copies width, position, sort and group-by from
        /// grid columns into the matching FieldDescriptions, and band-0 group positions into
        /// _Cfg.Groups, then writes the .cmn.cfg; saveFilter and saveVisibility have no effect
        /// there. In grid mode it writes the settings XML: per band, groups, columns in display
        /// order and sorted columns, optionally followed by the filter state.
        /// </summary>
        public void SaveView(bool saveFilter,bool saveVisibility,bool onlyfirstBand)
        {
            BandsCollection lstBands = GetBands();
            if (lstBands == null) { return; }

            if(_Cfg != null)
            {
                _Cfg.Fields.Renew();
                foreach(UltraGridBand band in lstBands)
                {
                    foreach (UltraGridColumn col in band.Columns)
                    {
                        FieldDescription rfi = _Cfg.Fields[col.Key];
                        if (rfi != null && rfi.Visual)
                        {
                            rfi.Width = col.Width;
                            rfi.VisiblePosition = col.Header.VisiblePosition;
                            rfi.SortedAsc = col.SortIndicator == SortIndicator.Ascending;
                            rfi.SortedDesc = col.SortIndicator == SortIndicator.Descending;
                            rfi.GroupByColumn = col.IsGroupByColumn;
                            // GroupByColumnIndx becomes the column's index among the band's sorted
                            // columns. It keeps its previous value when SortedColumns is empty.
                            if (rfi.GroupByColumn)
                            {
                                if (band.SortedColumns?.Count > 0)
                                {
                                    rfi.GroupByColumnIndx = band.SortedColumns.IndexOf(col);
                                }
                            }
                        }
                    }
                    if(onlyfirstBand)
                    {
                        break;
                    }
                }
                // Group positions come from band 0 only. Groups are matched to config groups by
                // ordinal name.
                if(lstBands.Count > 0)
                {
                    foreach(UltraGridGroup group in lstBands[0].Groups)
                    {
                        foreach (VisibleGroup vg in _Cfg.Groups)
                        {
                            if (string.CompareOrdinal(vg.Name, group.Key) == 0)
                            {
                                vg.Pos = group.Header.VisiblePosition;
                                break;
                            }
                        }
                    }
                }
                SaveCommonCfgParams();
                return;
            }

            // The first grid-mode save switches to the user-specific name, so a shared '<crc>.xml'
            // that was loaded is not overwritten. Later saves reuse the same name.
            if (!_UseSameNameForSaving)
            {
                _SettingsFileName = GetSettingsFileName(true);
                this._UseSameNameForSaving = true;
            }

            // Only directory and access errors are reported to the user; any other exception
            // propagates to the caller.
            try
            {
                using (XmlWriter xmlWriter = new XmlTextWriter(_SettingsFileName, System.Text.Encoding.UTF8))
                {
                    xmlWriter.WriteStartDocument();
                    xmlWriter.WriteStartElement(GW_SETTINGS);
                    xmlWriter.WriteStartElement(GW_BANDS);
                    foreach (UltraGridBand gridBand in lstBands)
                    {
                        xmlWriter.WriteStartElement(GW_BAND);
                        xmlWriter.WriteStartAttribute(GW_KEY);
                        xmlWriter.WriteValue(gridBand.Index);
                        xmlWriter.WriteEndAttribute();
                        // The groups element is written for every band even when _StoreColProps is
                        // off, in which case it is empty.
                        xmlWriter.WriteStartElement(GW_GROUPS); //<groups>
                        if (_StoreColProps)
                        {
                            foreach (UltraGridGroup gridGroup in gridBand.Groups)
                            {
                                xmlWriter.WriteStartElement(GW_GROUP); //<group>
                                xmlWriter.WriteStartAttribute(GW_KEY);
                                xmlWriter.WriteValue(gridGroup.Key);
                                xmlWriter.WriteEndAttribute();  //Key
                                xmlWriter.WriteStartAttribute(GW_POS);
                                xmlWriter.WriteValue(gridGroup.Header.VisiblePosition);
                                xmlWriter.WriteEndAttribute(); //Pos
                                xmlWriter.WriteStartAttribute(GW_WIDTH);
                                xmlWriter.WriteValue(gridGroup.Width);
                                xmlWriter.WriteEndAttribute(); //Width
                                xmlWriter.WriteEndElement();  //</group>
                            }
                        }
                        xmlWriter.WriteEndElement(); //</groups>

                        xmlWriter.WriteStartElement(GW_COLS); //<cols>
                        if (_StoreColProps)
                        {
                            // Columns are written in Cols order: ungrouped columns first, then by
                            // group header position, then by column header position.
                            List<Cols> colsList = new List<Cols>();
                            foreach (UltraGridColumn gridCol in gridBand.Columns)
                            {
                                colsList.Add(new Cols(gridCol));
                            }
                            colsList.Sort();
                            foreach (Cols col in colsList)
                            {
                                xmlWriter.WriteStartElement(GW_COL); //<col>
                                xmlWriter.WriteStartAttribute(GW_KEY);
                                xmlWriter.WriteValue(col.Col.Key);
                                xmlWriter.WriteEndAttribute();  //Key
                                xmlWriter.WriteStartAttribute(GW_POS);
                                xmlWriter.WriteValue(col.Col.Header.VisiblePosition);
                                xmlWriter.WriteEndAttribute(); //Pos
                                xmlWriter.WriteStartAttribute(GW_WIDTH);
                                // In row-layout mode with a preferred cell width, the actual cell
                                // width is stored instead of Width. LoadView applies it back
                                // through ActualCellSize.
                                if (col.Col.RowLayoutColumnInfo.PreferredCellSize.Width != 0)
                                {
                                    xmlWriter.WriteValue(col.Col.RowLayoutColumnInfo.ActualCellSize.Width);
                                }
                                else
                                {
                                    xmlWriter.WriteValue(col.Col.Width);
                                }
                                xmlWriter.WriteEndAttribute(); //Width
                                if (saveVisibility)
                                {
                                    xmlWriter.WriteStartAttribute(GW_HIDDEN);
                                    //Не записываем видимость колонок группировки - они всегда видимы
                                    if (col.Col.IsGroupByColumn)
                                    {
                                        xmlWriter.WriteValue("false");
                                    }
                                    else if (OuterHiddenSettings != null && OuterHiddenSettings.ContainsKey(col.Col.Key))
                                    {
                                        // An outer setting takes precedence over the grid's
                                        // current state for any key it contains.
                                        xmlWriter.WriteValue(OuterHiddenSettings[col.Col.Key]);
                                    }
                                    else
                                    {
                                        xmlWriter.WriteValue(col.Col.Hidden);
                                    }
                                    xmlWriter.WriteEndAttribute(); //Hidden
                                }
                                // The caption is written even when it equals the key. LoadView
                                // ignores such captions when reading.
                                xmlWriter.WriteStartAttribute(GW_CAPTION);
                                xmlWriter.WriteValue(gridBand.Columns[col.Col.Key].Header.Caption);
                                xmlWriter.WriteEndAttribute(); //Caption
                                xmlWriter.WriteEndElement(); //</col>
                            }
                        }

                        // sorted-cols is written inside the cols element, after the col entries.
                        // It is read back through the //sorted-cols/col path.
                        if (_StoreSort)
                        {
                            xmlWriter.WriteStartElement(GW_SORTEDCOLS); //<sorted-cols>
                            // Entries follow the SortedColumns order, and LoadView adds them back
                            // in document order.
                            foreach (UltraGridColumn col in gridBand.SortedColumns)
                            {
                                xmlWriter.WriteStartElement(GW_COL); //<sorted-col>
                                xmlWriter.WriteStartAttribute(GW_KEY);
                                xmlWriter.WriteValue(col.Key);
                                xmlWriter.WriteEndAttribute(); //Key
                                xmlWriter.WriteStartAttribute(GW_SORT);
                                switch (col.SortIndicator)
                                {
                                    case SortIndicator.Ascending:
                                        xmlWriter.WriteValue(GW_ASC);
                                        break;
                                    case SortIndicator.Descending:
                                        xmlWriter.WriteValue(GW_DESC);
                                        break;
                                    default:
                                        xmlWriter.WriteValue(GW_NONE);
                                        break;
                                }
                                xmlWriter.WriteEndAttribute(); //Sort
                                xmlWriter.WriteStartAttribute(GW_GRP);
                                // grp is 1 for a group-by column and 0 for a plain sort, matching
                                // the != "0" test in LoadView.
                                xmlWriter.WriteValue(col.IsGroupByColumn ? 1 : 0);
                                xmlWriter.WriteEndAttribute(); //Grp
                                xmlWriter.WriteEndElement(); //</sorted-col>
                            }
                            xmlWriter.WriteEndElement();//</sorted-cols>
                        }
                        xmlWriter.WriteEndElement(); //</cols>
                        xmlWriter.WriteEndElement(); //</band>
                        // onlyfirstBand stops after band 0 has been written completely.
                        if(onlyfirstBand)
                        {
                            break;
                        }
                    }
                    xmlWriter.WriteEndElement(); //</bands>
                    // filter-on is 1 when the filter row is shown. The band-0 ColumnFilters are
                    // serialized with BinaryFormatter and stored as Base64 text, which LoadView
                    // decodes back with the same formatter.
                    if (saveFilter)
                    {
                        xmlWriter.WriteStartElement(GW_FILTER); //<filter>
                        xmlWriter.WriteStartAttribute(GW_STATE);
                        xmlWriter.WriteValue((Grid.Rows.FilterRow != null && !Grid.Rows.FilterRow.Hidden) ? 1 : 0);
                        xmlWriter.WriteEndAttribute(); //filter-on
                        xmlWriter.WriteStartElement(GW_COLFILTER); //<col-filter>
                        BinaryFormatter formatter = new BinaryFormatter();
                        using (var ms = new MemoryStream())
                        {
                            formatter.Serialize(ms, lstBands[0].ColumnFilters);
                            xmlWriter.WriteValue(Convert.ToBase64String(ms.ToArray()));
                        }
                        xmlWriter.WriteEndElement(); //</col-filter>
                        xmlWriter.WriteEndElement(); //</filter>
                    }
                    xmlWriter.WriteEndElement(); //</settings>
                    xmlWriter.WriteEndDocument();
                    xmlWriter.Flush();
                }
            }
            catch (DirectoryNotFoundException)
            {
                // The message names the folder part of the path, that is everything before the
                // last backslash.
                MsgBox.Show(string.Format(Properties.Resource.DirNotFoundMessage, _SettingsFileName.Substring(0, _SettingsFileName.LastIndexOf("\\")),
                                                                                MessageBoxButtons.OK,
                                                                                MessageBoxIcon.Error));
            }
            catch (UnauthorizedAccessException)
            {
                MsgBox.Show(Properties.Resource.UserHasNoWriteAccess, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        public void LoadView()
        {
            LoadView(false);
        }

        public void LoadView(bool ignoreVisibility)
        {
            LoadView(ignoreVisibility, true);
        }

        /// <summary>
        /// Re-snapshots the current layout and captions as defaults, then applies stored settings.
        /// Config mode applies each visual field's width, position, visibility and sort, and
        /// rebuilds group-by order. Grid mode reads the settings XML if it exists. Only a grid-mode
        /// load with an existing file refreshes _GridDisplayLayoutLoad at the end.
        /// </summary>
        public void LoadView(bool ignoreVisibility, bool loadCaptions)
        {                                               
            // The defaults are taken from the grid as it is now, so calling LoadView twice makes
            // the first load's result the new default.
            _GridDisplayLayoutDef = new UltraGridDisplayLayout();
            SaveCaptions();
            _GridDisplayLayoutDef.Load(_Grid.DisplayLayout, PropertyCategories.All);
            BandsCollection lstBands = GetBands();
            if (lstBands == null) { return; }

            if(_Cfg != null)
            {
                // A config with no groups but several captioned fields at position 0 is treated as
                // having lost its column order. Those fields are reordered by
                // GetSortedFieldsAfterGroupRemoval and renumbered 0, 1, 2 and so on.
                if(_Cfg.Groups != null && _Cfg.Groups.Count == 0)
                {
                    int zeroPOSCount = _Cfg.Fields.Count(f => !string.IsNullOrEmpty(f.Caption) && f.VisiblePosition == 0);
                    if(zeroPOSCount > 1)
                    {
                        List<FieldDescription> fields = GetSortedFieldsAfterGroupRemoval(_Cfg.Fields, _SettingsFileName);

                        for (int i = 0; i < fields.Count; i++)
                        {
                            fields[i].VisiblePosition = i;
                        }
                    }
                }

                for(int bi = 0; bi <  lstBands.Count; bi++)
                {
                    // Without GridWithChildBand only band 0 is configured.
                    if(bi > 0 && !GridWithChildBand)
                    {
                        break;
                    }
                    UltraGridBand band = lstBands[bi];

                    // VisualColumn carries each field with its group index, -1 when it has no
                    // group; the list's sort defines the order in which columns are processed.
                    List<VisualColumn> visColumns = new List<VisualColumn>();
                    foreach (FieldDescription rfi in _Cfg.Fields)
                    {
                        if (rfi.Visual)
                        {
                            visColumns.Add(new VisualColumn(rfi, rfi.VGroup == null ? -1 : _Cfg.Groups.IndexOf(rfi.VGroup)));
                        }
                    }
                    visColumns.Sort();

                    List<UltraGridColumn> columns = new List<UltraGridColumn>();
                    foreach (VisualColumn vc in visColumns)
                    {
                        if (band.Columns.IndexOf(vc.Fld.Name) >= 0)
                        {
                            UltraGridColumn col = band.Columns[vc.Fld.Name];
                            // Every configured column gets a minimum width of 35 before its stored
                            // width is applied.
                            col.MinWidth = 35;
                            col.Width = vc.Fld.Width;
                            col.Header.VisiblePosition = vc.Fld.VisiblePosition;
                            col.Hidden = vc.Fld.Excluded;
                            // If both sort flags are set, descending wins because it is applied
                            // last.
                            if (vc.Fld.SortedAsc)
                            {
                                col.SortIndicator = SortIndicator.Ascending;
                            }
                            if (vc.Fld.SortedDesc)
                            {
                                col.SortIndicator = SortIndicator.Descending;
                            }
                            // Group-by is restored on band 0 only, and the list is built by stored
                            // index, with an index past the end appended. Example: index 1 for A
                            // and then 0 for B gives [A], then B inserted at 0, giving [B, A].
                            if (vc.Fld.GroupByColumn && band.Index == 0)
                            {
                                if (columns.Count <= vc.Fld.GroupByColumnIndx)
                                {
                                    columns.Add(col);
                                }
                                else
                                {
                                    columns.Insert(vc.Fld.GroupByColumnIndx, col);
                                }
                            }
                        }
                    }

                    // Each column is added as a group-by column with its sort direction. Rows are
                    // grouped in list order, outermost first.
                    foreach (UltraGridColumn col in columns)
                    {
                        band.SortedColumns.Add(col, col.SortIndicator == SortIndicator.Descending, true);
                    }

                    // Group header positions are applied by ordinal name to every configured band.
                    foreach (VisibleGroup vg in _Cfg.Groups)
                    {
                        foreach (UltraGridGroup group in band.Groups)
                        {
                            if (string.CompareOrdinal(vg.Name, group.Key) == 0)
                            {
                                group.Header.VisiblePosition = vg.Pos;
                                break;
                            }
                        }
                    }
                }
                return;
            }
            else
            {
                // With no file, the grid keeps its current layout and _GridDisplayLayoutLoad is
                // not refreshed.
                if (!File.Exists(_SettingsFileName))
                {
                    return;
                }

                // Any exception while reading or applying the file is swallowed. Settings applied
                // up to that point stay, and the group-by box update below is skipped.
                try
                {
                    bool groupByMode = false;
                    XmlDocument xmlDoc = new XmlDocument();
                    XmlUtils.Load(xmlDoc, _SettingsFileName);
                    foreach (XmlNode bandNode in xmlDoc.SelectNodes("//bands/band"))
                    {
                        XmlNode xmlNode = bandNode.Attributes.GetNamedItem(GW_KEY);
                        if (xmlNode != null && xmlNode.FirstChild != null)
                        {
                            // The band key in the file is the band's position index. Entries for
                            // bands the grid doesn't have are skipped.
                            int index = Convert.ToInt32(xmlNode.FirstChild.Value);
                            if (index < lstBands.Count)
                            {
                                UltraGridBand band = lstBands[index];
                                //Secondary collection to store column properties
                                List<LoadedCol> columns = new List<LoadedCol>();

                                // Groups are matched by key. Width and position are applied
                                // independently, so either attribute may be missing.
                                foreach (XmlNode gNode in bandNode.SelectNodes("groups/group"))
                                {
                                    xmlNode = gNode.Attributes.GetNamedItem(GW_KEY);
                                    if (xmlNode != null && xmlNode.FirstChild != null && band.Groups.Exists(xmlNode.FirstChild.Value))
                                    {
                                        UltraGridGroup group = band.Groups[xmlNode.FirstChild.Value];
                                        xmlNode = gNode.Attributes.GetNamedItem(GW_WIDTH);
                                        if (xmlNode != null && xmlNode.FirstChild != null)
                                        {
                                            group.Width = Convert.ToInt32(xmlNode.FirstChild.Value);
                                        }
                                        xmlNode = gNode.Attributes.GetNamedItem(GW_POS);
                                        if (xmlNode != null && xmlNode.FirstChild != null)
                                        {
                                            group.Header.VisiblePosition = Convert.ToInt32(xmlNode.FirstChild.Value);
                                        }
                                    }
                                }

                                // Column entries are collected first and applied afterwards. Keys
                                // the band doesn't have are skipped.
                                if (_StoreColProps)
                                {
                                    foreach (XmlNode colNode in bandNode.SelectNodes("cols/col"))
                                    {
                                        xmlNode = colNode.Attributes.GetNamedItem(GW_KEY);
                                        if (xmlNode != null && xmlNode.FirstChild != null && band.Columns.Exists(xmlNode.FirstChild.Value))
                                        {
                                            LoadedCol vol = new LoadedCol();
                                            vol.Key = xmlNode.FirstChild.Value;

                                            xmlNode = colNode.Attributes.GetNamedItem(GW_WIDTH);
                                            if (xmlNode != null && xmlNode.FirstChild != null)
                                            {
                                                vol.Width = Convert.ToInt32(xmlNode.FirstChild.Value);
                                            }
                                            // With _StoreColWidthOnly, position, hidden state and
                                            // caption stay null, so only widths change.
                                            if (!_StoreColWidthOnly)
                                            {
                                                xmlNode = colNode.Attributes.GetNamedItem(GW_POS);
                                                if (xmlNode != null && xmlNode.FirstChild != null)
                                                {
                                                    vol.Pos = Convert.ToInt32(xmlNode.FirstChild.Value);
                                                }
                                                xmlNode = colNode.Attributes.GetNamedItem(GW_HIDDEN);
                                                if (xmlNode != null && xmlNode.FirstChild != null)
                                                {
                                                    vol.Hidden = Convert.ToBoolean(xmlNode.FirstChild.Value);
                                                }
                                                if (loadCaptions)
                                                {
                                                    xmlNode = colNode.Attributes.GetNamedItem(GW_CAPTION);
                                                    // A caption equal to the column key is not loaded,
                                                    // so the grid's own caption stays.
                                                    if (xmlNode != null && xmlNode.FirstChild != null && vol.Key != xmlNode.FirstChild.Value)
                                                    {
                                                        vol.Caption = Convert.ToString(xmlNode.FirstChild.Value);
                                                    }
                                                }
                                            }
                                            columns.Add(vol);
                                        }
                                    }
                                    foreach (LoadedCol vol in columns)
                                    {
                                        UltraGridColumn col = band.Columns[vol.Key];
                                        if (vol.Pos.HasValue)
                                        {
                                            col.Header.VisiblePosition = vol.Pos.Value;
                                        }
                                        // Only attributes that were present are applied; the
                                        // others leave the column as it is.
                                        if (vol.Width.HasValue)
                                        {
                                            //Size col with styles in columns (setting width by ActualCellSize)
                                            if (col.RowLayoutColumnInfo.PreferredCellSize.Width != 0)
                                            {
                                                // In row-layout mode a zero width, or one equal to
                                                // the preferred width, is skipped. Only the width of
                                                // ActualCellSize changes, and its height is kept.
                                                if (vol.Width.Value > 0 &&
                                                    col.RowLayoutColumnInfo.PreferredCellSize.Width != vol.Width.Value)
                                                {
                                                    col.RowLayoutColumnInfo.ActualCellSize = new Size(vol.Width.Value,
                                                        col.RowLayoutColumnInfo.ActualCellSize.Height);
                                                }
                                            }
                                            else
                                            {
                                                col.Width = vol.Width.Value;
                                            }
                                        }
                                        // ignoreVisibility keeps the grid's current Hidden flags
                                        // while everything else is restored.
                                        if (vol.Hidden.HasValue && !ignoreVisibility)
                                        {
                                            col.Hidden = vol.Hidden.Value;
                                        }
                                        if (vol.Caption != null & loadCaptions)
                                        {
                                            col.Header.Caption = vol.Caption;
                                        }
                                    }
                                }

                                // Sorting is applied after visibility, so the hidden test below
                                // sees the restored Hidden values.
                                if (_StoreSort)
                                {
                                    foreach (XmlNode colNode in bandNode.SelectNodes("//sorted-cols/col"))
                                    {
                                        xmlNode = colNode.Attributes.GetNamedItem(GW_KEY);
                                        if (xmlNode != null && xmlNode.FirstChild != null && band.Columns.Exists(xmlNode.FirstChild.Value))
                                        {
                                            UltraGridColumn col = band.Columns[xmlNode.FirstChild.Value];
                                            // Hidden columns are neither sorted nor grouped, even
                                            // when the file lists them.
                                            if (!col.Hidden)
                                            {
                                                xmlNode = colNode.Attributes.GetNamedItem(GW_SORT);
                                                if (xmlNode != null && xmlNode.FirstChild != null)
                                                {
                                                    bool desc;
                                                    // Only asc and desc are applied; none and unknown
                                                    // values skip the entry.
                                                    if (xmlNode.FirstChild.Value == GW_DESC)
                                                    {
                                                        desc = true;
                                                    }
                                                    else if (xmlNode.FirstChild.Value == GW_ASC)
                                                    {
                                                        desc = false;
                                                    }
                                                    else
                                                    {
                                                        continue;
                                                    }
                                                    // An entry without the grp attribute is not added at
                                                    // all, not even as a plain sort.
                                                    xmlNode = colNode.Attributes.GetNamedItem(GW_GRP);
                                                    if (xmlNode != null && xmlNode.FirstChild != null)
                                                    {
                                                        bool groupBy = xmlNode.FirstChild.Value != "0";
                                                        if (groupBy)
                                                        {
                                                            // Any restored group-by column makes the group-by
                                                            // box visible at the end.
                                                            groupByMode = true;
                                                        }
                                                        band.SortedColumns.Add(col, desc, groupBy);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // _Cfg is null on this path, so the settings table is rebuilt once
                                // for each band read from the file.
                                if (_Cfg == null)
                                {
                                    CreateDTController();
                                }
                            }
                        }
                    }

                    // The filter section is optional. When it is missing, the filter state is left
                    // as it is.
                    XmlNode filterNode = xmlDoc.SelectSingleNode("//filter");
                    if (filterNode != null)
                    {
                        XmlNode xmlNode = filterNode.Attributes.GetNamedItem(GW_STATE);
                        if (xmlNode == null || xmlNode.FirstChild == null || xmlNode.FirstChild.Value == "0")
                        {
                            FilterOff();
                        }
                        else
                        {
                            // FilterOn also updates the toolbar and puts the filter cell into edit
                            // mode before the stored conditions are copied in.
                            FilterOn();
                            XmlNode colFiltersNode = filterNode.SelectSingleNode("//col-filter");
                            if (colFiltersNode.FirstChild != null && colFiltersNode.FirstChild.Value != null)
                            {
                                BinaryFormatter binFormatter = new BinaryFormatter();
                                using (MemoryStream mem = new MemoryStream(Convert.FromBase64String(colFiltersNode.FirstChild.Value)))
                                {
                                    ColumnFiltersCollection colFilters =
                                        binFormatter.Deserialize(mem) as ColumnFiltersCollection;
                                    // Stored filters are copied into band 0 only.
                                    lstBands[0].ColumnFilters.CopyFrom(colFilters);
                                }
                            }
                        }
                    }
                    // The group-by box is shown only when at least one grouped column was restored
                    // from this file.
                    _Grid.DisplayLayout.GroupByBox.Hidden = !groupByMode;
                }
                catch
                {
                }
            }

            // This snapshot of the applied layout is what the indexer reads from.
            _GridDisplayLayoutLoad = new UltraGridDisplayLayout();
            _GridDisplayLayoutLoad.Load(_Grid.DisplayLayout, PropertyCategories.All);
        }

        /// <summary>
        /// Compares the name only with _Cfg.Groups names, using ordinal equality. It returns false
        /// in grid mode or when there are no groups.
        /// </summary>
        public bool isParamExistInCfg(string paramName)
        {
            if (_Cfg != null)
            {
                if (_Cfg.Groups != null)
                {
                    foreach (var vg in _Cfg.Groups)
                    {
                        if (vg.Name == paramName)
                            return true;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Opens the non-modeless search dialog once, which calls back SearchNext and DoSearch. It
        /// is shown owned by the grid's parent when there is one. A call while the dialog is open
        /// does nothing.
        /// </summary>
        public void Search()
        {
            if (_frm == null || _frm.IsDisposed)
            {
                _frm = new FormGridSearch(SearchNext, DoSearch);
                // Disposing the dialog clears the highlight of the last match. Disposing the grid
                // closes the dialog.
                _frm.Disposed += _frm_Disposed;
                if (Grid != null)
                {
                    Grid.Disposed += CloseSearchEvent;
                }
                if (Grid != null && Grid.Parent != null)
                {
                    _frm.Show(Grid.Parent);
                }
                else
                {
                    _frm.Show();
                }
            }
        }

        void _frm_Disposed(object sender, EventArgs e)
        {
            ClearFindCell();
        }


        /// <summary>
        /// Restores the six colors saved by MatchText and resets activation. It must run before a
        /// new match overwrites the saved colors.
        /// </summary>
        void ClearFindCell()
        {
            //
            //Восстановление стиля ячейки
            //
            if (findCell != null)
            {
                // Each restored color is the value the cell had before it was highlighted, which
                // may be an unset default.
                findCell.Appearance.BackColor = findCellBackColor;
                findCell.Appearance.ForeColor = findCellForeColor;
                findCell.ActiveAppearance.BackColor = findCellABackColor;
                findCell.ActiveAppearance.ForeColor = findCellAForeColor;
                findCell.SelectedAppearance.BackColor = findCellSBackColor;
                findCell.SelectedAppearance.ForeColor = findCellSForeColor;
                findCell.IgnoreRowColActivation = false;
                findCell = null;
            }
        }

        /// <summary>
        /// Close followed by Dispose raises the Disposed handler, which clears the highlighted
        /// cell.
        /// </summary>
        public void CloseSearch()
        {
            if (_frm != null && !_frm.IsDisposed)
            {
                _frm.Close();
                _frm.Dispose();
                _frm = null;
            }
        }
        void CloseSearchEvent(object sender, EventArgs e)
        {
            CloseSearch();
        }


        /// <summary>
        /// Picks where to continue. With an active cell, the search starts in the same row, right
        /// of that cell. With an active row but no cell, it starts at the next row in tree order:
        /// first child, else next sibling, else the next sibling of the nearest ancestor that has
        /// one. With no active row, it starts from the top.
        /// </summary>
        public void SearchNext()
        {
            ClearFindCell();
            //
            // Получить активную строку таблицы, от которой выполняется поиск
            // 
            UltraGridRow row = this._Grid.ActiveRow;
            // The active cell is ignored when there is no active row.
            UltraGridCell cell = row != null ? _Grid.ActiveCell : null;
            //
            // Если активна строка без активной ячейки, то перейти к следующей строке
            //
            if (row != null && cell == null)
            {
                //
                // Получить первую дочернюю строку
                //
                UltraGridRow child_row = this.NextRow(row);
                if (child_row == null)
                {
                    child_row = row.GetSibling(SiblingRow.Next);
                }
                while (child_row == null && row.HasParent())
                {
                    //
                    // Получить родительский элемент, в котором находится данная запись
                    //
                    row = row.ParentRow;
                    //
                    // Получить запись, следующую за текущей
                    //
                    child_row = row.GetSibling(SiblingRow.Next);
                }
                row = child_row;
            }
            //
            // Поиск текста по таблице
            // 
            DoSearch(row, cell);
        }


        /// <summary>
        /// Finds the first row of the first child band that has rows. Whenever that row has a
        /// ChildBands collection, it returns the result of the same search one level down, which is
        /// null if those child bands are empty.
        /// </summary>
        UltraGridRow NextRow(UltraGridRow row)
        {
            // A row without child bands has no next row in this sense, so null is returned.
            if (row.ChildBands == null)
            {
                return null;
            }
            UltraGridChildBand band = null;
            //
            // Получение первой группы с существующими записями
            // 
            foreach (UltraGridChildBand childBnd in row.ChildBands)
            {
                if (childBnd.Rows.Count > 0)
                {
                    band = childBnd;
                    break;
                }
            }
            if (band == null)
            {
                return null;
            }
            //
            // Если у первой записи группы нет дочерних групп, то вернуть её
            // 
            if (band.Rows[0].ChildBands == null)
            {
                return band.Rows[0];
            }
            //
            // Иначе получить запись из дочерней группы
            // 
            return NextRow(band.Rows[0]);
        }

        //
        // Флаг отмены поиска
        // 
        bool CancelSearch = false;
        //
        // Флаг нахождения совпадений в таблице
        // 
        bool Found = false;
        //
        // Флаг перезапуска поиска с начала таблицы
        // 
        bool SeekRestart = false;
        //
        // Максимально возможное количество итераций прохода таблицы
        // 
        int max = 0;
        //
        // Номер текущей итерации прохода таблицы
        // 
        int cur = 0;
        /// <summary>
        /// Рекурсивный поиск текста по таблице.
        /// </summary>
        /// <param name="fromRow">Начальная строка для поиска</param>
        /// <param name="fromCell">Начальная ячейка для поиска</param>
        /// <param name="depth">Допустимая глубина вложенности строк</param>
        /// <param name="up">Необходимость перехода по родительским узлам</param>
        /// <returns>Возвращает истину, если текст найден, иначе ложь</returns>
        bool R_SearchFrom(UltraGridRow fromRow, UltraGridCell fromCell, int depth, bool up = false)
        {
            //
            // Если поиск отменен, то не продолжать его
            // 
            if (CancelSearch) { return false; }
            // depth limits how far the search nests. Each call uses up one level, and the upward
            // restart near the end passes depth + 1, which gives back the level this call used.
            if (depth < 0)
            {
                return false;
            }
            //
            // Увеличение количества пройденных итераций для индикатора прогресса
            // 
            if (max > 0)
            {
                // cur counts calls, not rows, and max counts DataSet rows. The UI loop in DoSearch
                // reads both for the progress bar.
                cur++;
            }
            depth--;
            // A null start means the top: the first row is climbed to its root, and the first
            // visible sibling is taken.
            if (fromRow == null)
            {
                fromRow = _Grid.GetRow(ChildRow.First);
                if (fromRow != null)
                {
                    while (fromRow.ParentRow != null)
                    {
                        fromRow = fromRow.ParentRow;
                    }
                    fromRow = fromRow.GetSibling(SiblingRow.First);
                    while (fromRow != null && fromRow.Hidden)
                    {
                        fromRow = fromRow.GetSibling(SiblingRow.Next);
                    }
                }
            }
            // The search also stops when the dialog is gone or its text is empty.
            if (fromRow == null || _frm == null || _frm.SearchText == string.Empty)
            {
                return false;
            }

            // The rows of this sibling list are scanned from the start row onward. Each row is
            // tested before its children.
            UltraGridRow row = fromRow;
            while (row != null)
            {
                UltraGridColumn col;
                if (CancelSearch) { return false; }
                //
                // Проверка вхождения искомого текста в текущую строку таблицы
                // 
                if (MatchText(row, fromCell, out col))
                {
                    //
                    // Изменить состояние таблицы в потоке пользовательского интерфейса
                    // 
                    Utils.RunInMainThread(() =>
                    {
                        _Grid.Selected.Rows.Clear();
                        _Grid.ActiveRow = row;
                        // Exceptions from selecting the row are ignored; the row stays active
                        // either way.
                        try
                        {
                            _Grid.Selected.Rows.Add(row);
                        }
                        catch
                        { }
                        // The matching cell is activated only when clicking a cell does not select
                        // the whole row.
                        if (col != null && row.Band.Override.CellClickAction != CellClickAction.RowSelect)
                        {
                            _Grid.ActiveCell = row.Cells[col.Key];
                        }
                    }
                    );
                    return true;
                }
                if (row.ChildBands != null)
                {
                    // Child bands are searched depth-first, before the next sibling. up is false
                    // there, so the nested search does not climb above its own band.
                    foreach (UltraGridChildBand childBnd in row.ChildBands)
                    {
                        if (CancelSearch) { return false; }
                        //
                        // Выполнить поиск по подчиненным группам записей
                        // 
                        if (childBnd.Rows.Count > 0 && R_SearchFrom(childBnd.Rows[0], null, depth, false))
                        {
                            return true;
                        }
                    }
                }
                //
                // Получить следующую запись в текущей группе
                // 
                row = row.GetSibling(SiblingRow.Next);
                // Hidden rows are skipped in every sibling walk.
                while (row != null && row.Hidden)
                {
                    row = row.GetSibling(SiblingRow.Next);
                }
                // At the end of a sibling list with up set, the search climbs ancestors until one
                // has a visible next sibling and continues there. fromRow is reassigned during the
                // climb.
                if (up && row == null && fromRow != null && fromRow.HasParent())
                {
                    while (up && row == null && fromRow != null && fromRow.HasParent())
                    {
                        if (CancelSearch) { return false; }
                        //
                        // Переход на родительские записи для поиска в соседних ветках
                        // 
                        fromRow = fromRow.ParentRow;
                        row = fromRow.GetSibling(SiblingRow.Next);
                        while (row != null && row.Hidden)
                        {
                            row = row.GetSibling(SiblingRow.Next);
                        }
                    }
                    if (row != null)
                    {
                        // The continuation is a fresh call from that ancestor's sibling, with up
                        // still set, so later dead ends climb further.
                        return R_SearchFrom(row, null, depth + 1, up);
                    }
                }
                // The starting cell applies only to the first row. Every later row is matched from
                // its first column.
                fromCell = null;
            }
            return false;
        }
        /// <summary>
        /// Поиск заданного текста в таблице
        /// </summary>
        /// <param name="fromRow">Начальная строка</param>
        /// <param name="fromCell">Начальная ячейка</param>
        void DoSearch(UltraGridRow fromRow, UltraGridCell fromCell)
        {
            // Runs one search and handles its outcome. Grids with more than three bands search on
            // a background task while the UI thread pumps messages; smaller grids search
            // synchronously. On a miss from a start other than the top, the user is asked once
            // whether to restart from the top; otherwise "not found" is reported. The dialog is
            // made visible again at the end.
            try
            {
                ClearFindCell();

                CancelSearch = false;
                Found = false;
                // Only grids with more than three bands use the background task and the wait
                // window.
                if (Grid.DisplayLayout.Bands.Count > 3)
                {
                    max = 0;
                    cur = 0;
                    // The row total is known only for DataSet sources. For other sources, max
                    // stays 0 and a plain cancellable wait window is used instead of a progress
                    // bar.
                    if (Grid.DataSource is DataSet)
                    {
                        foreach (DataTable t in ((DataSet)Grid.DataSource).Tables)
                        {
                            max += t.Rows.Count;
                        }
                    }
                    try
                    {
                        //
                        // Создание задачи для осуществления поиска
                        // 
                        var task = new Task(() =>
                        {
                            try
                            {
                                if (R_SearchFrom(fromRow, fromCell, Grid.DisplayLayout.Bands.Count + 1, true))
                                {
                                    Found = true;
                                }
                            }
                            catch (Exception llex)
                            {
                                Logger.LogException("DoSearch", llex);
                            }
                        });
                        // The task body logs its own exceptions, so a failure inside R_SearchFrom
                        // ends as a miss.
                        task.Start();
                        //
                        // Ожидать завершения задачи поиска, через некоторое время показать индикатор ожидания
                        // 
                        int c = 0;
                        // The UI loop wakes every 200 ms. The wait window appears after more than
                        // 25 idle wakes, about five seconds, and after that only the progress is
                        // updated.
                        while (!task.Wait(200))
                        {
                            if (wait == null)
                            {
                                if (c > 25)
                                {
                                    // Checked again under the lock, because wait is static and
                                    // shared with other controllers.
                                    lock (locker)
                                    {
                                        if (wait == null)
                                        {
                                            if (_frm != null && _frm.Visible)
                                            {
                                                // The dialog is hidden while the wait window shows;
                                                // the finally block at the end shows it again.
                                                _frm.Visible = false;
                                            }
                                            //
                                            // Если количество записей известно, то показать индикатор прогресса,
                                            // иначе показать окно ожидания
                                            // 
                                            if (max > 0)
                                            {
                                                // The cancel callback only sets CancelSearch.
                                                // R_SearchFrom checks that flag between rows and
                                                // returns false.
                                                wait = Globals.MainWindow.ShowProgressCanceled(
                                                    "Зачекайте, виконується пошук...", max, "P3", (e, a) => CancelSearch = true);
                                            }
                                            else
                                            {
                                                wait = Globals.MainWindow.ShowWaitCanceled("Зачекайте, виконується пошук...", (e, a) => CancelSearch = true);
                                            }
                                        }
                                    }
                                }
                                c++;
                            }
                            else if (max > 0 && wait != null)
                            {
                                Globals.MainWindow.UpdateProgress(wait, max, cur);
                            }
                            // DoEvents keeps the window and the wait window's cancel button
                            // responsive while the search runs.
                            Application.DoEvents();
                        }
                    }
                    catch (AggregateException fw)
                    {
                        Logger.LogException(fw);
                        if (fw.InnerException is IOException)
                        {
                            throw fw.InnerException;
                        }
                    }
                    finally
                    {
                        // wait is cleared under the same lock used to create it, so the next
                        // search can show a fresh window.
                        lock (locker)
                        {
                            Globals.MainWindow.HideWait(wait);
                            wait = null;
                        }
                    }
                }
                else if (R_SearchFrom(fromRow, fromCell, Grid.DisplayLayout.Bands.Count + 1, true))
                {
                    Found = true;
                }
                // A hit ends any restart cycle.
                if (Found)
                {
                    SeekRestart = false;
                    return;
                }
                if (CancelSearch)
                {
                    CancelSearch = false;
                    return;
                }
                // SeekRestart marks the restarted pass, so a miss on that pass reports "not found"
                // instead of asking again.
                if (!SeekRestart && fromRow != null)
                {
                    //
                    // Если поиск был начат не с начала таблицы, то предложить начать поиск с начала,
                    // иначе сообщить, что совпадений не найдено
                    // 
                    if (MsgBox.Show(_frm, Properties.GridCtrl.SeekRestart,
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // The restart searches from the top, with null row and cell.
                        SeekRestart = true;
                        DoSearch(null, null);
                        return;
                    }
                }
                else
                {
                    MsgBox.Show(_frm, Properties.GridCtrl.NotFiound, Globals.PrgName, MessageBoxButtons.OK);
                }
                SeekRestart = false;
            }
            finally
            {
                // Restores the dialog hidden while the wait window was shown, unless it was
                // disposed meanwhile.
                if (_frm != null && !_frm.IsDisposed && !_frm.Visible)
                {
                    _frm.Visible = true;
                }
            }
        }

        /// <summary>
        /// Static, so one wait window and one lock are shared by all controllers.
        /// </summary>
        static object wait = null;
        static object locker = new object();

        /// <summary>
        /// Tests one row. A row without cells matches on its Description. Otherwise each visible
        /// column with a larger Index than oCell's is tested by substring, ignoring case unless
        /// MachCase is set. On a hit the cell is highlighted, its old colors are saved for
        /// ClearFindCell, and the column is returned.
        /// </summary>
        bool MatchText(UltraGridRow oRow, UltraGridCell oCell, out UltraGridColumn resCol)
        {
            BandsCollection lstBands = GetBands();
            resCol = null;
            if (lstBands == null) { return false; }
            
            if (oRow == null || oRow.Hidden)
            {
                return false;
            }
            // When case is ignored, both the search text and the cell text are uppercased before
            // comparing.
            string sFind = _frm.MachCase ? _frm.SearchText : _frm.SearchText.ToUpper();
            // Without a Cells collection, the row's Description text is searched instead.
            if (oRow.Cells == null)
            {
                //
                // Проверка, содержится ли текст в описании строки
                // 
                string s = oRow.Description;
                s = _frm.MachCase ? s : s.ToUpper();
                if (s.IndexOf(sFind, 0) >= 0)
                {
                    return true;
                }
                return false;
            }
            // oRow.Band is used when present; band 0 is the fallback.
            UltraGridBand gridBand = oRow.Band ?? lstBands[0];
            foreach (UltraGridColumn col in gridBand.Columns)
            {
                //
                // Искать только в видимых колонках
                // 
                if (!col.Hidden)
                {
                    //
                    // Пропускать колонки левее начальной ячейки
                    // 
                    if (oCell == null || col.Index > oCell.Column.Index)
                    {
                        // Cells with a null value are skipped. Other values are compared through
                        // ToString.
                        if (oRow.Cells[col.Key].Value != null)
                        {
                            string s = oRow.Cells[col.Key].Value.ToString();
                            s = _frm.MachCase ? s : s.ToUpper();
                            if (s.IndexOf(sFind, 0) >= 0)
                            {
                                // findCell is set before the UI-thread block that reads it. A
                                // later miss resets it to null.
                                findCell = oRow.Cells[col.Key];
                                //
                                // Устанавливаем стиль ячейки
                                // 
                                Color back = Globals.InteropMode == PrgInteropMode.MachineToMachine ?
                                    Color.FromArgb(51, 153, 255) : Color.Yellow;
                                // The search may run on a worker thread; the grid is changed in the UI thread.
                                Utils.RunInMainThread(() =>
                                {
                                    findCellBackColor = findCell.Appearance.BackColor;
                                    findCellForeColor = findCell.Appearance.ForeColor;
                                    findCell.Appearance.BackColor = back;
                                    findCell.Appearance.ForeColor = Color.Black;
                                    findCellABackColor = findCell.ActiveAppearance.BackColor;
                                    findCellAForeColor = findCell.ActiveAppearance.ForeColor;
                                    findCell.ActiveAppearance.BackColor = back;
                                    findCell.ActiveAppearance.ForeColor = Color.Black;
                                    findCellSBackColor = findCell.SelectedAppearance.BackColor;
                                    findCellSForeColor = findCell.SelectedAppearance.ForeColor;
                                    findCell.SelectedAppearance.BackColor = back;
                                    findCell.SelectedAppearance.ForeColor = Color.Black;
                                });
                                // The column is returned so the caller can activate the matching
                                // cell.
                                resCol = col;
                                return true;
                            }
                        }
                    }
                }
            }
            // After a miss no cell stays marked, so ClearFindCell has nothing to restore.
            findCell = null;
            return false;
        }
        //
        // Регулярное выражение для проверки, состоит ли текст только из латиницы и цифр
        // 
        static Regex re = new Regex("^[a-zA-Z0-9__]+$");

        /// <summary>
        /// The cell highlighted by the last match, and its original back and fore colors for the
        /// normal, active and selected appearances.
        /// </summary>
        UltraGridCell findCell;
        Color findCellBackColor;
        Color findCellForeColor;
        Color findCellABackColor;
        Color findCellAForeColor;
        Color findCellSBackColor;
        Color findCellSForeColor;

        /// <summary>
        /// Orders columns for display and storage. Columns without a group come first, then grouped
        /// columns by group header position, then by column header position.
        /// </summary>
        private class Cols : IComparable
        {
            public UltraGridColumn Col;

            public Cols(UltraGridColumn c)
            {
                Col = c;
            }

            /// <summary>
            /// A null or foreign argument returns -1, so this column sorts before it.
            /// </summary>
            public int CompareTo(object obj)
            {
                Cols c = obj as Cols;
                int ret = 0;
                if (c == null)
                {
                    return -1;
                }
                // This column has a group and the other has none, so this one sorts after it.
                if (Col.Group != null && c.Col.Group == null)
                {
                    return 1;
                }
                if (Col.Group == null && c.Col.Group != null)
                {
                    return -1;
                }
                if (Col.Group != null && c.Col.Group != null)
                {
                    ret = Col.Group.Header.VisiblePosition.CompareTo(c.Col.Group.Header.VisiblePosition);
                }
                if (ret == 0)
                {
                    ret = Col.Header.VisiblePosition.CompareTo(c.Col.Header.VisiblePosition);
                }
                return ret;
            }
        }

        /// <summary>
        /// Type-to-find. Typed characters build an uppercase prefix, and the first row in the
        /// active row's collection whose value in the active column starts with it becomes active.
        /// Within 1000 ms keys extend the prefix. Backspace removes the last character. Cells in
        /// edit mode and filter-row cells are ignored.
        /// </summary>
        private void Grid_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (_Grid.ActiveCell != null && !_Grid.ActiveCell.IsInEditMode && !_Grid.ActiveCell.IsFilterRowCell)
            {
                // A different cell starts a new prefix; _StartRow keeps its earlier value.
                if (this._currentCell == null || this._currentCell != _Grid.ActiveCell)
                {
                    this._currentCell = _Grid.ActiveCell;
                    this._filterString = string.Empty;
                }
                else
                {
                    // After a pause the old prefix is kept for comparison, and the scan is set to
                    // start below the current row.
                    if (DateTime.Now > _LastSearchTime.AddMilliseconds(1000.0))
                    {
                        _OldFindString = _filterString;
                        this._filterString = string.Empty;
                        _StartRow = _Grid.ActiveCell.Row.Index + 1;
                    }
                }

                // The start row is compared with the top-level row count, and wraps to 0 when it
                // reaches it.
                if (_StartRow == _Grid.Rows.Count)
                {
                    _StartRow = 0;
                }
                _LastSearchTime = DateTime.Now;

                // Letters, digits, separators and punctuation extend the prefix; char 8 is
                // Backspace.
                if (char.IsLetterOrDigit(e.KeyChar) || char.IsSeparator(e.KeyChar) || char.IsPunctuation(e.KeyChar))
                {
                    this._filterString += e.KeyChar.ToString().ToUpper();
                }
                else if (e.KeyChar == (char)8)
                {
                    if (!string.IsNullOrEmpty(_filterString))
                    {
                        this._filterString = this._filterString.Remove(this._filterString.Length - 1);
                    }
                }
                // If the new prefix does not extend the one before the pause, the scan starts at
                // the top. Example: typing A, pausing, then A again moves to the next row starting
                // with A, while typing B after a pause searches from row 0.
                if (!_filterString.StartsWith(_OldFindString))
                {
                    _StartRow = 0;
                }
                // An empty prefix, for example after Backspace on one character, moves nothing.
                if (string.IsNullOrEmpty(this._filterString))
                {
                    return;
                }
                UltraGridRow row;
                // The scan covers the active row's sibling collection, so within a child band it
                // stays inside that band.
                int iRowsCount = _Grid.ActiveCell.Row.ParentCollection.Count;
                for (int i = _StartRow; i < iRowsCount; i++)
                {
                    row = _Grid.ActiveCell.Row.ParentCollection[i];
                    if (row.Cells != null && row.Cells.Count > _Grid.ActiveCell.Column.Index)
                    {
                        if (row.Cells[_Grid.ActiveCell.Column.Index].Value != null)
                        {
                            if (row.Cells[_Grid.ActiveCell.Column.Index].Value.ToString().ToUpper().StartsWith(
                                this._filterString))
                            {
                                this._Grid.Selected.Cells.Clear();
                                this._Grid.ActiveCell = row.Cells[_Grid.ActiveCell.Column.Index];
                                _currentCell = _Grid.ActiveCell;
                                break;
                            }
                        }
                    }
                    // When the scan from _StartRow reaches the end without a match, it restarts at
                    // row 0 and stops before _StartRow. A scan that began at row 0 clears the
                    // prefix instead.
                    if (i == iRowsCount - 1)
                    {
                        if (_StartRow > 0)
                        {
                            i = -1;
                            iRowsCount = _StartRow;
                            _StartRow = 0;
                        }
                        else
                        {
                            this._filterString = string.Empty;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Index in the active row's collection where the next type-to-find scan begins.
        /// </summary>
        int _StartRow;

        /// <summary>
        /// Returns null instead of throwing when the grid or layout is missing or can't be read.
        /// Callers that test for null stop early.
        /// </summary>
        private BandsCollection GetBands()
        {
            BandsCollection bc = null;
            try
            {
                if (_Grid != null && _Grid.DisplayLayout != null)
                {
                    bc = _Grid.DisplayLayout.Bands;
                }
            }
            catch { }
            return bc;
        }

        /// <summary>
        /// Detaches every grid handler that the constructors or SetFilerRowEnabled may have added,
        /// drops the grid reference and disposes the date filter provider.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Mirrors the constructors: only grids that are not InputGrid got the KeyPress
                // handler.
                if (_Grid != null && !(_Grid is InputGrid))
                {
                    _Grid.KeyPress -= Grid_KeyPress;
                }

                if (_Grid != null)
                {
                    _Grid.KeyDown -= _Grid_KeyDown;
                }

                if (_Grid != null)
                {
                    _Grid.FilterRow -= Grid_FilterRow;
                    _Grid.BeforeRowFilterChanged -= Grid_BeforeRowFilterChanged;
                    _Grid.FilterCellValueChanged -= _Grid_FilterCellValueChanged;
                }
                _Grid = null;
                if (ultraGridFilterDateUIProvider != null)
                {
                    ultraGridFilterDateUIProvider.Dispose();
                    ultraGridFilterDateUIProvider = null;
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Для System.Data.DataSet, System.Data.DataTable
        /// <summary>
        /// Returns fully selected rows, else the distinct rows of selected cells in selection
        /// order, else the active row, else an empty array. With getChildren, each row is followed
        /// by the rows of its first child band. Example: cells in rows 2, 2 and 4 give [row 2, row
        /// 4].
        /// </summary>
        public static object[] GetSelectedRows(UltraGrid grid, bool getChildren = false)
        {
            object[] a = null;
            //1st - Если выделены строки (полностью) берем только их
            if (grid.Selected.Rows.Count > 0)
            {
                // The All array of selected rows is taken as it is.
                a = grid.Selected.Rows.All;
            }
            //2nd - Если выделены ячейки (1 или более в строке) берем строки их содержащие
            if (a == null || a.Length == 0)
            {
                // Rows are compared by reference, so a row with several selected cells appears
                // once.
                if (grid.Selected.Cells.Count > 0)
                {
                    List<object> l = new List<object>();
                    foreach (UltraGridCell cell in grid.Selected.Cells)
                    {
                        bool found = false;
                        foreach (object g in l)
                        {
                            if (g == cell.Row)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            l.Add(cell.Row);
                        }
                    }
                    a = l.ToArray();
                }
            }
            //3-e - Рассматриваются только записи активной строки
            if (a == null || a.Length == 0)
            {
                if (grid.ActiveRow != null)
                {
                    a = new object[] { grid.ActiveRow };
                }
            }
            // The result is never null, so callers can iterate it without a check.
            if (a == null)
            {
                a = new object[0];
            }
            // Only the first child band of each row is added, and only one level deep.
            if (getChildren)
            {
                List<object> l = new List<object>();
                foreach (object o in a)
                {
                    l.Add(o);
                    UltraGridRow row = (UltraGridRow)o;
                    if (row.HasChild())
                    {
                        foreach (UltraGridRow r in row.ChildBands[0].Rows)
                        {
                            l.Add(r);
                        }
                    }
                }
                a = l.ToArray();
            }
            return a;
        }

        /// <summary>
        /// Clears row, cell and column selection, selects and activates the row, and scrolls only
        /// when it is not already among the visible rows.
        /// </summary>
        public static void SetSelectedRow(UltraGrid grid, UltraGridRow row)
        {
            grid.Selected.Rows.Clear();
            grid.Selected.Cells.Clear();
            grid.Selected.Columns.Clear();
            row.Selected = true;
            row.Activate();
            if (!grid.ActiveRowScrollRegion.VisibleRows.Contains(row))
                grid.ActiveRowScrollRegion.ScrollRowIntoView(row);

        }

        /// <summary>
        /// Collects the rows currently drawn on screen by walking the UI element tree: layout, data
        /// area, first row/column region intersection, then its row elements. The result is empty
        /// if any level is missing, for example before the grid is first painted.
        /// </summary>
        public static List<UltraGridRow> GetVisibleRowsFromSceen(Infragistics.Win.UltraWinGrid.UltraGrid ug)
        {
            var visibleRows = new List<UltraGridRow>();
            UIElement e = ug.DisplayLayout.UIElement;
            if (e != null)
            {
                // GetDescendant returns the first match, so only the first scroll region
                // intersection is read.
                e = e.GetDescendant(typeof(DataAreaUIElement));
                if (e != null)
                {
                    e = e.GetDescendant(typeof(RowColRegionIntersectionUIElement));
                    if (e != null)
                    {
                        foreach (UIElement c in e.ChildElements)
                        {
                            if (c is RowUIElement)
                            {
                                UltraGridRow row = c.GetContext() as UltraGridRow;
                                if (row != null)
                                {
                                    visibleRows.Add(row);
                                }
                            }
                        }
                    }
                }
            }
            return visibleRows;
        }

        /// <summary>
        /// Counts only fully selected rows, so a grid with selected cells but no selected rows
        /// counts as empty.
        /// </summary>
        public static bool IsEmpty(UltraGrid grid)
        {
            //Только Rows, Cells исключить нельзя в силу того что если нет выделенных строк то
            //сработает механизм выделения строки в фокусе из ActiveRow что является нежелательным поведением.
            object[] rows = grid.Selected.Rows.All;
            return rows == null || rows.Length == 0;
        }
        #endregion

        #region Задача по обращению с фильтрами, (Сохранение между сессиями)
        /// <summary>
        /// Serializes filter conditions into an XML string: a bands root, one band element per band
        /// key, and one col-filter element per condition with a non-null compare value. Each
        /// element holds the column key, the filter's logical operator and the condition as Base64
        /// BinaryFormatter bytes. Returns an empty string when no condition qualifies;
        /// SetFilterAccordingToConfig reads the format back.
        /// </summary>
        public string GetXMLFilterConfig()
        {
            XmlDocument xmlDocumentFilter = new XmlDocument();
            XmlElement xmlel = null;
            // Bands with an empty key can't be told apart when reading, so only the first such
            // band is written.
            bool hasEmptyKey = false;
            //создать корневой элемент bands
            XmlElement xmlel_bands = xmlDocumentFilter.CreateElement(GW_BANDS);
            xmlDocumentFilter.AppendChild(xmlel_bands);
            bool anyElement = false;
            XmlNode workPlace = xmlDocumentFilter.DocumentElement;
            if (Grid.DisplayLayout != null && Grid.DisplayLayout.Bands != null && Grid.DisplayLayout.Bands.Count > 0)
            {
                foreach (UltraGridBand band in Grid.DisplayLayout.Bands)
                {
                    if (string.IsNullOrEmpty(band.Key))
                    {
                        if (hasEmptyKey)
                        {
                            continue;
                        }
                        hasEmptyKey = true;
                    }
                    XmlElement bandNode = xmlDocumentFilter.CreateElement(GW_BAND);
                    workPlace.AppendChild(bandNode);
                    bandNode.SetAttribute("band-key", band.Key);
                    foreach (ColumnFilter colFilter in band.ColumnFilters)
                    {
                        for (int i = 0; i < colFilter.FilterConditions.Count; i++)
                        {
                            FilterCondition condition = colFilter.FilterConditions[i];
                            // Conditions with a null compare value are skipped, as if unset.
                            if (condition.CompareValue != null)
                            {
                                xmlel = xmlDocumentFilter.CreateElement(GW_COLFILTER);
                                bandNode.AppendChild(xmlel);
                                xmlel.SetAttribute("col-key", condition.Column.Key);
                                xmlel.SetAttribute("multiple-cond-op",
                                                   colFilter.LogicalOperator.ToString());
                                // A string compare value on a double column is parsed with '.'
                                // replaced by ',' under the current culture. The parsed double
                                // replaces the value on the live condition too. Example: "3.5" is
                                // parsed as "3,5".
                                if (condition.Column.DataType == typeof(double) &&
                                    condition.CompareValue.GetType() == typeof(string))
                                {
                                    double d;
                                    if (double.TryParse(condition.CompareValue.ToString().Replace(".", ","),
                                        out d))
                                    {
                                        condition.CompareValue = d;
                                    }
                                }
                                // If serialization fails, the element is still written without
                                // filter-cond-serialized; the reader then clears the column filter
                                // and adds nothing for it.
                                byte[] buffer = null;
                                using (MemoryStream ms = new MemoryStream())
                                {
                                    IFormatter formatter = new BinaryFormatter();
                                    try
                                    {
                                        formatter.Serialize(ms, condition);
                                        ms.Flush();
                                        buffer = ms.ToArray();
                                    }
                                    catch
                                    {
                                        // Исключение сигнализирует о бесполезности сохранения текущего фильтра
                                    }
                                }
                                if (buffer != null)
                                {
                                    xmlel.SetAttribute("filter-cond-serialized", Convert.ToBase64String(buffer));
                                }
                                // Appending a node that is already a child only moves it to the
                                // end, so each condition yields a single element.
                                bandNode.AppendChild(xmlel);
                                anyElement = true;
                            }
                        }
                    }
                }
            }
            // anyElement is set only by conditions, so bands without conditions alone give an
            // empty result.
            if (!anyElement)
            {
                return string.Empty;
            }
            using (StringWriter sw = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(sw))
                {
                    xmlDocumentFilter.WriteTo(writer);
                    writer.Flush();
                    return sw.GetStringBuilder().ToString();
                }
            }
        }

        /// <summary>
        /// Restores filters written by GetXMLFilterConfig. Bands are matched by key. When a column
        /// key starts a run of elements, that column's filter is cleared and its logical operator
        /// set, with And when it is missing; each deserialized condition is then added. Unknown
        /// bands are skipped, and conditions that fail to decode are dropped silently.
        /// </summary>
        public void SetFilterAccordingToConfig(string xmlConf, bool actualiseStatusString = false)
        {
            if (string.IsNullOrEmpty(xmlConf))
            {
                return;
            }
            // Calling the change handler with null args resets the author-filter counters. When
            // child-band clearing is on, it also clears child filters and schedules the copy from
            // band 0, as a user filter change would.
            this.Grid_BeforeRowFilterChanged(null, null);
            XmlDocument xmlDocumentFilter = new XmlDocument();
            XmlAttribute v = null;
            XmlUtils.LoadXml(xmlDocumentFilter, xmlConf);
            if (Grid.DisplayLayout.Bands != null && Grid.DisplayLayout.Bands.Count > 0)
            {
                XmlNode n = xmlDocumentFilter.SelectSingleNode("//bands");
                if (n != null)
                {
                    foreach (XmlNode bandNode in n.ChildNodes)
                    {
                        // Nodes without attributes, such as whitespace or text nodes, have a null
                        // Attributes collection and are skipped.
                        v = bandNode.Attributes == null ? null : bandNode.Attributes["band-key"];
                        if (v != null)
                        {
                            UltraGridBand band = null;
                            foreach (UltraGridBand b in this.Grid.DisplayLayout.Bands)
                            {
                                // Band keys are compared as strings, ordinal and case-sensitive.
                                if (b.Key == v.Value.ToString())
                                {
                                    band = b;
                                    break;
                                }
                            }
                            if (band != null)
                            {
                                UltraGridBand currentBand = band;
                                ColumnFilter currentColFilter = null;
                                UltraGridColumn currentColumn = null;

                                foreach (XmlNode node in bandNode.ChildNodes)
                                {
                                    v = node.Attributes["col-key"];
                                    // Consecutive elements with the same key add to one filter.
                                    // The lookup runs only when the key changes.
                                    if (currentColumn == null || v.Value != currentColumn.Key)
                                    {
                                        foreach (UltraGridColumn col in currentBand.Columns)
                                        {
                                            if (col.Key == v.Value)
                                            {
                                                currentColumn = col;
                                                currentColFilter = currentBand.ColumnFilters[currentColumn];
                                                currentColFilter.ClearFilterConditions();
                                                XmlAttribute v2 = node.Attributes["multiple-cond-op"];
                                                if (v2 != null)
                                                {
                                                    currentColFilter.LogicalOperator =
                                                        (FilterLogicalOperator)
                                                        System.Enum.Parse(typeof(FilterLogicalOperator),
                                                                          v2.Value);
                                                }
                                                else
                                                {
                                                    currentColFilter.LogicalOperator = FilterLogicalOperator.And;
                                                }
                                                break;
                                            }
                                        }
                                    }
                                    // Conditions are appended in file order, and LogicalOperator
                                    // combines them.
                                    if (currentColumn != null)
                                    {
                                        try
                                        {
                                            XmlAttribute attribute = node.Attributes["filter-cond-serialized"];
                                            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
                                            {
                                                using (MemoryStream ms =
                                                    new MemoryStream(Convert.FromBase64String(attribute.Value)))
                                                {
                                                    FilterCondition cond = (FilterCondition)(
                                                        new BinaryFormatter()).Deserialize(ms);
                                                    // Status text stored in an older wording is mapped
                                                    // to the current wording before the condition is
                                                    // added.
                                                    if (actualiseStatusString)
                                                    {
                                                        //Адаптация фильтра для новых названий статусов
                                                        cond.CompareValue =
                                                            ActualiseStatusString(cond.CompareValue.ToString());
                                                    }

                                                    currentColFilter.FilterConditions.Add(cond);
                                                }
                                            }
                                        }
                                        catch
                                        {
                                            //Игнорируем, если не удалось восстановить
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the column-settings dialog modally. Config mode rebuilds the table first; current
        /// positions are saved so RollBackBands can undo. After the dialog closes, its hide-empty
        /// choice is stored and locks HideEmptyColumns against later assignments, whichever button
        /// closed it.
        /// </summary>
        public DialogResult Show()
        {
            if (_Cfg != null)
            {
                CreateDTController();
            }
            // The saved positions are what RollBackBands restores after the dialog has moved
            // columns.
            SaveReservedColVisiblePositions();
            FormGridController frmGridCtrl = new FormGridController(this);
            frmGridCtrl.AllowHideEmpty = AllowHideEmptyColumns;
            frmGridCtrl.HideEmptyColumns = _HideEmptyColumns;
            DialogResult dlgResult = frmGridCtrl.ShowDialog();
            // Set whether or not the dialog was confirmed.
            _HideEmptyColumnsIsSet = true;
            _HideEmptyColumns = frmGridCtrl.HideEmptyColumns;
            return dlgResult;
        }

        /// <summary>
        /// Column header positions at the time Show opened the dialog, keyed by band key and then
        /// column key.
        /// </summary>
        Dictionary<string, Dictionary<string, int>> _reservedVisibleBands;
        /// <summary>
        /// Dictionary.Add throws if two bands share a key or a band repeats a column key.
        /// </summary>
        void SaveReservedColVisiblePositions()
        {
            _reservedVisibleBands = new Dictionary<string, Dictionary<string, int>>();
            BandsCollection lstBands = GetBands();
            foreach (UltraGridBand band in lstBands)
            {
                Dictionary<string, int> reservedVisibleColumns = new Dictionary<string, int>();
                foreach (UltraGridColumn col in band.Columns)
                {
                    reservedVisibleColumns.Add(col.Key, col.Header.VisiblePosition);
                }
                _reservedVisibleBands.Add(band.Key, reservedVisibleColumns);
            }
        }

        /// <summary>
        /// Maps an old status text to its current wording when the whole string matches a key
        /// exactly. Unmatched text comes back unchanged, and one listed status maps to an empty
        /// string.
        /// </summary>
        public string ActualiseStatusString(string originalValue)
        {
            Dictionary<string, string> needToRenovate = new Dictionary<string, string>(){
            { "Готовий до відправки",  "Підписаний, очікує відправки" },
            { "Відправлено контрагенту",  "Відправлений контрагенту" },
            { "Доставлено контрагенту",  "Доставлений контрагенту" },
            { "Затверджено контрагентом",  "Затверджений контрагентом" },
            { "Відхилено контрагентом",  "Відхилений контрагентом" },
            { "Відкликаний контрагентом",  "Відкликаний контрагентом" },
            { "Заявлено до анулювання",  "Заявлений до анулювання" },
            { "Анульовано",  "Анульований" },
            { "Відправлено на перший підпис контрагенту",  "Відправлений на перший підпис контрагенту" },
            { "Підписаний контрагентом",  "Підписаний контрагентом" },
            { "Відхилено",  "Відхилений" },
            { "Затверджено",  "Затверджений" },
            { "Отримано на перший підпис",  "Отриманий на перший підпис" },
            { "Отримано",  "Отриманий" },
            { "Очікує відправки",  "Підписаний, очікує відправки" },
            { "Очікує опрацювання", "" },
            { "Очікує опрацювання контрагентом", "Доставлений контрагенту" },
            { "Всі дії виконано", "Затверджений" } };
            // Because Equals has already matched the whole string, Replace here returns the mapped
            // value.
            string result = originalValue;
            foreach (KeyValuePair<string, string> pair in needToRenovate)
            {
                if (result.Equals(pair.Key))
                {
                    result = result.Replace(pair.Key, pair.Value);
                    return result;
                }
            }
            return originalValue;
        }

        /// <summary>
        /// Puts back the column positions saved by Show, applies the settings table to the grid or
        /// config, and saves the view. Every band and column must already have existed when Show
        /// ran, or the dictionary lookups throw.
        /// </summary>
        public void RollBackBands()
        {
            BandsCollection lstBands = GetBands();
            foreach (UltraGridBand band in lstBands)
            {
                foreach (UltraGridColumn col in band.Columns)
                {
                    Dictionary<string, int> visibleColumns = _reservedVisibleBands[band.Key];
                    col.Header.VisiblePosition = visibleColumns[col.Key];
                }
            }
            // SaveDTController in config mode writes the .cmn.cfg too; SaveView then writes again
            // from the grid.
            SaveDTController();
            SaveView();
        }
        #endregion

        #region Состояние колонок

        /// <summary>
        /// Collects the keys of columns visible at construction, across all bands in Cols order.
        /// Columns hidden at that moment never appear in the grid-mode settings dialog.
        /// </summary>
        private void FirstColumnList()
        {
            _ColumnList = new List<string>();
            BandsCollection lstBands = GetBands();
            if (lstBands != null)
            {
                foreach (UltraGridBand band in lstBands)
                {
                    List<Cols> lstCols = new List<Cols>();
                    foreach (UltraGridColumn col in band.Columns)
                    {
                        lstCols.Add(new Cols(col));
                    }
                    lstCols.Sort();
                    foreach (Cols col in lstCols)
                    {
                        // Only visibility at construction counts; later changes to Hidden don't
                        // change the list.
                        if (!col.Col.Hidden)
                        {
                            _ColumnList.Add(col.Col.Key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the empty table. BandKey and Key are read-only, while Pos, Visible and Caption
        /// can be edited by the dialog.
        /// </summary>
        private void CreateDTControllerTable()
        {
            _DtController = new DataTable("TabController");
            //Создается элемент колонки и добавляется в таблицу
            DataColumn column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "BandKey";
            column.ReadOnly = true;
            _DtController.Columns.Add(column);
            // Create second column.
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "Key";
            column.ReadOnly = true;
            _DtController.Columns.Add(column);
            // Create third column.
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.Int32");
            column.ColumnName = "Pos";
            _DtController.Columns.Add(column);
            // Create fourth column.
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.Boolean");
            // The column is named by GW_HIDDEN, which is "Visible", and it holds true for shown
            // columns, the inverse of Hidden.
            column.ColumnName = GW_HIDDEN;
            column.ReadOnly = false;
            _DtController.Columns.Add(column);
            // Create fifth column.
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = GW_CAPTION;
            column.ReadOnly = false;
            _DtController.Columns.Add(column);
        }

        /// <summary>
        /// Rebuilds the table. Config mode takes visual and permanently excluded fields in
        /// VisualColumn order, skips permanently disabled ones and HiddenColumns, and numbers Pos
        /// within each group. Grid mode takes listed columns per band in Cols order, with header
        /// positions and group-prefixed captions. createDefault marks every config-mode row
        /// visible.
        /// </summary>
        public void CreateDTController(bool createDefault = false)
        {
            CreateDTControllerTable();
            if (_Cfg != null)
            {
                List<VisualColumn> visColumns = new List<VisualColumn>();
                foreach (FieldDescription rfi in _Cfg.Fields)
                {
                    // Permanently excluded fields are included here only so the check below can
                    // drop them explicitly.
                    if (rfi.Visual || _PermanentlyExcludedFields.ContainsKey(rfi.Name))
                    {
                        visColumns.Add(new VisualColumn(rfi, rfi.VGroup == null ? -1 : _Cfg.Groups.IndexOf(rfi.VGroup)));
                    }
                }
                visColumns.Sort();

                int count = 0;
                VisualColumn prevCol = null;
                foreach (VisualColumn vc in visColumns)
                {
                    FieldDescription rfi = vc.Fld;
                    // The delegate is asked again on every rebuild, so a changed permission takes
                    // effect without reloading.
                    if (_CheckColPropsHandler != null)
                    {
                        //Не все доступны пользователю
                        bool disabledByDefault, disabledPermanently;
                        _CheckColPropsHandler(vc.Fld.Name, out disabledByDefault, out disabledPermanently);
                        if (disabledPermanently)
                        {
                            continue;
                        }
                    }
                    // HiddenColumns also drops a field from the dialog in config mode.
                    if (HiddenColumns != null && HiddenColumns.Contains(vc.Fld.Name))
                    {
                        continue;
                    }
                    // Pos restarts at 0 whenever the group changes. Example: fields A and B in
                    // group 0 and C in group 1 get Pos 0, 1, 0.
                    if (prevCol != null && prevCol.GrpKey != vc.GrpKey)
                    {
                        count = 0;
                    }
                    DataRow dr = _DtController.NewRow();
                    // In config mode BandKey is band 0's Key, text, while grid mode stores the
                    // band index.
                    dr["BandKey"] = _Grid.DisplayLayout.Bands[0].Key;
                    dr[GW_CAPTION] = rfi.Caption;
                    if (rfi.VGroup != null)
                    {
                        // Group and GrpKey are added when the first grouped field appears. Rows
                        // before it hold DBNull there, and configs without groups keep only the
                        // five base columns.
                        if (!_DtController.Columns.Contains("Group"))
                        {
                            var dataColumn = new DataColumn("Group", typeof(string));
                            dataColumn.ReadOnly = true;
                            _DtController.Columns.Add(dataColumn);
                            dataColumn = new DataColumn("GrpKey", typeof(int));
                            dataColumn.ReadOnly = true;
                            _DtController.Columns.Add(dataColumn);
                        }
                        dr["Group"] = rfi.VGroup.Caption;
                        dr["GrpKey"] = _Cfg.Groups.IndexOf(rfi.VGroup);
                    }
                    dr["Key"] = rfi.Name;
                    dr["Pos"] = count++;
                    // Visible is the inverse of Excluded, or true for every row when createDefault
                    // is set.
                    dr[GW_HIDDEN] = createDefault ? true : !rfi.Excluded;
                    _DtController.Rows.Add(dr);

                    prevCol = vc;
                }
            }
            else
            {
                // Bands are numbered in collection order, and that number becomes BandKey.
                int index = 0;
                foreach (UltraGridBand band in GetBands())
                {
                    List<Cols> lstCols = new List<Cols>();
                    foreach (UltraGridColumn col in band.Columns)
                    {
                        lstCols.Add(new Cols(col));
                    }
                    lstCols.Sort();
                    foreach (Cols col in lstCols)
                    {
                        // Only keys in _ColumnList are offered, which by default are the columns
                        // visible at construction.
                        if (_ColumnList.IndexOf(col.Col.Key) != -1)
                        {
                            if (HiddenColumns == null || !HiddenColumns.Contains(col.Col.Key))
                            {
                                string groupCap;
                                DataRow dr = _DtController.NewRow();
                                // BandKey holds the band index here; SaveDTController and
                                // DTControllerUpRow turn it back into a number with
                                // Convert.ToInt32.
                                dr["BandKey"] = index;
                                dr["Key"] = col.Col.Key;
                                dr["Pos"] = col.Col.Header.VisiblePosition;
                                dr[GW_HIDDEN] = !col.Col.Hidden;
                                //Caption
                                if (col.Col.Group != null && !string.IsNullOrEmpty(col.Col.Group.Header.Caption))
                                {
                                    groupCap = col.Col.Group.Header.Caption + " - ";
                                }
                                else
                                {
                                    groupCap = string.Empty;
                                }
                                // Example: column Sum in group Totals gets the caption "Totals -
                                // Sum"; a column without a group, or whose group has no caption,
                                // gets its own caption only.
                                groupCap += band.Columns[col.Col.Key].Header.Caption;
                                dr[GW_CAPTION] = groupCap;
                                _DtController.Rows.Add(dr);
                            }
                        }
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// Returns the Visible value of the first row with the key. Keys not in the table, such as
        /// excluded or permanently disabled columns, give false.
        /// </summary>
        public bool CheckDTControllerVisState(string colName)
        {
            foreach (DataRow row in _DtController.Rows)
            {
                if (row["Key"].ToString() == colName)
                {
                    return Convert.ToBoolean(row[GW_HIDDEN]);
                }
            }
            return false;
        }

        /// <summary>
        /// Hides visible columns whose caption consists only of Latin letters, digits and
        /// underscores. A caption equal to CloudKey, in any case, is kept.
        /// </summary>
        public static void HideSystemColCaptions(UltraGridBand band)
        {
            foreach (UltraGridColumn col in band.Columns)
            {
                if (!col.Hidden)
                {
                    // Captions with any other character, spaces included, stay visible.
                    if (string.Compare(@"CloudKey", col.Header.Caption, true) != 0
                        && re.IsMatch(col.Header.Caption))
                    {
                        col.Hidden = true;
                    }
                }
            }
        }

        /// <summary>
        /// Removes rows with such captions from the settings table instead of hiding grid columns,
        /// and gives the UMARK row a resource caption.
        /// </summary>
        public void HideLatinCaptions()
        {
            // The loop runs backwards, so removing a row does not shift the rows still to be
            // visited.
            for (int i = _DtController.Rows.Count - 1; i >= 0; i--)
            {
                string caption = _DtController.Rows[i][GW_CAPTION].ToString();
                if (string.Compare("CloudKey", caption, true) != 0 && re.IsMatch(caption))
                {                    
                    // Rows added since the last AcceptChanges are removed outright by Delete
                    // rather than only marked.
                    if (_DtController.Rows[i].RowState != DataRowState.Deleted)
                    {
                        _DtController.Rows[i].Delete();
                    }
                }
                else if (_DtController.Rows[i]["Key"].ToString() == "UMARK")  //Для записи о маркере документа
                {
                    // UMARK's caption is replaced in the table only, not in the grid.
                    _DtController.Rows[i][GW_CAPTION] = ZvitClientInterface.Properties.Resource.CptDocMarker;
                }
            }
        }

        /// <summary>
        /// Hides every column in every band whose caption equals its key. Columns with a custom
        /// caption are left as they are.
        /// </summary>
        public void HideColumnUnsetCaptions()
        {
            foreach (UltraGridBand band in _Grid.DisplayLayout.Bands)
            {
                foreach (UltraGridColumn col in band.Columns)
                {
                    if (col.Header.Caption == col.Key)
                    {
                        col.Hidden = true;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the table. Config mode writes Pos and the inverted Visible flag into each
        /// FieldDescription and then the .cmn.cfg. Grid mode applies only visibility, since
        /// DTControllerUpRow and DTControllerDownRow already moved positions. A group header is
        /// hidden when all its columns are hidden and shown when any column is shown.
        /// </summary>
        public void SaveDTController()
        {
            if (_Cfg != null)
            {
                foreach (DataRow row in _DtController.Rows)
                {
                    string key = row["Key"].ToString();
                    // hidden is the inverse of the dialog's Visible checkbox.
                    bool hidden = !Convert.ToBoolean(row[GW_HIDDEN]);
                    FieldDescription fd = _Cfg.Fields[key];
                    if (fd != null)
                    {
                        fd.VisiblePosition = Convert.ToInt32(row["Pos"]);
                        fd.Excluded = hidden;
                    }
                }
                SaveCommonCfgParams();
                return;
            }
            // Grid-mode rows must have numeric BandKey values and keys present in that band.
            BandsCollection lstBands = GetBands();
            if (lstBands == null) { return; }
            foreach (DataRow row in _DtController.Rows)
            {
                UltraGridColumn col = lstBands[Convert.ToInt32(row["BandKey"])].Columns[row["Key"].ToString()];
                col.Hidden = !Convert.ToBoolean(row[GW_HIDDEN]);
                // Showing any column of a group shows the group header again.
                if (col.Group != null)
                {
                    if (col.Hidden)
                    {
                        //Если все колонки группы скрыты, скрыть и заголовок группы
                        bool notVisible = true;
                        foreach (UltraGridColumn groupCol in col.Group.Columns)
                        {
                            if (!groupCol.Hidden)
                            {
                                notVisible = false;
                                break;
                            }
                        }
                        if (notVisible)
                        {
                            col.Group.Hidden = true;
                        }
                    }
                    else
                    {
                        col.Group.Hidden = false;
                    }
                }
            }
        }

        /// <summary>
        /// Resets to defaults. Grid mode reloads the Summaries category from the initial snapshot
        /// and writes back the recorded captions and hidden flags. Both modes then rebuild the
        /// table; grid mode also drops rows with Latin-only captions.
        /// </summary>
        public void DefaultDTController()
        {
            if (_Cfg == null)
            {
                // Only summaries come from the snapshot; captions and visibility come from the
                // maps recorded by SaveCaptions.
                _Grid.DisplayLayout.Load(_GridDisplayLayoutDef, PropertyCategories.Summaries);
                foreach (UltraGridBand band in GetBands())
                {
                    foreach (UltraGridColumn col in band.Columns)
                    {
                        if (mapCaptions.ContainsKey(col.Key))
                        {
                            col.Header.Caption = mapCaptions[col.Key];
                            col.Hidden = mapHidden[col.Key];
                        }
                    }
                }
            }
            // In config mode createDefault marks every row visible. In grid mode the rows read the
            // restored Hidden flags.
            CreateDTController(true);
            if (_Cfg == null)
            {
                HideLatinCaptions();
            }
        }

        /// <summary>
        /// Records captions and hidden flags for all columns of all bands. Keys already recorded
        /// are skipped, so for a key shared by several bands the first band's values are kept.
        /// </summary>
        private void SaveCaptions()
        {
            mapCaptions.Clear();
            mapHidden.Clear();
            BandsCollection lstBands = GetBands();
            List<Cols> lstCols = new List<Cols>();
            foreach (UltraGridBand band in lstBands)
            {
                foreach (UltraGridColumn col in band.Columns)
                {
                    lstCols.Add(new Cols(col));
                }
            }
            // The list holds columns in band and collection order; it is not sorted.
            foreach (Cols col in lstCols)
            {
                if (!mapCaptions.ContainsKey(col.Col.Key))
                {
                    mapCaptions.Add(col.Col.Key, col.Col.Header.Caption);
                }
                if (!mapHidden.ContainsKey(col.Col.Key))
                {
                    mapHidden.Add(col.Col.Key, col.Col.Hidden);
                }
            }
        }

        /// <summary>
        /// Moves a column one place up. It swaps the header positions of the column and the row
        /// above it when both rows have this bandKey, then rebuilds the table. ItemArray entries 0,
        /// 1 and 2 are BandKey, Key and Pos. Example: B at Pos 3 under A at Pos 2 gives B 2 and A
        /// 3.
        /// </summary>
        public void DTControllerUpRow(string columnKey, string bandKey)
        {
            for (int i = 0; i < _DtController.Rows.Count; i++)
            {
                if (_DtController.Rows[i].ItemArray[1].ToString() == columnKey)
                {
                    // Nothing happens for the first row or at a band boundary.
                    if (i == 0 || _DtController.Rows[i - 1].ItemArray[0].ToString() != bandKey)
                    {
                        break;
                    }
                    UltraGridBand band = GetBands()[Convert.ToInt32(bandKey)];
                    band.Columns[_DtController.Rows[i].ItemArray[1].ToString()].Header.VisiblePosition =
                        Convert.ToInt32(_DtController.Rows[i - 1].ItemArray[2]);
                    band.Columns[_DtController.Rows[i - 1].ItemArray[1].ToString()].Header.VisiblePosition =
                        Convert.ToInt32(_DtController.Rows[i].ItemArray[2]);
                    // The rebuild reorders rows by the new header positions, and the Latin-caption
                    // filter is applied again to the new table.
                    CreateDTController();
                    HideLatinCaptions();
                    break;
                }
            }
        }

        /// <summary>
        /// Mirror of DTControllerUpRow: it swaps positions with the row below, and nothing happens
        /// for the last row or at a band boundary.
        /// </summary>
        public void DTControllerDownRow(string columnKey, string bandKey)
        {
            for (int i = 0; i < _DtController.Rows.Count; i++)
            {
                if (_DtController.Rows[i].ItemArray[1].ToString() == columnKey)
                {
                    // The row below must belong to the same band, or the move stops.
                    if (i == _DtController.Rows.Count - 1 || _DtController.Rows[i + 1].ItemArray[0].ToString() != bandKey)
                    {
                        break;
                    }
                    UltraGridBand band = GetBands()[Convert.ToInt32(bandKey)];
                    band.Columns[_DtController.Rows[i].ItemArray[1].ToString()].Header.VisiblePosition =
                        Convert.ToInt32(_DtController.Rows[i + 1].ItemArray[2]);
                    band.Columns[_DtController.Rows[i + 1].ItemArray[1].ToString()].Header.VisiblePosition =
                        Convert.ToInt32(_DtController.Rows[i].ItemArray[2]);
                    CreateDTController();
                    HideLatinCaptions();
                    break;
                }
            }
        }


        /// <summary>
        /// Column state as read from the settings or from the load snapshot. A null member means
        /// the value was not stored.
        /// </summary>
        public class LoadedCol: IComparable
        {
            public string Key;
            public int? Pos;
            public int? Width;
            public bool? Hidden;
            public string Caption;

            /// <summary>
            /// Orders by Pos and throws if either Pos is null. A null or foreign argument sorts
            /// after this one.
            /// </summary>
            public int CompareTo(object obj)
            {
                LoadedCol c = obj as LoadedCol;
                if (c == null)
                {
                    return -1;
                }
                return this.Pos.Value.CompareTo(c.Pos.Value);
            }
        }

        /// <summary>
        /// Looks up a column's state in the snapshot taken after the last grid-mode load. An
        /// unknown key gives a LoadedCol with every member null.
        /// </summary>
        public LoadedCol this[string Column]
        {
            get
            {
                return GetVall(Column);
            }
        }

        /// <summary>
        /// If the key exists in several bands, the last band's column wins, because the break
        /// leaves only the inner loop.
        /// </summary>
        private LoadedCol GetVall(string column)
        {
            //Name, Value, Position, Hidden, Caption
            LoadedCol loadedCol = new LoadedCol();

            foreach (UltraGridBand band in _GridDisplayLayoutLoad.Bands)
            {
                foreach (UltraGridColumn col in band.Columns)
                {
                    if (column == col.Key)
                    {
                        loadedCol = new LoadedCol();
                        loadedCol.Key = col.Key;
                        loadedCol.Pos = col.Header.VisiblePosition;
                        loadedCol.Hidden = col.Hidden;
                        loadedCol.Caption = band.Columns[col.Key].Header.Caption;
                        loadedCol.Width = col.Width;
                        break;
                    }
                }
            }
            return loadedCol;
        }

        #endregion

        /// <summary>
        /// Set by SetFilerRowEnabled. It makes Grid_BeforeRowFilterChanged clear child-band filters
        /// and schedule the copy from band 0.
        /// </summary>
        bool _ClearChildBandFilters = false;
        /// <summary>
        /// User id captured at construction for the settings file name, so a later change of
        /// Globals.UserID doesn't change which file is used.
        /// </summary>
        long _InitUser;
        /// <summary>
        /// Number of band-0 columns with conditions, computed on the first FilterRow event after a
        /// change. 0 means not computed yet and -1 means computed with no filters.
        /// </summary>
        int _FilterCount = 0;
        /// <summary>
        /// True when MODUSERNAME or CRTUSERNAME is filtered. Parent rows are then kept or dropped
        /// by their own values only.
        /// </summary>
        bool _HasAuthorFilter = false;
        /// <summary>
        /// Set on each filter change. The next FilterRow event for a parent row with children
        /// copies band-0 filters into every child band once.
        /// </summary>
        bool _NeedCopyFilter = false;

        /// <summary>
        /// Keeps a filtered-out parent row visible when its first child band still has rows passing
        /// the filter. This runs only for multi-band grids and non-last bands, when band 0 has
        /// filters and neither MODUSERNAME nor CRTUSERNAME is filtered. Example: a parent failing a
        /// Contains filter stays shown if one of its child rows contains the text.
        /// </summary>
        private void Grid_FilterRow(object sender, FilterRowEventArgs e)
        {
            if (this._Grid.DisplayLayout.Bands.Count < 2)
            {
                return;
            }
            if (e.Row.Band.Index == _Grid.DisplayLayout.Bands.Count - 1)
            {
                return;
            }

            // The count is taken once per filter change, then reused for every row until
            // Grid_BeforeRowFilterChanged resets it.
            if (_FilterCount == 0) 
            {
                //only at first call after each change of filter
                foreach (ColumnFilter f in _Grid.DisplayLayout.Bands[0].ColumnFilters)
                {
                    if (f.FilterConditions.Count > 0)
                    {
                        _FilterCount += 1;
                        if (f.Column.Key == "MODUSERNAME" || f.Column.Key == "CRTUSERNAME")
                        {
                            _HasAuthorFilter = true;
                        }
                    }
                }
                // -1 records that the count was taken and found nothing, so it is not recounted
                // for each row.
                if (_FilterCount == 0)
                {
                    _FilterCount = -1;
                }
            }
            // With the author filter or no filters, rows are filtered by their own values only.
            if (!_HasAuthorFilter && _FilterCount > 0)
            {
                if (!e.Row.HasChild())
                {
                    return;
                }
                else if (e.Row.ChildBands == null)
                {
                    return;
                }
                //Копия фильтра в дочерние группы выполняется один раз после изменения фильтра
                if (_Grid.DisplayLayout.Bands.Count > 1 && _NeedCopyFilter)
                {
                    // The copy happens before the child rows are tested, so they are judged by the
                    // same conditions as band 0.
                    UltraGridBand ugbLev0 = _Grid.DisplayLayout.Bands[0];
                    for (int i = 1; i < _Grid.DisplayLayout.Bands.Count; i++)
                    {
                        _Grid.DisplayLayout.Bands[i].ColumnFilters.CopyFrom(ugbLev0.ColumnFilters);
                    }
                    _NeedCopyFilter = false;
                }
                // A single child row passing the filter is enough to keep the parent shown.
                if (e.Row.ChildBands[0].Rows.GetFilteredInNonGroupByRows().Length != 0)
                {
                    e.RowFilteredOut = false;
                }
            }
        }

        /// <summary>
        /// Resets the filter counters. With child-band clearing on, it forces synchronous expanded
        /// processing, filters all rows in every band, clears child filters and schedules the copy.
        /// A column's filter cell whose new filter has no conditions returns to the default
        /// operator. null args are accepted, as SetFilterAccordingToConfig passes them.
        /// </summary>
        private void Grid_BeforeRowFilterChanged(object sender, BeforeRowFilterChangedEventArgs e)
        {
            _HasAuthorFilter = false;
            _FilterCount = 0;
            if (this._ClearChildBandFilters)
            {
                if(e != null) 
                {
                    // ProcessMode can only be set when real event args are supplied.
                    e.ProcessMode = ProcessMode.SynchronousExpanded;
                }
                if (this._Grid.DisplayLayout.Bands.Count > 1)
                {
                    _Grid.DisplayLayout.Bands[0].Override.RowFilterMode = RowFilterMode.AllRowsInBand;
                    for (int i = 1; i < _Grid.DisplayLayout.Bands.Count; i++)
                    {
                        UltraGridBand band = this._Grid.DisplayLayout.Bands[i];
                        band.Override.RowFilterMode = RowFilterMode.AllRowsInBand;
                        band.ColumnFilters.ClearAllFilters();
                    }
                }
                _NeedCopyFilter = true;
            }
            // Skipped for null args, since there is no new filter to inspect.
            if (e != null && e.NewColumnFilter.FilterConditions.Count == 0 && _Grid.Rows.FilterRow != null)
            {
                UltraGridFilterCell currentCell = _Grid.Rows.FilterRow.Cells[e.NewColumnFilter.Column] as UltraGridFilterCell;
                if (currentCell != null)
                {
                    currentCell.ResetFilterOperatorToDefaultValue();
                }
            }
        }

        /// <summary>
        /// Shows or hides the checkbox column of a band. Showing also moves it to position 0, makes
        /// the layout and band editable on click, leaves other columns select-only, and adds a
        /// header checkbox synchronized across the band. Hiding only hides the column; edit
        /// settings stay.
        /// </summary>
        public void ShowMultiSelectCheckBox(int bandIndex, string checkboxColName, bool isMultiSelect)
        {
            // Include the column display area
            this._Grid.DisplayLayout.Bands[bandIndex].Columns[checkboxColName].Hidden = !isMultiSelect;

            if (isMultiSelect)
            {
                this._Grid.DisplayLayout.Override.CellClickAction = CellClickAction.Edit;


                //Need to allow updates for edit to work
                this._Grid.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.True;

                UltraGridBand band = this._Grid.DisplayLayout.Bands[bandIndex];

                UltraGridColumn col = band.Columns[checkboxColName];

                // Position 0 puts the checkbox column first among the band's headers.
                col.Header.VisiblePosition = 0;

                band.Override.CellClickAction = CellClickAction.Edit;
                band.Override.AllowUpdate = DefaultableBoolean.True;

                foreach (UltraGridColumn onecol in band.Columns)
                {
                    if (onecol.Key != checkboxColName)
                    {
                        onecol.CellClickAction = CellClickAction.CellSelect;
                    }
                    else
                    {
                        //Make the key field an editable checkbox
                        onecol.CellClickAction = CellClickAction.Edit;

                        UltraGridColumn cell = onecol;
                        // The header checkbox stays visible, sits at the right, and its state is
                        // kept in sync across the whole band.
                        cell.Header.CheckBoxVisibility = HeaderCheckBoxVisibility.Always;
                        cell.Header.CheckBoxAlignment = HeaderCheckBoxAlignment.Right;
                        cell.Header.CheckBoxSynchronization = HeaderCheckBoxSynchronization.Band;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the DataRows behind top-level rows whose checkbox cell is true. Every row needs
        /// a bool value in that column and a DataRowView list object, or the casts throw.
        /// </summary>
        public List<T> GetCheckedRows<T>(string checkboxColName) where T : DataRow
        {
            List<T> l = new List<T>();
            // The column index comes from band 0 and is used for each top-level row.
            int index = _Grid.DisplayLayout.Bands[0].Columns.IndexOf(checkboxColName);
            foreach (UltraGridRow row in _Grid.Rows)
            {
                if ((bool)row.Cells[index].Value)
                {
                    l.Add((T)((DataRowView)row.ListObject).Row);
                }
            }
            return l;
        }


        /// <summary>
        /// Opens a topmost modal window with a new filterable grid bound to the same data source.
        /// The top-level row at the same index as the source's active row is activated.
        /// </summary>
        public static void ShowUltraGridDataSource(UltraGrid gridSource)
        {
            FormZBase f = new FormZBase() { AutoSize = true };
            UltraGrid g = new UltraGrid();
            g.DisplayLayout.Override.AllowRowFiltering = DefaultableBoolean.True;
            g.DisplayLayout.Override.FilterUIType = FilterUIType.FilterRow;
            g.DisplayLayout.Override.FilterOperatorDefaultValue = FilterOperatorDefaultValue.Contains;
            g.DisplayLayout.Override.FilterEvaluationTrigger = FilterEvaluationTrigger.OnLeaveCell;
            f.Controls.Add(g);
            g.Dock = DockStyle.Fill;
            g.DataSource = gridSource.DataSource;
            // Only the index is carried over, so under different sorting or filtering it may
            // select another record.
            if (gridSource.ActiveRow != null && gridSource.ActiveRow.Index >= 0)
            {
                g.ActiveRow = g.Rows[gridSource.ActiveRow.Index];
            }
            f.TopMost = true;
            f.ShowDialog();
        }

        /// <summary>
        /// Opens a table in a topmost modal window with a filterable grid that applies filters when
        /// a cell is left.
        /// </summary>
        public static void ShowDataTable(DataTable table)
        {
            FormZBase f = new FormZBase() { AutoSize = true };
            UltraGrid g = new UltraGrid();
            g.DisplayLayout.Override.AllowRowFiltering = DefaultableBoolean.True;
            g.DisplayLayout.Override.FilterUIType = FilterUIType.FilterRow;
            g.DisplayLayout.Override.FilterOperatorDefaultValue = FilterOperatorDefaultValue.Contains;
            g.DisplayLayout.Override.FilterEvaluationTrigger = FilterEvaluationTrigger.OnLeaveCell;
            f.Controls.Add(g);
            g.Dock = DockStyle.Fill;
            g.DataSource = table;
            f.TopMost = true;
            f.ShowDialog();
        }

        /// <summary>
        /// Lists the band-0 column properties in a modal filterable grid: caption, key, type, value
        /// list presence, visibility, width, position, group-by and sort. Rows are added after the
        /// grid is bound and show through the table's change notifications.
        /// </summary>
        public static void ShowUltraGridScheme(UltraGrid ultraGrid)
        {
            FormZBase f = new FormZBase();
            f.AutoSize = true;
            DataTable t = new DataTable();
            t.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("Index", typeof(int)),
                new DataColumn(GW_CAPTION, typeof(string)),
                new DataColumn("Key", typeof(string)),
                new DataColumn("DataType", typeof(string)),
                new DataColumn("ValueList", typeof(string)),
                new DataColumn("Hidden", typeof(bool)),
                new DataColumn("Width", typeof(int)),
                new DataColumn("VisiblePosition",typeof(int)),
                new DataColumn("IsGroupByColumn",typeof(bool)),
                new DataColumn("SortIndicator",typeof(string))
            });
            UltraGrid g = new UltraGrid();
            g.DisplayLayout.Override.AllowRowFiltering = DefaultableBoolean.True;
            g.DisplayLayout.Override.FilterUIType = FilterUIType.FilterRow;
            g.DisplayLayout.Override.FilterOperatorDefaultValue = FilterOperatorDefaultValue.Contains;
            g.DisplayLayout.Override.FilterEvaluationTrigger = FilterEvaluationTrigger.OnCellValueChange;
            f.Controls.Add(g);
            g.Dock = DockStyle.Fill;
            // Binding happens before any row is added, so the grid reflects the rows added below.
            g.DataSource = t;
            int index = 0;
            if (ultraGrid != null)
            {
                foreach (UltraGridColumn col in ultraGrid.DisplayLayout.Bands[0].Columns)
                {
                    DataRow r = t.NewRow();
                    r["Index"] = index;
                    index++;
                    r[GW_CAPTION] = col.Header.Caption;
                    r["Key"] = col.Key;
                    r["DataType"] = col.DataType;
                    // The table always has this column, so the check is always true.
                    if (t.Columns.Contains("ValueList"))
                    {
                        r["ValueList"] = col.ValueList != null ? "имеется" : "нет";
                    }
                    r["Hidden"] = col.Hidden;
                    r["Width"] = col.Width;
                    r["VisiblePosition"] = col.Header.VisiblePosition;
                    r["SortIndicator"] = col.SortIndicator == SortIndicator.Ascending ? "Ascending" :
                    (col.SortIndicator == SortIndicator.Descending ? "Descending" : col.SortIndicator.ToString());
                    r["IsGroupByColumn"] = col.IsGroupByColumn;
                    t.Rows.Add(r);
                }
            }
            f.TopMost = true;
            f.ShowDialog();
        }

        /// <summary>
        /// Tells whether a filter condition can be applied. Text-style operators on DateTime
        /// columns are rejected, except DoesNotContain, which is changed to Equals on the condition
        /// itself before true is returned. All other type and operator pairs are accepted.
        /// </summary>
        public static bool IsOperationEnabledInDb(FilterCondition cond)
        {
            Type type = cond.Column.DataType;
            FilterComparisionOperator op = cond.ComparisionOperator;
            bool isOpInList =
                op == FilterComparisionOperator.Like ||
                op == FilterComparisionOperator.Match ||
                op == FilterComparisionOperator.StartsWith ||
                op == FilterComparisionOperator.DoesNotContain ||
                op == FilterComparisionOperator.EndsWith ||
                op == FilterComparisionOperator.Contains ||
                op == FilterComparisionOperator.DoesNotEndWith ||
                op == FilterComparisionOperator.DoesNotStartWith ||
                op == FilterComparisionOperator.DoesNotMatch ||
                op == FilterComparisionOperator.NotLike;
            // Both operands are always evaluated here, since & does not short-circuit.
            if (type == typeof(DateTime) & isOpInList)
            {
                if (op == FilterComparisionOperator.DoesNotContain)
                {
                    cond.ComparisionOperator = FilterComparisionOperator.Equals;
                    return true;
                }
                return false;
            }
            return true;
        }

        #region Скрытие пустых колонок

        /// <summary>
        /// Takes the band-0 columns marked Visible in the settings table and hides those without a
        /// value in any data row.
        /// </summary>
        public void DoHideEmptyColumns()
        {
            List<string> visibleColumnKeys = new List<string>();
            foreach (UltraGridColumn col in Grid.DisplayLayout.Bands[0].Columns)
            {
                //Видимость колонок берется из DtController
                if (CheckDTControllerVisState(col.Key)) 
                { 
                    visibleColumnKeys.Add(col.Key);
                }
            }
            DoHideEmptyColumns(visibleColumnKeys);
        }

        /// <summary>
        /// Applies the check to band 0 with the given keys.
        /// </summary>
        public void DoHideEmptyColumns(List<string> visibleColumnKeys)
        {
            UltraGridBand band = Grid.DisplayLayout.Bands[0];
            DoHideEmptyColumns(Grid, band, visibleColumnKeys);
        }

        /// <summary>
        /// Checks each listed column for a value in any data row of the band. Columns filtered in a
        /// shown filter row count as non-empty, so a filtered column is never hidden here. Only
        /// listed columns change: non-empty ones are shown, empty ones hidden. Nothing changes when
        /// the grid has no data rows.
        /// </summary>
        public static void DoHideEmptyColumns(UltraGrid Grid, UltraGridBand band, List<string> visibleColumnKeys)
        {
            UltraGridColumn[] GridColumns = null;
            bool[] colsVisible = null;
            // The column arrays are built at the first data row, so an empty grid leaves
            // GridColumns null.
            foreach (UltraGridRow row in Grid.Rows)
            {
                if (row.IsDataRow)
                {
                    List<UltraGridColumn> columns = new List<UltraGridColumn>();
                    foreach (string key in visibleColumnKeys)
                    {
                        columns.Add(band.Columns[key]);
                    }
                    GridColumns = columns.ToArray();
                    colsVisible = new bool[GridColumns.Length];
                    // Without a shown filter row, filters don't keep columns visible.
                    if (Grid.Rows.FilterRow == null || Grid.Rows.FilterRow.Hidden)
                    {
                        break;
                    }
                    // Filters on columns outside the list are ignored, since their index is -1.
                    foreach (ColumnFilter f in band.ColumnFilters)
                    {
                        int iCol = Array.IndexOf(GridColumns, f.Column);
                        if (iCol >= 0 && f.FilterConditions.Count > 0)
                        {
                            colsVisible[iCol] = true;
                        }
                    }
                    break;
                }
            }
            // No data rows means nothing to judge, so all columns keep their state.
            if (GridColumns == null)
            {
                return;
            }
            // The band may be band 0 or a band directly under a top-level row; deeper bands are
            // not visited.
            foreach (UltraGridRow ugRow in Grid.Rows)
            {
                if (ugRow.IsDataRow)
                {
                    if (ugRow.Band == band)
                    {
                        CheckBandRowValues(GridColumns, colsVisible, ugRow);
                    }
                    else if (ugRow.ChildBands != null && ugRow.ChildBands.Count > 0)
                    {
                        foreach (UltraGridChildBand childBand in ugRow.ChildBands)
                        {
                            if (childBand.Band == band)
                            {
                                foreach (UltraGridRow childRow in childBand.Rows)
                                {
                                    if (childRow.IsDataRow)
                                    {
                                        CheckBandRowValues(GridColumns, colsVisible, childRow);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Every listed column is set here: visible if it is non-empty, hidden otherwise.
            if (GridColumns != null)
            {
                for (int i = 0; i < GridColumns.Length; i++)
                {
                    GridColumns[i].Hidden = !colsVisible[i];
                }
            }
        }

        /// <summary>
        /// Marks a column non-empty at the first row that has a value in it. Columns already marked
        /// are not read again.
        /// </summary>
        private static void CheckBandRowValues(UltraGridColumn[] GridColumns, bool[] colsVisible, UltraGridRow ugRow)
        {
            if (!ugRow.IsDataRow)
            {
                return;
            }
            for (int i = 0; i < GridColumns.Length; i++)
            {
                if (!colsVisible[i])
                {
                    UltraGridColumn col = GridColumns[i];
                    object val = ugRow.Cells[col].Value;
                    // An empty string counts as no value.
                    if (val is string && (string)val == string.Empty)
                    {
                        val = null;
                    }
                    // In checkbox columns, false and 0 count as empty, so a column where every box
                    // is unchecked ends hidden.
                    if (col.Style == ColumnStyle.CheckBox && val != DBNull.Value && val != null && Convert.ToInt32(val) == 0)
                    {
                        //Нули нам не нужны
                        val = null;
                    }
                    // DBNull and null count as empty; any other value marks the column.
                    colsVisible[i] = val != DBNull.Value && val != null;
                }
            }
        }
        #endregion

        /// <summary>
        /// Asks, for one field name, whether the field is hidden unless the user has stored it
        /// (disabledByDefault), or hidden and left out of the settings dialog altogether
        /// (disabledPermanently).
        /// </summary>
        public delegate void CheckColPropsDelegate(string fldName, out bool disabledByDefault, out bool disabledPermanently);
        /// <summary>
        /// Set only by the config-mode constructor; with null, no field is restricted.
        /// </summary>
        CheckColPropsDelegate _CheckColPropsHandler;
        /// <summary>
        /// Value last chosen in the settings dialog, or the value assigned before the dialog first
        /// ran.
        /// </summary>
        bool _HideEmptyColumns;
        bool _HideEmptyColumnsIsSet;
        bool _AllowHideEmptyColumns;
        /// <summary>
        /// Names used by the .cmn.cfg migration helpers; new fields are placed right after
        /// SUMWITHOUTPDV.
        /// </summary>
        const string SUMWITHOUTPDV = "SUMWITHOUTPDV";
        const string NEED_APPROVE = "NEED_APPROVE";
        const string SIDESIGN = "SIDESIGN";
        const string FIELD = "field";
        const string NAME = "name";
        const string POS = "pos";
        /// <summary>
        /// Produces a new field order for a config whose groups were removed. Only captioned fields
        /// are included. Hidden ORG-dependent fields go last. Then fields are ordered by group:
        /// ORG-dependent fields in GRP_DEPT, partner fields in GRP_PARTNER, all others in
        /// GRP_DOCUMENT, using group positions from the .cmn.cfg or the defaults 0, 1, 2. Old
        /// position breaks ties.
        /// </summary>
        List<FieldDescription> GetSortedFieldsAfterGroupRemoval(List<FieldDescription> fields, string settingsFileName)
        {
            int width = 0;
            FieldDescription docdateField = fields.FirstOrDefault(f => string.Equals(f.Name, "DOCDATE", StringComparison.OrdinalIgnoreCase));
            if (docdateField != null)
            {
                // DOCDATE's width is clamped into 210–260, with 250 used outside that range, and
                // copied to DOCNAME and PNAME. Example: 200 gives 250 and 230 stays 230. Without
                // DOCDATE, both get width 0.
                width = docdateField.Width;
                //Ограничиваем ширину колонки
                if (width < 210 || width > 260) { width = 250; }
            }

            FieldDescription docNameField = fields.FirstOrDefault(f => string.Equals(f.Name, "DOCNAME", StringComparison.OrdinalIgnoreCase));
            if (docNameField != null)
            {
                docNameField.Width = width;
            }

            FieldDescription partnerField = fields.FirstOrDefault(f => string.Equals(f.Name, "PNAME", StringComparison.OrdinalIgnoreCase));
            if (partnerField != null)
            {
                partnerField.Width = width;
            }

            // Fields placed in the partner group, compared case-insensitively.
            HashSet<string> grpPartner = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "PEDRPOU",
                "PINDTAXNUM",
                "PDEPT",
                "PNAME",
                "PDVSTT",
                "CHECKCONTR"
            };

            // Default group order: department, then partner, then document.
            Dictionary<string, int> groupPositions = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
            {
                {"GRP_DEPT", 0},
                {"GRP_PARTNER", 1},
                {"GRP_DOCUMENT", 2}
            };

            // ChangeExtension replaces only the last extension, so a.xml gives a.cmn.cfg, the same
            // name as the other .cmn.cfg helpers.
            if (!string.IsNullOrEmpty(settingsFileName))
            {
                string cfgFile = Path.ChangeExtension(settingsFileName, ".cmn.cfg");
                if (File.Exists(cfgFile))
                {
                    try
                    {
                        var doc = new XmlDocument();
                        XmlUtils.Load(doc, cfgFile);
                        var groupNodes = doc.SelectNodes("//fields/groups/group");
                        if (groupNodes != null)
                        {
                            foreach (XmlNode node in groupNodes)
                            {
                                if (node.Attributes["name"] != null && node.Attributes["pos"] != null)
                                {
                                    string name = node.Attributes["name"].Value;
                                    int pos;
                                    // Stored positions override the defaults by group name; names
                                    // outside the three groups are stored but never looked up.
                                    if (int.TryParse(node.Attributes["pos"].Value, out pos))
                                    {
                                        groupPositions[name] = pos;
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                }
            }

            // Example: with GRP_PARTNER at 0 and GRP_DEPT at 1 in the file, partner fields sort
            // before department fields, while hidden ORG-dependent fields still come last.
            return (from f in fields
                           where !string.IsNullOrEmpty(f.Caption)
                           orderby (f.Excluded && f.RDepends != null && f.RDepends.Contains("ORG")) ? 1 : 0,
                                   groupPositions[(f.RDepends != null && f.RDepends.Contains("ORG")) ? "GRP_DEPT" :
                                        grpPartner.Contains(f.Name) ? "GRP_PARTNER" : "GRP_DOCUMENT"],
                                   f.VisiblePosition
                           select f).ToList();
        }

        /// <summary>
        /// Element and attribute names of the settings XML written by SaveView and read by
        /// LoadView.
        /// </summary>
        const string GW_SETTINGS = "settings";
        const string GW_BANDS = "bands";
        const string GW_BAND = "band";
        const string GW_KEY = "key";
        const string GW_GROUPS = "groups";
        const string GW_GROUP = "group";
        const string GW_COLS = "cols";
        const string GW_SORTEDCOLS = "sorted-cols";
        const string GW_COL = "col";
        const string GW_WIDTH = "width";
        const string GW_POS = "pos";
        const string GW_SORT = "sort";
        const string GW_ASC = "asc";
        const string GW_DESC = "desc";
        const string GW_NONE = "none";
        const string GW_GRP = "grp";
        const string GW_FILTER = "filter";
        const string GW_STATE = "filter-on";
        const string GW_COLFILTER = "col-filter";
        /// <summary>
        /// In the settings XML this attribute holds the column's Hidden value, while the settings
        /// table column of the same name holds the shown state.
        /// </summary>
        const string GW_HIDDEN = "Visible";
        const string GW_CAPTION = "Caption";
    }
}
