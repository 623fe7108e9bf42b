/*
 * Lets the user tick which search candidates to add to a list being edited. The caller sets
 * pKizonList, pKanjaList and bQKAN before showing the dialog. On Load, one grid row is built per
 * candidate in pKanjaList order, so each row index is also a candidate index. Candidates whose ID
 * is already in pKizonList appear grey and cannot be ticked. OK gathers the ticked indexes into
 * pSelIndex and closes with DialogResult.OK.
 */
namespace BulkConfirm
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// 検索で複数見つかった患者（利用者）から、リストに追加する人を選ぶ
    /// </summary>
    public class FormKanjaSentaku : Form
    {
        public List<PTList> pKizonList = new List<PTList>();   // 編集中のリスト
        public List<PTList> pKanjaList = new List<PTList>();   // 候補
        public bool bQKAN = false;                              // WebQKAN利用者
        public List<int> pSelIndex = new List<int>();           // 選ばれた候補（pKanjaListの位置）

        private IContainer components = null;

        private Label label1;

        private DataGridView dgvKanja;

        private DataGridViewCheckBoxColumn Column1;

        private DataGridViewTextBoxColumn Column2;

        private DataGridViewTextBoxColumn Column3;

        private DataGridViewTextBoxColumn Column4;

        private DataGridViewTextBoxColumn Column5;

        private DataGridViewTextBoxColumn Column6;

        private Button btnOK;

        private Button btnCancel;

        public FormKanjaSentaku()
        {
            this.InitializeComponent();
        }

        // 既にリストにある候補（同じID）は選べない
        private bool IsKizon(int index)
        {
            // Matching is done on ID, not on the PtID shown in the grid.
            return this.pKizonList.Exists(x => x.ID == this.pKanjaList[index].ID);
        }

        private void FormKanjaSentaku_Load(object sender, EventArgs e)
        {
            // bQKAN must be set before the form loads, because the labels are switched only here.
            if (this.bQKAN)
            {
                this.Text = "利用者選択";
                this.Column2.HeaderText = "利用者コード";
                this.label1.Text = "追加する利用者を選択して下さい（リストに登録済の利用者は選択できません）";
            }

            for (var i = 0; i < this.pKanjaList.Count; i++)
            {
                var pt = this.pKanjaList[i];
                var kizon = this.IsKizon(i);
                // The first cell starts as false, and the click handler and OK both cast it to
                // bool, so it must stay a bool value.
                var row = this.dgvKanja.Rows[this.dgvKanja.Rows.Add(false, pt.PtID, $"{pt.Name}({pt.Kana})", StrUty.GetSex(pt.Sex), StrUty.GetWarekiAlpha(pt.Birth), kizon ? "登録済" : "")];
                if (kizon)
                {
                    // The selection colour is also set, so a selected registered row still looks
                    // disabled.
                    row.DefaultCellStyle.ForeColor = Color.Gray;
                    row.DefaultCellStyle.SelectionForeColor = Color.Gray;
                }
            }
        }

        private void dgvKanja_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // 行のどこをクリックしても選択を切り替える（登録済の行は切り替えない）
            if (e.RowIndex < 0 || this.IsKizon(e.RowIndex))
            {
                return;
            }

            var cell = this.dgvKanja.Rows[e.RowIndex].Cells[0];
            // The grid is ReadOnly, so the tick is flipped here in code instead of by the checkbox
            // cell itself.
            cell.Value = !(bool)cell.Value;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Starting a new list means only rows ticked at the moment OK is pressed are returned.
            this.pSelIndex = new List<int>();
            foreach (DataGridViewRow row in this.dgvKanja.Rows)
            {
                if ((bool)row.Cells[0].Value && !this.IsKizon(row.Index))
                {
                    this.pSelIndex.Add(row.Index);
                }
            }

            // btnOK has no DialogResult of its own, so setting it here is what closes the modal
            // dialog, including when Enter triggers it as AcceptButton.
            this.DialogResult = DialogResult.OK;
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
            this.dgvKanja = new DataGridView();
            this.Column1 = new DataGridViewCheckBoxColumn();
            this.Column2 = new DataGridViewTextBoxColumn();
            this.Column3 = new DataGridViewTextBoxColumn();
            this.Column4 = new DataGridViewTextBoxColumn();
            this.Column5 = new DataGridViewTextBoxColumn();
            this.Column6 = new DataGridViewTextBoxColumn();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            ((ISupportInitialize)this.dgvKanja).BeginInit();
            this.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(400, 18);
            this.label1.TabIndex = 0;
            this.label1.Text = "追加する患者を選択して下さい（リストに登録済の患者は選択できません）";
            this.dgvKanja.AllowUserToAddRows = false;
            this.dgvKanja.AllowUserToDeleteRows = false;
            this.dgvKanja.AllowUserToResizeRows = false;
            this.dgvKanja.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dgvKanja.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle.BackColor = Color.FromArgb(224, 224, 224);
            this.dgvKanja.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle;
            this.dgvKanja.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvKanja.Columns.AddRange(this.Column1, this.Column2, this.Column3, this.Column4, this.Column5, this.Column6);
            this.dgvKanja.EnableHeadersVisualStyles = false;
            this.dgvKanja.Location = new Point(12, 32);
            this.dgvKanja.MultiSelect = false;
            this.dgvKanja.Name = "dgvKanja";
            this.dgvKanja.ReadOnly = true;
            this.dgvKanja.RowHeadersVisible = false;
            this.dgvKanja.RowTemplate.Height = 21;
            this.dgvKanja.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvKanja.Size = new Size(600, 300);
            this.dgvKanja.TabIndex = 1;
            this.dgvKanja.CellClick += this.dgvKanja_CellClick;
            this.Column1.HeaderText = "選択";
            this.Column1.Name = "Column1";
            this.Column1.Width = 50;
            this.Column2.HeaderText = "患者番号";
            this.Column2.Name = "Column2";
            this.Column2.Width = 100;
            this.Column3.HeaderText = "名前";
            this.Column3.Name = "Column3";
            this.Column3.Width = 220;
            this.Column4.HeaderText = "性別";
            this.Column4.Name = "Column4";
            this.Column4.Width = 50;
            this.Column5.HeaderText = "生年月日";
            this.Column5.Name = "Column5";
            this.Column5.Width = 100;
            this.Column6.HeaderText = "備考";
            this.Column6.Name = "Column6";
            this.Column6.Width = 60;
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.Location = new Point(392, 342);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(107, 40);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "追加";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += this.btnOK_Click;
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(505, 342);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(107, 40);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(7f, 18f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(624, 394);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.dgvKanja);
            this.Controls.Add(this.label1);
            this.Font = new Font("メイリオ", 9f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(500, 300);
            this.Name = "FormKanjaSentaku";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "患者選択";
            this.Load += this.FormKanjaSentaku_Load;
            ((ISupportInitialize)this.dgvKanja).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
