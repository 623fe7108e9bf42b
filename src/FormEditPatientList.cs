/*
 * Lets the user edit one of four stored target lists, chosen in cbKbn, and keeps the grid rows and
 * ptt.ArrayPTList in step. The hidden sixth grid column carries each entry's ID so that deletions
 * can find the matching list item. Entries come from OrcaConnect searches by number or name, from
 * a reservation date or from a CSV file; for cbKbn indexes 1 and 3 they come from QkanConnect
 * searches that also require insurance or assistance data. Every add, delete or import clears
 * bSave, which then guards list switching and the back button with a confirmation, and only
 * btnSave_Click writes the list through ptt.Save. Window bounds and grid column widths are
 * restored in the constructor and written back to settings when the form closes.
 */
namespace BulkConfirm
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;

    public class FormEditPatientList : Form
    {
        /// <summary>
        /// Working copy of the list shown in the grid. ReadPatientList replaces it whenever cbKbn
        /// changes, and every add or delete edits ArrayPTList alongside the grid rows so that both
        /// hold the same entries.
        /// </summary>
        private PTListTable ptt = new PTListTable(0);

        /// <summary>
        /// Initial cbKbn index, set by the caller before the form loads. FormEditPatientList_Load
        /// applies it, and that triggers the first list read.
        /// </summary>
        public int pKbn;

        /// <summary>
        /// Cap on the size of ArrayPTList. The four search methods refuse to query once it is
        /// reached, the reservation and CSV imports check it per entry, and the constructor writes
        /// it into label1.
        /// </summary>
        private const int MAXCOUNT = 5000;

        /// <summary>
        /// Created on first use by GetOrcaUser, GetOrcaUserName or button2_Click, then reused for
        /// later calls.
        /// </summary>
        private OrcaConnect oc;

        /// <summary>
        /// Created on first use by GetQkanUser or GetQkanUserName, then reused for later calls.
        /// </summary>
        private QkanConnect qc;

        /// <summary>
        /// True while ptt matches what was last loaded or saved. Any add, delete or import sets it
        /// to false; ReadPatientList and a successful save set it back to true.
        /// </summary>
        private bool bSave = true;

        private int iKbn = -1;    // cbKbn の表示中リスト

        /// <summary>
        /// Settings holder. The constructor reads the saved window rectangle and column widths from
        /// it, and FormClosing writes them back.
        /// </summary>
        private SetDoc sd = new SetDoc();

        /// <summary>
        /// Noun inserted into the delete confirmation; SetKbn switches it to match the list kind.
        /// </summary>
        private string USER = "患者";

        private IContainer components = null;

        private Label label1;

        private Button btnSearch;

        private Button btnDelete;

        private Button btnAll;

        private Button btnCancel;

        private Button btnSave;

        private Label label3;

        private ComboBox cbKbn;

        private DataGridView dgvPtList;

        private TextBox txSearch;

        private Label lbMes2;

        private DataGridViewCheckBoxColumn Column5;

        private DataGridViewTextBoxColumn Column1;

        private DataGridViewTextBoxColumn Column2;

        private DataGridViewTextBoxColumn Column3;

        private DataGridViewTextBoxColumn Column4;

        private DataGridViewTextBoxColumn Column6;

        private Label label2;

        private DateTimePicker dateTimePicker1;

        private Button button2;

        private GroupBox groupBox1;

        private ComboBox comboBox1;

        private Panel panel1;

        private Panel panel2;

        private Button btCSV;

        private Label label4;

        public FormEditPatientList()
        {
            this.InitializeComponent();
            try
            {
                // StartPosition is Manual in InitializeComponent, so the saved rectangle is used
                // as it stands. A failure here is only logged, and the designer layout stays in
                // place.
                this.Bounds = this.sd.appSettings.FrmEditPtListRect;
                ColWidth.SetWidth(this.dgvPtList, this.sd.appSettings.PtEditListCol);
            }
            catch (Exception ex)
            {
                ErrorLog.Write(ex.Message, null, "", ".ctor");
            }
            // Selecting the first search mode fires comboBox1_SelectedIndexChanged, which sets up
            // the search panel before the form is shown.
            this.comboBox1.SelectedIndex = 0;
            // Overwrites the designer text so that the displayed limit always follows MAXCOUNT.
            this.label1.Text = string.Format("対象者リスト (最大{0}人まで)", MAXCOUNT);
        }

        private void FormEditPatientList_Load(object sender, EventArgs e)
        {
            // cbKbn starts with no selection and iKbn starts at -1, so any other pKbn raises
            // cbKbn_SelectedIndexChanged. That handler loads the list and configures the search
            // controls.
            this.cbKbn.SelectedIndex = this.pKbn;
        }

        private void FormEditPatientList_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Reads the stored settings again, then changes only the window rectangle and
                // column widths before saving.
                this.sd.ReLoad();
                if (this.WindowState == FormWindowState.Normal)
                {
                    this.sd.appSettings.FrmEditPtListRect = this.Bounds;
                }
                else
                {
                    // When the window is maximized or minimized, RestoreBounds gives the rectangle
                    // the window returns to once restored, and that rectangle is what gets saved.
                    this.sd.appSettings.FrmEditPtListRect = this.RestoreBounds;
                }

                this.sd.appSettings.PtEditListCol = ColWidth.GetWidth(this.dgvPtList);
                // Any failure while saving is only logged and does not stop the form from closing.
                this.sd.Save();
            }
            catch (Exception ex)
            {
                ErrorLog.Write(ex.Message, null, "", "FormEditPatientList_FormClosing");
            }
        }

        private void cbKbn_SelectedIndexChanged(object sender, EventArgs e)
        {
            // bSave is true while the grid matches the stored list. Any unsaved additions or
            // removals need confirmation before the reload throws them away; without it the combo
            // goes back to the kind shown.
            if (this.cbKbn.SelectedIndex == this.iKbn)
            {
                return;
            }
            if (!this.bSave && MessageBox.Show("保存されていない編集中リストは編集前の状態に戻りますが宜しいですか？", "リスト編集", MessageBoxButtons.YesNo) !=
                DialogResult.Yes)
            {
                // Setting the index back re-enters this handler. The handler then returns at the
                // equality check, because the index once again matches iKbn.
                this.cbKbn.SelectedIndex = this.iKbn;
                return;
            }
            // Recorded before reading, so re-entry for the same index is ignored and a later
            // refusal can restore this kind.
            this.iKbn = this.cbKbn.SelectedIndex;

            // StrUty.GetPtlistIndex turns the combo position into the index that PTListTable
            // takes. ReadPatientList sets bSave back to true because the grid now matches storage.
            this.ReadPatientList(StrUty.GetPtlistIndex(this.cbKbn.SelectedIndex));
            this.SetKbn();
        }

        private void SetKbn()
        {
            // Indexes 1 and 3 are the user-code lists. They get two search modes and the user-code
            // wording, and they hide the reservation-date group, which only calls OrcaConnect.
            if (this.cbKbn.SelectedIndex == 1 || this.cbKbn.SelectedIndex == 3)
            {
                // Items.Clear resets SelectedIndex to -1, so setting it to 0 afterwards raises
                // comboBox1_SelectedIndexChanged. SetLabel then refreshes the panels and the IME
                // mode.
                this.comboBox1.Items.Clear();
                this.comboBox1.Items.Add("利用者コードから検索");
                this.comboBox1.Items.Add("名前から検索");
                this.comboBox1.SelectedIndex = 0;
                this.lbMes2.Text = "(WebQKANから検索)(部分一致)";
                this.dgvPtList.Columns[1].HeaderText = "利用者コード";
                this.btnDelete.Text = "選択利用者を\r\nリストから削除";
                this.USER = "利用者";
                this.groupBox1.Visible = false;
                this.panel2.Visible = false;
                this.panel1.Visible = true;
            }
            else
            {
                // The other lists add a third mode, CSV import, which SetLabel maps to panel2.
                this.comboBox1.Items.Clear();
                this.comboBox1.Items.Add("患者番号から検索");
                this.comboBox1.Items.Add("名前から検索");
                this.comboBox1.Items.Add("CSVファイルから追加");
                this.comboBox1.SelectedIndex = 0;
                if (this.comboBox1.SelectedIndex == 0)
                {
                    this.lbMes2.Text = "(日レセから検索)(完全一致)";
                }
                else if (this.comboBox1.SelectedIndex == 1)
                {
                    this.lbMes2.Text = "(日レセから検索)(前方一致)";
                }

                this.dgvPtList.Columns[1].HeaderText = "患者番号";
                this.btnDelete.Text = "選択患者を\r\nリストから削除";
                this.USER = "患者";
                this.groupBox1.Visible = true;
                this.panel2.Visible = false;
                this.panel1.Visible = true;
            }

            // Processes pending window messages so that the changed labels and panels repaint at
            // once.
            Application.DoEvents();
        }

        /// <summary>
        /// Shows panel1 for the two search modes and panel2 for CSV import; with no selection, both
        /// panels stay hidden.
        /// </summary>
        private void SetLabel()
        {
            this.panel2.Visible = false;
            this.panel1.Visible = false;
            if (this.comboBox1.SelectedIndex == 0)
            {
                // Code searches take plain characters, so the IME is switched off; name searches
                // switch it to hiragana input below.
                this.txSearch.ImeMode = ImeMode.Off;
                this.panel1.Visible = true;
            }
            else if (this.comboBox1.SelectedIndex == 1)
            {
                this.txSearch.ImeMode = ImeMode.Hiragana;
                this.panel1.Visible = true;
            }
            else if (this.comboBox1.SelectedIndex == 2)
            {
                this.txSearch.ImeMode = ImeMode.Off;
                this.panel2.Visible = true;
            }

            // Only the non-user-code lists describe their match rule here; for indexes 1 and 3,
            // SetKbn has already set a fixed label.
            if (this.cbKbn.SelectedIndex != 1 && this.cbKbn.SelectedIndex != 3)
            {
                if (this.comboBox1.SelectedIndex == 0)
                {
                    this.lbMes2.Text = "(日レセから検索)(完全一致)";
                }
                else if (this.comboBox1.SelectedIndex == 1)
                {
                    this.lbMes2.Text = "(日レセから検索)(前方一致)";
                }
            }

            Application.DoEvents();
        }

        /// <summary>
        /// Rebuilds the grid from storage for the given list index. Each row holds an unchecked
        /// box, PtID, "Name(Kana)", the sex text, the converted birth date and the hidden ID. For
        /// Name "A" and Kana "B", the second column shows "A(B)". The search and import methods
        /// build their rows the same way.
        /// </summary>
        private void ReadPatientList(int index)
        {
            this.dgvPtList.Rows.Clear();
            this.ptt = new PTListTable(index);
            // A freshly loaded list counts as saved, so switching or closing right after needs no
            // confirmation.
            this.bSave = true;
            if (this.ptt.ArrayPTList.Count <= 0)
            {
                return;
            }

            foreach (var pt in this.ptt.ArrayPTList)
            {
                var pid = pt.PtID;
                var name = $"{pt.Name}({pt.Kana})";
                var sex = StrUty.GetSex(pt.Sex);
                var birth = StrUty.GetWarekiAlpha(pt.Birth);
                this.dgvPtList.Rows.Add(false, pid, name, sex, birth, pt.ID);
            }
        }

        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar != '\r' && e.KeyChar != '\u001b')
            {
                return;
            }

            if (this.comboBox1.SelectedIndex < 0)
            {
                MessageBox.Show("取得対象区分を選択して下さい");
                return;
            }

            var searchText = this.txSearch.Text.Trim();
            // Routing uses the mapped list index, not the combo position, to choose between the
            // QkanConnect and OrcaConnect searches.
            var ptListKbn = StrUty.GetPtlistIndex(this.cbKbn.SelectedIndex);
            this.Cursor = Cursors.WaitCursor;
            // Mode 2, CSV import, matches neither branch here; that import goes through
            // btCSV_Click.
            if (this.comboBox1.SelectedIndex == 0)
            {
                if (ptListKbn == 1 || ptListKbn == 3)
                {
                    this.GetQkanUser(searchText);
                }
                else
                {
                    this.GetOrcaUser(searchText);
                }
            }
            else if (this.comboBox1.SelectedIndex == 1)
            {
                if (ptListKbn == 1 || ptListKbn == 3)
                {
                    this.GetQkanUserName(searchText);
                }
                else
                {
                    this.GetOrcaUserName(searchText);
                }
            }

            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Adds a patient by number from OrcaConnect. Zero hits shows a message and stops, and one
        /// hit is added directly. Several hits open FormKanjaSentaku, which receives the current
        /// list and the hits and returns positions into ptList through pSelIndex.
        /// </summary>
        private void GetOrcaUser(string ptid)
        {
            if (this.oc == null)
            {
                this.oc = new OrcaConnect();
            }

            // Stops before querying when the list is already full.
            if (this.ptt.ArrayPTList.Count >= MAXCOUNT)
            {
                MessageBox.Show("リストの最大人数に達しています。\r\nこれ以上は追加できません", "リスト編集");
                return;
            }

            var list = new List<PTList>();
            var ptList = this.oc.GetPtList(ptid);
            if (ptList.Count > 0)
            {
                if (ptList.Count > 1)
                {
                    using (var frmKanjaSentaku = new FormKanjaSentaku())
                    {
                        frmKanjaSentaku.pKizonList = this.ptt.ArrayPTList;
                        frmKanjaSentaku.pKanjaList = ptList;
                        if (frmKanjaSentaku.ShowDialog() == DialogResult.OK && frmKanjaSentaku.pSelIndex.Count > 0)
                        {
                            foreach (var i in frmKanjaSentaku.pSelIndex)
                            {
                                list.Add(ptList[i]);
                            }
                        }
                    }
                }
                else
                {
                    list.Add(ptList[0]);
                }
            }
            else
            {
                MessageBox.Show("入力された患者番号の患者が見つかりません", "日レセ患者検索");
                this.txSearch.SelectAll();
                return;
            }

            if (list.Count > 0)
            {
                foreach (var AddPt in list)
                {
                    // Duplicates are detected by ID, the value in the hidden sixth grid column,
                    // not by the displayed patient number. A duplicate gets a message, and the
                    // loop moves on to the next pick.
                    if (this.ptt.ArrayPTList.Exists(x => x.ID == AddPt.ID))
                    {
                        var message = string.Format("入力された患者番号の患者は既にリストに存在しています\r\n患者番号[{0}]、氏名[{1}]", AddPt.PtID, AddPt.Name);
                        MessageBox.Show(message, "日レセ患者検索");
                    }
                    else
                    {
                        var pid = AddPt.PtID;
                        var name = $"{AddPt.Name}({AddPt.Kana})";
                        var sex = StrUty.GetSex(AddPt.Sex);
                        var birth = StrUty.GetWarekiAlpha(AddPt.Birth);
                        this.dgvPtList.Rows.Add(false, pid, name, sex, birth, AddPt.ID);
                        this.ptt.ArrayPTList.Add(AddPt);
                        // Clearing the box after an add, then selecting all at the end, leaves the
                        // box ready for the next entry.
                        this.txSearch.Text = "";
                        this.bSave = false;
                    }
                }
            }

            this.txSearch.SelectAll();
        }

        /// <summary>
        /// Name-search variant of GetOrcaUser. A blank name still opens FormKanjaSentaku with
        /// whatever GetPtListName returns for it, so the user can pick from that result. A single
        /// hit for a non-blank name is added without the dialog.
        /// </summary>
        private void GetOrcaUserName(string name)
        {
            if (this.oc == null)
            {
                this.oc = new OrcaConnect();
            }

            if (this.ptt.ArrayPTList.Count >= MAXCOUNT)
            {
                MessageBox.Show("リストの最大人数に達しています。\r\nこれ以上は追加できません", "リスト編集");
                return;
            }

            var ptListName = this.oc.GetPtListName(name);
            var list = new List<PTList>();
            if (ptListName.Count > 0 || StrUty.IsEmpty(name))
            {
                if (ptListName.Count > 1 || StrUty.IsEmpty(name))
                {
                    using (var frmKanjaSentaku = new FormKanjaSentaku())
                    {
                        frmKanjaSentaku.pKizonList = this.ptt.ArrayPTList;
                        frmKanjaSentaku.pKanjaList = ptListName;
                        if (frmKanjaSentaku.ShowDialog() == DialogResult.OK && frmKanjaSentaku.pSelIndex.Count > 0)
                        {
                            foreach (var i in frmKanjaSentaku.pSelIndex)
                            {
                                list.Add(ptListName[i]);
                            }
                        }
                    }
                }
                else
                {
                    list.Add(ptListName[0]);
                }
            }

            if (list.Count > 0)
            {
                foreach (var AddPt in list)
                {
                    if (this.ptt.ArrayPTList.Exists(x => x.ID == AddPt.ID))
                    {
                        var message = string.Format("入力された氏名の患者は既にリストに存在しています\r\n患者番号[{0}]、氏名[{1}]", AddPt.PtID, AddPt.Name);
                        MessageBox.Show(message, "日レセ患者検索");
                    }
                    else
                    {
                        var pid = AddPt.PtID;
                        var name2 = $"{AddPt.Name}({AddPt.Kana})";
                        var sex = StrUty.GetSex(AddPt.Sex);
                        var birth = StrUty.GetWarekiAlpha(AddPt.Birth);
                        this.dgvPtList.Rows.Add(false, pid, name2, sex, birth, AddPt.ID);
                        this.ptt.ArrayPTList.Add(AddPt);
                        this.txSearch.Text = "";
                        this.bSave = false;
                    }
                }
            }
            else if (ptListName.Count == 0)
            {
                // Shown only when nothing was selected and the search had no hits; cancelling the
                // picker over real hits shows no message.
                MessageBox.Show("入力された氏名の患者が見つかりません", "日レセ患者検索");
            }

            this.txSearch.SelectAll();
        }

        /// <summary>
        /// Adds a user by code through QkanConnect, passing Program.qut by reference. Blank input
        /// or several hits opens FormKanjaSentaku with bQKAN set, and a single hit is added
        /// directly.
        /// </summary>
        private void GetQkanUser(string ptid)
        {
            if (this.qc == null)
            {
                this.qc = new QkanConnect();
            }

            if (this.ptt.ArrayPTList.Count >= MAXCOUNT)
            {
                MessageBox.Show("リストの最大人数に達しています。\r\nこれ以上は追加できません", "リスト編集");
                return;
            }

            var ptList = this.qc.GetPtList(ptid, ref Program.qut);
            var list = new List<PTList>();
            if (ptList.Count > 0 || StrUty.IsEmpty(ptid))
            {
                if (ptList.Count > 1 || StrUty.IsEmpty(ptid))
                {
                    using (var frmKanjaSentaku = new FormKanjaSentaku())
                    {
                        frmKanjaSentaku.pKizonList = this.ptt.ArrayPTList;
                        frmKanjaSentaku.bQKAN = true;
                        frmKanjaSentaku.pKanjaList = ptList;
                        if (frmKanjaSentaku.ShowDialog() == DialogResult.OK && frmKanjaSentaku.pSelIndex.Count > 0)
                        {
                            foreach (var i in frmKanjaSentaku.pSelIndex)
                            {
                                list.Add(ptList[i]);
                            }
                        }
                    }
                }
                else
                {
                    list.Add(ptList[0]);
                }
            }

            if (list.Count > 0)
            {
                foreach (var AddPt in list)
                {
                    if (this.ptt.ArrayPTList.Exists(x => x.ID == AddPt.ID))
                    {
                        var message = string.Format("入力された利用者コードの利用者は既にリストに存在しています\r\n利用者番号[{0}]、氏名[{1}]", AddPt.PtID, AddPt.Name);
                        MessageBox.Show(message, "WebQKAN利用者検索");
                    }
                    else
                    {
                        // Each new pick's full data is fetched first. It is refused with its own
                        // message when Patient_Id comes back empty, or when HokenList and
                        // KouhiList are both empty; the loop then carries on with the next pick.
                        var patientData = this.qc.GetPatientData(AddPt.ID);
                        if (StrUty.NotEmpty(patientData.Patient_Id))
                        {
                            if (patientData.HokenList.Count == 0 && patientData.KouhiList.Count == 0)
                            {
                                var message = string.Format("入力された利用者コードの利用者は医療保険情報・生活保護情報が登録されていません\r\n利用者番号[{0}]、氏名[{1}]", AddPt.PtID, AddPt.Name);
                                MessageBox.Show(message, "WebQKAN利用者検索");
                            }
                            else
                            {
                                var pid = AddPt.PtID;
                                var name = $"{AddPt.Name}({AddPt.Kana})";
                                var sex = StrUty.GetSex(AddPt.Sex);
                                var birth = StrUty.GetWarekiAlpha(AddPt.Birth);
                                this.dgvPtList.Rows.Add(false, pid, name, sex, birth, AddPt.ID);
                                this.ptt.ArrayPTList.Add(AddPt);
                                this.bSave = false;
                                this.txSearch.Text = "";
                            }
                        }
                        else
                        {
                            MessageBox.Show("入力された利用者コードの利用者情報は取得できませんでした", "WebQKAN利用者検索");
                        }
                    }
                }
            }
            else if (ptList.Count == 0)
            {
                MessageBox.Show("入力された利用者コードの利用者が見つかりません", "WebQKAN利用者検索");
            }

            this.txSearch.SelectAll();
        }

        /// <summary>
        /// Name-search counterpart of GetQkanUser. It has the same blank-input picker, the same ID
        /// duplicate check and the same HokenList/KouhiList requirement; only the query and the
        /// messages differ.
        /// </summary>
        private void GetQkanUserName(string name)
        {
            if (this.qc == null)
            {
                this.qc = new QkanConnect();
            }

            if (this.ptt.ArrayPTList.Count >= MAXCOUNT)
            {
                MessageBox.Show("リストの最大人数に達しています。\r\nこれ以上は追加できません", "リスト編集");
                return;
            }

            var ptListName = this.qc.GetPtListName(name, ref Program.qut);
            var list = new List<PTList>();
            if (ptListName.Count > 0 || StrUty.IsEmpty(name))
            {
                if (ptListName.Count > 1 || StrUty.IsEmpty(name))
                {
                    using (var frmKanjaSentaku = new FormKanjaSentaku())
                    {
                        frmKanjaSentaku.pKizonList = this.ptt.ArrayPTList;
                        frmKanjaSentaku.bQKAN = true;
                        frmKanjaSentaku.pKanjaList = ptListName;
                        if (frmKanjaSentaku.ShowDialog() == DialogResult.OK && frmKanjaSentaku.pSelIndex.Count > 0)
                        {
                            foreach (var i in frmKanjaSentaku.pSelIndex)
                            {
                                list.Add(ptListName[i]);
                            }
                        }
                    }
                }
                else
                {
                    list.Add(ptListName[0]);
                }
            }

            if (list.Count > 0)
            {
                foreach (var AddPt in list)
                {
                    if (this.ptt.ArrayPTList.Exists(x => x.ID == AddPt.ID))
                    {
                        var message = string.Format("入力された氏名の利用者は既にリストに存在しています\r\n利用者番号[{0}]、氏名[{1}]", AddPt.PtID, AddPt.Name);
                        MessageBox.Show(message, "WebQKAN利用者検索");
                    }
                    else
                    {
                        var patientData = this.qc.GetPatientData(AddPt.ID);
                        if (StrUty.NotEmpty(patientData.Patient_Id))
                        {
                            if (patientData.HokenList.Count == 0 && patientData.KouhiList.Count == 0)
                            {
                                var message = string.Format("入力された氏名の利用者は医療保険情報・生活保護情報が登録されていません\r\n利用者番号[{0}]、氏名[{1}]", AddPt.PtID, AddPt.Name);
                                MessageBox.Show(message, "WebQKAN利用者検索");
                            }
                            else
                            {
                                var pid = AddPt.PtID;
                                var name2 = $"{AddPt.Name}({AddPt.Kana})";
                                var sex = StrUty.GetSex(AddPt.Sex);
                                var birth = StrUty.GetWarekiAlpha(AddPt.Birth);
                                this.dgvPtList.Rows.Add(false, pid, name2, sex, birth, AddPt.ID);
                                this.ptt.ArrayPTList.Add(AddPt);
                                this.bSave = false;
                                this.txSearch.Text = "";
                            }
                        }
                        else
                        {
                            MessageBox.Show("入力された氏名の利用者情報は取得できませんでした", "WebQKAN利用者検索");
                        }
                    }
                }
            }
            else if (ptListName.Count == 0)
            {
                MessageBox.Show("入力された氏名の利用者が見つかりません", "WebQKAN利用者検索");
            }

            this.txSearch.SelectAll();
        }

        /// <summary>
        /// Adds everyone with a reservation on the picked date. The date is formatted as yyyyMMdd
        /// and passed through StrUty.GetSeireki with the output pattern yyyy-MM-dd before calling
        /// GetYoyakuPtList. A null result means the query failed and is reported, while an empty
        /// list returns without a message.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (this.oc == null)
            {
                this.oc = new OrcaConnect();
            }

            var yoyakuPtList = this.oc.GetYoyakuPtList(
                StrUty.GetSeireki(this.dateTimePicker1.Value.ToString("yyyyMMdd"), "yyyy-MM-dd"));
            if (yoyakuPtList == null)
            {
                MessageBox.Show("入力された日付の予約患者の取得に失敗しました\r\n詳細はエラーログを御確認ください", "日レセ予約患者から登録");
                return;
            }

            if (yoyakuPtList.Count <= 0)
            {
                return;
            }

            // Entries already listed by ID are skipped quietly, and the cap is checked after each
            // entry. Starting at 4998 with five new reservations, the first add makes 4999 and the
            // loop continues. The second add makes 5000, so the message shows and the loop stops
            // with three entries left over.
            foreach (var AddPt in yoyakuPtList)
            {
                if (!this.ptt.ArrayPTList.Exists(x => x.ID == AddPt.ID) && this.ptt.ArrayPTList.Count < MAXCOUNT)
                {
                    var pid = AddPt.PtID;
                    var name = $"{AddPt.Name}({AddPt.Kana})";
                    var sex = StrUty.GetSex(AddPt.Sex);
                    var birth = StrUty.GetWarekiAlpha(AddPt.Birth);
                    this.dgvPtList.Rows.Add(false, pid, name, sex, birth, AddPt.ID);
                    this.ptt.ArrayPTList.Add(AddPt);
                }

                if (this.ptt.ArrayPTList.Count < MAXCOUNT)
                {
                    continue;
                }

                MessageBox.Show("リストの最大人数に達しました。\r\n追加処理を中断します。", "日レセ予約患者から登録");
                break;
            }

            this.bSave = false;
        }

        /// <summary>
        /// Does nothing when there are no unsaved edits. bSave becomes true only after ptt.Save
        /// returns. On an exception the failure message is shown and the edits stay marked unsaved,
        /// so the back button still asks before discarding them.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (this.bSave)
            {
                return;
            }

            try
            {
                this.ptt.Save();
                this.bSave = true;
                MessageBox.Show("保存しました", "対象患者リスト編集");
            }
            catch
            {
                MessageBox.Show("保存に失敗しました", "対象患者リスト編集");
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (!this.bSave && MessageBox.Show("保存されていない編集中リストは編集前の状態に戻りますが宜しいですか？", "リスト編集", MessageBoxButtons.YesNo) !=
                DialogResult.Yes)
            {
                return;
            }

            // Closing runs FormEditPatientList_FormClosing, which stores the window and column
            // settings but not the list.
            this.Close();
        }

        /// <summary>
        /// The button text doubles as the toggle state. "全選択" checks every row and relabels the
        /// button; any other text clears every row and relabels it back.
        /// </summary>
        private void btnAll_Click(object sender, EventArgs e)
        {
            if (this.btnAll.Text == "全選択")
            {
                foreach (DataGridViewRow row in this.dgvPtList.Rows)
                {
                    row.Cells[0].Value = true;
                }

                this.btnAll.Text = "全解除";
            }
            else
            {
                foreach (DataGridViewRow row in this.dgvPtList.Rows)
                {
                    row.Cells[0].Value = false;
                }

                this.btnAll.Text = "全選択";
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show($"選択されている{this.USER}をリストから削除します。宜しいですか？", "選択削除", MessageBoxButtons.YesNo) !=
                DialogResult.Yes)
            {
                return;
            }

            // Walking from the last row down keeps RemoveAt from shifting rows that are still to
            // be visited.
            for (var i = this.dgvPtList.Rows.Count - 1; i >= 0; i--)
            {
                var dataGridViewRow = this.dgvPtList.Rows[i];
                if (!(bool)dataGridViewRow.Cells[0].Value)
                {
                    continue;
                }

                // The hidden sixth column holds the entry's ID, which is used to find the matching
                // ArrayPTList item.
                var uid = dataGridViewRow.Cells[5].Value.ToString();
                this.dgvPtList.Rows.RemoveAt(i);
                foreach (var pt in this.ptt.ArrayPTList)
                {
                    if (pt.ID != uid)
                    {
                        continue;
                    }

                    this.ptt.ArrayPTList.Remove(pt);
                    // The foreach must be left right after Remove, because List<T> throws
                    // InvalidOperationException if enumeration continues after the list changes.
                    break;
                }
            }

            this.bSave = false;
        }

        /// <summary>
        /// A click on any cell of a data row flips that row's checkbox. Header clicks arrive with
        /// RowIndex -1 and are ignored.
        /// </summary>
        private void dgvPtList_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }

            var isChecked = (bool)this.dgvPtList.Rows[e.RowIndex].Cells[0].Value;
            this.dgvPtList.Rows[e.RowIndex].Cells[0].Value = !isChecked;
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clears text left from the previous mode before SetLabel swaps the panels and the IME
            // setting.
            this.txSearch.Text = "";
            this.SetLabel();
        }

        private void btCSV_Click(object sender, EventArgs e)
        {
            // Exceptions thrown while reading, including those from ReadCSV, are caught below and
            // shown with their message.
            try
            {
                using (var openFileDialog = new OpenFileDialog())
                {
                    openFileDialog.Title = "CSVファイルを選択";
                    openFileDialog.InitialDirectory = "C:\\";
                    openFileDialog.Filter = "CSVファイル|*.csv";
                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        this.ReadCSV(openFileDialog.FileName);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("CSVファイルを読み込めませんでした\r\n" + ex.Message, "CSVファイルからの日レセ患者追加");
            }
        }

        /// <summary>
        /// Imports an exported CSV read as UTF-8, matching label4's note. The header line must
        /// split on commas into exactly 16 fields, or the import stops with a message. An empty
        /// file yields a null header line, which fails and reaches the catch in btCSV_Click.
        /// </summary>
        private void ReadCSV(string sFilePath)
        {
            var list = new List<PTList>();
            using (var streamReader = new StreamReader(sFilePath, Encoding.UTF8))
            {
                if (streamReader.ReadLine().Split(',').Length != 16)
                {
                    MessageBox.Show("日レセから出力したCSVファイルを指定してください");
                    return;
                }

                string line;
                while ((line = streamReader.ReadLine()) != null)
                {
                    var fields = line.Split(',');
                    // Data lines are read by position: 1 is the patient number, 2 the name, 3 the
                    // sex text converted by StrUty.GetSexCode, 4 the birth date and 14 the kana.
                    var ptid = fields[1];
                    var name = fields[2];
                    var kana = fields[14];
                    var sex = StrUty.GetSexCode(fields[3]);
                    var birth = fields[4];
                    list.Add(new PTList(ptid, ptid, name, kana, birth, sex));
                }
            }

            if (list.Count > 0)
            {
                // Nothing is added unless the user confirms with OK. After that, rows already
                // listed by ID are skipped without a message, and count records how many rows were
                // added.
                if (MessageBox.Show("既にリストに追加済みの患者以外をリストに追加します。\r\n\r\n宜しいですか？", "CSVファイルからの日レセ患者追加",
                        MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    var count = 0;
                    foreach (var AddPt in list)
                    {
                        // The cap is checked before each row, so a long file fills the list up to
                        // MAXCOUNT and the rest is dropped after a single message.
                        if (this.ptt.ArrayPTList.Count >= MAXCOUNT)
                        {
                            MessageBox.Show("リストの最大人数に達しています。\r\nこれ以上は追加できません",
                                "CSVファイルからの日レセ患者追加");
                            break;
                        }

                        if (this.ptt.ArrayPTList.Exists(x => x.ID == AddPt.ID))
                        {
                            continue;
                        }

                        var pid = AddPt.PtID;
                        var name = $"{AddPt.Name}({AddPt.Kana})";
                        var sex = StrUty.GetSex(AddPt.Sex);
                        var birth = StrUty.GetWarekiAlpha(AddPt.Birth);
                        this.dgvPtList.Rows.Add(false, pid, name, sex, birth, AddPt.ID);
                        this.ptt.ArrayPTList.Add(AddPt);
                        this.bSave = false;
                        count++;
                    }

                    if (count > 0)
                    {
                        MessageBox.Show("CSVファイルからの患者追加が完了しました", "CSVファイルからの日レセ患者追加");
                        return;
                    }

                    if (count == 0)
                    {
                        MessageBox.Show("CSVファイルのすべての患者は既にリストに追加されています", "CSVファイルからの日レセ患者追加");
                        return;
                    }
                }
            }
            else
            {
                // Reached only when the file had a valid header but no data lines.
                MessageBox.Show("CSVファイルを読み込みましたが、追加可能な患者情報はありませんでした", "CSVファイルからの日レセ患者追加");
            }
        }

        /// <summary>
        /// 使用されているリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージオブジェクトを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            // Frees the designer component container when disposing explicitly; base.Dispose then
            // disposes the form and its child controls.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            var dataGridViewCellStyle = new DataGridViewCellStyle();
            var dataGridViewCellStyle2 = new DataGridViewCellStyle();
            var dataGridViewCellStyle3 = new DataGridViewCellStyle();
            var dataGridViewCellStyle4 = new DataGridViewCellStyle();
            var dataGridViewCellStyle5 = new DataGridViewCellStyle();
            var dataGridViewCellStyle6 = new DataGridViewCellStyle();
            var dataGridViewCellStyle7 = new DataGridViewCellStyle();
            var componentResourceManager = new ComponentResourceManager(typeof(FormEditPatientList));
            this.label1 = new Label();
            this.btnSearch = new Button();
            this.btnDelete = new Button();
            this.btnAll = new Button();
            this.btnCancel = new Button();
            this.btnSave = new Button();
            this.label3 = new Label();
            this.cbKbn = new ComboBox();
            this.dgvPtList = new DataGridView();
            this.txSearch = new TextBox();
            this.lbMes2 = new Label();
            this.label2 = new Label();
            this.dateTimePicker1 = new DateTimePicker();
            this.button2 = new Button();
            this.groupBox1 = new GroupBox();
            this.comboBox1 = new ComboBox();
            this.panel1 = new Panel();
            this.panel2 = new Panel();
            this.btCSV = new Button();
            this.label4 = new Label();
            this.Column5 = new DataGridViewCheckBoxColumn();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewTextBoxColumn();
            this.Column3 = new DataGridViewTextBoxColumn();
            this.Column4 = new DataGridViewTextBoxColumn();
            this.Column6 = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)this.dgvPtList).BeginInit();
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(15, 79);
            this.label1.Name = "label1";
            this.label1.Size = new Size(182, 18);
            this.label1.TabIndex = 12;
            this.label1.Text = "対象者リスト (最大5000人まで)";
            this.btnSearch.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnSearch.Location = new Point(125, 412);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new Size(107, 59);
            this.btnSearch.TabIndex = 9;
            this.btnSearch.Text = "検索して\r\n患者を追加";
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Visible = false;
            this.btnDelete.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnDelete.Location = new Point(12, 412);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new Size(107, 59);
            this.btnDelete.TabIndex = 8;
            this.btnDelete.Text = "選択患者を\r\nリストから削除";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += this.btnDelete_Click;
            this.btnAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnAll.Location = new Point(13, 364);
            this.btnAll.Name = "btnAll";
            this.btnAll.Size = new Size(80, 30);
            this.btnAll.TabIndex = 4;
            this.btnAll.Text = "全選択";
            this.btnAll.UseVisualStyleBackColor = true;
            this.btnAll.Click += this.btnAll_Click;
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.Location = new Point(545, 412);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(107, 59);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "戻る";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += this.btnCancel_Click;
            this.btnSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnSave.Location = new Point(432, 412);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(107, 59);
            this.btnSave.TabIndex = 10;
            this.btnSave.Text = "リスト保存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += this.btnSave_Click;
            this.label3.AutoSize = true;
            this.label3.Location = new Point(13, 16);
            this.label3.Name = "label3";
            this.label3.Size = new Size(80, 18);
            this.label3.TabIndex = 19;
            this.label3.Text = "取得対象区分";
            this.cbKbn.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cbKbn.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbKbn.FormattingEnabled = true;
            this.cbKbn.Items.AddRange(
                new object[]
                {
                    "日レセ患者(資格有効性の確認のみ)", "WebQKAN利用者(資格有効性の確認のみ)",
                    "訪問診療患者(マイナ在宅受付Web,マイナ資格確認アプリ使用の日レセ患者、同意情報含)",
                    "訪問看護利用者(マイナ在宅受付Web,マイナ資格確認アプリ使用のWebQKAN利用者、同意情報含)"
                });
            this.cbKbn.Location = new Point(93, 12);
            this.cbKbn.Name = "cbKbn";
            this.cbKbn.Size = new Size(559, 26);
            this.cbKbn.TabIndex = 1;
            this.cbKbn.SelectedIndexChanged += this.cbKbn_SelectedIndexChanged;
            this.dgvPtList.AllowUserToAddRows = false;
            this.dgvPtList.AllowUserToDeleteRows = false;
            this.dgvPtList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dgvPtList.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle.BackColor = Color.FromArgb(224, 224, 224);
            dataGridViewCellStyle.Font = new Font("メイリオ", 9f, FontStyle.Regular, GraphicsUnit.Point, 128);
            dataGridViewCellStyle.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle.SelectionBackColor = Color.FromArgb(224, 224, 224);
            dataGridViewCellStyle.SelectionForeColor = SystemColors.WindowText;
            dataGridViewCellStyle.WrapMode = DataGridViewTriState.False;
            this.dgvPtList.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle;
            this.dgvPtList.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvPtList.Columns.AddRange(this.Column5, this.Column1, this.Column2, this.Column3, this.Column4, this.Column6);
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = SystemColors.Window;
            dataGridViewCellStyle2.Font = new Font("メイリオ", 9f, FontStyle.Regular, GraphicsUnit.Point, 128);
            dataGridViewCellStyle2.ForeColor = Color.Black;
            dataGridViewCellStyle2.SelectionBackColor = Color.White;
            dataGridViewCellStyle2.SelectionForeColor = Color.Black;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
            this.dgvPtList.DefaultCellStyle = dataGridViewCellStyle2;
            this.dgvPtList.EnableHeadersVisualStyles = false;
            this.dgvPtList.Location = new Point(12, 106);
            this.dgvPtList.Margin = new Padding(3, 4, 3, 4);
            this.dgvPtList.Name = "dgvPtList";
            this.dgvPtList.RowHeadersVisible = false;
            this.dgvPtList.RowTemplate.Height = 21;
            this.dgvPtList.Size = new Size(640, 253);
            this.dgvPtList.TabIndex = 3;
            this.dgvPtList.CellClick += this.dgvPtList_CellClick;
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.BackColor = Color.White;
            dataGridViewCellStyle3.ForeColor = Color.Black;
            dataGridViewCellStyle3.NullValue = false;
            dataGridViewCellStyle3.SelectionBackColor = Color.White;
            dataGridViewCellStyle3.SelectionForeColor = Color.Black;
            this.Column5.DefaultCellStyle = dataGridViewCellStyle3;
            this.Column5.FillWeight = 50f;
            this.Column5.Frozen = true;
            this.Column5.HeaderText = "選択";
            this.Column5.Name = "Column5";
            this.Column5.Width = 50;
            dataGridViewCellStyle4.BackColor = Color.White;
            dataGridViewCellStyle4.ForeColor = Color.Black;
            dataGridViewCellStyle4.SelectionBackColor = Color.White;
            dataGridViewCellStyle4.SelectionForeColor = Color.Black;
            dataGridViewCellStyle4.WrapMode = DataGridViewTriState.False;
            this.Column1.DefaultCellStyle = dataGridViewCellStyle4;
            this.Column1.HeaderText = "患者番号";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            dataGridViewCellStyle5.BackColor = Color.White;
            dataGridViewCellStyle5.ForeColor = Color.Black;
            dataGridViewCellStyle5.SelectionBackColor = Color.White;
            dataGridViewCellStyle5.SelectionForeColor = Color.Black;
            dataGridViewCellStyle5.WrapMode = DataGridViewTriState.False;
            this.Column2.DefaultCellStyle = dataGridViewCellStyle5;
            this.Column2.FillWeight = 250f;
            this.Column2.HeaderText = "名前";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.Width = 250;
            dataGridViewCellStyle6.BackColor = Color.White;
            dataGridViewCellStyle6.ForeColor = Color.Black;
            dataGridViewCellStyle6.SelectionBackColor = Color.White;
            dataGridViewCellStyle6.SelectionForeColor = Color.Black;
            dataGridViewCellStyle6.WrapMode = DataGridViewTriState.False;
            this.Column3.DefaultCellStyle = dataGridViewCellStyle6;
            this.Column3.FillWeight = 60f;
            this.Column3.HeaderText = "性別";
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.Width = 60;
            dataGridViewCellStyle7.BackColor = Color.White;
            dataGridViewCellStyle7.ForeColor = Color.Black;
            dataGridViewCellStyle7.SelectionBackColor = Color.White;
            dataGridViewCellStyle7.SelectionForeColor = Color.Black;
            dataGridViewCellStyle7.WrapMode = DataGridViewTriState.False;
            this.Column4.DefaultCellStyle = dataGridViewCellStyle7;
            this.Column4.FillWeight = 150f;
            this.Column4.HeaderText = "生年月日";
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            this.Column4.Width = 150;
            this.Column6.HeaderText = "ID";
            this.Column6.Name = "Column6";
            this.Column6.Visible = false;
            this.txSearch.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.txSearch.ImeMode = ImeMode.Off;
            this.txSearch.Location = new Point(3, 4);
            this.txSearch.Name = "txSearch";
            this.txSearch.Size = new Size(142, 25);
            this.txSearch.TabIndex = 6;
            this.txSearch.KeyPress += this.textBox1_KeyPress;
            this.lbMes2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lbMes2.AutoSize = true;
            this.lbMes2.Location = new Point(146, 8);
            this.lbMes2.Name = "lbMes2";
            this.lbMes2.Size = new Size(160, 18);
            this.lbMes2.TabIndex = 25;
            this.lbMes2.Text = "(日レセから検索)(完全一致)";
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 25);
            this.label2.Name = "label2";
            this.label2.Size = new Size(44, 18);
            this.label2.TabIndex = 0;
            this.label2.Text = "予約日";
            this.dateTimePicker1.Location = new Point(62, 21);
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.Size = new Size(135, 25);
            this.dateTimePicker1.TabIndex = 1;
            this.button2.Location = new Point(203, 16);
            this.button2.Name = "button2";
            this.button2.Size = new Size(53, 34);
            this.button2.TabIndex = 2;
            this.button2.Text = "追加";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += this.button2_Click;
            this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.groupBox1.Controls.Add(this.dateTimePicker1);
            this.groupBox1.Controls.Add(this.button2);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new Point(384, 43);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(268, 56);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "日レセ予約患者から追加";
            this.comboBox1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] { "患者番号から検索", "名前から検索", "CSVファイルを読込" });
            this.comboBox1.Location = new Point(109, 366);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new Size(146, 26);
            this.comboBox1.TabIndex = 5;
            this.comboBox1.SelectedIndexChanged += this.comboBox1_SelectedIndexChanged;
            this.panel1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.panel1.Controls.Add(this.lbMes2);
            this.panel1.Controls.Add(this.txSearch);
            this.panel1.Location = new Point(258, 363);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(388, 32);
            this.panel1.TabIndex = 6;
            this.panel2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.panel2.Controls.Add(this.btCSV);
            this.panel2.Controls.Add(this.label4);
            this.panel2.Location = new Point(258, 364);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(301, 41);
            this.panel2.TabIndex = 7;
            this.panel2.Visible = false;
            this.btCSV.Location = new Point(3, 2);
            this.btCSV.Name = "btCSV";
            this.btCSV.Size = new Size(149, 27);
            this.btCSV.TabIndex = 27;
            this.btCSV.Text = "読込CSVファイルを選択";
            this.btCSV.UseVisualStyleBackColor = true;
            this.btCSV.Click += this.btCSV_Click;
            this.label4.AutoSize = true;
            this.label4.Location = new Point(153, 6);
            this.label4.Name = "label4";
            this.label4.Size = new Size(118, 18);
            this.label4.TabIndex = 26;
            this.label4.Text = "(文字コード UTF-8)";
            this.AutoScaleDimensions = new SizeF(7f, 18f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(664, 483);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.dgvPtList);
            this.Controls.Add(this.cbKbn);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnAll);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnSearch);
            this.Controls.Add(this.label1);
            this.Font = new Font("メイリオ", 9f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
            this.Margin = new Padding(3, 4, 3, 4);
            this.MinimumSize = new Size(580, 400);
            this.Name = "FormEditPatientList";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "リスト編集";
            this.FormClosing += this.FormEditPatientList_FormClosing;
            this.Load += this.FormEditPatientList_Load;
            ((ISupportInitialize)this.dgvPtList).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

    }
}
