/*
 * Shows the results of a bulk qualification check, read from XML files under a result folder named
 * after pUkeNo beside the executable, as one grid row per insurance record. The caller sets
 * pUkeNo, pKbn and viewmode before the form loads. Load then runs ReadResultOrca or ReadResultQkan
 * by viewmode; each parses every XML file, fills in patient details through its connection class
 * and collects the entries in horTable. ReadResultList turns horTable into grid rows and colours
 * the validity cell. The combo box hides rows by the raw code kept in the hidden last column, and
 * the print button hands the visible rows to FormReportView.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace BulkConfirm
{
    public partial class FormYukoList : Form
    {
        /// <summary>
        /// Receipt number; it names the result subfolder read in Load, so it must be set before the
        /// form is shown.
        /// </summary>
        public string pUkeNo = "";
        /// <summary>
        /// Category text shown in lbKbn and reused as the start of the printed report title.
        /// </summary>
        public string pKbn = "";
        /// <summary>
        /// Chooses the result reader in Load, the first column header in SetMode and the
        /// patient-number caption in the printed report; a value other than 0 or 1 reads no result
        /// files.
        /// </summary>
        public int viewmode = 0; //0: orca 1:qkan
        /// <summary>
        /// Collects one entry per BulkConfirmUnit across every file read; ReadResultList clears
        /// only the grid, not this table.
        /// </summary>
        protected readonly HouOnResTable horTable = new HouOnResTable();
        readonly SetDoc sd = new SetDoc();

        public FormYukoList()
        {
            InitializeComponent();
            // Window position and size and the column widths are restored from the settings that
            // FormYukoList_FormClosing saves.
            Bounds = sd.appSettings.FrmYukoListRect;
            ColWidth.SetWidth(dgvResList, sd.appSettings.YukoListColNew);
        }

        private void FormYukoList_Load(object sender, System.EventArgs e)
        {
            // SetMode runs first so the first column header is already set when rows are added.
            SetMode();
            lbUkeNo.Text = pUkeNo;
            lbKbn.Text = pKbn;
            // Example: with pUkeNo "123" the folder read is result\123 under
            // Application.StartupPath.
            var resPath = Path.Combine(Application.StartupPath, "result", pUkeNo);
            if(!Directory.Exists(resPath))
                MessageBox.Show("結果が取得されていません");
            else
            {
                if (viewmode == 1)
                    ReadResultQkan(resPath);
                else if (viewmode == 0)
                    ReadResultOrca(resPath);
            }
            // Runs even when the folder is missing, so the grid is rebuilt from whatever horTable
            // holds.
            ReadResultList();
        }

        private void FormYukoList_FormClosing(object sender, FormClosingEventArgs e)
        {
            sd.ReLoad();
            // When the form is maximized or minimized, Bounds holds that state's size, so
            // RestoreBounds is stored instead and the next open comes back as a normal window.
            if (WindowState == FormWindowState.Normal)
                sd.appSettings.FrmYukoListRect = Bounds;
            else
                sd.appSettings.FrmYukoListRect = RestoreBounds;
            sd.appSettings.YukoListColNew = ColWidth.GetWidth(dgvResList);
            sd.Save();
        }

        /// <summary>
        /// Orca結果読込み
        /// </summary>
        private void ReadResultOrca(string sPath)
        {
            using (var oc = new OrcaConnect())
            {
                var iKensu = 0;
                // Every .xml file in the folder and all its subfolders is read, in the order the
                // file system returns them.
                foreach (var xPath in Directory.GetFileSystemEntries(sPath, "*.xml", SearchOption.AllDirectories))
                {
                    var xdoc = XDocument.Load(xPath);
                    var sKen = StrUty.GetValue(xdoc.Descendants("NumberOfNormalProcessing"));
                    // Counts are summed across files: two files reporting 30 and 12 give "42件".
                    // int.Parse throws if the extracted text is not an integer.
                    iKensu += int.Parse(sKen);
                    foreach (var xItem in xdoc.Descendants("BulkConfirmUnit"))
                    {
                        var hou = new HouOnResult();
                        // A unit with confirmation results gets one HokenInfo per result; a unit
                        // without them gets the search keys that were sent, with no card class and
                        // empty dates.
                        if (xItem.Descendants("ResultOfQualificationConfirmation").Count() > 0)
                        {
                            foreach (var xHoken in xItem.Descendants("ResultOfQualificationConfirmation"))
                            {
                                var hInfo = new HokenInfo
                                {
                                    HokenKbn = StrUty.GetValue(xHoken.Descendants("InsuredCardClassification")),
                                    HokensyaNo = StrUty.GetValue(xHoken.Descendants("InsurerNumber")),
                                    Kigo = StrUty.GetValue(xHoken.Descendants("InsuredCardSymbol")),
                                    Bango = StrUty.GetValue(xHoken.Descendants("InsuredIdentificationNumber")),
                                    Eda = StrUty.GetValue(xHoken.Descendants("InsuredBranchNumber"))
                                };
                                if (hInfo.HokenKbn == "A1")
                                {
                                    hInfo.ShikakuFrom = StrUty.GetValue(xHoken.Descendants("MedicalTicketValidDate"));
                                    hInfo.ShikakuTo = StrUty.GetValue(xHoken.Descendants("MedicalTicketExpirationDate"));
                                }
                                else
                                {
                                    hInfo.ShikakuFrom = StrUty.GetValue(xHoken.Descendants("InsuredCardValidDate"));
                                    hInfo.ShikakuTo = StrUty.GetValue(xHoken.Descendants("InsuredCardExpirationDate"));
                                }
                                // The two certificate classes are read for every confirmed record,
                                // whatever its card class.
                                hInfo.GentekiKbn = StrUty.GetValue(xHoken.Descendants("LimitApplicationCertificateClassification"));
                                hInfo.ToksituKbn = StrUty.GetValue(xHoken.Descendants("SpecificDiseasesCertificateClassification"));
                                hou.Hoken.Add(hInfo);
                            }
                        }
                        else
                        {
                            foreach (var xHoken in xItem.Descendants("QualificationConfirmSearchInfo"))
                            {
                                var hInfo = new HokenInfo
                                {
                                    HokensyaNo = StrUty.GetValue(xHoken.Descendants("InsurerNumber")),
                                    Kigo = StrUty.GetValue(xHoken.Descendants("InsuredCardSymbol")),
                                    Bango = StrUty.GetValue(xHoken.Descendants("InsuredIdentificationNumber")),
                                    Eda = StrUty.GetValue(xHoken.Descendants("InsuredBranchNumber")),
                                    ShikakuFrom = "",
                                    ShikakuTo = ""
                                };
                                hou.Hoken.Add(hInfo);
                            }
                        }

                        // ArbitraryIdentifier is both the number shown in the first column and the
                        // key passed to GetPtList.
                        hou.SyokaiNo = StrUty.GetValue(xItem.Descendants("ArbitraryIdentifier"));
                        var lPt = oc.GetPtList(hou.SyokaiNo);
                        // Only the first match is used; with no match, the name, kana, sex and
                        // birth date are left as HouOnResult sets them.
                        if (lPt.Count > 0)
                        {
                            hou.Name = lPt[0].Name;
                            hou.Kana = lPt[0].Kana;
                            hou.Sex = lPt[0].Sex;
                            hou.Birth = StrUty.GetSeireki(lPt[0].Birth, "yyyy/MM/dd");
                        }

                        // Status "1" stores the validity code, which ReadResultList colours and
                        // the filter matches. Any other status stores the message text, which
                        // matches no colour case and is shown only with filter 0 or 1.
                        if (StrUty.GetValue(xItem.Descendants("ProcessingResultStatus")) == "1")
                            hou.Valid = StrUty.GetValue(xItem.Descendants("QualificationValidity"));
                        else
                            hou.Valid = StrUty.GetValue(xItem.Descendants("ProcessingResultMessage"));
                        horTable.AddResult(hou);
                    }
                }
                // The count label shows the summed normal-processing counts from the files, not
                // the number of rows in the grid.
                lbKensu.Text = $"{iKensu}件";
            }
        }

        /// <summary>
        /// Qkan結果読込み
        /// </summary>
        private void ReadResultQkan(string sPath)
        {
            using (var qc = new QkanConnect())
            {
                var iKensu = 0;
                foreach (var xPath in Directory.GetFileSystemEntries(sPath, "*.xml", SearchOption.AllDirectories))
                {
                    var xdoc = XDocument.Load(xPath);
                    var sKen = StrUty.GetValue(xdoc.Descendants("NumberOfNormalProcessing"));
                    iKensu += int.Parse(sKen);
                    foreach (var xItem in xdoc.Descendants("BulkConfirmUnit"))
                    {
                        var hou = new HouOnResult();
                        if (xItem.Descendants("ResultOfQualificationConfirmation").Count() > 0)
                        {
                            foreach (var xHoken in xItem.Descendants("ResultOfQualificationConfirmation"))
                            {
                                var hInfo = new HokenInfo
                                {
                                    HokenKbn = StrUty.GetValue(xHoken.Descendants("InsuredCardClassification")),
                                    HokensyaNo = StrUty.GetValue(xHoken.Descendants("InsurerNumber")),
                                    Kigo = StrUty.GetValue(xHoken.Descendants("InsuredCardSymbol")),
                                    Bango = StrUty.GetValue(xHoken.Descendants("InsuredIdentificationNumber")),
                                    Eda = StrUty.GetValue(xHoken.Descendants("InsuredBranchNumber"))
                                };
                                // As in ReadResultOrca, card class "A1" takes its period from the
                                // MedicalTicket dates and every other class from the InsuredCard dates.
                                var sDates = hInfo.HokenKbn == "A1" ? "MedicalTicket" : "InsuredCard";
                                // The element names are built by joining strings, so class "A1"
                                // reads MedicalTicketValidDate and MedicalTicketExpirationDate;
                                // these must stay in step with the names ReadResultOrca writes out
                                // in full.
                                hInfo.ShikakuFrom = StrUty.GetValue(xHoken.Descendants(sDates + "ValidDate"));
                                hInfo.ShikakuTo = StrUty.GetValue(xHoken.Descendants(sDates + "ExpirationDate"));
                                hInfo.GentekiKbn = StrUty.GetValue(xHoken.Descendants("LimitApplicationCertificateClassification"));
                                hInfo.ToksituKbn = StrUty.GetValue(xHoken.Descendants("SpecificDiseasesCertificateClassification"));
                                hou.Hoken.Add(hInfo);
                            }
                        }
                        else
                        {
                            foreach (var xHoken in xItem.Descendants("QualificationConfirmSearchInfo"))
                            {
                                var hInfo = new HokenInfo
                                {
                                    HokensyaNo = StrUty.GetValue(xHoken.Descendants("InsurerNumber")),
                                    Kigo = StrUty.GetValue(xHoken.Descendants("InsuredCardSymbol")),
                                    Bango = StrUty.GetValue(xHoken.Descendants("InsuredIdentificationNumber")),
                                    Eda = StrUty.GetValue(xHoken.Descendants("InsuredBranchNumber")),
                                    ShikakuFrom = "",
                                    ShikakuTo = ""
                                };
                                hou.Hoken.Add(hInfo);
                            }
                        }

                        // Here the identifier is only a lookup key; the number shown comes from
                        // Patient_Code of the record that GetPatientData returns.
                        var ptNum = StrUty.GetValue(xItem.Descendants("ArbitraryIdentifier"));
                        var qPt = qc.GetPatientData(ptNum);
                        hou.SyokaiNo = qPt.Patient_Code;
                        // Family and given names are joined with one space; the kana are joined
                        // the same way.
                        hou.Name = $"{qPt.Family_Name} {qPt.First_Name}";
                        hou.Kana = $"{qPt.Family_Name_Kana} {qPt.First_Name_Kana}";
                        hou.Sex = StrUty.GetSexCode(qPt.Sex);
                        // The birthday is passed with the "yyyyMMdd" format, whereas
                        // ReadResultOrca uses "yyyy/MM/dd".
                        hou.Birth = StrUty.GetSeireki(qPt.Birthday, "yyyyMMdd");
                        if (StrUty.GetValue(xItem.Descendants("ProcessingResultStatus")) == "1")
                            hou.Valid = StrUty.GetValue(xItem.Descendants("QualificationValidity"));
                        else
                            hou.Valid = StrUty.GetValue(xItem.Descendants("ProcessingResultMessage"));
                        horTable.AddResult(hou);
                    }
                }
                lbKensu.Text = $"{iKensu}件";
            }
        }

        /// <summary>
        /// 結果リスト表示
        /// </summary>
        private void ReadResultList()
        {
            // Clears earlier rows so that each call rebuilds the grid from horTable.
            dgvResList.Rows.Clear();
            foreach (var hrt in horTable.HouOnResList)
            {
                if (hrt.Hoken.Count > 0)
                {
                    // A patient with two insurance records gets two rows, and the patient columns
                    // are repeated on each.
                    foreach (var ht in hrt.Hoken)
                    {
                        // The 13 values follow the column order set in the designer; the last one
                        // fills the hidden 資格区分 column with the raw Valid value, which the
                        // colouring, the filter and the print code read as cell 12.
                        dgvResList.Rows.Add(hrt.SyokaiNo,
                            StrUty.GetValidity(hrt.Valid),
                            StrUty.GetHokenKbn(ht.HokenKbn),
                            $"{hrt.Name}({hrt.Kana})",
                            StrUty.GetSex(hrt.Sex),
                            StrUty.GetWarekiAlpha(hrt.Birth),
                            ht.HokensyaNo,
                            ht.Kigo,
                            ht.Bango,
                            ht.Eda,
                            StrUty.GetWarekiAlpha(ht.ShikakuFrom),
                            StrUty.GetWarekiAlpha(ht.ShikakuTo),
                            hrt.Valid
                        );
                    }
                }
                else
                {
                    // With no insurance records, one row is still added, and the card class and
                    // the six insurance and date cells are left blank.
                    dgvResList.Rows.Add(hrt.SyokaiNo,
                        StrUty.GetValidity(hrt.Valid),
                        "",
                        $"{hrt.Name}({hrt.Kana})",
                        StrUty.GetSex(hrt.Sex),
                        StrUty.GetWarekiAlpha(hrt.Birth),
                        "","","","","","",
                        hrt.Valid
                    );
                }
            }

            for (var i = 0; i < dgvResList.Rows.Count; i++)
            {
                // Only the validity cell (column 1) is coloured; codes outside 1 to 6, such as a
                // stored error message, keep the default colour.
                switch (dgvResList.Rows[i].Cells[12].Value.ToString())
                {
                    case "1": //有効
                        dgvResList.Rows[i].Cells[1].Style.ForeColor = System.Drawing.Color.Blue;
                        break;
                    case "2": //無効
                    case "4":
                        dgvResList.Rows[i].Cells[1].Style.ForeColor = System.Drawing.Color.Red;
                        break;
                    case "3": //無効(新しい資格あり)
                        dgvResList.Rows[i].Cells[1].Style.ForeColor = System.Drawing.Color.Purple;
                        break;
                    case "5": //複数該当
                    case "6":
                        dgvResList.Rows[i].Cells[1].Style.ForeColor = System.Drawing.Color.Orange;
                        break;
                }
            }
            // Lets pending window messages, such as repaints of the filled grid, run before the
            // handler returns.
            Application.DoEvents();
        }

        /// <summary>
        /// Qkan時の調整
        /// </summary>
        private void SetMode()
        {
            // Only the first column header changes; viewmode 0 keeps the designer text.
            if (viewmode == 1)
            {
                dgvResList.Columns[0].HeaderText = "利用者コード";
            }
        }

        /// <summary>
        /// Each row is made visible first, then hidden if it fails the chosen filter. Index 0 (the
        /// blank entry) and no selection show every row.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            //絞込
            for (var i = 0; i < dgvResList.Rows.Count; i++)
            {
                dgvResList.Rows[i].Visible = true;
                switch (comboBox1.SelectedIndex)
                {
                    // Index 1 keeps every row whose code is not "1", including rows that hold an
                    // error message.
                    case 1: //有効以外
                        if (dgvResList.Rows[i].Cells[12].Value.ToString() == "1") dgvResList.Rows[i].Visible = false;
                        break;
                    // Index 2 keeps rows with code "2" or "4"; index 6 keeps "4" alone.
                    case 2: //無効、該当なし
                        if (dgvResList.Rows[i].Cells[12].Value.ToString() != "2" && dgvResList.Rows[i].Cells[12].Value.ToString() != "4") dgvResList.Rows[i].Visible = false;
                        break;
                    case 3: //有効
                        if (dgvResList.Rows[i].Cells[12].Value.ToString() != "1") dgvResList.Rows[i].Visible = false;
                        break;
                    case 4: //無効
                        if (dgvResList.Rows[i].Cells[12].Value.ToString() != "2") dgvResList.Rows[i].Visible = false;
                        break;
                    case 5: //無効(新しい資格あり)
                        if (dgvResList.Rows[i].Cells[12].Value.ToString() != "3") dgvResList.Rows[i].Visible = false;
                        break;
                    case 6: //資格なし
                        if (dgvResList.Rows[i].Cells[12].Value.ToString() != "4") dgvResList.Rows[i].Visible = false;
                        break;
                    case 7: //複数該当
                        if (dgvResList.Rows[i].Cells[12].Value.ToString() != "5") dgvResList.Rows[i].Visible = false;
                        break;
                    // Index 8 keeps only code "6"; code "5" belongs to index 7, though both share
                    // the orange colour.
                    case 8: //有効（未登録）
                        if (dgvResList.Rows[i].Cells[12].Value.ToString() != "6") dgvResList.Rows[i].Visible = false;
                        break;
                }
            }
        }

        private void dgvResList_SelectionChanged(object sender, System.EventArgs e)
        {
            //行選択無し
            dgvResList.ClearSelection();
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            // Only visible rows are copied, so the printout follows the current filter.
            var dt = new DataSet1.DataTable1DataTable();
            for (var i = 0; i < dgvResList.Rows.Count; i++)
            {
                var dr = dgvResList.Rows[i];
                // Cells 0 to 11 are copied; the hidden raw code in cell 12 does not go to the
                // report.
                if (dr.Visible)
                    dt.Rows.Add(dr.Cells[0].Value.ToString(), dr.Cells[1].Value.ToString(),
                        dr.Cells[2].Value.ToString(), dr.Cells[3].Value.ToString(), dr.Cells[4].Value.ToString(),
                        dr.Cells[5].Value.ToString(), dr.Cells[6].Value.ToString(), dr.Cells[7].Value.ToString(),
                        dr.Cells[8].Value.ToString(), dr.Cells[9].Value.ToString(), dr.Cells[10].Value.ToString(),
                        dr.Cells[11].Value.ToString());
            }
            // The dialog is modal, and the using block disposes it once it is closed.
            using (var f = new FormReportView())
            {
                f.pDT = dt;
                // Example: with lbKbn showing "X" the title becomes "X 結果リスト".
                f.pReportName = $"{lbKbn.Text} 結果リスト";
                if(viewmode == 1)
                    f.pPtNum = "利用者\r\nコード";
                f.ShowDialog();
            }
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
            // Closing raises FormYukoList_FormClosing, which saves the window bounds and column
            // widths.
            Close();
        }
    }
}
