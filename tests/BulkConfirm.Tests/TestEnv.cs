/*
 * Sets up and removes what each test shares with the program: settings and data files beside the
 * test host, a temporary root for request, result and terminal folders, and a fresh
 * Program.brTable. StartHosts adds terminal, ORCA, WebQKAN and update hosts on free ports. Test
 * parallelization is off because tests share these files and Program's static fields. Reflect
 * calls a form's private handlers, reads its private fields by name and answers modal windows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BulkConfirm.Tests
{
    /// <summary>
    /// Gives each test its own settings and folders beside the test host (Application.StartupPath)
    /// and removes what the test made.
    /// </summary>
    public class TestEnv : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "bctest-" + Guid.NewGuid().ToString("N"));
        public readonly SetDoc Settings;
        /// <summary>
        /// Names under Application.StartupPath that a run may create; Clean removes each one,
        /// whether it is a file or a folder.
        /// </summary>
        private static readonly string[] Made = { "setting.xml", "bulkreq.xml", "ptlist0.xml", "ptlist1.xml", "ptlist2.xml", "ptlist3.xml", "result", "res", "req", "log" };

        public TestEnv()
        {
            // Leftovers from an earlier run are removed before this test writes anything.
            Clean();
            Directory.CreateDirectory(Root);
            Settings = new SetDoc();
            var a = Settings.appSettings;
            a.ReqDir = Dir("req");
            a.ResDir = Dir("res");
            a.HospCode = "1312345678";
            a.TimeOutCount = 5;
            Settings.Save();
            Program.brTable = new BulkReqTable();
        }

        private readonly List<IDisposable> hosts = new List<IDisposable>();

        /// <summary>
        /// Starts the stand-ins (terminal, ORCA, WebQKAN, update source) on this machine with
        /// their shipped data, and points the settings at them.
        /// </summary>
        public TestEnv StartHosts()
        {
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            // The sample settings and the client certificate sit in a stubs folder five levels
            // above the output folder.
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs"));
            var a = Settings.appSettings;
            int orca = FreePort(), qkan = FreePort(), update = FreePort();
            var term = new StubHosts.Terminal(a.ReqDir, a.ResDir, Dir("terminal"), Path.Combine(data, "oqs.xml"));
            var o = new StubHosts.OrcaHost(orca, Path.Combine(data, "orca.xml"));
            var q = new StubHosts.QkanHost(qkan, Path.Combine(data, "qkan.xml"));
            var u = new StubHosts.UpdateHost(update, "1.0.1");
            hosts.AddRange(new IDisposable[] { term, o, q, u });
            term.Start(); o.Start(); q.Start(); u.Start();

            // the sample settings, with this test's folders and ports
            var sample = new System.Xml.XmlDocument();
            // Placeholders are replaced as text. The request and result paths go before their
            // common prefix, otherwise they would become Root plus the sample's remaining text
            // instead of ReqDir and ResDir. Ports are matched with their surrounding characters,
            // so only whole values change.
            sample.Load(Path.Combine(stubs, "setting.xml"));
            File.WriteAllText(Path.Combine(Application.StartupPath, "setting.xml"), sample.OuterXml
                .Replace("/tmp/bulkconfirm/req", a.ReqDir).Replace("/tmp/bulkconfirm/res", a.ResDir)
                .Replace("/tmp/bulkconfirm", Root).Replace(">18100<", ">" + orca + "<")
                .Replace(">18101<", ">" + qkan + "<").Replace(":18102/", ":" + update + "/")
                .Replace(">stubs/qkan-client.p12<", ">" + Path.Combine(stubs, "qkan-client.p12") + "<"));
            // The rewritten file replaces the one the constructor saved, so it is reloaded, and
            // TimeOutCount is then set to 10 over the value just read.
            Settings.ReLoad();
            Settings.appSettings.TimeOutCount = 10;
            Settings.Save();
            // Program.qut is reset, so a test starting hosts begins with no user table from an
            // earlier test.
            Program.qut = null;
            return this;
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick an unused loopback port, which is read back and released
            // for a host to bind.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public string Dir(string name)
        {
            string p = Path.Combine(Root, name);
            Directory.CreateDirectory(p);
            return p;
        }

        private static void Clean()
        {
            foreach (string name in Made)
            {
                string p = Path.Combine(Application.StartupPath, name);
                if (File.Exists(p)) File.Delete(p);
                if (Directory.Exists(p)) Directory.Delete(p, true);
            }
        }

        public void Dispose()
        {
            foreach (var h in hosts) h.Dispose();
            // Any value of KEEP, even an empty one, leaves the files beside the test host; the
            // temporary root is deleted either way.
            if (Environment.GetEnvironmentVariable("KEEP") == null) Clean();
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// Reaches a form's private handlers and controls, as the form's own events would.
    /// </summary>
    public static class Reflect
    {
        /// <summary>
        /// DeclaredOnly limits each lookup to one type while the loops walk the base types, so
        /// private members of base classes are found too. An overloaded name within one type makes
        /// GetMethod throw AmbiguousMatchException.
        /// </summary>
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly;

        public static object Call(object o, string name, params object[] args)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethod(name, Flags);
                if (m != null)
                    return m.Invoke(o, args);
            }
            throw new MissingMethodException(name);
        }

        // an event handler taking (sender, EventArgs)
        public static void On(object o, string handler, EventArgs e = null)
        {
            // Handlers get a null sender and EventArgs.Empty unless arguments are given.
            Call(o, handler, null, e ?? EventArgs.Empty);
        }

        public static T Get<T>(object o, string name)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, Flags);
                if (f != null)
                    return (T)f.GetValue(o);
            }
            throw new MissingFieldException(name);
        }

        // Runs act; each modal window that opens meanwhile (a message box, a dialog) is closed
        // with answer. Returns them as "type:title".
        public static List<string> Answering(DialogResult answer, Action act)
        {
            var seen = new List<Form>();
            var names = new List<string>();
            using (var t = new Timer { Interval = 100 })
            {
                // A WinForms timer also ticks inside the message loop a modal ShowDialog runs, so
                // this handler runs while act waits on a dialog. Setting DialogResult closes the
                // dialog, and seen keeps each window from being recorded twice.
                t.Tick += (s, e) =>
                {
                    foreach (var f in Application.OpenForms.Cast<Form>().Where(x => x.Modal && !seen.Contains(x)).ToList())
                    {
                        seen.Add(f);
                        names.Add(f.GetType().Name + ":" + f.Text);
                        f.DialogResult = answer;
                    }
                };
                t.Start();
                act();
            }
            return names;
        }

        public static string[] Column(DataGridView grid, int col)
        {
            // Cells with no value read as "".
            return grid.Rows.Cast<DataGridViewRow>().Select(r => (r.Cells[col].Value ?? "").ToString()).ToArray();
        }
    }
}
