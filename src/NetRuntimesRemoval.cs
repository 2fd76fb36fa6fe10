/*
 * Decides whether to prompt the user to remove installed .NET 6 Windows Desktop and ASP.NET Core
 * shared runtimes, recording each step in a JSON state file under the config folder of the
 * application base directory. CheckNet6PackageForRemoval creates the file from a blank template if
 * needed and asks IsRequiredRemoveStateFromFile whether a decision is still open. It then checks
 * each runtime folder for a qualifying version and a creation date inside a fixed window, saves
 * the findings, shows FormRemovalNet6 and stores the user's choice. Each file access reads the
 * whole JSON, edits the dsk6 and asp6 items in place and writes it back indented.
 */
using System;
using System.Linq;
using System.IO;

namespace ZvitClientInterface
{
    public class NetRuntimesRemoval
    {
        /// <summary>
        /// Removal window, exclusive at both ends: only a runtime folder created strictly between
        /// these two values is flagged.
        /// </summary>
        private static readonly DateTime DtPeriodStr = new DateTime(2025, 10, 3);
        private static readonly DateTime DtPeriodEnd = new DateTime(2026, 02, 2);

        /// <summary>
        /// Lowest qualifying version; RuntimeVersionCheck also takes its first two characters,
        /// "6.", as the required name prefix.
        /// </summary>
        private const string MinDotnet6RuntimeVersion = "6.0.36";
        private const string SharedDsk = @"dotnet\shared\Microsoft.WindowsDesktop.App";
        private const string SharedAsp = @"dotnet\shared\Microsoft.AspNetCore.App";

        private const string FileRemovalStateNet6 = "removal_state.json";
        /// <summary>
        /// Written when the state file is missing; every field starts empty, which
        /// IsRequiredRemoveStateFromFile reads as still undecided.
        /// </summary>
        private const string blancContentRemovalStateFile = "{\r\n  \"dotNetRemovalState\": {\r\n    \"dsk6\": {\r\n      \"found\": \"\",\r\n      \"installed\": \"\",\r\n      \"result\": \"\",\r\n      \"ts\": \"\"\r\n    },\r\n    \"asp6\": {\r\n      \"found\": \"\",\r\n      \"installed\": \"\",\r\n      \"result\": \"\",\r\n      \"ts\": \"\"\r\n    }\r\n  }\r\n}";
        private const string dotNetRemovalState = "dotNetRemovalState";
        private const string dsk6 = "dsk6";
        private const string asp6 = "asp6";
        private const string found = "found";
        private const string installed = "installed";
        private const string ts = "ts";
        private const string result = "result";
        private const string Failed = "Failed";
        private const string Checked = "Checked";
        private const string Deleted = "Deleted";
        private const string skipped = "skipped";
        private const string PendingRetry= "PendingRetry";
        private const string CancelledByUser= "CancelledByUser";

        public static void CheckNet6PackageForRemoval(bool isMedoc)
        {
	        var res=-1;
	        string removalStatePath = Path.Combine(Path.GetDirectoryName(typeof(NetRuntimesRemoval).Assembly.Location), "config", FileRemovalStateNet6);

	        DMF.Config.Logger.Write(DMF.Config.LogLevel.Trace, "rem state file. : '"+removalStatePath+"'");

            String strBaseDir = AppDomain.CurrentDomain.BaseDirectory;
	        // This base-directory path is the one used from here on; File.WriteAllText does not
	        // create folders, so the config folder must already exist.
	        removalStatePath = System.IO.Path.Combine(strBaseDir, "config", FileRemovalStateNet6);
	        DMF.Config.Logger.Write(DMF.Config.LogLevel.Trace, "rem state file  : '" + removalStatePath + "'");

            if (!File.Exists(removalStatePath))
            {
		        // A failed write is swallowed; the existence check below then logs it and stops.
		        try
		        {
                    File.WriteAllText(removalStatePath, blancContentRemovalStateFile);
		        }
                catch { }
            }

            if (!File.Exists(removalStatePath))
            {
		        DMF.Config.Logger.Write(DMF.Config.LogLevel.Error, "Medoc: cannot create removal state file: " + removalStatePath);
		        return;
            }

            if (!IsRequiredRemoveStateFromFile(removalStatePath))
	        {
                DMF.Config.Logger.Write(DMF.Config.LogLevel.Trace, "removal runtimes is not required.");
                return;
	        }

            bool isFoundCore = false;
            bool isFoundDsk6 = false;
            bool isFoundAsp6 = false;

            if (res == 0)
            {
                isFoundDsk6 = true;
                isFoundAsp6 = true;
            } else
            {
                // The installer helper reports through the ref flags which .NET 6 runtimes it
                // sees, and those flags gate the folder checks below.
                isFoundCore = DMF.Config.InstallHelper.IsDotNet6RuntimeInstalled(true, ref isFoundDsk6, ref isFoundAsp6);
            }

            DMF.Config.Logger.Write(DMF.Config.LogLevel.Trace, $"init removal runtimes. StatusCode: {res}  Core:{isFoundCore}  Dsk:{isFoundDsk6}  Asp:{isFoundAsp6}");

            // Defaults to the current time; when the runtime is not found this value is never
            // stored, since SaveBeforeRemovalStateIntoFile writes dates only for found runtimes.
            DateTime dtDsk6Installed = DateTime.Now;
            bool isNeedToRemoveDsk6 = false;
            bool found6Dsk = false;
            if (isFoundDsk6)
            {
		        found6Dsk = RuntimeVersionCheck(true, out dtDsk6Installed);
		        // Flagging needs both a qualifying version and a folder creation time inside the
		        // window.
		        if (found6Dsk && dtDsk6Installed > DtPeriodStr && dtDsk6Installed < DtPeriodEnd)
			        isNeedToRemoveDsk6 = true;
		        DMF.Config.Logger.Write(DMF.Config.LogLevel.Trace, $"5. dsk: {found6Dsk}  need to rem: {isNeedToRemoveDsk6}");
            }

            DateTime dtAsp6Installed = DateTime.Now;
            bool isNeedToRemoveAsp6 = false;
            bool found6Asp = false;
            if (isFoundAsp6)
            {
                found6Asp = RuntimeVersionCheck(false, out dtAsp6Installed);
                if (found6Asp && dtAsp6Installed > DtPeriodStr && dtAsp6Installed < DtPeriodEnd)
                    isNeedToRemoveAsp6 = true;
		        DMF.Config.Logger.Write(DMF.Config.LogLevel.Trace, $"5. asp: {found6Asp}  need to rem: {isNeedToRemoveAsp6}");
	        }

	        // Findings are saved even when nothing is flagged; a found runtime that is not flagged
	        // gets the result skipped.
	        SaveBeforeRemovalStateIntoFile(removalStatePath, isNeedToRemoveDsk6, isNeedToRemoveAsp6, found6Dsk, found6Asp, dtDsk6Installed, dtAsp6Installed);

	        // The dialog result maps to stored results: Yes starts appwiz.cpl and records Checked,
	        // or Failed if the start throws; Ignore records PendingRetry; any other result, such
	        // as Cancel or closing the form, records CancelledByUser.
	        if (isNeedToRemoveDsk6 || isNeedToRemoveAsp6)
	        {
		        System.Windows.Forms.DialogResult dlgRes;
		        using (FormRemovalNet6 frmRem = new FormRemovalNet6(isMedoc))
		        {
			        dlgRes = frmRem.ShowDialog();
		        }

		        if (dlgRes == System.Windows.Forms.DialogResult.Yes)
                {
			        string resultRemovalDsk = Checked;
			        string resultRemovalAsp = Checked;
			        try
			        {
				        System.Diagnostics.Process.Start("appwiz.cpl");
			        }
			        catch
			        {
				        resultRemovalDsk = Failed;
				        resultRemovalAsp = Failed;
			        }

			        SaveRemovalStateIntoFile(removalStatePath, resultRemovalDsk, resultRemovalAsp);
		        } 
		        else if (dlgRes == System.Windows.Forms.DialogResult.Ignore)
		        {
			        SaveRemovalStateIntoFile(removalStatePath, PendingRetry, PendingRetry);
		        }
                else
                {
			        //cancel or close
			        SaveRemovalStateIntoFile(removalStatePath, CancelledByUser, CancelledByUser);
		        }
	        }
        }

        /// <summary>
        /// If neither result is Deleted or CancelledByUser the answer is true outright, so the
        /// blank template qualifies. Otherwise it is true only when a found value is empty or
        /// parses as true and a result is empty, Failed, Checked or PendingRetry. Example: dsk6
        /// CancelledByUser with asp6 skipped gives false; dsk6 Deleted with asp6 Failed and found
        /// True gives true. A read or parse error is logged and gives false.
        /// </summary>
        private static bool IsRequiredRemoveStateFromFile(string filePath)
        {
	        if (!File.Exists(filePath))
	        {
		        DMF.Config.Logger.Write(DMF.Config.LogLevel.Error, "isreq. cannot locate file : " + filePath);
		        return false;
	        }

	        try
	        {
                RemovalStateItem item, item2;
		        ReadRemovalStateJsonFile(filePath, out item, out item2);

		        bool resultDsk6 = true;
		        bool resultdAsp6 = true;
		        // A found value that Convert.ToBoolean cannot parse throws here and is logged; any
		        // flag not yet assigned keeps its default of true.
		        try
		        {
			        var sFound6 = item.Found;
			        var sFound7 = item2.Found;

			        resultDsk6 = String.IsNullOrEmpty(sFound6) || Convert.ToBoolean(sFound6);
			        resultdAsp6 = String.IsNullOrEmpty(sFound7) || Convert.ToBoolean(sFound7);
		        }
		        catch (Exception e)
		        {
			        DMF.Config.Logger.Write(DMF.Config.LogLevel.Error, "11. : " + e.Message);
		        }

		        var sResultDsk6 = item.Result;
		        var sResultAsp6 = item2.Result;

		        // A null result throws on Equals; the outer catch logs it and the method returns
		        // false.
		        if (!sResultDsk6.Equals(Deleted) 
			        && !sResultAsp6.Equals(Deleted)
			        && !sResultDsk6.Equals(CancelledByUser)
			        && !sResultAsp6.Equals(CancelledByUser)
		        )
		        {
			        return true;
		        }

		        if (resultDsk6 || resultdAsp6)
		        {
			        if (String.IsNullOrEmpty(sResultDsk6?.Trim()) 
				        || String.IsNullOrEmpty(sResultAsp6?.Trim()) 
				        || sResultDsk6.Equals(Failed) 
				        || sResultAsp6.Equals(Failed)
				        || sResultDsk6.Equals(Checked)
				        || sResultAsp6.Equals(Checked)
				        || sResultDsk6.Equals(PendingRetry)
				        || sResultAsp6.Equals(PendingRetry)
				        )
			        {
				        return true;
			        }
		        }
	        }
	        catch (Exception ex)
	        {
		        DMF.Config.Logger.Write(DMF.Config.LogLevel.Error, "1., " + ex.Message);
	        }

	        return false;
        }

        /// <summary>
        /// Only found runtimes are written; an absent runtime's item keeps its earlier values.
        /// Installed holds a short date string in the current culture.
        /// </summary>
        private static void SaveBeforeRemovalStateIntoFile(string filePath,
                                                        bool isNeedToRemoveDsk6,
                                                        bool isNeedToRemoveAsp6,
                                                        bool isFoundDsk6,
                                                        bool isFoundAsp6,
                                                        DateTime dtDsk6Installed,
                                                        DateTime dtAsp6Installed
        )
        {
	        if (!File.Exists(filePath))
	        {
		        DMF.Config.Logger.Write(DMF.Config.LogLevel.Error, "savebeforerem cannot locate file : " + filePath);
		        return;
	        }

            try
            {
                NetRuntimesRemovalJson obj=ReadRemovalStateJsonFile(filePath, out RemovalStateItem item, out RemovalStateItem item2);

		        if (isFoundDsk6)
		        {
			        item.Found = Convert.ToString(isFoundDsk6);
			        item.Installed = dtDsk6Installed.ToShortDateString();
			        if (!isNeedToRemoveDsk6)
				        item.Result = skipped;
		        }

		        if (isFoundAsp6)
		        {
			        item2.Found = Convert.ToString(isFoundAsp6);
			        item2.Installed = dtAsp6Installed.ToShortDateString();
			        if (!isNeedToRemoveAsp6)
				        item2.Result = skipped;
		        }

                SaveRemovalStateJsonFile(filePath, obj);
	        }
	        catch (Exception e)
	        {
		        DMF.Config.Logger.Write(DMF.Config.LogLevel.Error, "2., " + e.Message);
	        }
        }


        /// <summary>
        /// Overwrites both results and stamps both with the same local time, formatted as
        /// day.month.year hours:minutes.
        /// </summary>
        private static void SaveRemovalStateIntoFile(string filePath,
                                                string resultRemovalDsk,
                                                string resultRemovalAsp)
        {
	        if (!File.Exists(filePath))
	        {
		        DMF.Config.Logger.Write(DMF.Config.LogLevel.Error, "saverem cannot locate file : " + filePath);
		        return;
	        }

	        try
	        {
		        NetRuntimesRemovalJson obj = ReadRemovalStateJsonFile(filePath, out RemovalStateItem item, out RemovalStateItem item2);

		        string formattedDateTime = DateTime.Now.ToString("dd.MM.yyyy HH:mm");

                item.Result = resultRemovalDsk;
				item.Ts= formattedDateTime;

                item2.Result = resultRemovalAsp;
				item2.Ts= formattedDateTime;

		        SaveRemovalStateJsonFile(filePath, obj);
	        }
	        catch (Exception e)
	        {
		        DMF.Config.Logger.Write(DMF.Config.LogLevel.Error, "3, " + e.Message);
	        }
        }


        private static void SaveRemovalStateJsonFile(string filePath, NetRuntimesRemovalJson jsonObj)
        {
            string updatedJsonString = Newtonsoft.Json.JsonConvert.SerializeObject(jsonObj, Newtonsoft.Json.Formatting.Indented);
            File.WriteAllText(filePath, updatedJsonString);
        }

        /// <summary>
        /// The two items come back as references into the returned root, so callers edit them and
        /// save that root; a missing dotNetRemovalState object throws here and is logged by the
        /// caller.
        /// </summary>
        private static NetRuntimesRemovalJson ReadRemovalStateJsonFile(string filePath, out RemovalStateItem dsk6path, out RemovalStateItem asp6path)
        {
            string jsonString = File.ReadAllText(filePath);

            NetRuntimesRemovalJson jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject<NetRuntimesRemovalJson>(jsonString);
	        var neetko = jsonObj.DotNetRemovalState;
	        dsk6path = neetko.Dsk6;
            asp6path = neetko.Asp6;

            return jsonObj;
        }

        /// <summary>
        /// The first loop sets dtCreated to the creation time of the first subfolder whose path
        /// contains the threshold version text; with no match it stays at the current time. The
        /// return value says whether any subfolder name starts with "6." and parses to at least the
        /// threshold: 6.0.36 or 6.1.0 count, while 6.0.35 and 8.0.0 do not.
        /// </summary>
        private static bool RuntimeVersionCheck(bool isDsk, out DateTime dtCreated)
        {
            string path;
	        dtCreated = DateTime.Now;
	        path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), isDsk ? SharedDsk : SharedAsp);

	        if (!Directory.Exists(path))
	        {
		        DMF.Config.Logger.Write(DMF.Config.LogLevel.Trace, "doesn't exist : " + path);
		        return false;
	        }

	        DMF.Config.Logger.Write(DMF.Config.LogLevel.Trace, "ok. " + path);

	        string[] subFolders = Directory.GetDirectories(path);

	        // search min version
	        if (subFolders?.Length > 0)
	        {
		        foreach (var folder in subFolders)
		        {
			        if (folder.Contains(MinDotnet6RuntimeVersion))
			        {
				        try
				        {
					        var dirInfo = new DirectoryInfo(folder);

					        DMF.Config.Logger.Write(DMF.Config.LogLevel.Trace, $"1. found {dirInfo.Exists} {folder}");

					        if (dirInfo.Exists)
					        {
						        var created= dirInfo.CreationTime;
						        dtCreated = created;
						        var date= dtCreated.ToString("dd.MM.yyyy");
						        DMF.Config.Logger.Write(DMF.Config.LogLevel.Trace, "2. " + date);
						        break;
					        }
				        }
				        catch
				        {

				        }
			        }
		        }
	        }

	        return Directory.GetDirectories(path).OrderByDescending(d => d).Any(d =>
		        {
			        try
			        {
				        var rtVersion = Path.GetFileName(d);
				        // A name that does not parse as a Version throws inside the try and counts
				        // as not qualifying.
				        return rtVersion.StartsWith(MinDotnet6RuntimeVersion.Substring(0, 2)) && new Version(rtVersion) >= new Version(MinDotnet6RuntimeVersion);
			        }
			        catch
			        {
				        return false;
			        }
		        });
        }
    }

    public class NetRuntimesRemovalJson
    {
        [Newtonsoft.Json.JsonProperty("dotNetRemovalState")]
        public DotNetRemovalState DotNetRemovalState { get; set; }
    }

    public class DotNetRemovalState
    {
	    [Newtonsoft.Json.JsonProperty("dsk6")]
	    public RemovalStateItem Dsk6 { get; set; }

	    [Newtonsoft.Json.JsonProperty("asp6")]
	    public RemovalStateItem Asp6 { get; set; }
    }

    /// <summary>
    /// Every field is kept as text: found holds a Boolean's string, installed a short date, result
    /// one of the state words and ts a timestamp.
    /// </summary>
    public class RemovalStateItem
    {
        [Newtonsoft.Json.JsonProperty("found")]
        public string Found { get; set; }

        [Newtonsoft.Json.JsonProperty("installed")]
	    public string Installed { get; set; }

        [Newtonsoft.Json.JsonProperty("result")]
	    public string Result { get; set; }

        [Newtonsoft.Json.JsonProperty("ts")]
	    public string Ts { get; set; }
    }
}
