/*
 * Removes the file named by the first argument, along with older "<name> [*].old" copies beside
 * it, and keeps going after each failure. A direct delete comes first, and then a wildcard sweep
 * of its siblings. If the file survives the delete, it is renamed to a unique ".old" name, moved
 * to the temp folder and handed to Windows for deletion at the next reboot. Every step catches its
 * own exceptions and reports through Trace.
 */
namespace UninstallHelper
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Uninstall helper.  
    /// Deletes the given file and any renamed leftovers of it. If the file
    /// is still in use, it is renamed, moved to the temp folder and scheduled
    /// for deletion at the next reboot.
    /// </summary>
    /// <example>
    /// "path-to-file"
    /// </example>
    internal class Program
    {
        /// <summary>
        /// When true, Trace also writes to the console; the trace listeners get every message
        /// either way.
        /// </summary>
        private static bool _verbose = false;
        
        [STAThread]
        private static void Main(string[] args)
        {
            Trace( "Main()");
            try
            {
                // With no argument the path is empty, File.Exists is false, and the program exits
                // without doing anything.
                string fileName = args.FirstOrDefault() ?? "";

                if ( File.Exists(fileName) )
                {
                    try{ 
                        Trace( "Deleting file " + fileName);
                        File.Delete(fileName);
                    }
                    catch(Exception ex)
                    {
                        Trace(ex.Message);
                    }
                    string directoryName = Path.GetDirectoryName(fileName);
                    if(string.IsNullOrEmpty(directoryName))
                    {
                        // A bare file name has no directory part, so "." makes the sweep search
                        // the working directory.
                        directoryName = ".";
                    }

                    var baseName  = Path.GetFileNameWithoutExtension(fileName);
                    // For "C:\app\tool.exe" the pattern is "tool [*].old", which matches names
                    // such as "tool [<guid>].old" left by earlier runs.
                    var spec = string.Format("{0} [{1}].old", baseName, "*");
                    var leftOvers = Directory.GetFiles(directoryName, spec  );
                    foreach( var item in leftOvers)
                    {
                        try{ 
                            Trace( "Deleting file " + item);
                            File.Delete(item);
                        }
                        catch(Exception ex)
                        {
                            Trace(ex.Message);
                        }
                    }
                }

                // Still true only if the first delete failed, for example because the file is in
                // use.
                if(File.Exists(fileName))
                {
                    try
                    {
                        var directoryName = Path.GetDirectoryName(fileName);
                        if(string.IsNullOrEmpty(directoryName))
                        {
                            directoryName = ".";
                        }
                        var baseName  = Path.GetFileNameWithoutExtension(fileName);
                        var oldName = string.Format("{0} [{1}].old", baseName, Guid.NewGuid());
                        var destSpec = "";
                        if(!string.IsNullOrEmpty(oldName))
                        {
                            var sourceSpec = fileName;
                            destSpec = Path.Combine(directoryName, oldName);
                            try {
                                Trace("Renaming file {0} to {1}", sourceSpec, oldName);
                                File.Move(sourceSpec, destSpec);
                                // sourceSpec tracks where the file now is, so the catch below
                                // knows which path to schedule.
                                sourceSpec = destSpec;
                                destSpec = Path.Combine(Path.GetTempPath(), oldName); 
                                Trace("Moving file {0} to {1}", sourceSpec, destSpec);
                                File.Move(sourceSpec, destSpec);
                                
                            } catch(Exception ex)
                            {
                                Trace(ex.Message);
                                // If the rename failed, the original path is scheduled; if only
                                // the temp move failed, the renamed file in the original folder
                                // is.
                                destSpec = sourceSpec;
                            }
                        }
                        if(!string.IsNullOrEmpty(destSpec) && File.Exists(destSpec))
                        {
                            try { 
                                Trace("DeleteFileDelayed file {0} ", destSpec);
                                // The call returns true when Windows has recorded the
                                // delete-at-reboot request.
                                Trace("DeleteFileDelayed file res={0} ", DeleteFileDelayed(destSpec));
                            }
                            catch(Exception ex)
                            {
                                Trace(ex.Message);
                            }
                        }
                    }
                    catch(Exception )
                    {
                    }      
                }
            }
            catch(Exception e)
            {
                // Logs the full exception text, including the stack trace, for anything the inner
                // handlers did not catch.
                Trace(e.ToString());
            }
        }

        private static void Trace(string text, params object[]  arg)
        {
            // Text is formatted only when arguments are given, so braces in plain messages such as
            // exception text are not read as placeholders.
            if(arg.Length > 0)
            {
                text = string.Format(text, arg);
            }
            if(_verbose)
            {
                Console.WriteLine(text);
            }
            System.Diagnostics.Trace.TraceInformation(text);
        }

        public static bool DeleteFileDelayed(string filename)
        {
            // A null destination with the delay flag tells Windows to delete the file at the next
            // restart instead of moving it.
            return Win32.MoveFileEx(filename, null, Win32.MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT);
        }
    }
}
