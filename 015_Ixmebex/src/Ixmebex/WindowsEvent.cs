/*
 * Writes error reports to the Windows Application event log under a fixed source name, falling
 * back to Trace when security rights are lacking. Every public Log overload forwards to _Log, and
 * they differ only in which of exception, description and event ID they supply; an omitted one is
 * null or 0. _Log builds the text in order: description, entry-assembly version, the caller's
 * file, method and line, a stack listing from GetStackTrace, then the exception text.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Ixmebex
{
    public class WindowsEvent
    {
        public static void Log(Exception e, string sDescription)
        {
            _Log(e, sDescription, 0);
        }

        public static void Log(Exception e)
        {
            _Log(e, null, 0);
        }

        public static void Log(string sDescription)
        {
            _Log(null, sDescription, 0);
        }

        public static void Log(string sDescription, int nID)
        {
            _Log(null, sDescription, nID);
        }

        public static void Log(Exception e, string sDescription, int nID)
        {
            _Log(e, sDescription, nID);
        }

        private static void _Log(Exception e, string sDescription, int nID)
        {

            string sEvent = "";

            if (!String.IsNullOrEmpty(sDescription))
            {
                sEvent += sDescription + "\n";
            }

            // Get software version number
            string sVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();

            // Frame 2 skips _Log and the public Log overload, so it describes the code that called
            // Log. File name and line number come back null and 0 when debug symbols are not
            // available.
            StackFrame frame = new StackFrame(2, true);
            string sFileName = frame.GetFileName();
            int nLineNum = frame.GetFileLineNumber();
            string sMethodName = frame.GetMethod().ToString();

            string strEventLogDivider = "Version:\t" + sVersion +
                "\nFileName:\t" + sFileName +
                "\nMethod:\t" + sMethodName +
                "\nLine:\t" + nLineNum.ToString() + "\n\n";

            sEvent += strEventLogDivider;

            // Add the stack trace
            sEvent += GetStackTrace(12);
                      
            // Add the exception string
            if (e != null)
            {
                sEvent += e.ToString();
            }

            // Write to event console
            const string sSource = "Ixmebex";

            // Creating an event source needs administrative rights. Without them the check or the
            // create throws, and the event is written to Trace instead.
            try
            {
                if (!System.Diagnostics.EventLog.SourceExists(sSource))
                    System.Diagnostics.EventLog.CreateEventSource(sSource, "Application");
                EventLog.WriteEntry(sSource, sEvent, EventLogEntryType.Error, nID);
            }
            catch (System.Security.SecurityException)
            {
                // Only SecurityException is caught. Any other failure while writing the entry
                // propagates to the caller of Log.
                Trace.WriteLine(sEvent);
            }
        }
        
        private static string GetStackTrace(int nMaxDepth)
        {
            string sFullStack = string.Empty;

            StackTrace trace = new StackTrace(true);

            sFullStack += "\n----- Begin Stack --------\n";

            // Starts at frame 1 to skip GetStackTrace itself and stops before nMaxDepth, so a
            // depth of 12 gives at most 11 lines. It also stops after printing the first frame
            // that has no file name.
            for (int i = (1); ((i < trace.FrameCount) && (i < nMaxDepth)); i++)
            {
                StackFrame frame = trace.GetFrame(i);
                string sFileName = frame.GetFileName();
                sFullStack += string.Format("{0}, {1}, {2}\n", Path.GetFileName(sFileName), frame.GetFileLineNumber(), frame.GetMethod());

                if(sFileName == null || sFileName == "")
                {
                    break;
                }
            }

            sFullStack += "-----   End Stack --------\n";

            return sFullStack;
        }
    }
}
