using System;
using System.IO;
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
        private static readonly string[] Made = { "setting.xml", "bulkreq.xml", "ptlist0.xml", "ptlist1.xml", "ptlist2.xml", "ptlist3.xml", "result", "res", "req", "log" };

        public TestEnv()
        {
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
            if (Environment.GetEnvironmentVariable("KEEP") == null) Clean();
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
        }
    }
}
