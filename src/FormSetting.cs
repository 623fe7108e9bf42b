/*
 * Edits the application settings in a tabbed dialog, copying values between the controls and
 * sd.appSettings. The constructor builds the controls and LoadSettings then fills them; OK calls
 * SaveSettings. The ORCA and WebQKAN checks use the values as typed without saving, but the
 * terminal check saves first. In that case bSaved and the separately held sdOrg let FormClosed
 * write the opening settings back if the dialog ends without OK.
 */
namespace BulkConfirm
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// 設定画面（setting.xmlの全項目）
    /// </summary>
    public class FormSetting : Form
    {
        /// <summary>
        /// This is the working copy: LoadSettings reads its appSettings, and SaveSettings writes
        /// them back and saves.
        /// </summary>
        private SetDoc sd = new SetDoc();

        // 開いた時点の設定（疎通確認で保存した後にキャンセルされたら戻す）
        private SetDoc sdOrg = new SetDoc();

        /// <summary>
        /// Set by every call to SaveSettings, including the one inside CommCheck. FormClosed
        /// restores sdOrg only when this is true.
        /// </summary>
        private bool bSaved = false;

        public FormSetting()
        {
            this.InitializeComponent();
            // This must follow InitializeComponent, because the numeric limits and combo items set
            // there are what SetNum and the index checks clamp against.
            this.LoadSettings();
        }

        // 設定値を画面に表示
        private void LoadSettings()
        {
            AppSettings a = this.sd.appSettings;
            this.txReqDir.Text = a.ReqDir;
            this.txResDir.Text = a.ResDir;
            this.txHospCode.Text = a.HospCode;
            SetNum(this.nuTimeOut, a.TimeOutCount);
            SetNum(this.nuInterval, a.IntervalMin);
            this.chkUseAccount.Checked = a.UseAccount;
            this.txAccID.Text = a.AccID;
            this.txAccPass.Text = a.AccPass;
            this.txFaceDir.Text = a.FaceDir;
            this.txHost.Text = a.Host;
            this.txPort.Text = a.Port;
            this.txUser.Text = a.User;
            this.txPass.Text = a.Pass;
            this.chkWebORCA.Checked = a.UseWebORCA;
            this.chkSSL.Checked = a.UseSSL;
            this.chkTLS13.Checked = a.UseTLS13;
            this.txSSLFile.Text = a.SSLFile;
            this.txSSLPass.Text = a.SSLPass;
            this.txQkanHost.Text = a.QkanHost;
            this.txQkanPort.Text = a.QkanPort;
            this.txQkanUser.Text = a.QkanUser;
            this.txQkanPass.Text = a.QkanPass;
            this.txQkanSSLFile.Text = a.QkanSSLFile;
            this.txQkanSSLPass.Text = a.QkanSSLPass;
            SetNum(this.nuQkanDays, a.QkanGetDays);
            SetNum(this.nuQkanTimes, a.QkanGetTimes);
            // A Kana index outside the items falls back to the first entry, and a later save then
            // stores 0.
            this.cbKana.SelectedIndex = (a.Kana >= 0 && a.Kana < this.cbKana.Items.Count) ? a.Kana : 0;
            this.chkTrace.Checked = a.ChkTrace;
            this.chkBackup.Checked = a.ChkBackup;
            this.txBackupDir.Text = a.BackupDir;
            SetNum(this.nuDelBackup, a.DelBackup);
            this.chkPDF.Checked = a.ChkPDF;
            this.txPDFDir.Text = a.PDFDir;
            // PDFName is stored 1-based, so a stored 4 selects index 3. Values outside 1 to the
            // item count show the first entry.
            this.cbPDFName.SelectedIndex = (a.PDFName >= 1 && a.PDFName <= this.cbPDFName.Items.Count) ? a.PDFName - 1 : 0;
            SetNum(this.nuPDFMonth, a.PDFMonth);
            this.chkUseEmg.Checked = a.UseEmg;
            this.txEmgPDFDir.Text = a.EmgPDFDir;
            // Only a stored 1 selects the second entry. Any other value shows the first entry and
            // is saved as 0 next time.
            this.cbNinsyo.SelectedIndex = (a.NinsyoMode == 1) ? 1 : 0;
            this.chkTasktray.Checked = a.ChkTasktray;
            this.txUpdateURL.Text = a.UpdateURL;
        }

        // 範囲外の値は範囲内に収めて表示
        private static void SetNum(NumericUpDown nu, decimal v)
        {
            // Example: a stored TimeOutCount of 0 shows as 1 and 700 shows as 600. A later save
            // writes the clamped value.
            nu.Value = Math.Max(nu.Minimum, Math.Min(nu.Maximum, v));
        }

        // 画面の値を保存（ウィンドウ位置・列幅はそのまま）
        private void SaveSettings()
        {
            // Only appSettings members are assigned here, so the rest of sd is saved unchanged.
            AppSettings a = this.sd.appSettings;
            a.ReqDir = this.txReqDir.Text;
            a.ResDir = this.txResDir.Text;
            a.HospCode = this.txHospCode.Text;
            a.TimeOutCount = this.nuTimeOut.Value;
            a.IntervalMin = this.nuInterval.Value;
            a.UseAccount = this.chkUseAccount.Checked;
            a.AccID = this.txAccID.Text;
            a.AccPass = this.txAccPass.Text;
            a.FaceDir = this.txFaceDir.Text;
            a.Host = this.txHost.Text;
            a.Port = this.txPort.Text;
            a.User = this.txUser.Text;
            a.Pass = this.txPass.Text;
            a.UseWebORCA = this.chkWebORCA.Checked;
            a.UseSSL = this.chkSSL.Checked;
            a.UseTLS13 = this.chkTLS13.Checked;
            a.SSLFile = this.txSSLFile.Text;
            a.SSLPass = this.txSSLPass.Text;
            a.QkanHost = this.txQkanHost.Text;
            a.QkanPort = this.txQkanPort.Text;
            a.QkanUser = this.txQkanUser.Text;
            a.QkanPass = this.txQkanPass.Text;
            a.QkanSSLFile = this.txQkanSSLFile.Text;
            a.QkanSSLPass = this.txQkanSSLPass.Text;
            // These two are cast explicitly, unlike the other numeric settings, which take the
            // decimal Value directly.
            a.QkanGetDays = (int)this.nuQkanDays.Value;
            a.QkanGetTimes = (int)this.nuQkanTimes.Value;
            a.Kana = this.cbKana.SelectedIndex;
            a.ChkTrace = this.chkTrace.Checked;
            a.ChkBackup = this.chkBackup.Checked;
            a.BackupDir = this.txBackupDir.Text;
            a.DelBackup = this.nuDelBackup.Value;
            a.ChkPDF = this.chkPDF.Checked;
            a.PDFDir = this.txPDFDir.Text;
            // Converts the 0-based index back to the 1-based value LoadSettings expects.
            a.PDFName = this.cbPDFName.SelectedIndex + 1;
            a.PDFMonth = this.nuPDFMonth.Value;
            a.UseEmg = this.chkUseEmg.Checked;
            a.EmgPDFDir = this.txEmgPDFDir.Text;
            // Stores the index as is, 0 or 1, matching the check in LoadSettings.
            a.NinsyoMode = this.cbNinsyo.SelectedIndex;
            a.ChkTasktray = this.chkTasktray.Checked;
            a.UpdateURL = this.txUpdateURL.Text;
            this.sd.Save();
            this.bSaved = true;
        }

        // 日レセ接続確認（入力中の値で）
        private string OrcaCheck()
        {
            // The check uses the typed values without saving. A false result means no response; an
            // exception means no connection and adds its message on a new line.
            try
            {
                using (OrcaConnect oc = new OrcaConnect())
                {
                    if (oc.ConnectCheck(this.txHost.Text, this.txPort.Text, this.txUser.Text, this.txPass.Text,
                        this.chkWebORCA.Checked, this.chkSSL.Checked, this.txSSLFile.Text, this.txSSLPass.Text, this.chkTLS13.Checked))
                        return "日レセに接続できました。";
                    return "日レセから応答がありませんでした。";
                }
            }
            catch (Exception ex)
            {
                return "日レセに接続できませんでした。\r\n" + ex.Message;
            }
        }

        // WebQKAN接続確認（入力中の値で）
        private string QkanCheck()
        {
            try
            {
                using (QkanConnect qc = new QkanConnect())
                {
                    // The TLS 1.3 box sits on the ORCA tab but is passed here too, so that one
                    // setting serves both servers.
                    if (qc.ConnectCheck(this.txQkanHost.Text, this.txQkanPort.Text, this.txQkanUser.Text, this.txQkanPass.Text,
                        this.txQkanSSLFile.Text, this.txQkanSSLPass.Text, this.chkTLS13.Checked))
                        return "WebQKANに接続できました。";
                    return "WebQKANから応答がありませんでした。";
                }
            }
            catch (Exception ex)
            {
                return "WebQKANに接続できませんでした。\r\n" + ex.Message;
            }
        }

        // オンライン資格確認端末の疎通確認（保存してから）
        private string CommCheck()
        {
            // Unlike the other two checks, this saves first. That sets bSaved, so a later cancel
            // writes sdOrg back.
            this.SaveSettings();
            using (OnShikaku osk = new OnShikaku())
            {
                if (osk.CreateCommCheck())
                    return "オンライン資格確認端末と疎通できました。";
                return "オンライン資格確認端末と疎通できませんでした。\r\nフォルダ・医療機関コードの設定とエラーログをご確認下さい。";
            }
        }

        private void btnOrcaCheck_Click(object sender, EventArgs e)
        {
            // OrcaCheck and QkanCheck catch their own exceptions and return text, so the cursor is
            // reset whatever happens.
            this.Cursor = Cursors.WaitCursor;
            string sMes = this.OrcaCheck();
            this.Cursor = Cursors.Default;
            MessageBox.Show(sMes, "接続確認");
        }

        private void btnQkanCheck_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            string sMes = this.QkanCheck();
            this.Cursor = Cursors.Default;
            MessageBox.Show(sMes, "接続確認");
        }

        private void btnCommCheck_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            string sMes = this.CommCheck();
            this.Cursor = Cursors.Default;
            MessageBox.Show(sMes, "疎通確認");
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The OK button's DialogResult of OK keeps FormClosed from overwriting this save with
            // sdOrg.
            this.SaveSettings();
        }

        // OK以外で閉じたときは、疎通確認で保存した設定を元に戻す
        private void FormSetting_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Cancel, Esc through CancelButton and the close box all end without OK. If nothing
            // was saved, nothing is written.
            if (this.DialogResult != DialogResult.OK && this.bSaved)
                this.sdOrg.Save();
        }

        #region Windows フォーム デザイナーで生成されたコード

        private TabControl tabControl1;
        private TabPage tpTerminal;
        private TabPage tpOrca;
        private TabPage tpQkan;
        private TabPage tpLog;
        private TabPage tpPDF;
        private TabPage tpEmg;
        private TabPage tpWindow;
        private TextBox txReqDir;
        private TextBox txResDir;
        private TextBox txHospCode;
        private NumericUpDown nuTimeOut;
        private NumericUpDown nuInterval;
        private CheckBox chkUseAccount;
        private TextBox txAccID;
        private TextBox txAccPass;
        private TextBox txFaceDir;
        private Button btnCommCheck;
        private TextBox txHost;
        private TextBox txPort;
        private TextBox txUser;
        private TextBox txPass;
        private CheckBox chkWebORCA;
        private CheckBox chkSSL;
        private CheckBox chkTLS13;
        private TextBox txSSLFile;
        private TextBox txSSLPass;
        private Button btnOrcaCheck;
        private TextBox txQkanHost;
        private TextBox txQkanPort;
        private TextBox txQkanUser;
        private TextBox txQkanPass;
        private TextBox txQkanSSLFile;
        private TextBox txQkanSSLPass;
        private NumericUpDown nuQkanDays;
        private NumericUpDown nuQkanTimes;
        private ComboBox cbKana;
        private Button btnQkanCheck;
        private CheckBox chkTrace;
        private CheckBox chkBackup;
        private TextBox txBackupDir;
        private NumericUpDown nuDelBackup;
        private CheckBox chkPDF;
        private TextBox txPDFDir;
        private ComboBox cbPDFName;
        private NumericUpDown nuPDFMonth;
        private CheckBox chkUseEmg;
        private TextBox txEmgPDFDir;
        private ComboBox cbNinsyo;
        private CheckBox chkTasktray;
        private TextBox txUpdateURL;
        private Button btnOK;
        private Button btnCancel;

        // 項目名のラベルと入力欄を1行に置く
        private static void AddRow(TabPage tp, int iRow, string sLabel, Control ctl, int iWidth = 400)
        {
            // Rows are 29 pixels apart below a 14-pixel top margin, so row 9 sits at y = 275. The
            // label is moved down 3 pixels to line up with the 23-pixel-high control.
            int y = 14 + iRow * 29;
            if (sLabel != "")
            {
                Label lb = new Label();
                lb.AutoSize = true;
                lb.Location = new Point(14, y + 3);
                lb.Text = sLabel;
                tp.Controls.Add(lb);
            }
            // Without a label the control starts at the left margin, which the check boxes and
            // buttons use.
            ctl.Location = new Point(sLabel != "" ? 180 : 14, y);
            ctl.Size = new Size(iWidth, 23);
            tp.Controls.Add(ctl);
        }

        /// <summary>
        /// Each tab is built row by row through AddRow. The limits of each NumericUpDown are set
        /// before it is placed, and before LoadSettings assigns any value.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new TabControl();
            this.tpTerminal = new TabPage("端末・フォルダ");
            this.tpOrca = new TabPage("日レセ");
            this.tpQkan = new TabPage("WebQKAN");
            this.tpLog = new TabPage("ログ・バックアップ");
            this.tpPDF = new TabPage("PDF");
            this.tpEmg = new TabPage("救急時医療情報");
            this.tpWindow = new TabPage("ウィンドウ・更新");
            this.txReqDir = new TextBox();
            this.txResDir = new TextBox();
            this.txHospCode = new TextBox();
            this.nuTimeOut = new NumericUpDown();
            this.nuInterval = new NumericUpDown();
            this.chkUseAccount = new CheckBox();
            this.txAccID = new TextBox();
            this.txAccPass = new TextBox();
            this.txFaceDir = new TextBox();
            this.btnCommCheck = new Button();
            this.txHost = new TextBox();
            this.txPort = new TextBox();
            this.txUser = new TextBox();
            this.txPass = new TextBox();
            this.chkWebORCA = new CheckBox();
            this.chkSSL = new CheckBox();
            this.chkTLS13 = new CheckBox();
            this.txSSLFile = new TextBox();
            this.txSSLPass = new TextBox();
            this.btnOrcaCheck = new Button();
            this.txQkanHost = new TextBox();
            this.txQkanPort = new TextBox();
            this.txQkanUser = new TextBox();
            this.txQkanPass = new TextBox();
            this.txQkanSSLFile = new TextBox();
            this.txQkanSSLPass = new TextBox();
            this.nuQkanDays = new NumericUpDown();
            this.nuQkanTimes = new NumericUpDown();
            this.cbKana = new ComboBox();
            this.btnQkanCheck = new Button();
            this.chkTrace = new CheckBox();
            this.chkBackup = new CheckBox();
            this.txBackupDir = new TextBox();
            this.nuDelBackup = new NumericUpDown();
            this.chkPDF = new CheckBox();
            this.txPDFDir = new TextBox();
            this.cbPDFName = new ComboBox();
            this.nuPDFMonth = new NumericUpDown();
            this.chkUseEmg = new CheckBox();
            this.txEmgPDFDir = new TextBox();
            this.cbNinsyo = new ComboBox();
            this.chkTasktray = new CheckBox();
            this.txUpdateURL = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.tabControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tpTerminal
            // 
            AddRow(this.tpTerminal, 0, "リクエストフォルダ", this.txReqDir);
            AddRow(this.tpTerminal, 1, "結果フォルダ", this.txResDir);
            AddRow(this.tpTerminal, 2, "医療機関コード", this.txHospCode, 120);
            this.nuTimeOut.Minimum = 1;
            this.nuTimeOut.Maximum = 600;
            AddRow(this.tpTerminal, 3, "応答待ち時間（秒）", this.nuTimeOut, 80);
            this.nuInterval.Minimum = 1;
            this.nuInterval.Maximum = 1440;
            AddRow(this.tpTerminal, 4, "自動問合せ間隔（分）", this.nuInterval, 80);
            this.chkUseAccount.Text = "リクエストフォルダにアカウントで接続する";
            AddRow(this.tpTerminal, 5, "", this.chkUseAccount, 400);
            AddRow(this.tpTerminal, 6, "アカウント", this.txAccID, 160);
            this.txAccPass.UseSystemPasswordChar = true;
            AddRow(this.tpTerminal, 7, "パスワード", this.txAccPass, 160);
            AddRow(this.tpTerminal, 8, "日レセ取込用フォルダ", this.txFaceDir);
            this.btnCommCheck.Text = "疎通確認";
            this.btnCommCheck.Click += new EventHandler(this.btnCommCheck_Click);
            AddRow(this.tpTerminal, 9, "", this.btnCommCheck, 100);
            // 
            // tpOrca
            // 
            AddRow(this.tpOrca, 0, "ホスト", this.txHost);
            AddRow(this.tpOrca, 1, "ポート", this.txPort, 80);
            AddRow(this.tpOrca, 2, "ユーザー", this.txUser, 160);
            this.txPass.UseSystemPasswordChar = true;
            AddRow(this.tpOrca, 3, "パスワード", this.txPass, 160);
            this.chkWebORCA.Text = "WebORCAを使用する";
            AddRow(this.tpOrca, 4, "", this.chkWebORCA, 400);
            this.chkSSL.Text = "SSLクライアント証明書を使用する";
            AddRow(this.tpOrca, 5, "", this.chkSSL, 400);
            this.chkTLS13.Text = "TLS1.3を使用する（日レセ・WebQKAN）";
            AddRow(this.tpOrca, 6, "", this.chkTLS13, 400);
            AddRow(this.tpOrca, 7, "証明書ファイル", this.txSSLFile);
            this.txSSLPass.UseSystemPasswordChar = true;
            AddRow(this.tpOrca, 8, "証明書パスワード", this.txSSLPass, 160);
            this.btnOrcaCheck.Text = "接続確認";
            this.btnOrcaCheck.Click += new EventHandler(this.btnOrcaCheck_Click);
            AddRow(this.tpOrca, 9, "", this.btnOrcaCheck, 100);
            // 
            // tpQkan
            // 
            AddRow(this.tpQkan, 0, "ホスト", this.txQkanHost);
            AddRow(this.tpQkan, 1, "ポート", this.txQkanPort, 80);
            AddRow(this.tpQkan, 2, "ユーザー", this.txQkanUser, 160);
            this.txQkanPass.UseSystemPasswordChar = true;
            AddRow(this.tpQkan, 3, "パスワード", this.txQkanPass, 160);
            AddRow(this.tpQkan, 4, "証明書ファイル", this.txQkanSSLFile);
            this.txQkanSSLPass.UseSystemPasswordChar = true;
            AddRow(this.tpQkan, 5, "証明書パスワード", this.txQkanSSLPass, 160);
            this.nuQkanDays.Minimum = 1;
            this.nuQkanDays.Maximum = 3650;
            AddRow(this.tpQkan, 6, "利用者一覧の取得日数", this.nuQkanDays, 80);
            this.nuQkanTimes.Minimum = 1;
            this.nuQkanTimes.Maximum = 100;
            AddRow(this.tpQkan, 7, "利用者一覧の取得回数", this.nuQkanTimes, 80);
            this.cbKana.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbKana.Items.AddRange(new object[] { "半角カタカナ", "全角カタカナ", "ひらがな" });
            AddRow(this.tpQkan, 8, "カナの送信形式", this.cbKana, 160);
            this.btnQkanCheck.Text = "接続確認";
            this.btnQkanCheck.Click += new EventHandler(this.btnQkanCheck_Click);
            AddRow(this.tpQkan, 9, "", this.btnQkanCheck, 100);
            // 
            // tpLog
            // 
            this.chkTrace.Text = "トレースログを出力する";
            AddRow(this.tpLog, 0, "", this.chkTrace, 400);
            this.chkBackup.Text = "送受信ファイルをバックアップする";
            AddRow(this.tpLog, 1, "", this.chkBackup, 400);
            AddRow(this.tpLog, 2, "バックアップフォルダ", this.txBackupDir);
            this.nuDelBackup.Minimum = 1;
            this.nuDelBackup.Maximum = 3650;
            AddRow(this.tpLog, 3, "バックアップ保存日数", this.nuDelBackup, 80);
            // 
            // tpPDF
            // 
            this.chkPDF.Text = "薬剤・健診情報のPDFを保存する";
            AddRow(this.tpPDF, 0, "", this.chkPDF, 400);
            AddRow(this.tpPDF, 1, "保存フォルダ", this.txPDFDir);
            this.cbPDFName.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbPDFName.Items.AddRange(new object[] { "患者ID_患者名_種類_日付", "患者名_種類_患者ID_日付", "種類_患者ID_患者名_日付", "取得結果ファイルに準拠" });
            AddRow(this.tpPDF, 2, "ファイル名", this.cbPDFName);
            this.nuPDFMonth.Minimum = 1;
            this.nuPDFMonth.Maximum = 36;
            AddRow(this.tpPDF, 3, "薬剤情報の取得月数", this.nuPDFMonth, 80);
            // 
            // tpEmg
            // 
            this.chkUseEmg.Text = "救急時医療情報閲覧を使用する";
            AddRow(this.tpEmg, 0, "", this.chkUseEmg, 400);
            AddRow(this.tpEmg, 1, "PDF保存フォルダ", this.txEmgPDFDir);
            this.cbNinsyo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbNinsyo.Items.AddRange(new object[] { "1要素目=1、2要素目=3", "1要素目=3、2要素目=1" });
            AddRow(this.tpEmg, 2, "二要素認証の完了区分", this.cbNinsyo, 200);
            // 
            // tpWindow
            // 
            this.chkTasktray.Text = "最小化したときタスクトレイに格納する";
            AddRow(this.tpWindow, 0, "", this.chkTasktray, 400);
            AddRow(this.tpWindow, 1, "バージョン確認先URL", this.txUpdateURL);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.AddRange(new Control[] { this.tpTerminal, this.tpOrca, this.tpQkan, this.tpLog, this.tpPDF, this.tpEmg, this.tpWindow });
            this.tabControl1.Location = new Point(12, 12);
            this.tabControl1.Size = new Size(616, 350);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(452, 372);
            this.btnOK.Size = new Size(84, 28);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(544, 372);
            this.btnCancel.Size = new Size(84, 28);
            this.btnCancel.Text = "キャンセル";
            // 
            // FormSetting
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(640, 412);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Font = new Font("メイリオ", 9F);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "設定";
            this.FormClosed += new FormClosedEventHandler(this.FormSetting_FormClosed);
            this.tabControl1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
