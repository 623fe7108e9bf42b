/*
 * Dialog that collects a request type and its dates. The caller may preset pKbn, then reads pKbn,
 * pDate1 to pDate4, bDoui and bSinryo after an OK result. Changing the combo enables the date
 * groups that apply to that type. OK runs GetInput, which copies the controls into the public
 * fields and returns either a message, which keeps the dialog open, or "", which closes it with
 * OK.
 */
namespace BulkConfirm
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// 新規リクエスト：依頼区分と対象年月・期間を選ぶ
    /// </summary>
    public class FormRequest : Form
    {
        /// <summary>
        /// Used directly as the combo index in both directions, so it must stay 0 to 3 in the order
        /// of the items.
        /// </summary>
        public int pKbn = 0;                // 0 医療扶助, 1 訪問診療, 2 オンライン診療, 3 訪問看護
        public DateTime pDate1;             // 医療扶助の対象年月／同意取得期間の開始
        public DateTime pDate2;             // 同意取得期間の終了
        public DateTime pDate3;             // 診療年月日の開始（オンライン診療）
        public DateTime pDate4;             // 診療年月日の終了（オンライン診療）
        public bool bDoui = false;          // 同意取得期間を指定した
        public bool bSinryo = false;        // 診療年月日を指定した

        private IContainer components = null;

        private Label label1;

        private ComboBox cbKbn;

        private GroupBox gbMonth;

        private DateTimePicker dtMonth;

        private GroupBox gbDoui;

        private CheckBox chkDoui;

        private DateTimePicker dtDoui1;

        private Label label2;

        private DateTimePicker dtDoui2;

        private GroupBox gbSinryo;

        private CheckBox chkSinryo;

        private DateTimePicker dtSinryo1;

        private Label label3;

        private DateTimePicker dtSinryo2;

        private Button btnOK;

        private Button btnCancel;

        public FormRequest()
        {
            this.InitializeComponent();
        }

        private void FormRequest_Load(object sender, EventArgs e)
        {
            // Changing SelectedIndex raises cbKbn_SelectedIndexChanged, which sets up the group
            // enabling for the preset type.
            this.cbKbn.SelectedIndex = this.pKbn;
        }

        private void cbKbn_SelectedIndexChanged(object sender, EventArgs e)
        {
            // 医療扶助は年月、訪問診療・訪問看護は同意取得期間、オンライン診療は同意取得期間と診療年月日の一方または両方
            var kbn = this.cbKbn.SelectedIndex;
            this.gbMonth.Enabled = kbn == 0;
            this.gbDoui.Enabled = kbn != 0;
            this.gbSinryo.Enabled = kbn == 2;
            // The consent checkbox is shown only for type 2; for types 1 and 3 the period always
            // applies, whatever the box holds.
            this.chkDoui.Visible = kbn == 2;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            var mes = this.GetInput();
            if (mes != "")
            {
                MessageBox.Show(mes, "新規リクエスト");
                return;
            }

            // Setting DialogResult closes the modal dialog; the early return above leaves it open
            // for correction.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// 入力を pKbn 以下に取り込み、依頼できない入力ならその理由を返す（依頼できるなら ""）
        /// </summary>
        private string GetInput()
        {
            this.pKbn = this.cbKbn.SelectedIndex;
            // For type 0 this is the picker's full date, including whatever day it holds, even
            // though only year and month are shown.
            this.pDate1 = this.pKbn == 0 ? this.dtMonth.Value.Date : this.dtDoui1.Value.Date;
            this.pDate2 = this.dtDoui2.Value.Date;
            this.pDate3 = this.dtSinryo1.Value.Date;
            this.pDate4 = this.dtSinryo2.Value.Date;
            // The fields are written even when a message is returned below.
            this.bDoui = this.pKbn == 1 || this.pKbn == 3 || (this.pKbn == 2 && this.chkDoui.Checked);
            this.bSinryo = this.pKbn == 2 && this.chkSinryo.Checked;
            // For example, type 2 with both boxes unchecked is rejected.
            if (this.pKbn == 2 && !this.bDoui && !this.bSinryo)
            {
                return "同意取得期間・診療年月日の少なくとも一方を指定して下さい";
            }

            // A start equal to the end passes; only a start later than the end is rejected. For
            // type 0 bDoui is false, so no range is checked.
            if (this.bDoui && this.pDate1 > this.pDate2)
            {
                return "同意取得期間の開始日が終了日より後になっています";
            }

            if (this.bSinryo && this.pDate3 > this.pDate4)
            {
                return "診療年月日の開始日が終了日より後になっています";
            }

            return "";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.cbKbn = new ComboBox();
            this.gbMonth = new GroupBox();
            this.dtMonth = new DateTimePicker();
            this.gbDoui = new GroupBox();
            this.chkDoui = new CheckBox();
            this.dtDoui1 = new DateTimePicker();
            this.label2 = new Label();
            this.dtDoui2 = new DateTimePicker();
            this.gbSinryo = new GroupBox();
            this.chkSinryo = new CheckBox();
            this.dtSinryo1 = new DateTimePicker();
            this.label3 = new Label();
            this.dtSinryo2 = new DateTimePicker();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.gbMonth.SuspendLayout();
            this.gbDoui.SuspendLayout();
            this.gbSinryo.SuspendLayout();
            this.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new Size(56, 18);
            this.label1.TabIndex = 0;
            this.label1.Text = "依頼区分";
            this.cbKbn.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbKbn.FormattingEnabled = true;
            this.cbKbn.Items.AddRange(new object[] { "医療扶助 資格一括取得", "訪問診療 同意済資格一括取得", "オンライン診療 同意済資格一括取得", "訪問看護 同意済資格一括取得" });
            this.cbKbn.Location = new Point(90, 12);
            this.cbKbn.Name = "cbKbn";
            this.cbKbn.Size = new Size(330, 26);
            this.cbKbn.TabIndex = 1;
            this.cbKbn.SelectedIndexChanged += this.cbKbn_SelectedIndexChanged;
            this.dtMonth.CustomFormat = "yyyy年MM月";
            this.dtMonth.Format = DateTimePickerFormat.Custom;
            this.dtMonth.Location = new Point(100, 24);
            this.dtMonth.Name = "dtMonth";
            this.dtMonth.ShowUpDown = true;
            this.dtMonth.Size = new Size(130, 25);
            this.dtMonth.TabIndex = 0;
            this.gbMonth.Controls.Add(this.dtMonth);
            this.gbMonth.Location = new Point(12, 50);
            this.gbMonth.Name = "gbMonth";
            this.gbMonth.Size = new Size(408, 60);
            this.gbMonth.TabIndex = 2;
            this.gbMonth.TabStop = false;
            this.gbMonth.Text = "対象年月（医療扶助）";
            this.chkDoui.AutoSize = true;
            this.chkDoui.Location = new Point(15, 26);
            this.chkDoui.Name = "chkDoui";
            this.chkDoui.Size = new Size(80, 22);
            this.chkDoui.TabIndex = 0;
            this.chkDoui.Text = "指定する";
            this.chkDoui.UseVisualStyleBackColor = true;
            this.dtDoui1.CustomFormat = "yyyy/MM/dd";
            this.dtDoui1.Format = DateTimePickerFormat.Custom;
            this.dtDoui1.Location = new Point(100, 24);
            this.dtDoui1.Name = "dtDoui1";
            this.dtDoui1.Size = new Size(130, 25);
            this.dtDoui1.TabIndex = 1;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(238, 28);
            this.label2.Name = "label2";
            this.label2.Size = new Size(20, 18);
            this.label2.TabIndex = 2;
            this.label2.Text = "～";
            this.dtDoui2.CustomFormat = "yyyy/MM/dd";
            this.dtDoui2.Format = DateTimePickerFormat.Custom;
            this.dtDoui2.Location = new Point(264, 24);
            this.dtDoui2.Name = "dtDoui2";
            this.dtDoui2.Size = new Size(130, 25);
            this.dtDoui2.TabIndex = 3;
            this.gbDoui.Controls.Add(this.chkDoui);
            this.gbDoui.Controls.Add(this.dtDoui1);
            this.gbDoui.Controls.Add(this.label2);
            this.gbDoui.Controls.Add(this.dtDoui2);
            this.gbDoui.Location = new Point(12, 116);
            this.gbDoui.Name = "gbDoui";
            this.gbDoui.Size = new Size(408, 60);
            this.gbDoui.TabIndex = 3;
            this.gbDoui.TabStop = false;
            this.gbDoui.Text = "同意取得期間";
            this.chkSinryo.AutoSize = true;
            this.chkSinryo.Location = new Point(15, 26);
            this.chkSinryo.Name = "chkSinryo";
            this.chkSinryo.Size = new Size(80, 22);
            this.chkSinryo.TabIndex = 0;
            this.chkSinryo.Text = "指定する";
            this.chkSinryo.UseVisualStyleBackColor = true;
            this.dtSinryo1.CustomFormat = "yyyy/MM/dd";
            this.dtSinryo1.Format = DateTimePickerFormat.Custom;
            this.dtSinryo1.Location = new Point(100, 24);
            this.dtSinryo1.Name = "dtSinryo1";
            this.dtSinryo1.Size = new Size(130, 25);
            this.dtSinryo1.TabIndex = 1;
            this.label3.AutoSize = true;
            this.label3.Location = new Point(238, 28);
            this.label3.Name = "label3";
            this.label3.Size = new Size(20, 18);
            this.label3.TabIndex = 2;
            this.label3.Text = "～";
            this.dtSinryo2.CustomFormat = "yyyy/MM/dd";
            this.dtSinryo2.Format = DateTimePickerFormat.Custom;
            this.dtSinryo2.Location = new Point(264, 24);
            this.dtSinryo2.Name = "dtSinryo2";
            this.dtSinryo2.Size = new Size(130, 25);
            this.dtSinryo2.TabIndex = 3;
            this.gbSinryo.Controls.Add(this.chkSinryo);
            this.gbSinryo.Controls.Add(this.dtSinryo1);
            this.gbSinryo.Controls.Add(this.label3);
            this.gbSinryo.Controls.Add(this.dtSinryo2);
            this.gbSinryo.Location = new Point(12, 182);
            this.gbSinryo.Name = "gbSinryo";
            this.gbSinryo.Size = new Size(408, 60);
            this.gbSinryo.TabIndex = 4;
            this.gbSinryo.TabStop = false;
            this.gbSinryo.Text = "診療年月日（オンライン診療）";
            this.btnOK.Location = new Point(200, 252);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(107, 40);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "依頼";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += this.btnOK_Click;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(313, 252);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(107, 40);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(7f, 18f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(432, 304);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.gbSinryo);
            this.Controls.Add(this.gbDoui);
            this.Controls.Add(this.gbMonth);
            this.Controls.Add(this.cbKbn);
            this.Controls.Add(this.label1);
            this.Font = new Font("メイリオ", 9f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormRequest";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "新規リクエスト";
            this.Load += this.FormRequest_Load;
            this.gbMonth.ResumeLayout(false);
            this.gbDoui.ResumeLayout(false);
            this.gbDoui.PerformLayout();
            this.gbSinryo.ResumeLayout(false);
            this.gbSinryo.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
