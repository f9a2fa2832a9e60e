// Stand-in for the installer. In check mode ("check_for_updates <folder>") it writes
// update_info.xml into the folder from the update bulletin beside it, update_bulletin.xml, which
// has the same form; with no bulletin it exits with 0x40000000. It installs nothing.
using System;
using System.IO;

namespace Installer
{
    static class Program
    {
        const int NoUpdateBulletin = 0x40000000;

        static int Main(string[] args)
        {
            int check = Array.IndexOf(args, "check_for_updates");
            if (check < 0 || check + 1 >= args.Length)
                return 0;

            string bulletin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update_bulletin.xml");
            if (!File.Exists(bulletin))
                return NoUpdateBulletin;

            File.Copy(bulletin, Path.Combine(args[check + 1], "update_info.xml"), true);
            return 0;
        }
    }
}
