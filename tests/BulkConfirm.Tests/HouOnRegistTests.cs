using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace BulkConfirm.Tests
{
    /// <summary>
    /// FormResult2: 日レセ登録 of consent results, and the drug / health-check PDFs, against the stand-ins.
    /// </summary>
    public class HouOnRegistTests
    {
        // the form's own event raisers (Load as ShowDialog raises it, FormClosed as closing does)
        private static void Raise(Form f, string name, EventArgs e)
        {
            // OnLoad and OnFormClosed are protected virtuals on Form, hence the NonPublic lookup;
            // Invoke still dispatches to any override. A wrong name makes GetMethod return null
            // and Invoke throw.
            typeof(Form).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { e });
        }

        private static T C<T>(Form f, string name) where T : Control
        {
            // Find with true also searches nested containers. [0] takes the first match and throws
            // IndexOutOfRangeException when nothing has that name.
            return (T)f.Controls.Find(name, true)[0];
        }

        [Fact]
        public void RegistrationFindsOrAddsEachPersonInOrcaAndWritesTheirFaceFile()
        {
            using (var env = new TestEnv().StartHosts())
            using (var osk = new OnShikaku())
            {
                var face = env.Dir("face");
                // 佐藤 花子 is ORCA's 00002 on the same card; 林 勇 is not in ORCA
                var ukeNo = osk.CreateOnsinRequest("20261001", "20261130", "", "");
                // The answer to the new reception number is fetched, and Checked is set as for a
                // fetched answer.
                Assert.True(osk.CreateOnsinResultRequest(ukeNo).Checked);
                // The request must be in Program.brTable for RegistOrca to mark it 登録済, which the
                // freshly read table confirms below.
                Program.brTable.BulkReqList.Add(new BulkReq("", "オンライン診療", "", "", "", "未", ukeNo));
                using (var f = new FormResult2 { pUkeNo = ukeNo, viewmode = 1 })
                {
                    Raise(f, "OnLoad", EventArgs.Empty);
                    Assert.True(f.RegistOrca());
                    // The grid rows follow the answer's order: the existing 佐藤 first, then the
                    // newly added 林.
                    Assert.Equal(new[] { "既存患者・取込ファイル作成", "新規患者登録・取込ファイル作成" },
                        C<DataGridView>(f, "dgvResult").Rows.Cast<DataGridViewRow>().Select(r => r.Cells["登録結果"].Value));
                }
                using (var oc = new OrcaConnect())
                    Assert.Contains(oc.GetPatient("1955-11-03", "1"), p => p.Name == "林　勇");
                // One face file per person, named with the institution code 1312345678, each
                // carrying that person's insurer and insured numbers.
                var faces = Directory.GetFiles(face, "OQSsiquc01res_face_1312345678_*.xml").Select(File.ReadAllText).ToList();
                Assert.Equal(2, faces.Count);
                Assert.Contains(faces, x => x.Contains("<InsurerNumber>39131015</InsurerNumber>") && x.Contains("<InsuredIdentificationNumber>12345678<"));
                Assert.Contains(faces, x => x.Contains("<InsurerNumber>12136020</InsurerNumber>") && x.Contains("<InsuredIdentificationNumber>3456782<"));
                Assert.Equal("登録済", new BulkReqTable().BulkReqList.Single().Regist);

                // 渡辺 健 is ORCA's 00008 with only a 生活保護 public insurance, not his A1 card: found, never added
                var ukeNo2 = osk.CreateHomonRequest("20261201", "20261231");
                Assert.True(osk.CreateHomonResultRequest(ukeNo2).Checked);
                using (var f = new FormResult2 { pUkeNo = ukeNo2 })
                {
                    Raise(f, "OnLoad", EventArgs.Empty);
                    Assert.True(f.RegistOrca());
                    // Running RegistOrca a second time still reports an existing patient, and the
                    // single GetPatient hit below shows that neither run added a record.
                    Assert.True(f.RegistOrca());
                    Assert.Equal("既存患者・取込ファイル作成", C<DataGridView>(f, "dgvResult").Rows[0].Cells["登録結果"].Value);
                }
                using (var oc = new OrcaConnect())
                    Assert.Single(oc.GetPatient("1960-09-09", "1"));
            }
        }

        [Fact]
        public void DrugPdfIsSavedUnderTheNameRuleAndTheTerminalAnswersWhereNoConsent()
        {
            using (var env = new TestEnv().StartHosts())
            using (var osk = new OnShikaku())
            {
                var a = env.Settings.appSettings;
                a.ChkPDF = true;
                a.PDFName = 2; // 患者名_種類_患者ID_日時
                // PDFMonth is saved along with the name rule and the PDF switch before the form is
                // built.
                a.PDFMonth = 12;
                env.Settings.Save();
                // 訪問診療: 山田 太郎 and 佐藤 花子, who consented to drug information but not to health checks
                var ukeNo = osk.CreateHomonRequest("20260401", "20260630");
                Assert.True(osk.CreateHomonResultRequest(ukeNo).Checked);
                using (var f = new FormResult2 { pUkeNo = ukeNo })
                {
                    Raise(f, "OnLoad", EventArgs.Empty);
                    var dgv = C<DataGridView>(f, "dgvResult");
                    // Setting CurrentCell selects the second person; column 3 shows the name with
                    // the kana in parentheses.
                    dgv.CurrentCell = dgv.Rows[1].Cells[0];
                    Assert.Equal("佐藤　花子(サトウ　ハナコ)", dgv.CurrentRow.Cells[3].Value);
                    // The two buttons follow each person's consent: drug information enabled,
                    // health checks disabled.
                    Assert.Equal(new[] { true, false }, new[] { C<Button>(f, "btnYakuzai").Enabled, C<Button>(f, "btnKensin").Enabled });

                    // An empty return means the drug PDF was saved. Asking for the health-check
                    // PDF returns the terminal's no-consent message instead.
                    Assert.Equal("", f.GetPdf(false));
                    // Under rule 2 the file is named name_kind_patient ID_date, with today's date
                    // as yyyyMMdd and an upper-case .PDF extension.
                    Assert.True(File.Exists(Path.Combine(a.PDFDir, $"佐藤　花子_薬剤・診療情報_00002_{DateTime.Now:yyyyMMdd}.PDF")));
                    Assert.Equal("閲覧同意情報が存在しません", f.GetPdf(true));
                    // 山田 太郎 is ORCA's 00001 with only a 生活保護 public insurance: his PDF keeps that number
                    dgv.CurrentCell = dgv.Rows[0].Cells[0];
                    Assert.Equal("", f.GetPdf(false));
                    Assert.True(File.Exists(Path.Combine(a.PDFDir, $"山田　太郎_薬剤・診療情報_00001_{DateTime.Now:yyyyMMdd}.PDF")));

                    Assert.NotEmpty(Directory.GetFiles(a.ResDir, "*.pdf"));
                    Raise(f, "OnFormClosed", new FormClosedEventArgs(CloseReason.UserClosing));
                    // Raising OnFormClosed removes the downloaded PDFs from ResDir.
                    Assert.Empty(Directory.GetFiles(a.ResDir, "*.pdf"));
                }
            }
        }
    }
}
