namespace BulkConfirm
{
    partial class FormYukoList
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormYukoList));
            this.dgvResList = new System.Windows.Forms.DataGridView();
            this.患者番号 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.資格有効性 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.氏名 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.性別 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.生年月日 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.保険者番号 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.記号 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.番号 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.枝番 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.資格開始日 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.資格終了日 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.資格区分 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.lbKbn = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lbKensu = new System.Windows.Forms.Label();
            this.lbUkeNo = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvResList)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvResList
            // 
            this.dgvResList.AllowUserToAddRows = false;
            this.dgvResList.AllowUserToDeleteRows = false;
            this.dgvResList.AllowUserToResizeRows = false;
            this.dgvResList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvResList.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            dataGridViewCellStyle1.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvResList.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvResList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvResList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.患者番号,
            this.資格有効性,
            this.Column1,
            this.氏名,
            this.性別,
            this.生年月日,
            this.保険者番号,
            this.記号,
            this.番号,
            this.枝番,
            this.資格開始日,
            this.資格終了日,
            this.資格区分});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvResList.DefaultCellStyle = dataGridViewCellStyle2;
            this.dgvResList.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dgvResList.EnableHeadersVisualStyles = false;
            this.dgvResList.Location = new System.Drawing.Point(14, 120);
            this.dgvResList.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.dgvResList.MultiSelect = false;
            this.dgvResList.Name = "dgvResList";
            this.dgvResList.ReadOnly = true;
            this.dgvResList.RowHeadersVisible = false;
            this.dgvResList.RowTemplate.Height = 21;
            this.dgvResList.Size = new System.Drawing.Size(816, 325);
            this.dgvResList.TabIndex = 1;
            this.dgvResList.SelectionChanged += new System.EventHandler(this.dgvResList_SelectionChanged);
            // 
            // 患者番号
            // 
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.患者番号.DefaultCellStyle = dataGridViewCellStyle3;
            this.患者番号.FillWeight = 70F;
            this.患者番号.HeaderText = "患者番号";
            this.患者番号.MinimumWidth = 10;
            this.患者番号.Name = "患者番号";
            this.患者番号.ReadOnly = true;
            this.患者番号.Width = 70;
            // 
            // 資格有効性
            // 
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            this.資格有効性.DefaultCellStyle = dataGridViewCellStyle4;
            this.資格有効性.FillWeight = 90F;
            this.資格有効性.HeaderText = "資格有効性";
            this.資格有効性.Name = "資格有効性";
            this.資格有効性.ReadOnly = true;
            this.資格有効性.Width = 90;
            // 
            // Column1
            // 
            this.Column1.HeaderText = "区分";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // 氏名
            // 
            dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.氏名.DefaultCellStyle = dataGridViewCellStyle5;
            this.氏名.FillWeight = 150F;
            this.氏名.HeaderText = "氏名(カナ名)";
            this.氏名.MinimumWidth = 10;
            this.氏名.Name = "氏名";
            this.氏名.ReadOnly = true;
            this.氏名.Width = 150;
            // 
            // 性別
            // 
            dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.性別.DefaultCellStyle = dataGridViewCellStyle6;
            this.性別.FillWeight = 40F;
            this.性別.HeaderText = "性別";
            this.性別.MinimumWidth = 10;
            this.性別.Name = "性別";
            this.性別.ReadOnly = true;
            this.性別.Width = 40;
            // 
            // 生年月日
            // 
            dataGridViewCellStyle7.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.生年月日.DefaultCellStyle = dataGridViewCellStyle7;
            this.生年月日.FillWeight = 90F;
            this.生年月日.HeaderText = "生年月日";
            this.生年月日.MinimumWidth = 10;
            this.生年月日.Name = "生年月日";
            this.生年月日.ReadOnly = true;
            this.生年月日.Width = 90;
            // 
            // 保険者番号
            // 
            this.保険者番号.FillWeight = 150F;
            this.保険者番号.HeaderText = "保険者番号・負担者番号";
            this.保険者番号.Name = "保険者番号";
            this.保険者番号.ReadOnly = true;
            this.保険者番号.Width = 150;
            // 
            // 記号
            // 
            this.記号.FillWeight = 80F;
            this.記号.HeaderText = "記号";
            this.記号.Name = "記号";
            this.記号.ReadOnly = true;
            this.記号.Width = 80;
            // 
            // 番号
            // 
            this.番号.FillWeight = 170F;
            this.番号.HeaderText = "番号・受給者番号";
            this.番号.Name = "番号";
            this.番号.ReadOnly = true;
            this.番号.Width = 170;
            // 
            // 枝番
            // 
            this.枝番.FillWeight = 40F;
            this.枝番.HeaderText = "枝番";
            this.枝番.Name = "枝番";
            this.枝番.ReadOnly = true;
            this.枝番.Width = 40;
            // 
            // 資格開始日
            // 
            this.資格開始日.FillWeight = 90F;
            this.資格開始日.HeaderText = "資格開始日";
            this.資格開始日.Name = "資格開始日";
            this.資格開始日.ReadOnly = true;
            this.資格開始日.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.資格開始日.Width = 90;
            // 
            // 資格終了日
            // 
            this.資格終了日.FillWeight = 90F;
            this.資格終了日.HeaderText = "資格終了日";
            this.資格終了日.Name = "資格終了日";
            this.資格終了日.ReadOnly = true;
            this.資格終了日.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.資格終了日.Width = 90;
            // 
            // 資格区分
            // 
            this.資格区分.HeaderText = "資格区分";
            this.資格区分.Name = "資格区分";
            this.資格区分.ReadOnly = true;
            this.資格区分.Visible = false;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.comboBox1);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.lbKbn);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.lbKensu);
            this.groupBox1.Controls.Add(this.lbUkeNo);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(14, 14);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.groupBox1.Size = new System.Drawing.Size(816, 94);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "資格有効性 確認結果";
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            "",
            "有効以外",
            "無効・該当資格なし",
            "有効",
            "無効",
            "無効(新しい資格あり)",
            "該当資格なし",
            "複数該当",
            "有効(未登録)"});
            this.comboBox1.Location = new System.Drawing.Point(475, 58);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(169, 26);
            this.comboBox1.TabIndex = 8;
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(409, 63);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(68, 18);
            this.label4.TabIndex = 7;
            this.label4.Text = "表示絞込：";
            // 
            // lbKbn
            // 
            this.lbKbn.Location = new System.Drawing.Point(95, 22);
            this.lbKbn.Name = "lbKbn";
            this.lbKbn.Size = new System.Drawing.Size(308, 33);
            this.lbKbn.TabIndex = 6;
            this.lbKbn.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(52, 29);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(44, 18);
            this.label2.TabIndex = 5;
            this.label2.Text = "区分：";
            // 
            // lbKensu
            // 
            this.lbKensu.Location = new System.Drawing.Point(476, 22);
            this.lbKensu.Name = "lbKensu";
            this.lbKensu.Size = new System.Drawing.Size(98, 33);
            this.lbKensu.TabIndex = 4;
            this.lbKensu.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbUkeNo
            // 
            this.lbUkeNo.Location = new System.Drawing.Point(95, 57);
            this.lbUkeNo.Name = "lbUkeNo";
            this.lbUkeNo.Size = new System.Drawing.Size(308, 30);
            this.lbUkeNo.TabIndex = 3;
            this.lbUkeNo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(409, 29);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(68, 18);
            this.label3.TabIndex = 2;
            this.label3.Text = "処理件数：";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(28, 63);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(68, 18);
            this.label1.TabIndex = 0;
            this.label1.Text = "受付番号：";
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button1.Location = new System.Drawing.Point(14, 458);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(118, 51);
            this.button1.TabIndex = 2;
            this.button1.Text = "リスト印刷";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button2.Location = new System.Drawing.Point(714, 458);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(118, 51);
            this.button2.TabIndex = 3;
            this.button2.Text = "戻る";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // FormYukoList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(844, 521);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.dgvResList);
            this.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MinimumSize = new System.Drawing.Size(700, 400);
            this.Name = "FormYukoList";
            this.Text = "資格有効性結果";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormYukoList_FormClosing);
            this.Load += new System.EventHandler(this.FormYukoList_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvResList)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        protected System.Windows.Forms.DataGridView dgvResList;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lbKensu;
        private System.Windows.Forms.Label lbUkeNo;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lbKbn;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.DataGridViewTextBoxColumn 患者番号;
        private System.Windows.Forms.DataGridViewTextBoxColumn 資格有効性;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn 氏名;
        private System.Windows.Forms.DataGridViewTextBoxColumn 性別;
        private System.Windows.Forms.DataGridViewTextBoxColumn 生年月日;
        private System.Windows.Forms.DataGridViewTextBoxColumn 保険者番号;
        private System.Windows.Forms.DataGridViewTextBoxColumn 記号;
        private System.Windows.Forms.DataGridViewTextBoxColumn 番号;
        private System.Windows.Forms.DataGridViewTextBoxColumn 枝番;
        private System.Windows.Forms.DataGridViewTextBoxColumn 資格開始日;
        private System.Windows.Forms.DataGridViewTextBoxColumn 資格終了日;
        private System.Windows.Forms.DataGridViewTextBoxColumn 資格区分;
    }
}
