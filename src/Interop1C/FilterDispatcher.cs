/*
 * Connects callers to a main-window subsystem's filter by subsystem name. GetFilter builds a
 * one-row table from the embedded filter schema, switches the window to that subsystem if needed
 * and lets the current tab fill the row. The result is kept in the static plusDS and wrapped in a
 * ZDataset. ApplyFilter later sends that row's non-empty values back to the tab, so it depends on
 * an earlier GetFilter call.
 */
using DMF.Document.Script.VB;
using ZvitInterface;
using ZvitClientInterface.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using DMF.Config;

namespace ZvitClientInterface.Interop1C
{
  public static class FilterDispatcher
  {
    /// <summary>
    /// Shared by GetFilter, which replaces it on each call, and PlusDSToDict, which reads it.
    /// </summary>
    private static ZPlusDataSet plusDS;

    public static ZDataset GetFilter(string subsystem)
    {
      DataTable TableSubSys = GetTableSubSys(subsystem);
      ZDataset zdataset = null;
      IMainWindow mainWindow = Globals.MainWindow;
      if (mainWindow != null)
      {
        try
        {
          Application.DoEvents();
          // An unknown subsystem name makes Enum.Parse throw; the catch below ignores this and the
          // fallback is used.
          SubSystems subSys = (SubSystems)Enum.Parse(typeof(SubSystems), subsystem);
          SubSystems subSystem = mainWindow.CurrentSubSystem();
          if (subSys != subSystem)
          {
            // Switching may not succeed, so the current subsystem is read again and checked before
            // the tab is used.
            mainWindow.RunMenuItem(subSys);
            subSystem = mainWindow.CurrentSubSystem();
          }
          if (subSys == subSystem)
          {
            ISubSysFilter curTab = mainWindow.GetCurTab() as ISubSysFilter;
            if (curTab != null)
            {
              curTab.FillFilter(TableSubSys);
              plusDS = new ZPlusDataSet(TableSubSys);
              plusDS.ReSetBOFAndEOF();
              zdataset = new ZDataset(plusDS);
            }
          }
        }
        catch
        {
        }
      }
      // Reached with no main window, no matching filter tab, or a caught exception; the table is
      // returned with its empty row unfilled.
      if (zdataset == null)
      {
        plusDS = new ZPlusDataSet(TableSubSys);
        zdataset = new ZDataset(plusDS);
      }
      return zdataset;
    }

    public static void ApplyFilter(string subsystem)
    {
      IMainWindow mainWindow = Globals.MainWindow;
      if (mainWindow == null || string.IsNullOrEmpty(subsystem))
        return;
      try
      {
        SubSystems subSys = (SubSystems)Enum.Parse(typeof(SubSystems), subsystem);
        SubSystems subSystem = mainWindow.CurrentSubSystem();
        if (subSys != subSystem)
        {
          mainWindow.RunMenuItem(subSys);
          subSystem = mainWindow.CurrentSubSystem();
        }
        if (subSys != subSystem)
          return;
        ISubSysFilter curTab = mainWindow.GetCurTab() as ISubSysFilter;
        if (curTab == null)
          return;
        curTab.ApplyFilter(PlusDSToDict());
      }
      catch
      {
      }
    }

    /// <summary>
    /// Only the first filter element whose subsystem attribute matches is used, and each of its
    /// child nodes' name attribute becomes one column. An unknown subsystem yields a table with no
    /// columns and no rows.
    /// </summary>
    private static DataTable GetTableSubSys(string subsystem)
    {
      DataTable tableSubSys = new DataTable(subsystem);
      XmlDocument xmlDocument = new XmlDocument();
      bool flag = false;
      XmlUtils.LoadXml(xmlDocument, GetResourceTextFile("ZvitClientInterface.Interop1C.filterschema.xml"));
      foreach (XmlNode selectNode in xmlDocument.SelectNodes("//shema/filter"))
      {
        if (selectNode.Attributes.GetNamedItem("subsystem").Value == subsystem)
        {
          flag = true;
          foreach (XmlNode childNode in selectNode.ChildNodes)
          {
            DataColumn column = new DataColumn(childNode.Attributes.GetNamedItem("name").Value);
            tableSubSys.Columns.Add(column);
          }
          break;
        }
      }
      if (flag)
        tableSubSys.Rows.Add(tableSubSys.NewRow());
      return tableSubSys;
    }

    /// <summary>
    /// A missing resource makes the StreamReader constructor throw on a null stream; the catch
    /// returns an empty string.
    /// </summary>
    private static string GetResourceTextFile(string filename)
    {
      string resourceTextFile = string.Empty;
      try
      {
        using (System.IO.Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(filename))
        {
          using (System.IO.StreamReader streamReader = new System.IO.StreamReader(manifestResourceStream))
            resourceTextFile = streamReader.ReadToEnd();
        }
      }
      catch
      {
      }
      return resourceTextFile;
    }

    /// <summary>
    /// Reads the first row of the first table: columns A and B holding "5" and "" give just {A:
    /// "5"}.
    /// </summary>
    private static Dictionary<string, string> PlusDSToDict()
    {
      Dictionary<string, string> dictionary = new Dictionary<string, string>();
      DataTable table = plusDS.GetDataSet().Tables[0];
      foreach (DataColumn column in table.Columns)
      {
        object obj = table.Rows[0][column];
        if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
          dictionary.Add(column.ColumnName, obj.ToString());
      }
      return dictionary;
    }
  }
}
