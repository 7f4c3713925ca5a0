/*
 * Writes pipe-delimited diagnostic records to rotating text files in a shared public folder, and
 * sets broad access rights on those files and folders. Initialise must run first: it fixes the
 * folder, creates a control file holding the current log-file number and a size file holding the
 * rotation threshold. Until it sets s_LoggingPath, every Log call is silently dropped. Every
 * public Log overload funnels into _Log, which builds one escaped line holding the timestamp,
 * source, version, caller location, a short stack trace and any exception text, and hands it to
 * WriteData. WriteData appends under a process-wide lock, moves to the next numbered file once the
 * size limit is passed, and queues lines in memory when the control file cannot be opened.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;

namespace Ixmebex.Helpers
{
    internal class WindowsEvent
    {
        /// <summary>
        /// Rotation threshold in bytes. Initialise writes it into the size file when that file is
        /// missing, then replaces it with whatever integer that file holds.
        /// </summary>
        private static int s_MaxLogFileSize = 2000000;
        /// <summary>
        /// Highest log-file number used by the rotation in WriteData; past this, numbering wraps
        /// back to 1.
        /// </summary>
        private static int s_MaxLogFileCount = 10;
        private static string s_LoggingPath = null;
        private static string s_LogFileExt = ".del";
        private static string s_LogFilePrefix = "log";
        private static string s_ControlFile = "log.ctl";
        private static string s_SizeFile = "log.siz";
        private static string s_Source = string.Empty;
        /// <summary>
        /// Serialises WriteData within this process only; separate processes instead contend for
        /// the control file.
        /// </summary>
        private static object m_ThreadLockObject = new object();
        /// <summary>
        /// Lines whose write failed because the control file could not be opened. They are written
        /// ahead of the next line that succeeds, and Initialise discards them.
        /// </summary>
        private static List<string> s_BacklogToBeWritten = new List<string>();

        public static void Initialise(string source)
        {
            try
            {
                s_BacklogToBeWritten.Clear();
            }
            catch
            {
            }

            s_Source = source;
            s_LoggingPath = FolderHelper.GetPublicFolderPath();
            // All files live under this fixed subfolder of the public folder; the trailing
            // separator lets file names be appended directly.
            s_LoggingPath += "\\Ixmebex\\Common\\";

            try
            {
                if (!Directory.Exists(s_LoggingPath))
                {
                    DirectorySecurity security = new DirectorySecurity();
                    // If building the access rules fails, the folder is still created, with
                    // whatever rules were added before the failure.
                    try
                    {
                        SetUserDirectorySecurity(security);
                    }
                    catch
                    {
                    }
                    Directory.CreateDirectory(s_LoggingPath, security);
                }

                if (!File.Exists(s_LoggingPath + s_ControlFile))
                    File.WriteAllText(s_LoggingPath + s_ControlFile, "1");

                if (!File.Exists(s_LoggingPath + s_SizeFile))
                    File.WriteAllText(s_LoggingPath + s_SizeFile, s_MaxLogFileSize.ToString());

                try
                {
                    SetFileUserSecurity(s_LoggingPath + s_ControlFile);
                    SetFileUserSecurity(s_LoggingPath + s_SizeFile);
                    // Re-applies the access rules to existing log files numbered 0 to
                    // s_MaxLogFileCount - 1; missing ones are skipped.
                    for (int index = 0; index < s_MaxLogFileCount; index++)
                    {
                        string logFile = s_LoggingPath + s_LogFilePrefix + index.ToString() + s_LogFileExt;
                        if (File.Exists(logFile))
                            SetFileUserSecurity(logFile);
                    }
                }
                catch
                {
                }
            }
            catch
            {
            }

            // Reads the threshold back even when it was just written, so a different value in the
            // size file overrides the 2,000,000 default; unreadable or non-numeric content leaves
            // the current value.
            try
            {
                string sizeText = File.ReadAllText(s_LoggingPath + s_SizeFile);
                if (!string.IsNullOrEmpty(sizeText))
                {
                    int size = 0;
                    if (int.TryParse(sizeText, out size))
                        s_MaxLogFileSize = size;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Overloads without a type log as Error, and those without an ID use 0; all but the
        /// DateTime overload stamp the record with the current UTC time.
        /// </summary>
        public static void Log(Exception e, string sDescription)
        {
            _Log(e, sDescription, 0, EventLogEntryType.Error);
        }

        public static void Log(Exception e)
        {
            _Log(e, null, 0, EventLogEntryType.Error);
        }

        public static void Log(string sDescription)
        {
            _Log(null, sDescription, 0, EventLogEntryType.Error);
        }

        /// <summary>
        /// Uses the caller's timestamp as given, without converting it to UTC, and logs no
        /// exception.
        /// </summary>
        public static void Log(DateTime dt, string sDescription)
        {
            _Log(dt, null, sDescription, 0, EventLogEntryType.Error);
        }

        public static void Log(string sDescription, EventLogEntryType type)
        {
            _Log(null, sDescription, 0, type);
        }

        public static void Log(string sDescription, int nID)
        {
            _Log(null, sDescription, nID, EventLogEntryType.Error);
        }

        public static void Log(string sDescription, int nID, EventLogEntryType eType)
        {
            _Log(null, sDescription, nID, eType);
        }

        public static void Log(Exception e, string sDescription, int nID)
        {
            _Log(e, sDescription, nID, EventLogEntryType.Error);
        }

        public static void Log(Exception e, string sDescription, int nID, EventLogEntryType evLgType)
        {
            _Log(e, sDescription, nID, evLgType);
        }

        private static void _Log(Exception e, string sDescription, int nID, EventLogEntryType type)
        {
            _Log(DateTime.UtcNow, e, sDescription, nID, type);
        }

        private static void _Log(DateTime dt, Exception e, string sDescription, int nID, EventLogEntryType type)
        {
            // Before Initialise there is no folder, so the record is discarded rather than queued.
            if (s_LoggingPath == null)
                return;

            string line = string.Empty;
            line += type.ToString();
            line += "|";
            // Six fractional digits give microseconds; in a custom format the '/' is the current
            // culture's date separator.
            line += dt.ToString("yyyy/MM/dd HH:mm:ss.ffffff");
            line += "|";

            if (!string.IsNullOrEmpty(sDescription))
            {
                // Escaping keeps each record on one line with exactly the expected '|' fields. '$'
                // is first turned into '£' so that '$' can then mark former line breaks, and '|'
                // becomes '!'; for example, "a|b\r\nc$" becomes "a!b$c£".
                sDescription = sDescription.Replace("$", "£");
                sDescription = sDescription.Replace("|", "!");
                sDescription = sDescription.Replace("\r\n", "$");
                sDescription = sDescription.Replace("\r", "$");
                sDescription = sDescription.Replace("\n", "$");
                line += sDescription;
            }
            else
            {
                // An empty or null description is written as a single space, so the field is never
                // empty.
                line += " ";
            }

            line += "|";
            line += s_Source;
            line += "|";

            string version = Assembly.GetEntryAssembly().GetName().Version.ToString();
            // Frame 2 counts from this method, skipping it and one level of callers. File name and
            // line come from debug symbols and may be missing.
            StackFrame frame = new StackFrame(2, true);
            string fileName = frame.GetFileName();
            string lineNumber = frame.GetFileLineNumber().ToString();
            string method = frame.GetMethod().ToString();
            string id = nID.ToString();

            // The caller details are joined with '$' inside one field, in the order version, file,
            // method, line and ID.
            line = line + version + "$";
            line = line + fileName + "$";
            line = line + method + "$";
            line = line + lineNumber + "$";
            line = line + id + "$";
            line += "|";

            string stackTrace = GetStackTrace(12);
            // GetStackTrace ends each line with \r\n, so only that pair needs turning into '$'
            // here.
            stackTrace = stackTrace.Replace("$", "£");
            stackTrace = stackTrace.Replace("|", "!");
            stackTrace = stackTrace.Replace("\r\n", "$");
            line += stackTrace;
            line += "|";

            if (e != null)
            {
                string exceptionText = e.ToString();
                // Trimming stops trailing line breaks from leaving empty '$' entries at the end of
                // the field.
                exceptionText = exceptionText.Trim();
                exceptionText = exceptionText.Replace("$", "£");
                exceptionText = exceptionText.Replace("|", "!");
                exceptionText = exceptionText.Replace("\r\n", "$");
                exceptionText = exceptionText.Replace("\r", "$");
                exceptionText = exceptionText.Replace("\n", "$");
                line += exceptionText;
            }
            else
            {
                line += " ";
            }

            WriteData(line);
        }

        /// <summary>
        /// Lists up to nMaxDepth - 1 frames as "file line method", starting above this method. A
        /// frame without a file name is still listed and then ends the walk, so a depth of 12
        /// produces at most 11 lines.
        /// </summary>
        private static string GetStackTrace(int nMaxDepth)
        {
            string result = string.Empty;
            StackTrace trace = new StackTrace(true);
            for (int index = 1; index < trace.FrameCount && index < nMaxDepth; index++)
            {
                StackFrame frame = trace.GetFrame(index);
                string fileName = frame.GetFileName();
                result += string.Format("{0} {1} {2}\r\n", Path.GetFileName(fileName), frame.GetFileLineNumber(), frame.GetMethod());
                if (string.IsNullOrEmpty(fileName))
                    break;
            }
            return result;
        }

        private static bool WriteData(string text)
        {
            string controlFile = s_LoggingPath + s_ControlFile;
            bool written = false;

            lock (m_ThreadLockObject)
            {
                try
                {
                    // FileShare.Read means a second writer opening the control file for ReadWrite
                    // fails while this one holds it, so the control file also serialises separate
                    // processes; that failure lands in the outer catch and the line is queued.
                    using (FileStream control = new FileStream(controlFile, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
                    {
                        // Failures after the control file opens are swallowed by the inner catch:
                        // the method returns false, and the line is neither written nor queued.
                        try
                        {
                            int fileIndex = 0;
                            byte[] buffer = new byte[200];
                            // The control file holds only the current file number as text, read
                            // from at most 200 bytes.
                            int count = control.Read(buffer, 0, buffer.Length);

                            string content = Encoding.Default.GetString(buffer, 0, count);
                            content = content.TrimEnd('\0');
                            // Empty or non-numeric content ends the write without queuing the
                            // line; the finally block still closes the control file.
                            if (string.IsNullOrEmpty(content) || !int.TryParse(content, out fileIndex))
                                return false;

                            string logFile = s_LoggingPath + s_LogFilePrefix + fileIndex.ToString() + s_LogFileExt;
                            // Checked before the append creates the file, so access rules are set
                            // only when the file is first created.
                            bool newFile = !File.Exists(logFile);

                            using (FileStream logStream = new FileStream(logFile, FileMode.Append, FileAccess.Write, FileShare.Read))
                            using (StreamWriter writer = new StreamWriter(logStream))
                            {
                                // Queued lines go first so that records keep their order in the
                                // file.
                                if (s_BacklogToBeWritten.Count > 0)
                                {
                                    foreach (string backlogLine in s_BacklogToBeWritten)
                                        writer.WriteLine(backlogLine);
                                    s_BacklogToBeWritten.Clear();
                                }

                                writer.WriteLine(text);
                                writer.Flush();
                                writer.Close();

                                FileInfo info = new FileInfo(logFile);
                                // Size is checked after writing, so a file can exceed the limit by
                                // its last record; the next record then goes to the following
                                // file.
                                if (info.Length > s_MaxLogFileSize)
                                {
                                    fileIndex++;
                                    // Numbering wraps from s_MaxLogFileCount back to 1: with the
                                    // count at 10, index 10 becomes 11 and then 1.
                                    if (fileIndex > s_MaxLogFileCount)
                                        fileIndex = 1;

                                    string nextLogFile = s_LoggingPath + s_LogFilePrefix + fileIndex.ToString() + s_LogFileExt;
                                    byte[] indexBytes = Encoding.ASCII.GetBytes(fileIndex.ToString());
                                    // Truncating before writing stops a shorter number from
                                    // leaving stale digits, as when "10" is replaced by "1".
                                    control.Seek(0L, SeekOrigin.Begin);
                                    control.SetLength(0L);
                                    control.Write(indexBytes, 0, indexBytes.Length);
                                    // Deleting the next file now means the following record starts
                                    // it empty, dropping what it held from the previous cycle.
                                    File.Delete(nextLogFile);
                                }

                                logStream.Close();
                                written = true;
                            }

                            if (newFile)
                            {
                                try
                                {
                                    SetFileUserSecurity(logFile);
                                }
                                catch
                                {
                                }
                            }
                        }
                        catch
                        {
                        }
                        finally
                        {
                            control.Close();
                        }
                    }
                }
                catch (Exception)
                {
                    // Only failures to open or close the control file reach here; the line is kept
                    // for the next write.
                    written = false;
                    s_BacklogToBeWritten.Add(text);
                }
            }

            return written;
        }

        /// <summary>
        /// Grants full control to SYSTEM, the built-in Users group and Everyone. Each
        /// AddFileSecurity swallows its own errors, so a missing file or a refused change leaves
        /// the file as it was.
        /// </summary>
        public static void SetFileUserSecurity(string sFileName)
        {
            try
            {
                AddFileSecurity(sFileName, "SYSTEM", FileSystemRights.FullControl, AccessControlType.Allow);
                AddFileSecurity(sFileName, new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), FileSystemRights.FullControl, AccessControlType.Allow);
                AddFileSecurity(sFileName, new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, AccessControlType.Allow);
            }
            catch (Exception ex)
            {
                Log(ex, "Helpers SystemSecurity.SetFileUserSecurity() throw an exception.");
            }
        }

        public static void SetFolderUserSecurity(string sFolder)
        {
            try
            {
                AddDirectorySecurity(sFolder, "SYSTEM", FileSystemRights.FullControl, AccessControlType.Allow);
                AddDirectorySecurity(sFolder, new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), FileSystemRights.FullControl, AccessControlType.Allow);
                AddDirectorySecurity(sFolder, new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, AccessControlType.Allow);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only adds rules, for the built-in system operators group, Users and Everyone, to the
        /// given object. Nothing reaches disk until the object is passed to
        /// Directory.CreateDirectory, as Initialise and CreateFolderWithSecurity do.
        /// </summary>
        public static void SetUserDirectorySecurity(DirectorySecurity ds)
        {
            AddFullControlToDirectorySecurity(ds, new SecurityIdentifier(WellKnownSidType.BuiltinSystemOperatorsSid, null), FileSystemRights.FullControl, AccessControlType.Allow);
            AddFullControlToDirectorySecurity(ds, new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), FileSystemRights.FullControl, AccessControlType.Allow);
            AddFullControlToDirectorySecurity(ds, new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, AccessControlType.Allow);
        }

        /// <summary>
        /// Does nothing when the folder already exists, so existing folders keep their current
        /// rules; all errors are swallowed.
        /// </summary>
        public static void CreateFolderWithSecurity(string sPath)
        {
            try
            {
                if (!Directory.Exists(sPath))
                {
                    DirectorySecurity security = new DirectorySecurity();
                    SetUserDirectorySecurity(security);
                    Directory.CreateDirectory(sPath, security);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads the file's current ACL, adds one rule of the given allow or deny type and writes
        /// the whole ACL back; a missing file or any failure leaves the file unchanged.
        /// </summary>
        public static void AddFileSecurity(string sFileName, string sAccount, FileSystemRights rights, AccessControlType controltype)
        {
            if (FileExists(sFileName))
            {
                try
                {
                    FileSecurity security = File.GetAccessControl(sFileName);
                    if (security != null)
                    {
                        security.AddAccessRule(new FileSystemAccessRule(sAccount, rights, controltype));
                        File.SetAccessControl(sFileName, security);
                    }
                }
                catch
                {
                }
            }
        }

        public static void AddFileSecurity(string sFileName, SecurityIdentifier iAccount, FileSystemRights rights, AccessControlType controltype)
        {
            if (FileExists(sFileName))
            {
                try
                {
                    FileSecurity security = File.GetAccessControl(sFileName);
                    if (security != null)
                    {
                        security.AddAccessRule(new FileSystemAccessRule(iAccount, rights, controltype));
                        File.SetAccessControl(sFileName, security);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Removes the matching rule using the same read-modify-write pattern as AddFileSecurity.
        /// </summary>
        public static void RemoveFileSecurity(string sFileName, string sAccount, FileSystemRights rights, AccessControlType controltype)
        {
            if (FileExists(sFileName))
            {
                try
                {
                    FileSecurity security = File.GetAccessControl(sFileName);
                    if (security != null)
                    {
                        security.RemoveAccessRule(new FileSystemAccessRule(sAccount, rights, controltype));
                        File.SetAccessControl(sFileName, security);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// FileInfo throws on malformed paths; those are reported as not existing instead.
        /// </summary>
        public static bool FileExists(string sFileName)
        {
            bool exists = false;
            try
            {
                FileInfo info = new FileInfo(sFileName);
                if (info != null && info.Exists)
                    exists = true;
            }
            catch
            {
            }
            return exists;
        }

        /// <summary>
        /// Same read-modify-write pattern as AddFileSecurity, applied to a folder that already
        /// exists.
        /// </summary>
        public static void AddDirectorySecurity(string sFolder, string sAccount, FileSystemRights rights, AccessControlType controltype)
        {
            if (Directory.Exists(sFolder))
            {
                try
                {
                    DirectoryInfo info = new DirectoryInfo(sFolder);
                    DirectorySecurity security = info.GetAccessControl();
                    if (info != null && security != null)
                    {
                        security.AddAccessRule(new FileSystemAccessRule(sAccount, rights, controltype));
                        info.SetAccessControl(security);
                    }
                }
                catch
                {
                }
            }
        }

        public static void AddDirectorySecurity(string sFolder, SecurityIdentifier iAccount, FileSystemRights rights, AccessControlType controltype)
        {
            if (Directory.Exists(sFolder))
            {
                try
                {
                    DirectoryInfo info = new DirectoryInfo(sFolder);
                    DirectorySecurity security = info.GetAccessControl();
                    if (info != null && security != null)
                    {
                        security.AddAccessRule(new FileSystemAccessRule(iAccount, rights, controltype));
                        info.SetAccessControl(security);
                    }
                }
                catch
                {
                }
            }
        }

        public static void RemoveDirectorySecurity(string sFolder, string sAccount, FileSystemRights rights, AccessControlType controltype)
        {
            if (Directory.Exists(sFolder))
            {
                try
                {
                    DirectoryInfo info = new DirectoryInfo(sFolder);
                    DirectorySecurity security = info.GetAccessControl();
                    if (info != null && security != null)
                    {
                        security.RemoveAccessRule(new FileSystemAccessRule(sAccount, rights, controltype));
                        info.SetAccessControl(security);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// A null ds is ignored. Otherwise three rules are added: one for the folder itself, one
        /// inherited only by subfolders and one only by files, so items created inside later
        /// receive the same rights; rights is used as passed.
        /// </summary>
        public static void AddFullControlToDirectorySecurity(DirectorySecurity ds, SecurityIdentifier iAccount, FileSystemRights rights, AccessControlType controltype)
        {
            if (ds != null)
            {
                ds.AddAccessRule(new FileSystemAccessRule(iAccount, rights, InheritanceFlags.None, PropagationFlags.None, controltype));
                ds.AddAccessRule(new FileSystemAccessRule(iAccount, rights, InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, controltype));
                ds.AddAccessRule(new FileSystemAccessRule(iAccount, rights, InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, controltype));
            }
        }
    }
}
