using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace BulkConfirm.Tests
{
    using static Reflect;

    /// <summary>
    /// FormSetting, FormUpdate, frmEmg and RevMsgWindow, through their handlers against the stand-ins.
    /// </summary>
    public class DialogTests
    {
        [Fact]
        public void SettingsDialogSavesOnOkAndCancelAfterTheTerminalCheckRestoresTheFile()
        {
            using (new TestEnv().StartHosts())
            {
                using (var f = new FormSetting())
                {
                    Get<NumericUpDown>(f, "nuInterval").Value = 12;
                    Get<CheckBox>(f, "chkUseEmg").Checked = false;
                    // SelectedIndex 2 comes back below as PDFName 3, so this setting is stored one
                    // above the combo index, while cbKana's index 1 is stored as Kana 1 unchanged.
                    Get<ComboBox>(f, "cbPDFName").SelectedIndex = 2;
                    Get<ComboBox>(f, "cbKana").SelectedIndex = 1;
                    // The handler is called directly with a null sender. A new SetDoc made
                    // afterwards must see its values, so it has written the settings file by the
                    // time it returns.
                    Call(f, "btnOK_Click", null, EventArgs.Empty);
                }
                var a = new SetDoc().appSettings;
                // The values are compared as one array so a failure shows all five. nuInterval's
                // 12 returns as decimal 12m, and HospCode keeps the environment's code because
                // this dialog never touched it.
                Assert.Equal(new object[] { 12m, false, 3, 1, "1312345678" }, new object[] { a.IntervalMin, a.UseEmg, a.PDFName, a.Kana, a.HospCode });

                using (var f = new FormSetting())
                    Assert.StartsWith("オンライン資格確認端末と疎通できました", (string)Call(f, "CommCheck"));

                // the check saves what is typed (here no institution code, which the terminal refuses); Cancel puts the file back
                using (var f = new FormSetting())
                {
                    Get<TextBox>(f, "txHospCode").Text = "";
                    Assert.StartsWith("オンライン資格確認端末と疎通できませんでした", (string)Call(f, "CommCheck"));
                    // A new SetDoc read straight after the failed check already sees the empty
                    // code.
                    Assert.Equal("", new SetDoc().appSettings.HospCode);
                    // FormClosed is raised by hand with null arguments, as closing without OK
                    // would raise it. The restored code is then read after the form is disposed.
                    Call(f, "FormSetting_FormClosed", null, null);
                }
                Assert.Equal("1312345678", new SetDoc().appSettings.HospCode);
            }
        }

        [Fact]
        public void OrcaAndQkanChecksUseTheTypedValues()
        {
            using (new TestEnv().StartHosts())
            using (var f = new FormSetting())
            {
                Assert.Equal("日レセに接続できました。", Call(f, "OrcaCheck"));
                Assert.Equal("WebQKANに接続できました。", Call(f, "QkanCheck"));
                // Only the typed port changes and nothing is saved, so this failure shows that
                // OrcaCheck reads the text box. A FreePort number is expected to have no listener.
                Get<TextBox>(f, "txPort").Text = TestEnv.FreePort().ToString();
                Assert.StartsWith("日レセに接続できませんでした。\r\n", (string)Call(f, "OrcaCheck"));
            }
        }

        [Fact]
        public void UpdateSaysWhetherTheSourceHasANewerVersion()
        {
            using (var env = new TestEnv().StartHosts())
            using (var f = new FormUpdate())
            {
                Call(f, "CheckVersion");    // the stand-in of the sample settings has 1.0.1
                // lbNow, lbNew and lbMes are asserted together: current version, source version,
                // and the verdict for 1.0.0 against 1.0.1.
                Assert.Equal(new[] { "1.0.0", "1.0.1", "新しいバージョンがあります。" },
                    new[] { Get<Label>(f, "lbNow").Text, Get<Label>(f, "lbNew").Text, Get<Label>(f, "lbMes").Text });

                int port = TestEnv.FreePort();
                // The URL is saved to the settings, and the open form's next CheckVersion already
                // goes to the new address.
                env.Settings.appSettings.UpdateURL = "http://127.0.0.1:" + port + "/version";
                env.Settings.Save();
                // A source answering the same 1.0.0 yields the up-to-date message.
                using (var same = new StubHosts.UpdateHost(port, "1.0.0"))
                {
                    same.Start();
                    Call(f, "CheckVersion");
                    Assert.Equal("お使いのバージョンは最新です。", Get<Label>(f, "lbMes").Text);
                }
                // The using block has disposed that host, so nothing listens at the saved URL any
                // more and the check reports failure.
                Call(f, "CheckVersion");
                Assert.StartsWith("最新バージョンを確認できませんでした。", Get<Label>(f, "lbMes").Text);
            }
        }

        [Fact]
        public void EmergencyRequestListsTheSavedPdfsOrSaysWhatWentWrong()
        {
            using (new TestEnv().StartHosts())
            using (var f = new frmEmg())
            {
                Assert.Equal("保険者番号と番号を入力して下さい。", Call(f, "GetEmergency"));

                Get<TextBox>(f, "txHokensya").Text = "39131015";
                Get<TextBox>(f, "txBango").Text = "12345678";
                Get<DateTimePicker>(f, "dtpBirth").Value = new DateTime(1948, 11, 23);
                Get<ComboBox>(f, "cbSex").SelectedIndex = 1;
                Get<RadioButton>(f, "rbKbn2").Checked = true;
                Get<CheckBox>(f, "chkDoui").Checked = true;
                // An empty return means success, and the fetched PDFs are then listed by name in
                // lstPdf.
                Assert.Equal("", Call(f, "GetEmergency"));
                // The names are sorted so the assertion does not depend on the order in which they
                // were listed.
                var items = Get<ListBox>(f, "lstPdf").Items.Cast<string>().OrderBy(x => x).ToArray();
                Assert.Equal(new[] { "EmergencyMedication.pdf", "EmergencySummary.pdf" }, items);
                // Each listed name must be a file in the form's sPdfDir whose text starts with the
                // PDF signature.
                Assert.All(items, x => Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(Get<string>(f, "sPdfDir"), x))));

                System.Threading.Thread.Sleep(1100);  // a new session name (it counts seconds)
                Get<TextBox>(f, "txBango").Text = "99999999";
                Assert.Equal("該当する資格情報が存在しません", Call(f, "GetEmergency"));
            }
        }

        [Fact]
        public void MessageWindowReturnsThePressedButtonAndTheCheckBox()
        {
            using (var w = new RevMsgWindow())
            {
                w.ShowCheck();
                w.SetImage(MessageBoxIcon.Question);
                w.SetResult("btYesNoCancel");
                w.SetMessage("登録しますか？");
                w.SetDefButton(MessageBoxDefaultButton.Button2);
                var bts = Get<Button[]>(w, "buttons");
                // btYesNoCancel yields three buttons, captioned in this order.
                Assert.Equal(new[] { "はい", "いいえ", "キャンセル" }, bts.Select(b => b.Text));
                // Button2 as the default makes the second button, いいえ, the form's AcceptButton.
                Assert.Same(bts[1], w.AcceptButton);

                Get<CheckBox>(w, "chkBox").Checked = true;
                Call(w, "button_Click", bts[2], EventArgs.Empty);
                // Pressing the third button with the box ticked gives btRtn 2, the button's
                // zero-based position, and ckRtn 1.
                Assert.Equal(new[] { 2, 1 }, new[] { w.btRtn, w.ckRtn });
            }
        }
    }
}
