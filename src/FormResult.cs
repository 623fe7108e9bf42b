using System.Collections.Generic;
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

        public FormResult()
        {
            InitializeComponent();
        }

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
            return StrUty.GetInt(StrUty.GetValue(xdoc.Descendants("NumberOfProcessingResult")));
        }

        protected override void ShowResult()
        {
            dgvResult.Rows.Clear();
            foreach (var fjr in fjrList)
            {
                dgvResult.Rows.Add(fjr.FutansyaNo,
                    fjr.JukyusyaNo,
                    $"{fjr.Name}({fjr.Kana})",
                    StrUty.GetSex(fjr.Sex),
                    StrUty.GetWarekiAlpha(fjr.Birth),
                    StrUty.GetWarekiAlpha(fjr.ShikakuFrom),
                    StrUty.GetWarekiAlpha(fjr.ShikakuTo));
            }
        }

        private void InitializeComponent()
        {
            this.負担者番号 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.受給者番号 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.氏名 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.性別 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.生年月日 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.医療券開始日 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.医療券終了日 = new System.Windows.Forms.DataGridViewTextBoxColumn();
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
            this.医療券終了日});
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
            // groupBox1
            // 
            this.groupBox1.Text = "医療扶助 資格確認結果";
            // 
            // FormResult
            // 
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
    }
}
