/*
 * Drives FormMain and VerInfoDialog without showing them. Each test builds a TestEnv, saves
 * settings and a request table, constructs the form, then calls its private event handlers by name
 * through Reflect.On and reads its controls through Reflect.Get. FormMain_Load runs before any
 * menu, timer or filter handler, so the grid already holds the stored requests. Time passes only
 * as fast as the loops call timer1_Tick, and any modal window a handler opens is answered through
 * Reflect.Answering.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace BulkConfirm.Tests
{
    using static Reflect;

    /// <summary>
    /// The main window's jobs through FormMain's own handlers (those that open no modal dialog).
    /// </summary>
    public class MainWindowTests
    {
        /// <summary>
        /// Writes the given requests as a fresh table, so the FormMain_Load call that follows finds
        /// exactly these rows.
        /// </summary>
        private static void Store(params BulkReq[] reqs)
        {
            var t = new BulkReqTable();
            t.BulkReqList.AddRange(reqs);
            t.Save();
        }

        [Fact]
        public void StartListsTheStoredRequestsAndCountsDownToTheNextCheck()
        {
            using (var env = new TestEnv())
            {
                // Two minutes makes the countdown below 120 ticks long; the setting is saved
                // before the form is built.
                env.Settings.appSettings.IntervalMin = 2;
                env.Settings.Save();
                Store(new BulkReq("2026/12/01 10:00:00", "医療扶助", "2026年12月", "", "", "未", "1"),
                      new BulkReq("2026/11/01 10:00:00", "患者資格有効性", "", "", "取得済み(3件)", "", "2"));
                using (var f = new FormMain())
                {
                    On(f, "FormMain_Load");
                    var grid = Get<DataGridView>(f, "dgvReqList");
                    // Column 1 shows the kind, with the stored 患者資格有効性 displayed as 日レセ患者資格有効性;
                    // column 6 holds each request number in stored order.
                    Assert.Equal(new[] { "医療扶助", "日レセ患者資格有効性" }, Column(grid, 1));
                    Assert.Equal(new[] { "1", "2" }, Column(grid, 6));
                    var status = Get<ToolStripStatusLabel>(f, "tsMes");
                    // The assertions tie one tick to one second: after 1 tick the label reads 2分,
                    // after 61 it reads 1分, and after 91 it reads 29秒, since 120 - 91 = 29.
                    On(f, "timer1_Tick");
                    Assert.Equal("依頼結果自動問合せまで 2分", status.Text);
                    for (int i = 0; i < 60; i++)
                        On(f, "timer1_Tick");
                    Assert.Equal("依頼結果自動問合せまで 1分", status.Text);
                    for (int i = 0; i < 30; i++)
                        On(f, "timer1_Tick");
                    Assert.Equal("依頼結果自動問合せまで 29秒", status.Text);
                }
            }
        }

        [Fact]
        public void ResultsAreFetchedFromTheRowMenuAndByTheTimer()
        {
            using (var env = new TestEnv().StartHosts())
            {
                string fujo, qkan, homon, fetched, shown;
                using (var osk = new OnShikaku())
                using (var qc = new QkanConnect())
                {
                    fujo = osk.CreateFujoRequest("202606");
                    homon = osk.CreateHomonRequest("20260101", "20261231");
                    qkan = osk.CreateYukoCheckQkanRequest(qc.GetPtList("", ref Program.qut));
                    fetched = osk.CreateFujoRequest("202610");
                    osk.CreateFujoResultRequest(fetched);   // its result folder is there already
                    System.Threading.Thread.Sleep(1100);    // a new session name (it counts seconds)
                    shown = osk.CreateYukoCheckQkanRequest(qc.GetPtList("", ref Program.qut));
                }
                // Stored order fixes the indices used below: 0 fujo, 1 qkan, 2 homon, 3 fetched, 4
                // shown.
                Store(new BulkReq("d", "医療扶助", "", "", "", "未", fujo),
                      new BulkReq("d", "WebQKAN資格有効性", "", "", "", "", qkan),
                      new BulkReq("d", "訪問看護", "", "", "", "未", homon),
                      new BulkReq("d", "医療扶助", "", "", "", "未", fetched),
                      new BulkReq("d", "WebQKAN資格有効性", "", "", "", "", shown));
                // One minute lets the 60 ticks below reach the automatic query.
                env.Settings.appSettings.IntervalMin = 1;
                env.Settings.Save();
                using (var f = new FormMain())
                {
                    On(f, "FormMain_Load");
                    var grid = Get<DataGridView>(f, "dgvReqList");
                    var list = Program.brTable.BulkReqList;
                    // with no row selected the row menu queries nothing
                    On(f, "結果問合せSToolStripMenuItem_Click");
                    Assert.Equal("", list[0].Result);

                    grid.Rows[1].Selected = true;
                    On(f, "結果問合せSToolStripMenuItem_Click");
                    // Only the selected row is queried: Checked turns true at index 1 alone, and
                    // its result gains the 取得済み( prefix.
                    Assert.Equal(new[] { false, true, false, false, false }, list.Select(x => x.Checked));
                    Assert.StartsWith("取得済み(", list[1].Result);

                    // 結果表示 of a validity request not yet fetched fetches it and shows its list
                    grid.Rows[4].Selected = true;
                    // button1_Click opens a modal FormYukoList, which Answering closes with
                    // Cancel; the fetched result stays in place after cancelling.
                    Assert.Equal(new[] { "FormYukoList:資格有効性結果" }, Answering(DialogResult.Cancel, () => On(f, "button1_Click")));
                    Assert.StartsWith("取得済み(", list[4].Result);

                    // Sixty ticks reach the automatic query, which marks every request checked.
                    for (int i = 0; i < 60; i++)
                        On(f, "timer1_Tick");
                    Assert.All(list, x => Assert.True(x.Checked));
                    // Only the first five characters, 取得済み(, are compared because the count after
                    // them differs per request. Index 3, fetched before it was stored, is checked
                    // but keeps an empty result column.
                    Assert.Equal(new[] { "取得済み(", "取得済み(", "取得済み(", "", "取得済み(" },
                        Column(Get<DataGridView>(f, "dgvReqList"), 4).Select(x => x.Length > 5 ? x.Substring(0, 5) : x));
                    // The 訪問看護 result is stored in a folder named by its request number, under
                    // result beside the executable.
                    Assert.True(Directory.Exists(Path.Combine(Application.StartupPath, "result", homon)));
                }
            }
        }

        [Fact]
        public void FilterShowsOnlyTheChosenKind()
        {
            using (new TestEnv())
            {
                Store(new BulkReq("d", "医療扶助", "", "", "", "未", "1"),
                      new BulkReq("d", "訪問診療", "", "", "", "未", "2"),
                      new BulkReq("d", "訪問診療資格有効性", "", "", "", "", "3"));
                using (var f = new FormMain())
                {
                    On(f, "FormMain_Load");
                    var grid = Get<DataGridView>(f, "dgvReqList");
                    // Index 2 shows only the 訪問診療 row and hides 訪問診療資格有効性, so the filter does not
                    // match on a prefix of the kind.
                    Get<ComboBox>(f, "cbFilter").SelectedIndex = 2;
                    Assert.Equal(new[] { false, true, false }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Visible));
                    Get<ComboBox>(f, "cbFilter").SelectedIndex = 0;
                    Assert.All(grid.Rows.Cast<DataGridViewRow>(), r => Assert.True(r.Visible));
                }
            }
        }

        [Fact]
        public void MinimizedToTheTrayWithBalloonMessagesAndRestored()
        {
            using (var env = new TestEnv())
            {
                env.Settings.appSettings.ChkTasktray = true;
                env.Settings.Save();
                using (var f = new FormMain())
                {
                    var icon = Get<NotifyIcon>(f, "notifyIcon1");
                    f.WindowState = FormWindowState.Minimized;
                    // The form is never shown, so the size handler is called by hand after each
                    // window-state change.
                    On(f, "FormMain_SizeChanged");
                    Assert.True(icon.Visible);
                    Assert.False(f.ShowInTaskbar);
                    // ShowMessage is private and takes two strings; with the window in the tray,
                    // the second string becomes the balloon text.
                    f.GetType().GetMethod("ShowMessage", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { "", "結果を取得しました" });
                    Assert.Equal("結果を取得しました", icon.BalloonTipText);

                    On(f, "元に戻すVToolStripMenuItem_Click");
                    On(f, "FormMain_SizeChanged");
                    Assert.Equal(FormWindowState.Normal, f.WindowState);
                    Assert.False(icon.Visible);
                    Assert.True(f.ShowInTaskbar);
                }
            }
        }

        [Fact]
        public void WindowSizeAndColumnWidthsAreKeptBetweenRuns()
        {
            using (new TestEnv())
            {
                using (var f = new FormMain())
                {
                    f.Bounds = new Rectangle(30, 40, 900, 500);
                    Get<DataGridView>(f, "dgvReqList").Columns[2].Width = 222;
                    // Closing as the user would saves the bounds and the column width. The second
                    // form is checked without FormMain_Load, so both values are applied when the
                    // form is constructed.
                    On(f, "FormMain_FormClosing", new FormClosingEventArgs(CloseReason.UserClosing, false));
                }
                using (var f = new FormMain())
                {
                    Assert.Equal(new Rectangle(30, 40, 900, 500), f.Bounds);
                    Assert.Equal(222, Get<DataGridView>(f, "dgvReqList").Columns[2].Width);
                }
            }
        }

        [Fact]
        public void VersionInformationComesFromTheAssembly()
        {
            using (var f = new VerInfoDialog())
            {
                Assert.Equal("資格一括取得ツール", Get<Label>(f, "lbProduct").Text);
                // ToString(3) keeps the major, minor and build numbers of the assembly version.
                Assert.Equal("バージョン " + typeof(FormMain).Assembly.GetName().Version.ToString(3), Get<Label>(f, "lbVersion").Text);
            }
        }
    }
}
