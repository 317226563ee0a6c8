using System;
using System.Diagnostics;
using System.IO;

namespace OpcUaClientApp.Tests
{
    // The PLC stand-in (stubs/plc) serving the example workbook's tags on port 4840, namespace 4.
    sealed class Plc : IDisposable
    {
        public const string Tags = "MAIN.Run:BOOL=false MAIN.Speed:INT=42 MAIN.Level:BYTE=7 MAIN.Temperature:LREAL=20.5 " +
            "MAIN.Cycle:TIME=0 MAIN.Stop:TIME_OF_DAY=0 MAIN.Name:STRING=Line1 MAIN.Total:UDINT=123456 " +
            "MAIN.Uptime:TIME=90061 MAIN.Start:TIME_OF_DAY=01:00:00";

        readonly Process process;

        public Plc()
        {
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the test output folder until it reaches the folder that holds
            // stubs/plc/plc.js.
            while (!File.Exists(Path.Combine(folder.FullName, "stubs", "plc", "plc.js")))
                folder = folder.Parent;
            process = Process.Start(new ProcessStartInfo("node", "plc.js 4840 4 " + Tags)
            {
                WorkingDirectory = Path.Combine(folder.FullName, "stubs", "plc"),
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            string line;
            // Lines are read until the ready line appears; null means the output ended, so the
            // process exited before listening.
            while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("PLC stand-in listening"))
            {
            }
            if (line == null)
                throw new InvalidOperationException("The PLC stand-in did not start; run npm ci in stubs/plc.");
            // The rest of the output is drained in the background, so the child never blocks on a
            // full redirected pipe.
            process.StandardOutput.ReadToEndAsync();
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
