/*
 * Shows a bulk result for medical-aid recipients and registers each recipient's public-expense
 * entry through OrcaConnect. The ReadResult override turns each ResultOfQualificationConfirmation
 * element into a FujoResult in fjrList and returns the processed count. ShowResult fills the grid
 * from fjrList. The register button runs RegistOrca, which stores a status string on each entry,
 * redraws the grid, and calls SetRegist only when every status is in sDone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace BulkConfirm
{
    /// <summary>
    /// 医療扶助 一括取得結果（形式A）
    /// </summary>
    public class FormResult : FormResultBase
    {
        // 読み込んだ受給者（一人一件）
        readonly List<FujoResult> fjrList = new List<FujoResult>();
        // エラーでない登録結果
        static readonly string[] sDone = { "登録済", "更新", "既存", "患者なし" };

        public FormResult()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Entries are appended to fjrList and the list is not cleared here.
        /// </summary>
        protected override int ReadResult(XDocument xdoc)
        {
            foreach (var xItem in xdoc.Descendants("ResultOfQualificationConfirmation"))
            {
                fjrList.Add(new FujoResult
                {
                    FutansyaNo = StrUty.GetValue(xItem.Descendants("InsurerNumber")),
                    JukyusyaNo = StrUty.GetValue(xItem.Descendants("InsuredIdentificationNumber")),
                    Name = StrUty.GetValue(xItem.Descendants("Name")),
                    Kana = StrUty.GetValue(xItem.Descendants("NameKana")),
                    Sex = StrUty.GetValue(xItem.Descendants("Sex1")),
                    Birth = StrUty.GetValue(xItem.Descendants("Birthdate")),
                    ShikakuFrom = StrUty.GetValue(xItem.Descendants("MedicalTicketValidDate")),
                    ShikakuTo = StrUty.GetValue(xItem.Descendants("MedicalTicketExpirationDate"))
                });
            }
            // Returns the count stated in the document, not fjrList.Count.
            return StrUty.GetInt(StrUty.GetValue(xdoc.Descendants("NumberOfProcessingResult")));
        }

        protected override void ShowResult()
        {
            // Clearing first lets the rows be rebuilt after registration; the value order must
            // match the eight designer columns, ending with the status.
            dgvResult.Rows.Clear();
            foreach (var fjr in fjrList)
            {
                dgvResult.Rows.Add(fjr.FutansyaNo,
                    fjr.JukyusyaNo,
                    $"{fjr.Name}({fjr.Kana})",
                    StrUty.GetSex(fjr.Sex),
                    StrUty.GetWarekiAlpha(fjr.Birth),
                    StrUty.GetWarekiAlpha(fjr.ShikakuFrom),
                    StrUty.GetWarekiAlpha(fjr.ShikakuTo),
                    fjr.Regist);
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            // Runs on the UI thread, so the form stays unresponsive until every recipient is
            // processed.
            var bOk = RegistOrca();
            Cursor = Cursors.Default;
            MessageBox.Show(bOk ? "日レセへの登録が完了しました" : "登録できなかった受給者があります", "日レセ登録");
        }

        /// <summary>
        /// 受給者ごとに日レセの生活保護公費を登録・更新して一覧に結果を出す。
        /// 全件エラーなしならリクエストを登録済にする
        /// </summary>
        private bool RegistOrca()
        {
            // The trace setting is passed through to StrUty.CheckSeiho.
            var bLog = new SetDoc().appSettings.ChkTrace;
            using (var oc = new OrcaConnect())
            {
                // One connection serves all recipients and is disposed after the loop.
                foreach (var fjr in fjrList)
                    fjr.Regist = RegistKouhi(oc, fjr, bLog);
            }
            ShowResult();
            // Error texts from OrcaConnect are not in sDone, so any of them blocks SetRegist; an
            // empty list passes TrueForAll.
            var bOk = fjrList.TrueForAll(x => sDone.Contains(x.Regist));
            if (bOk)
                SetRegist();
            return bOk;
        }

        /// <summary>
        /// 受給者一人分：既存(3)はそのまま、期間重複(2)はその公費を変更、それ以外は新規登録
        /// </summary>
        private string RegistKouhi(OrcaConnect oc, FujoResult fjr, bool bLog)
        {
            // 生年月日・性別で探し、複数なら氏名（漢字・カナ）で絞る
            var pList = oc.GetPatient(StrUty.GetSeireki(fjr.Birth, "yyyy-MM-dd"), fjr.Sex);
            // A single birthdate and sex match is used without comparing names; a name match in
            // either kanji or kana keeps a candidate.
            if (pList.Count > 1)
                pList = pList.FindAll(x => StrUty.IgnoreWidth(x.Name, fjr.Name) || StrUty.IgnoreWidth(x.NameKana, fjr.Kana));
            if (pList.Count == 0)
                return "患者なし";
            // Uses the first candidate when several remain.
            var sPtID = pList[0].PtID;
            var kouhiList = new List<Kouhi>();
            var ret = oc.GetORCAKouhi(sPtID, ref kouhiList);
            if (ret != "OK")
                return ret;
            var kh = StrUty.SetKouhiData(fjr);
            kh.Flg = "REGIST";
            foreach (var orcaKh in kouhiList)
            {
                var iChk = StrUty.CheckSeiho(kh, orcaKh, bLog);
                // Code 3 returns at once without writing anything.
                if (iChk == 3)
                    return "既存";
                // Only the first entry with code 2 is taken over; its ID makes the new entry
                // replace it.
                if (iChk == 2 && kh.Flg == "REGIST")
                {
                    kh.Flg = "UPDATE";
                    kh.ID = orcaKh.ID;
                }
            }
            // The whole existing list plus the new entry is sent back in one call.
            kouhiList.Add(kh);
            ret = oc.SetORCAKouhi(sPtID, kouhiList);
            if (ret != "OK")
                return ret;
            return kh.Flg == "UPDATE" ? "更新" : "登録済";
        }

        /// <summary>
        /// Adds eight columns to the base grid; the last, 登録結果, holds RegistOrca's status text.
        /// </summary>
        private void InitializeComponent()
        {
            this.負担者番号 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.受給者番号 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.氏名 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.性別 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.生年月日 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.医療券開始日 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.医療券終了日 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.登録結果 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvResult)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvResult
            // 
            this.dgvResult.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.負担者番号,
            this.受給者番号,
            this.氏名,
            this.性別,
            this.生年月日,
            this.医療券開始日,
            this.医療券終了日,
            this.登録結果});
            // 
            // 負担者番号
            // 
            this.負担者番号.HeaderText = "負担者番号";
            this.負担者番号.Name = "負担者番号";
            this.負担者番号.Width = 110;
            // 
            // 受給者番号
            // 
            this.受給者番号.HeaderText = "受給者番号";
            this.受給者番号.Name = "受給者番号";
            this.受給者番号.Width = 110;
            // 
            // 氏名
            // 
            this.氏名.HeaderText = "氏名(カナ名)";
            this.氏名.Name = "氏名";
            this.氏名.Width = 250;
            // 
            // 性別
            // 
            this.性別.HeaderText = "性別";
            this.性別.Name = "性別";
            this.性別.Width = 50;
            // 
            // 生年月日
            // 
            this.生年月日.HeaderText = "生年月日";
            this.生年月日.Name = "生年月日";
            this.生年月日.Width = 100;
            // 
            // 医療券開始日
            // 
            this.医療券開始日.HeaderText = "医療券有効開始日";
            this.医療券開始日.Name = "医療券開始日";
            this.医療券開始日.Width = 130;
            // 
            // 医療券終了日
            // 
            this.医療券終了日.HeaderText = "医療券有効終了日";
            this.医療券終了日.Name = "医療券終了日";
            this.医療券終了日.Width = 130;
            // 
            // 登録結果
            // 
            this.登録結果.HeaderText = "日レセ登録";
            this.登録結果.Name = "登録結果";
            this.登録結果.Width = 200;
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(728, 498);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(118, 51);
            this.button1.TabIndex = 8;
            this.button1.Text = "日レセ登録";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 基底フォームの部品は自動スケール済みなので、追加したボタンも同じ倍率に合わせる
            this.button1.Scale(new System.Drawing.SizeF(this.CurrentAutoScaleDimensions.Width / 7F, this.CurrentAutoScaleDimensions.Height / 18F));
            // 
            // groupBox1
            // 
            this.groupBox1.Text = "医療扶助 資格確認結果";
            // 
            // FormResult
            // 
            this.Controls.Add(this.button1);
            this.Name = "FormResult";
            this.Text = "医療扶助 資格確認結果";
            ((System.ComponentModel.ISupportInitialize)(this.dgvResult)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.DataGridViewTextBoxColumn 負担者番号;
        private System.Windows.Forms.DataGridViewTextBoxColumn 受給者番号;
        private System.Windows.Forms.DataGridViewTextBoxColumn 氏名;
        private System.Windows.Forms.DataGridViewTextBoxColumn 性別;
        private System.Windows.Forms.DataGridViewTextBoxColumn 生年月日;
        private System.Windows.Forms.DataGridViewTextBoxColumn 医療券開始日;
        private System.Windows.Forms.DataGridViewTextBoxColumn 医療券終了日;
        private System.Windows.Forms.DataGridViewTextBoxColumn 登録結果;
        private System.Windows.Forms.Button button1;
    }
}
