/*
 * Shared static state and helpers for the installer, IrisAnnual and IreneAnnual. They cover SQL
 * Server access over SqlConnection, a plain-text log next to the executable, message boxes, file
 * and zip handling, process and Windows service control, and the start-up choice between service,
 * tray and window. Each shown Main sets AppName first, because the log file name, the executable
 * name and the service name are all built from it. AppDirectory and RunningAsSystem are fixed
 * once, when the class initializes. Helpers with a catch block log the exception through
 * WriteTimeline and return null or false; the others let it propagate. RunningAsSystem decides
 * whether feedback reaches message boxes and cursors or only the log.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace FenviNia
{
    /// <summary>
    /// State and helpers shared by the installer, IrisAnnual and IreneAnnual. Each program's start
    /// file adds ServiceInstance and ReadSavedSetting in its own partial part.
    /// </summary>
    internal static partial class AppHelpers
    {
        /// <summary>
        /// Empty until Main sets it. It is used in the log file name, AppFileName, the service name
        /// given to sc and the message box titles.
        /// </summary>
        internal static string AppName = "";
        internal static string AppDirectory = GetExecutableDirectory();
        internal static string CompanyName = "";
        internal static string CompanyCode = "";
        /// <summary>
        /// Set only by RunProgram from an insertLicense command line, together with
        /// PendingUpdateTarget; it stays empty otherwise.
        /// </summary>
        internal static string PendingUpdateFile = "";
        internal static string PendingUpdateTarget = "";
        internal static string FinishUploadCommand = "finishUpload";
        /// <summary>
        /// Written between the timestamp and the message on every log line; Refresh and FinishCycle
        /// reset it to empty.
        /// </summary>
        internal static string CurrentModule = "";
        internal static Random Rng = new Random();
        /// <summary>
        /// Read once at class initialization. It is true when the process runs under the
        /// LocalSystem account, as a Windows service does, where no one can see a message box or
        /// cursor.
        /// </summary>
        internal static bool RunningAsSystem = WindowsIdentity.GetCurrent().IsSystem;

        internal static string AppFileName
        {
            get { return AppName + ".exe"; }
        }

        // Strings and SQL text

        internal static string JoinStrings(IEnumerable<string> parts, string separator)
        {
            return string.Join(separator, parts);
        }

        internal static string[] SplitNonEmpty(string text, string separator)
        {
            // Empty pieces are dropped: "a;;b" split on ";" gives {"a", "b"}, and "" gives an
            // empty array.
            return text.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries);
        }

        internal static bool IsNullOrEmpty(object value)
        {
            // Treats null, a database NULL (DBNull) and anything whose ToString is "" alike, so it
            // can test DataRow cells directly.
            return value == null || value == DBNull.Value || value.ToString() == "";
        }

        internal static string QuoteSqlString(string text)
        {
            // Wraps the text in single quotes and doubles any inner quote to make a T-SQL literal:
            // it's becomes 'it''s'. Null text throws.
            return "'" + text.Replace("'", "''") + "'";
        }

        internal static string RemoveControlChars(string text)
        {
            StringBuilder result = new StringBuilder();
            foreach (char c in text)
            {
                // char.IsControl also matches tab, CR and LF, so line breaks are removed too.
                if (!char.IsControl(c)) result.Append(c);
            }
            return result.ToString();
        }

        internal static string InvertChars(string text)
        {
            char[] chars = text.ToCharArray();
            // Reverses UTF-16 code units: "abc" gives "cba".
            Array.Reverse(chars);
            return new string(chars);
        }

        internal static void UseDotDecimalCulture()
        {
            // The current culture object can be read-only, so a clone is changed and installed
            // instead; only the calling thread is affected.
            CultureInfo culture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            culture.NumberFormat.NumberDecimalSeparator = ".";
            // With no group separator, 1234.5 formatted with "N1" gives "1234.5" rather than
            // "1,234.5" or "1.234,5".
            culture.NumberFormat.NumberGroupSeparator = "";
            Thread.CurrentThread.CurrentCulture = culture;
        }

        internal static string UnscrambleText(string text)
        {
            return text;
        }

        // Database

        internal static SqlConnection OpenWithCompanyInfo(string connectionString)
        {
            // An empty string falls back to the program's own ReadSavedSetting. The installer's
            // version returns "", so there Open fails and null comes back.
            if (connectionString == "") connectionString = ReadSavedSetting("ConnectionString");
            try
            {
                // The caller owns the open connection and must close it. On any failure the
                // message is logged and null is returned, so callers must check for null.
                SqlConnection connection = new SqlConnection(connectionString);
                connection.Open();
                return connection;
            }
            catch (Exception ex)
            {
                WriteTimeline(ex.Message);
                return null;
            }
        }

        internal static DataTable QueryTable(SqlConnection connection, string sql)
        {
            DataTable table = new DataTable();
            // Fill opens a closed connection itself and restores its state afterwards; exceptions
            // are not caught here.
            new SqlDataAdapter(sql, connection).Fill(table);
            return table;
        }

        internal static DataRow QueryFirstRow(SqlConnection connection, string sql)
        {
            try
            {
                DataTable table = QueryTable(connection, sql);
                // Null means either no row or a failed query; only the failure is logged.
                return table.Rows.Count == 0 ? null : table.Rows[0];
            }
            catch (Exception ex)
            {
                WriteTimeline(ex.Message);
                return null;
            }
        }

        internal static DataTable OpenDataTable(SqlConnection connection, string name)
        {
            return QueryTable(connection, "SELECT * FROM " + name);
        }

        internal static bool TryExecute(SqlConnection connection, string sql)
        {
            return TryExecuteWithParams(connection, sql, new Dictionary<string, string>());
        }

        internal static void ExecuteSimple(SqlConnection connection, string sql)
        {
            new SqlCommand(sql, connection).ExecuteNonQuery();
        }

        // The number of rows the statement touched.
        internal static int ExecuteCommand(SqlConnection connection, string sql, Dictionary<string, string> parameters, SqlTransaction transaction = null)
        {
            SqlCommand command = new SqlCommand(sql, connection, transaction);
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                // Keys come without the at sign: {"id": "5"} binds @id as the string "5", and SQL
                // Server converts it where the statement needs a number.
                command.Parameters.AddWithValue("@" + parameter.Key, parameter.Value);
            }
            // ExecuteNonQuery gives -1 for statements that report no row count, such as statements
            // run under SET NOCOUNT ON.
            return command.ExecuteNonQuery();
        }

        internal static bool TryExecuteWithParams(SqlConnection connection, string sql, Dictionary<string, string> parameters)
        {
            try
            {
                ExecuteCommand(connection, sql, parameters);
                return true;
            }
            catch (Exception ex)
            {
                WriteTimeline(ex.Message);
                return false;
            }
        }

        // True when the statement touched a row.
        internal static bool ExecuteWithRetry(SqlConnection connection, SqlTransaction transaction, string sql, bool retry, Dictionary<string, string> parameters)
        {
            // With retry true there are two attempts (attempt 2, then 1). A run that succeeds but
            // touches no row returns false at once without retrying. Only an exception leads to
            // the second attempt, and each exception is logged.
            for (int attempt = retry ? 2 : 1; attempt > 0; attempt--)
            {
                try
                {
                    return ExecuteCommand(connection, sql, parameters, transaction) > 0;
                }
                catch (Exception ex)
                {
                    WriteTimeline(ex.Message);
                }
            }
            return false;
        }

        // Messages

        internal static void ShowOrQueueMessage(string message, bool isError)
        {
            // Under LocalSystem no desktop is shown, so the message goes only to the log.
            if (RunningAsSystem)
                WriteTimeline(message);
            else
                MessageBox.Show(message, AppName, MessageBoxButtons.OK, isError ? MessageBoxIcon.Error : MessageBoxIcon.Information);
        }

        internal static void LogAndNotify(string message, bool isError)
        {
            // Always logged; a box appears only for errors, and only when the program is not
            // running as LocalSystem.
            WriteTimeline(message);
            if (isError && !RunningAsSystem)
                MessageBox.Show(message, AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        internal static void WriteTimeline(string message)
        {
            try
            {
                // Writes one line per call: the timestamp as yyyy-MM-dd HH:mm:ss, then
                // CurrentModule, then the message. Any write error is swallowed, so logging never
                // throws to callers.
                File.AppendAllText(Path.Combine(AppDirectory, AppName + ".log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + CurrentModule + " " + message + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }

        internal static bool CheckTable()
        {
            // Writes a line with an empty message, which creates the log file if the folder allows
            // it, then reports whether the file exists, that is, whether logging works.
            WriteTimeline("");
            return File.Exists(Path.Combine(AppDirectory, AppName + ".log"));
        }

        internal static string CheckTableVersion(string version)
        {
            return version;
        }

        internal static void Refresh()
        {
            CurrentModule = "";
        }

        internal static void FinishCycle()
        {
            // "Fin" marks the end of a cycle only when a module was set.
            if (CurrentModule != "") WriteTimeline("Fin");
            CurrentModule = "";
        }

        // Files and processes

        internal static string GetExecutableDirectory()
        {
            // BaseDirectory ends in a separator; trimming it keeps Path.Combine and the "\\" joins
            // below from doubling it.
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
        }

        internal static string AppendPathEntries(string[] entries)
        {
            string path = GetExecutableDirectory();
            foreach (string entry in entries)
            {
                // {"data", "in"} gives "<exe dir>\data\in".
                path = path + "\\" + entry;
            }
            return path;
        }

        internal static string ReadFileText(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        internal static void DeleteFileIfExists(string path)
        {
            if (File.Exists(path)) File.Delete(path);
        }

        internal static void ExtractArchive(string archive, string folder)
        {
            using (ZipArchive zip = ZipFile.OpenRead(archive))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    string target = Path.Combine(folder, entry.FullName);
                    // Folder entries have an empty Name because their FullName ends in "/"; they
                    // are only created.
                    if (entry.Name == "")
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    // Parent folders are created first, and existing files are overwritten.
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }
        }

        internal static Process StartProcess(string folder, string exe, string arguments, bool wait)
        {
            // An empty folder passes exe alone, as for sc and regsvr32, and leaves the working
            // directory unchanged.
            ProcessStartInfo info = new ProcessStartInfo(folder == "" ? exe : Path.Combine(folder, exe), arguments);
            info.UseShellExecute = false;
            if (folder != "") info.WorkingDirectory = folder;
            Process process = Process.Start(info);
            if (wait) process.WaitForExit();
            return process;
        }

        internal static void RunServiceProcess(string arguments)
        {
            StartProcess(GetExecutableDirectory(), AppFileName, arguments, false);
        }

        internal static void ExitApplication()
        {
            // Starts a new copy with "-config", which RunProgram sends to the window, before this
            // copy exits.
            RunServiceProcess("-config");
            Application.Exit();
        }

        // The start of IrisAnnual and IreneAnnual: the service, the tray, or the window.
        internal static void RunProgram(string[] args, ServiceBase service, Action runInTray, Func<Form> createWindow)
        {
            // Under mono-service the command is the host, not this program.
            if (Path.GetFileName(Environment.GetCommandLineArgs()[0]) != AppFileName)
            {
                ServiceBase.Run(service);
                return;
            }
            Application.EnableVisualStyles();
            // No arguments starts the tray; any arguments open the window.
            if (args.Length == 0)
            {
                runInTray();
                return;
            }
            if (args[0] == "insertLicense" && args.Length >= 3)
            {
                PendingUpdateFile = args[1];
                // %SPC% stands for a space in the target: "My%SPC%Folder" gives "My Folder". An
                // insertLicense command with fewer than three arguments still just opens the
                // window.
                PendingUpdateTarget = args[2].Replace("%SPC%", " ");
            }
            Application.Run(createWindow());
        }

        internal static void CreateDesktopShortcut(string name, string folder, string exe)
        {
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            Directory.CreateDirectory(desktop);
            File.WriteAllText(Path.Combine(desktop, name + ".url"), "[InternetShortcut]\r\nURL=file:///" + Path.Combine(folder, exe).Replace("\\", "/") + "\r\n");
        }

        internal static void RegisterOcx(string path)
        {
            try
            {
                // /s suppresses regsvr32's dialogs, and the quotes keep paths with spaces whole.
                // Only a failure to start is logged; regsvr32's exit code is not checked.
                StartProcess("", "regsvr32", "/s \"" + path + "\"", true);
            }
            catch (Exception ex)
            {
                WriteTimeline(ex.Message);
            }
        }

        internal static void InstallFonts()
        {
            string fonts = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
            foreach (string font in Directory.GetFiles(GetExecutableDirectory(), "*.ttf"))
            {
                // The fonts folder is created only when there is at least one .ttf, and existing
                // copies are overwritten.
                Directory.CreateDirectory(fonts);
                File.Copy(font, Path.Combine(fonts, Path.GetFileName(font)), true);
            }
        }

        internal static void BeginWaitCursor()
        {
            if (!RunningAsSystem) Cursor.Current = Cursors.WaitCursor;
        }

        internal static void EndWaitCursor()
        {
            if (!RunningAsSystem) Cursor.Current = Cursors.Default;
        }

        // Service control, through sc

        private static int RunServiceControl(string arguments)
        {
            // Blocks until sc exits; sc returns 0 on success.
            Process process = StartProcess("", "sc", arguments, true);
            return process.ExitCode;
        }

        internal static bool ServiceEnabled
        {
            // Gives zero whenever sc can query the service, whether it is running or stopped; a
            // service that is not installed gives a nonzero code.
            get { return RunServiceControl("query " + AppName) == 0; }
        }

        internal static void StartService()
        {
            RunServiceControl("start " + AppName);
        }

        internal static void StopService()
        {
            RunServiceControl("stop " + AppName);
        }

        internal static void InstallAndStartService()
        {
            // sc needs the space after "binPath=", and the path is quoted for spaces. The result
            // of create is ignored, and start runs anyway.
            RunServiceControl("create " + AppName + " binPath= \"" + Path.Combine(GetExecutableDirectory(), AppFileName) + "\"");
            StartService();
        }

        internal static void StopAndDeleteService()
        {
            // Stopping comes first because sc delete on a running service only marks it for
            // deletion until it stops.
            StopService();
            RunServiceControl("delete " + AppName);
        }
    }
}
