/*
 * Plays both Word and the add-in runtime in one console run. It loads the add-in assembly from the
 * executable's folder and creates the one class marked as the entry point. It then runs the
 * entry-point steps in their required order with a fake Word as the host context. Last, it prints
 * where the plug-in assembly was loaded from and the add-in's log lines from this run.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Word;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace WordAddinHost
{
    /// <summary>
    /// Does Word's part for the Word add-in: finds the add-in's entry class as the runtime does,
    /// creates it, starts it (which loads the plug-in from Word.dll) and shuts it down.
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// One object serves as the Application, as its own command bars, and as the host context
        /// that hands out the Application.
        /// </summary>
        private class Word : Microsoft.Office.Interop.Word.Application, CommandBars, IServiceProvider
        {
            public CommandBars CommandBars
            {
                // Any read of CommandBars prints this message, so it appears once per read.
                get { Console.WriteLine("Word: the plug-in started and took Word's command bars"); return this; }
            }

            public bool GetVisibleMso(string idMso) { return false; }

            public void ExecuteMso(string idMso) { Console.WriteLine("Word: command " + idMso); }

            public object GetService(Type serviceType)
            {
                // Only a request for the Word Application type gets this object; every other type
                // gets null.
                return serviceType == typeof(Microsoft.Office.Interop.Word.Application) ? this : null;
            }
        }

        private static void Main()
        {
            Assembly addinAssembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MelviBex.dll"));
            // Single throws if no class, or more than one class, carries the attribute.
            Type entry = addinAssembly.GetTypes().Single(t => t.IsDefined(typeof(StartupObjectAttribute), false));
            Console.WriteLine("Runtime: creating " + entry.FullName);
            IEntryPoint addin = (IEntryPoint)Activator.CreateInstance(entry, new ApplicationFactory(), null);

            // This year-first, fixed-width format sorts by time under ordinal comparison, so log
            // lines stamped in the same format at or after this moment pass the filter below.
            string since = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            addin.Initialize(new Word());
            addin.InitializeDataBindings();
            addin.FinishInitialization();

            Assembly plugin = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Word");
            Console.WriteLine("Runtime: plug-in loaded from " + (plugin == null ? "(nowhere)" : plugin.Location));

            Console.WriteLine("Runtime: Word closes");
            addin.OnShutdown();

            // DraveZo.Logger writes <temp>/<source>.log; the add-in names its source VelleVio-Word.
            string logFile = Path.Combine(Path.GetTempPath(), "VelleVio-Word.log");
            Console.WriteLine("Add-in log (" + logFile + "), this run:");
            // ReadAllLines throws if the add-in wrote no log file.
            foreach (string line in File.ReadAllLines(logFile).Where(l => string.CompareOrdinal(l, since) >= 0))
                Console.WriteLine("  " + line);
        }
    }
}
