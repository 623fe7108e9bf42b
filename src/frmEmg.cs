/*
 * A dialog that requests emergency medical information for one insured person and lists the PDFs
 * that come back. GetEmergency checks the required numbers, then sends them with the birth date,
 * sex, information kind and consent through OnShikaku under a new timestamp folder name. It then
 * looks for PDFs in that folder under EmgPDFDir and remembers the folder in sPdfDir. Opening a
 * PDF, by button or by double-click, joins sPdfDir with the selected file name, so it depends on
 * the last listing.
 */
namespace BulkConfirm
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// 救急時医療情報閲覧
    /// </summary>
    public class frmEmg : Form
    {
        /// <summary>
        /// Settings are read from setting.xml once, when the form is created.
        /// </summary>
        private SetDoc sd = new SetDoc();

        // 取得したPDFの保存先（EmgPDFDir\日時）
        private string sPdfDir = "";

        public frmEmg()
        {
            this.InitializeComponent();
            // These defaults keep both choices valid: sex index 0 sends "1", and the kind is 1
            // unless rbKbn2 is checked.
            this.cbSex.SelectedIndex = 0;
            this.rbKbn1.Checked = true;
        }

        // 救急時医療情報を要求し、保存されたPDFを一覧に出す。問題があればそのメッセージを返す
        private string GetEmergency()
        {
            this.lstPdf.Items.Clear();
            // Only the insurer number and the number are required; symbol and branch may be empty.
            if (StrUty.IsEmpty(this.txHokensya.Text.Trim()) || StrUty.IsEmpty(this.txBango.Text.Trim()))
                return "保険者番号と番号を入力して下さい。";

            HokenInfo hi = new HokenInfo();
            hi.HokensyaNo = this.txHokensya.Text.Trim();
            hi.Kigo = this.txKigo.Text.Trim();
            hi.Bango = this.txBango.Text.Trim();
            hi.Eda = this.txEda.Text.Trim();
            // Second resolution, so two requests in the same second share one folder.
            string sFolder = DateTime.Now.ToString("yyyyMMddHHmmss");
            string sRet;
            // Sex goes as SelectedIndex+1, so 男 is "1" and 女 is "2"; the birth date goes as
            // yyyyMMdd.
            using (OnShikaku osk = new OnShikaku())
            {
                // 種別 1:救急時サマリー 2:サマリーと薬剤情報・特定健診情報
                sRet = osk.CreateEmergencyRequest(hi, this.dtpBirth.Value.ToString("yyyyMMdd"), (this.cbSex.SelectedIndex + 1).ToString(),
                    this.rbKbn2.Checked ? 2 : 1, this.chkDoui.Checked, sFolder);
            }
            // A non-empty result is an error message from the request, returned as is.
            if (StrUty.NotEmpty(sRet))
                return sRet;

            this.sPdfDir = Path.Combine(this.sd.appSettings.EmgPDFDir, sFolder);
            if (Directory.Exists(this.sPdfDir))
            {
                foreach (string sFile in Directory.GetFiles(this.sPdfDir, "*.pdf"))
                    this.lstPdf.Items.Add(Path.GetFileName(sFile));
            }
            // Finding no PDF, including when the folder is missing, is reported as a failure.
            if (this.lstPdf.Items.Count == 0)
                return "救急時医療情報を取得できませんでした。詳細はログファイルを参照下さい。";
            this.lstPdf.SelectedIndex = 0;
            return "";
        }

        private void btnGet_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            string sMes = this.GetEmergency();
            this.Cursor = Cursors.Default;
            if (StrUty.NotEmpty(sMes))
                MessageBox.Show(sMes, "救急時医療情報閲覧");
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            // Also reached by double-clicking an empty list.
            if (this.lstPdf.SelectedItem == null)
                return;
            try
            {
                Process.Start(Path.Combine(this.sPdfDir, this.lstPdf.SelectedItem.ToString()));
            }
            catch (Exception ex)
            {
                ErrorLog.Write("救急時医療情報PDFを開けませんでした", ex);
                MessageBox.Show("PDFを開けませんでした。\r\n" + ex.Message);
            }
        }

        #region Windows フォーム デザイナーで生成されたコード

        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private TextBox txHokensya;
        private TextBox txKigo;
        private TextBox txBango;
        private TextBox txEda;
        private DateTimePicker dtpBirth;
        private ComboBox cbSex;
        private GroupBox groupBox1;
        private RadioButton rbKbn1;
        private RadioButton rbKbn2;
        private CheckBox chkDoui;
        private Button btnGet;
        private ListBox lstPdf;
        private Button btnOpen;
        private Button btnClose;

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.label5 = new Label();
            this.label6 = new Label();
            this.txHokensya = new TextBox();
            this.txKigo = new TextBox();
            this.txBango = new TextBox();
            this.txEda = new TextBox();
            this.dtpBirth = new DateTimePicker();
            this.cbSex = new ComboBox();
            this.groupBox1 = new GroupBox();
            this.rbKbn1 = new RadioButton();
            this.rbKbn2 = new RadioButton();
            this.chkDoui = new CheckBox();
            this.btnGet = new Button();
            this.lstPdf = new ListBox();
            this.btnOpen = new Button();
            this.btnClose = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1 - label6
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(16, 19);
            this.label1.Text = "保険者番号";
            this.label2.AutoSize = true;
            this.label2.Location = new Point(16, 48);
            this.label2.Text = "記号";
            this.label3.AutoSize = true;
            this.label3.Location = new Point(16, 77);
            this.label3.Text = "番号";
            this.label4.AutoSize = true;
            this.label4.Location = new Point(16, 106);
            this.label4.Text = "枝番";
            this.label5.AutoSize = true;
            this.label5.Location = new Point(16, 135);
            this.label5.Text = "生年月日";
            this.label6.AutoSize = true;
            this.label6.Location = new Point(16, 164);
            this.label6.Text = "性別";
            // 
            // txHokensya, txKigo, txBango, txEda
            // 
            this.txHokensya.Location = new Point(110, 16);
            this.txHokensya.MaxLength = 8;
            this.txHokensya.Size = new Size(120, 23);
            this.txKigo.Location = new Point(110, 45);
            this.txKigo.Size = new Size(200, 23);
            this.txBango.Location = new Point(110, 74);
            this.txBango.Size = new Size(200, 23);
            this.txEda.Location = new Point(110, 103);
            this.txEda.MaxLength = 2;
            this.txEda.Size = new Size(50, 23);
            // 
            // dtpBirth
            // 
            this.dtpBirth.CustomFormat = "yyyy/MM/dd";
            this.dtpBirth.Format = DateTimePickerFormat.Custom;
            this.dtpBirth.Location = new Point(110, 132);
            this.dtpBirth.Size = new Size(130, 23);
            // 
            // cbSex
            // 
            this.cbSex.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbSex.Items.AddRange(new object[] { "男", "女" });
            this.cbSex.Location = new Point(110, 161);
            this.cbSex.Size = new Size(80, 23);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbKbn1);
            this.groupBox1.Controls.Add(this.rbKbn2);
            this.groupBox1.Location = new Point(16, 194);
            this.groupBox1.Size = new Size(300, 76);
            this.groupBox1.Text = "取得する情報";
            this.rbKbn1.AutoSize = true;
            this.rbKbn1.Location = new Point(14, 22);
            this.rbKbn1.Text = "救急時サマリー";
            this.rbKbn2.AutoSize = true;
            this.rbKbn2.Location = new Point(14, 47);
            this.rbKbn2.Text = "救急時サマリー＋薬剤情報・特定健診情報";
            // 
            // chkDoui
            // 
            this.chkDoui.AutoSize = true;
            this.chkDoui.Location = new Point(18, 280);
            this.chkDoui.Text = "本人の同意を得た";
            // 
            // btnGet
            // 
            this.btnGet.Location = new Point(216, 276);
            this.btnGet.Size = new Size(100, 28);
            this.btnGet.Text = "取得";
            this.btnGet.Click += new EventHandler(this.btnGet_Click);
            // 
            // lstPdf
            // 
            this.lstPdf.IntegralHeight = false;
            this.lstPdf.Location = new Point(332, 16);
            this.lstPdf.Size = new Size(260, 254);
            this.lstPdf.DoubleClick += new EventHandler(this.btnOpen_Click);
            // 
            // btnOpen
            // 
            this.btnOpen.Location = new Point(400, 276);
            this.btnOpen.Size = new Size(92, 28);
            this.btnOpen.Text = "PDFを開く";
            this.btnOpen.Click += new EventHandler(this.btnOpen_Click);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Location = new Point(500, 276);
            this.btnClose.Size = new Size(92, 28);
            this.btnClose.Text = "閉じる";
            // 
            // frmEmg
            // 
            this.AcceptButton = this.btnGet;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(608, 318);
            this.Controls.AddRange(new Control[] { this.label1, this.txHokensya, this.label2, this.txKigo, this.label3, this.txBango,
                this.label4, this.txEda, this.label5, this.dtpBirth, this.label6, this.cbSex, this.groupBox1, this.chkDoui, this.btnGet,
                this.lstPdf, this.btnOpen, this.btnClose });
            this.Font = new Font("メイリオ", 9F);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "救急時医療情報閲覧";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
