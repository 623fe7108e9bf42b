namespace BulkConfirm
{
    using System;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// バージョン情報（製品名・バージョン・著作権はアセンブリから）
    /// </summary>
    public class VerInfoDialog : Form
    {
        private Label lbProduct;
        private Label lbVersion;
        private Label lbCopyright;
        private Button btnOK;

        public VerInfoDialog()
        {
            // The labels exist only after InitializeComponent, so they are filled in after it.
            this.InitializeComponent();
            Assembly asm = typeof(VerInfoDialog).Assembly;
            string sProduct = ((AssemblyProductAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyProductAttribute)))?.Product ?? "";
            this.Text = sProduct + " のバージョン情報";
            this.lbProduct.Text = sProduct;
            this.lbVersion.Text = "バージョン " + asm.GetName().Version.ToString(3);
            this.lbCopyright.Text = ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyCopyrightAttribute)))?.Copyright ?? "";
        }

        #region Windows フォーム デザイナーで生成されたコード

        private void InitializeComponent()
        {
            this.lbProduct = new Label();
            this.lbVersion = new Label();
            this.lbCopyright = new Label();
            this.btnOK = new Button();
            this.SuspendLayout();
            // 
            // lbProduct
            // 
            this.lbProduct.AutoSize = true;
            this.lbProduct.Font = new Font("メイリオ", 12F, FontStyle.Bold);
            this.lbProduct.Location = new Point(24, 20);
            // 
            // lbVersion
            // 
            this.lbVersion.AutoSize = true;
            this.lbVersion.Location = new Point(26, 58);
            // 
            // lbCopyright
            // 
            this.lbCopyright.AutoSize = true;
            this.lbCopyright.Location = new Point(26, 84);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(236, 116);
            this.btnOK.Size = new Size(84, 28);
            this.btnOK.Text = "OK";
            // 
            // VerInfoDialog
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnOK;
            this.ClientSize = new Size(336, 158);
            this.Controls.Add(this.lbProduct);
            this.Controls.Add(this.lbVersion);
            this.Controls.Add(this.lbCopyright);
            this.Controls.Add(this.btnOK);
            this.Font = new Font("メイリオ", 9F);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
