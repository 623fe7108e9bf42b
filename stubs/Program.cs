// Stand-in hosts for BulkConfirm: the online qualification-check terminal (shared folders), the
// ORCA API, the WebQKAN API and the update source, all on this machine (127.0.0.1) only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace StubHosts
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var opt = new Dictionary<string, string>
            {
                ["--req"] = "/tmp/bulkconfirm/req",
                ["--res"] = "/tmp/bulkconfirm/res",
                ["--work"] = "/tmp/bulkconfirm/terminal",
                ["--face"] = "/tmp/bulkconfirm/face",    // the folder ORCA takes result files in from
                ["--data"] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"),
                ["--orca-port"] = "18100",
                ["--qkan-port"] = "18101",
                ["--update-port"] = "18102",
                ["--version"] = "1.0.1",
            };
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (!opt.ContainsKey(args[i])) { Console.Error.WriteLine("unknown option " + args[i]); return 2; }
                opt[args[i]] = args[i + 1];
            }

            string data = opt["--data"];
            Directory.CreateDirectory(opt["--face"]);
            using (var term = new Terminal(opt["--req"], opt["--res"], opt["--work"], Path.Combine(data, "oqs.xml")))
            using (var orca = new OrcaHost(int.Parse(opt["--orca-port"]), Path.Combine(data, "orca.xml")))
            using (var qkan = new QkanHost(int.Parse(opt["--qkan-port"]), Path.Combine(data, "qkan.xml")))
            using (var upd = new UpdateHost(int.Parse(opt["--update-port"]), opt["--version"]))
            {
                term.Start();
                orca.Start();
                qkan.Start();
                upd.Start();
                Console.WriteLine("StubHosts running: terminal {0} -> {1}, ORCA :{2}, WebQKAN :{3}, update :{4}",
                    opt["--req"], opt["--res"], opt["--orca-port"], opt["--qkan-port"], opt["--update-port"]);
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
