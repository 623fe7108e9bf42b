/*
 * Opens each result viewer on results fetched from the local hosts and checks what its grid shows.
 * A test makes a request through OnShikaku, fetches its result, and sets the form's request number
 * and mode. Load then calls OnLoad, as ShowDialog would, and reads the rows back as strings.
 * Filters are checked by reading visible rows only. The report test drives FormReportView's print
 * handlers by hand on a bitmap and counts the rows each page uses.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace BulkConfirm.Tests
{
    using static Reflect;

    /// <summary>
    /// The result viewers on results fetched from the terminal stand-in, and the printed list.
    /// </summary>
    public class ResultViewTests
    {
        // Opens the viewer as ShowDialog would (its Load event), and returns its grid's rows.
        private static List<string[]> Load(Form f, string grid)
        {
            // Reflect.Call walks up from the form's type, so this reaches an OnLoad override if
            // there is one, otherwise Form.OnLoad, which raises Load.
            Call(f, "OnLoad", EventArgs.Empty);
            return Rows(f, grid);
        }

        private static List<string[]> Rows(Form f, string grid, bool visibleOnly = false)
        {
            // Every cell becomes a string, with null read as "", so rows compare directly with
            // string arrays; visibleOnly drops rows a filter has hidden.
            return Get<DataGridView>(f, grid).Rows.Cast<DataGridViewRow>().Where(r => !visibleOnly || r.Visible)
                .Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => c.Value?.ToString() ?? "").ToArray()).ToList();
        }

        [Fact]
        public void FujoResultListsTheRecipientsOfTheMonth()
        {
            using (new TestEnv().StartHosts())
            using (var osk = new OnShikaku())
            {
                var ukeNo = osk.CreateFujoRequest("202606");
                Assert.True(osk.CreateFujoResultRequest(ukeNo).Checked);
                using (var f = new FormResult { pUkeNo = ukeNo })
                {
                    var rows = Load(f, "dgvResult");
                    // Six recipients come back: lbKensu counts them with 件, and the grid has one
                    // row for each.
                    Assert.Equal("6件", Get<Label>(f, "lbKensu").Text);
                    Assert.Equal(new[] { "12131017", "1234567", "山田　太郎(ヤマダ　タロウ)", "男", "S25. 4. 1", "R 7. 4. 1", "", "" }, rows[0]);
                    Assert.Equal(new[] { "12116014", "1234567", "R 7.10. 1", "R 8. 9.30" }, new[] { rows[2][0], rows[2][1], rows[2][5], rows[2][6] });
                    Assert.Equal(6, rows.Count);
                }
            }
        }

        [Fact]
        public void ConsentResultsListEachPersonsCardsAndConsentsAndKeepWhatRegistrationNeeds()
        {
            using (new TestEnv().StartHosts())
            using (var osk = new OnShikaku())
            {
                // オンライン診療: 佐藤 花子 (health insurance card) and 林 勇 (medical assistance)
                var ukeNo = osk.CreateOnsinRequest("20261001", "20261130", "", "");
                Assert.True(osk.CreateOnsinResultRequest(ukeNo).Checked);
                using (var f = new FormResult2 { pUkeNo = ukeNo, viewmode = 1 })
                {
                    var rows = Load(f, "dgvResult");
                    Assert.Equal("オンライン診療 同意済資格確認結果", f.Text);
                    Assert.Equal(new[] { "0000002002", "有効", "被保険者証（一般）", "佐藤　花子(サトウ　ハナコ)", "女", "S23.11.23", "39131015", "", "12345678", "",
                        "R 5.11.23", "", "R 8.10.15", "R 9.10.14", "○", "○", "○", "○", "○", "", "" }, rows[0]);
                    Assert.Equal(new[] { "0000001009", "医療扶助", "12136020", "3456782", "R 8. 7. 1" }, new[] { rows[1][0], rows[1][2], rows[1][6], rows[1][8], rows[1][10] });

                    // horList keeps the fields registration needs for each person: the raw birth
                    // date and sex code beside the grid's formatted ones, and ResultList as XML
                    // text whose insured number matches column 8 of the first row.
                    var hor = Get<List<HouOnResult>>(f, "horList")[0];
                    Assert.Equal(new[] { "3", "1312345678", "1", "1" }, new[] { hor.MsHead.ReferenceClassification, hor.MsHead.MedicalInstitutionCode, hor.MsBody.PrescriptionIssueSelect, hor.MsBody.QualificationValidity });
                    Assert.Equal(new[] { "19481123", "2", "150-0001", "20261015" }, new[] { hor.Birth, hor.Sex, hor.Zip, hor.DouiFrom });
                    Assert.Equal("12345678", XElement.Parse(hor.ResultList).Element("ResultOfQualificationConfirmation").Element("InsuredIdentificationNumber").Value);
                }

                // 訪問看護: the same result format in the WebQKAN registration form
                ukeNo = osk.CreateHomonRequest("20261101", "20261130");
                Assert.True(osk.CreateHomonResultRequest(ukeNo).Checked);
                // FormResult3 reads the same result format, with each person's name in column 3.
                using (var f = new FormResult3 { pUkeNo = ukeNo })
                    Assert.Equal(new[] { "山田　太郎(ヤマダ　タロウ)", "山本　恵子(ヤマモト　ケイコ)" }, Load(f, "dgvResult").Select(r => r[3]));
            }
        }

        [Fact]
        public void ValidityListShowsEachPatientsCardAndFiltersByValidity()
        {
            using (new TestEnv().StartHosts())
            using (var osk = new OnShikaku())
            using (var oc = new OrcaConnect())
            {
                // GetPtList returns one list per id, flattened here into one list; eight ids are
                // queried and the label reports seven rows.
                var pts = new[] { "00001", "00002", "00003", "00004", "00005", "00006", "00007", "00008" }.SelectMany(id => oc.GetPtList(id)).ToList();
                var ukeNo = osk.CreateYukoCheckRequest(pts);
                Assert.True(osk.CreateYukoCheckResultRequest(ukeNo).Checked);
                using (var f = new FormYukoList { pUkeNo = ukeNo, pKbn = "日レセ患者資格有効性" })
                {
                    var rows = Load(f, "dgvResList");
                    Assert.Equal("7件", Get<Label>(f, "lbKensu").Text);
                    Assert.Equal(new[] { "00004", "無効（新しい資格あり）", "被保険者証（一般）", "鈴木　陽子(スズキ　ヨウコ)", "女", "H 2. 5. 5", "01130012", "1234", "567", "01", "H27. 4. 1", "R 8. 3.31", "3" }, rows[3]);

                    var combo = Get<ComboBox>(f, "comboBox1");
                    // Index 1 hides the valid rows and leaves five; index 2 keeps only the two
                    // rows that are invalid or have no matching qualification.
                    combo.SelectedIndex = 1; // 有効以外
                    Assert.Equal(new[] { "00003", "00004", "00005", "00006", "00007" }, Rows(f, "dgvResList", true).Select(r => r[0]));
                    combo.SelectedIndex = 2; // 無効・該当資格なし
                    Assert.Equal(new[] { "00003", "00005" }, Rows(f, "dgvResList", true).Select(r => r[0]));
                }
            }
        }

        [Fact]
        public void VisitValidityListAddsTheCertificatesFromOrcaAndWebQkanPatients()
        {
            using (new TestEnv().StartHosts())
            using (var osk = new OnShikaku())
            {
                List<PTList> pts;
                using (var oc = new OrcaConnect())
                    pts = oc.GetPtList("00002");
                var ukeNo = osk.CreateHoumonYukoCheckRequest(pts);
                Assert.True(osk.CreateHoumonYukoCheckResultRequest(ukeNo).Checked);
                using (var f = new FormYukoList2 { pUkeNo = ukeNo, viewmode = 0 })
                {
                    // With viewmode 0 there is one ORCA patient; column 13 carries the certificate
                    // found for it, and column 14 is empty.
                    var row = Assert.Single(Load(f, "dgvResList"));
                    Assert.Equal(new[] { "00002", "有効", "限度額適用・標準負担額減額認定証", "" }, new[] { row[0], row[1], row[13], row[14] });
                }

                // A local table is passed by ref, so Program.qut is left as StartHosts set it.
                QkanUserTable qut = null;
                using (var qc = new QkanConnect())
                    pts = qc.GetPtList("", ref qut);
                ukeNo = osk.CreateKangoYukoCheckRequest(pts);
                Assert.True(osk.CreateHoumonYukoCheckResultRequest(ukeNo).Checked);
                // viewmode 1 heads column 0 with 利用者コード for WebQKAN users. The joined columns are
                // code, card type, start and end of the period, and certificate.
                using (var f = new FormYukoList2 { pUkeNo = ukeNo, viewmode = 1 })
                {
                    var rows = Load(f, "dgvResList");
                    Assert.Equal("利用者コード", Get<DataGridView>(f, "dgvResList").Columns[0].HeaderText);
                    // each row's 区分; the 医療扶助 card's period from its medical ticket
                    Assert.Equal(new[] { "0001|被保険者証（一般）|R 7. 8. 1||限度額適用・標準負担額減額認定証", "0002|被保険者証（一般）|R 6. 4. 1||",
                        "0003|医療扶助|R 7.10. 1|R 8. 9.30|", "0010|被保険者証（一般）|R 4. 4. 1||限度額適用区分認定証" },
                        rows.Select(r => string.Join("|", r[0], r[2], r[10], r[11], r[13])));
                }
            }
        }

        [Fact]
        public void ReportPrintsALongListOnAsManyPagesAsItNeeds()
        {
            var dt = new DataSet1.DataTable1DataTable();
            for (var i = 0; i < 100; i++)
                dt.Rows.Add(i.ToString("D5"), "有効", "", "山田　太郎(ヤマダ　タロウ)", "男", "S25. 4. 1", "12131017", "", "1234567", "", "R 7. 4. 1", "");
            using (var f = new FormReportView { pDT = dt, pReportName = "日レセ患者資格有効性 結果リスト" })
            using (var bmp = new Bitmap(1169, 827))
            using (var g = Graphics.FromImage(bmp))
            {
                // BeginPrint runs first because it starts iRow, the position in pDT that each
                // PrintPage call advances. The rows a page took are the difference in iRow before
                // and after that call.
                Call(f, "printDocument1_BeginPrint", null, new PrintEventArgs());
                var perPage = new List<int>();
                PrintPageEventArgs e;
                // HasMorePages ends the loop after the last page, and the 20-page cap stops it if
                // that never happens.
                do
                {
                    var before = Get<int>(f, "iRow");
                    e = new PrintPageEventArgs(g, new Rectangle(40, 40, 1089, 747), new Rectangle(0, 0, 1169, 827), new PageSettings());
                    Call(f, "printDocument1_PrintPage", null, e);
                    perPage.Add(Get<int>(f, "iRow") - before);
                } while (e.HasMorePages && perPage.Count < 20);

                // every row once, full pages then the rest
                Assert.Equal(100, perPage.Sum());
                Assert.InRange(perPage.Count, 2, 10);
                Assert.All(perPage.Take(perPage.Count - 1), n => Assert.Equal(perPage[0], n));
                Assert.InRange(perPage.Last(), 1, perPage[0]);
            }
        }
    }
}
