/*
 * Lets the user choose one of four saved target lists, view it and open the list editor before
 * requesting. The caller may preset iKbn, and after OK it holds the chosen list kind. Each time
 * the combo changes or the editor closes, ShowList rebuilds the grid from a freshly built
 * PTListTable.
 */
namespace BulkConfirm
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// 資格有効性確認リクエスト：対象リストを選んで確かめ、依頼する
    /// </summary>
    public class FormPatientList : Form
    {
        public int iKbn = 0;    // 0 日レセ, 1 訪問看護, 2 訪問診療, 3 WebQKAN（PTListTable の種類）

        private IContainer components = null;

        private Label label1;

        private ComboBox cbKbn;

        private Label lbCount;

        private DataGridView dgvPtList;

        private DataGridViewTextBoxColumn Column1;

        private DataGridViewTextBoxColumn Column2;

        private DataGridViewTextBoxColumn Column3;

        private DataGridViewTextBoxColumn Column4;

        private Button btnEdit;

        private Button btnOK;

        private Button btnCancel;

        public FormPatientList()
        {
            this.InitializeComponent();
        }

        private void FormPatientList_Load(object sender, EventArgs e)
        {
            // Setting the index raises SelectedIndexChanged, which stores iKbn and shows the list.
            // iKbn must be between 0 and 3 to match the four combo items.
            this.cbKbn.SelectedIndex = this.iKbn;
        }

        private void cbKbn_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.iKbn = this.cbKbn.SelectedIndex;
            this.ShowList();
        }

        // 保存されている iKbn のリストを表示する
        private void ShowList()
        {
            // A new table is built on every call, so the grid always shows the saved data.
            var ptt = new PTListTable(this.iKbn);
            // Kinds 1 and 3 (訪問看護 and WebQKAN) are 利用者 lists, so the first column is relabelled.
            var qkan = this.iKbn == 1 || this.iKbn == 3;
            this.Column1.HeaderText = qkan ? "利用者コード" : "患者番号";
            this.dgvPtList.Rows.Clear();
            foreach (var pt in ptt.ArrayPTList)
            {
                this.dgvPtList.Rows.Add(pt.PtID, $"{pt.Name}({pt.Kana})", StrUty.GetSex(pt.Sex), StrUty.GetWarekiAlpha(pt.Birth));
            }

            // For example, a list of 5 people shows "5人".
            this.lbCount.Text = string.Format("{0}人", ptt.ArrayPTList.Count);
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            using (var frm = new FormEditPatientList())
            {
                // リスト編集の区分コンボは並びが違う（1 と 3 が入れ替わる）
                frm.pKbn = StrUty.GetPtlistIndex(this.iKbn);
                frm.ShowDialog(this);
            }

            // The list is reloaded whether or not the editor saved anything, so changes made there
            // show up at once.
            this.ShowList();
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
            var dataGridViewCellStyle = new DataGridViewCellStyle();
            this.label1 = new Label();
            this.cbKbn = new ComboBox();
            this.lbCount = new Label();
            this.dgvPtList = new DataGridView();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewTextBoxColumn();
            this.Column3 = new DataGridViewTextBoxColumn();
            this.Column4 = new DataGridViewTextBoxColumn();
            this.btnEdit = new Button();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            ((ISupportInitialize)this.dgvPtList).BeginInit();
            this.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new Size(68, 18);
            this.label1.TabIndex = 0;
            this.label1.Text = "対象リスト";
            this.cbKbn.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbKbn.FormattingEnabled = true;
            this.cbKbn.Items.AddRange(new object[] { "日レセ患者", "訪問看護利用者", "訪問診療患者", "WebQKAN利用者" });
            this.cbKbn.Location = new Point(90, 12);
            this.cbKbn.Name = "cbKbn";
            this.cbKbn.Size = new Size(220, 26);
            this.cbKbn.TabIndex = 1;
            this.cbKbn.SelectedIndexChanged += this.cbKbn_SelectedIndexChanged;
            this.lbCount.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.lbCount.Location = new Point(452, 15);
            this.lbCount.Name = "lbCount";
            this.lbCount.Size = new Size(100, 18);
            this.lbCount.TabIndex = 2;
            this.lbCount.Text = "0人";
            this.lbCount.TextAlign = ContentAlignment.TopRight;
            this.dgvPtList.AllowUserToAddRows = false;
            this.dgvPtList.AllowUserToDeleteRows = false;
            this.dgvPtList.AllowUserToResizeRows = false;
            this.dgvPtList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dgvPtList.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle.BackColor = Color.FromArgb(224, 224, 224);
            this.dgvPtList.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle;
            this.dgvPtList.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvPtList.Columns.AddRange(this.Column1, this.Column2, this.Column3, this.Column4);
            this.dgvPtList.EnableHeadersVisualStyles = false;
            this.dgvPtList.Location = new Point(12, 44);
            this.dgvPtList.Name = "dgvPtList";
            this.dgvPtList.ReadOnly = true;
            this.dgvPtList.RowHeadersVisible = false;
            this.dgvPtList.RowTemplate.Height = 21;
            this.dgvPtList.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvPtList.Size = new Size(540, 300);
            this.dgvPtList.TabIndex = 3;
            this.Column1.HeaderText = "患者番号";
            this.Column1.Name = "Column1";
            this.Column2.HeaderText = "名前";
            this.Column2.Name = "Column2";
            this.Column2.Width = 230;
            this.Column3.HeaderText = "性別";
            this.Column3.Name = "Column3";
            this.Column3.Width = 60;
            this.Column4.HeaderText = "生年月日";
            this.Column4.Name = "Column4";
            this.Column4.Width = 120;
            this.btnEdit.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnEdit.Location = new Point(12, 354);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new Size(107, 45);
            this.btnEdit.TabIndex = 4;
            this.btnEdit.Text = "リスト編集";
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += this.btnEdit_Click;
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(332, 354);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(107, 45);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "依頼";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(445, 354);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(107, 45);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.AutoScaleDimensions = new SizeF(7f, 18f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(564, 411);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnEdit);
            this.Controls.Add(this.dgvPtList);
            this.Controls.Add(this.lbCount);
            this.Controls.Add(this.cbKbn);
            this.Controls.Add(this.label1);
            this.Font = new Font("メイリオ", 9f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(500, 300);
            this.Name = "FormPatientList";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "資格有効性確認リクエスト";
            this.Load += this.FormPatientList_Load;
            ((ISupportInitialize)this.dgvPtList).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
