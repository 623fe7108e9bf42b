/*
 * Shows consent-based bulk results for home or online care on top of FormHouOnResult, one grid row
 * per qualification of each person. After the base fills the grid, ShowResult tags each row with
 * its person and qualification pair, which Chosen, the selection handler, RegistOrca and GetPdf
 * read back. RegistOrca finds or adds each person through OrcaConnect and writes an import file
 * through OnShikaku. GetPdf requests a drug or checkup PDF for the selected row and opens it.
 * Closing the form deletes returned PDFs from the result folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BulkConfirm
{
    /// <summary>
    /// 訪問診療・オンライン診療 同意済資格情報 一括取得結果
    /// </summary>
    public class FormResult2 : FormHouOnResult
    {
        /// <summary>
        /// Any value other than 1 is treated as home care, both for the title and for the request
        /// kind in GetPdf.
        /// </summary>
        public int viewmode = 0; //0:訪問診療 1:オンライン診療

        public FormResult2()
        {
            InitializeComponent();
        }

        private void FormResult2_Load(object sender, EventArgs e)
        {
            Text = viewmode == 1 ? "オンライン診療 同意済資格確認結果" : "訪問診療 同意済資格確認結果";
            groupBox1.Text = Text;
        }

        private void FormResult2_FormClosed(object sender, FormClosedEventArgs e)
        {
            // 端末が返したPDFを結果フォルダから削除（開いている間は残す）
            FileUty.DelPdfFile(new SetDoc().appSettings.ResDir);
        }

        protected override void ShowResult()
        {
            base.ShowResult();
            // 各行にその人と資格を持たせる（一人の資格ごとに一行、資格のない人も一行）
            var i = 0;
            // Relies on the base adding rows in this same order: one per Hoken entry, or one empty
            // HokenInfo row for a person without any.
            foreach (var hor in horList)
                foreach (var ht in hor.Hoken.DefaultIfEmpty(new HokenInfo()))
                    dgvResult.Rows[i++].Tag = (hor, ht);
            // Refreshes the buttons for the current row after the rows are rebuilt.
            dgvResult_SelectionChanged(null, null);
        }

        private (HouOnResult hor, HokenInfo ht)? Chosen()
        {
            // Yields null when there is no current row or its Tag is not the tuple.
            return dgvResult.CurrentRow?.Tag as (HouOnResult hor, HokenInfo ht)?;
        }

        private void dgvResult_SelectionChanged(object sender, EventArgs e)
        {
            // 薬剤情報・特定健診情報は同意した人だけ
            btnYakuzai.Enabled = Chosen()?.hor.Yakuzai == true;
            // A null selection compares as not true, so both buttons are disabled.
            btnKensin.Enabled = Chosen()?.hor.Tokken == true;
        }

        // 資格（保険証）のどれかで日レセの患者を探し、その患者番号を返す。
        // どの保険証とも合わなければ（医療扶助や別の保険証で登録された患者）氏名・生年月日・性別で探す。いなければ""
        private static string FindOrca(OrcaConnect oc, HouOnResult hor)
        {
            // Cards are tried in order; the first card with any match wins, and its first patient
            // is returned.
            foreach (var ht in hor.Hoken)
            {
                var pts = oc.GetPatient(hor.Birth, hor.Sex, ht.HokensyaNo, ht.Kigo, ht.Bango, ht.Eda);
                if (pts.Count > 0)
                    return pts[0].PtID;
            }
            // The card lookup passes Birth unchanged, while this one converts it with GetSeireki
            // to yyyy-MM-dd.
            var pl = oc.GetPatient(hor.Name, StrUty.GetSeireki(hor.Birth, "yyyy-MM-dd"), hor.Sex);
            return pl.Count > 0 ? pl[0].PtID : "";
        }

        /// <summary>
        /// 日レセ登録：一人ずつ日レセの患者を探し（いなければ新規登録し）、資格確認結果を日レセ取込用フォルダへ書き出す。
        /// 結果は各行の登録結果に出し、全員成功したらリクエストを登録済にする
        /// </summary>
        internal bool RegistOrca()
        {
            var bAll = true;
            using (var oc = new OrcaConnect())
            using (var osk = new OnShikaku())
            {
                foreach (var hor in horList)
                {
                    var bOk = true;
                    var sRes = "既存患者";
                    if (FindOrca(oc, hor) == "")
                    {
                        var sRet = oc.AddPatient(hor.Name, hor.Kana, hor.Birth, hor.Sex);
                        // WARNING counts as success.
                        bOk = sRet == "OK" || sRet == "WARNING";
                        sRes = bOk ? "新規患者登録" : "患者登録エラー " + sRet.Trim();
                    }
                    if (bOk)
                    {
                        // The import file is written only once the patient is known to exist.
                        bOk = osk.CreateFaceXML(hor);
                        sRes += bOk ? "・取込ファイル作成" : "・取込ファイル作成エラー";
                    }
                    bAll &= bOk;
                    // A person with several qualifications has several rows; each row tagged with
                    // the same object gets the status.
                    foreach (DataGridViewRow row in dgvResult.Rows)
                        if (row.Tag is ValueTuple<HouOnResult, HokenInfo> t && t.Item1 == hor)
                            row.Cells["登録結果"].Value = sRes;
                }
            }
            // An empty horList also counts as all succeeded.
            if (bAll)
                SetRegist();
            return bAll;
        }

        /// <summary>
        /// 選んだ人の薬剤情報（bKensin=false）・特定健診情報（true）のPDFを端末に要求し、
        /// PDFなら保存（PDF保存の設定時）して開く。PDFでなければ表示するメッセージを返す
        /// </summary>
        internal string GetPdf(bool bKensin)
        {
            // Precondition: a row must be current; the buttons that lead here are enabled only
            // then.
            var t = Chosen().Value;
            var iKbn = viewmode == 1 ? 3 : 2;
            string sRet;
            using (var osk = new OnShikaku())
                sRet = bKensin ? osk.CreateKensinRequest(t.ht, iKbn) : osk.CreateYakurekiRequest(t.ht, iKbn);
            // The return value is a file path when such a file exists and a message otherwise.
            if (File.Exists(sRet))
            {
                using (var oc = new OrcaConnect())
                    FileUty.SavePdfFile(new SetDoc(), sRet, FindOrca(oc, t.hor), t.hor.Name);
                try
                {
                    // Opens the PDF with its associated program; a failure is only logged and
                    // still returns "", so no message is shown.
                    Process.Start(sRet);
                }
                catch (Exception ex)
                {
                    ErrorLog.Write("PDFファイル表示エラー", ex);
                }
                return "";
            }
            // An empty result is replaced by a generic failure message.
            return StrUty.NotEmpty(sRet) ? sRet : (bKensin ? "特定健診情報" : "薬剤情報") + "を取得できませんでした";
        }

        private void btnRegist_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            var bAll = RegistOrca();
            Cursor = Cursors.Default;
            MessageBox.Show(bAll ? "日レセ登録が終了しました" : "登録できなかった方がいます。登録結果を確認してください");
        }

        private void btnYakuzai_Click(object sender, EventArgs e)
        {
            ShowPdf(false);
        }

        private void btnKensin_Click(object sender, EventArgs e)
        {
            ShowPdf(true);
        }

        private void ShowPdf(bool bKensin)
        {
            Cursor = Cursors.WaitCursor;
            var sMes = GetPdf(bKensin);
            Cursor = Cursors.Default;
            // An empty message means the PDF was opened.
            if (StrUty.NotEmpty(sMes))
                MessageBox.Show(sMes);
        }

        /// <summary>
        /// RegistOrca finds the 登録結果 cell by Name, so that name must not change.
        /// </summary>
        private void InitializeComponent()
        {
            this.登録結果 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnRegist = new System.Windows.Forms.Button();
            this.btnYakuzai = new System.Windows.Forms.Button();
            this.btnKensin = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvResult)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvResult
            // 
            this.dgvResult.Columns.Add(this.登録結果);
            this.dgvResult.SelectionChanged += new System.EventHandler(this.dgvResult_SelectionChanged);
            // 
            // 登録結果
            // 
            this.登録結果.HeaderText = "登録結果";
            this.登録結果.Name = "登録結果";
            this.登録結果.Width = 220;
            // 
            // btnRegist
            // 
            this.btnRegist.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRegist.Location = new System.Drawing.Point(728, 498);
            this.btnRegist.Name = "btnRegist";
            this.btnRegist.Size = new System.Drawing.Size(118, 51);
            this.btnRegist.TabIndex = 8;
            this.btnRegist.Text = "日レセ登録";
            this.btnRegist.UseVisualStyleBackColor = true;
            this.btnRegist.Click += new System.EventHandler(this.btnRegist_Click);
            // 
            // btnYakuzai
            // 
            this.btnYakuzai.Enabled = false;
            this.btnYakuzai.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnYakuzai.Location = new System.Drawing.Point(480, 498);
            this.btnYakuzai.Name = "btnYakuzai";
            this.btnYakuzai.Size = new System.Drawing.Size(118, 51);
            this.btnYakuzai.TabIndex = 6;
            this.btnYakuzai.Text = "薬剤情報";
            this.btnYakuzai.UseVisualStyleBackColor = true;
            this.btnYakuzai.Click += new System.EventHandler(this.btnYakuzai_Click);
            // 
            // btnKensin
            // 
            this.btnKensin.Enabled = false;
            this.btnKensin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnKensin.Location = new System.Drawing.Point(604, 498);
            this.btnKensin.Name = "btnKensin";
            this.btnKensin.Size = new System.Drawing.Size(118, 51);
            this.btnKensin.TabIndex = 7;
            this.btnKensin.Text = "特定健診情報";
            this.btnKensin.UseVisualStyleBackColor = true;
            this.btnKensin.Click += new System.EventHandler(this.btnKensin_Click);
            // 基底フォームの部品は自動スケール済みなので、追加したボタンも同じ倍率に合わせる
            var scale = new System.Drawing.SizeF(this.CurrentAutoScaleDimensions.Width / 7F, this.CurrentAutoScaleDimensions.Height / 18F);
            this.btnRegist.Scale(scale);
            this.btnYakuzai.Scale(scale);
            this.btnKensin.Scale(scale);
            // 
            // FormResult2
            // 
            this.Controls.Add(this.btnRegist);
            this.Controls.Add(this.btnYakuzai);
            this.Controls.Add(this.btnKensin);
            this.Name = "FormResult2";
            this.Text = "訪問診療 同意済資格確認結果";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormResult2_FormClosed);
            this.Load += new System.EventHandler(this.FormResult2_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvResult)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.DataGridViewTextBoxColumn 登録結果;
        private System.Windows.Forms.Button btnRegist;
        private System.Windows.Forms.Button btnYakuzai;
        private System.Windows.Forms.Button btnKensin;
    }
}
