// Stand-in for the tools framework's starter helper, ProcessStarter.exe. Its arguments are a
// command line and one or two process ids; it waits until those processes have exited, then
// starts the command line. The plug-in quotes a command line that holds quotes of its own, so the
// command line arrives with its quotes gone, split wherever its program's path has a space: the
// arguments before the ids are joined again, and the program is the shortest part of that text,
// ending at a space, that names an existing file.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace ProcessStarter
{
    static class Program
    {
        static void Main(string[] args)
        {
            int count = args.Length;
            var ids = new List<int>();
            while (count > 1 && ids.Count < 2 && int.TryParse(args[count - 1], out int id))
            {
                ids.Add(id);
                count--;
            }

            foreach (int id in ids)
            {
                try
                {
                    // Polled: under Mono, WaitForExit does not wait for a process that is not a child.
                    Process process = Process.GetProcessById(id);
                    while (!process.HasExited)
                        Thread.Sleep(100);
                }
                catch (ArgumentException)
                {
                    // Already exited.
                }
            }

            string commandLine = string.Join(" ", args.Take(count));
            int end = commandLine.IndexOf(' ');
            while (end >= 0 && !File.Exists(commandLine.Substring(0, end)))
                end = commandLine.IndexOf(' ', end + 1);
            if (end < 0)
                end = commandLine.Length;

            Process.Start(new ProcessStartInfo(commandLine.Substring(0, end), commandLine.Substring(end).Trim()) { UseShellExecute = false });
        }
    }
}
