namespace BulkConfirm
{
    /// <summary>
    /// 訪問看護 同意済資格情報 一括取得結果
    /// </summary>
    public class FormResult3 : FormHouOnResult
    {
        public FormResult3()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Text = "訪問看護 同意済資格確認結果";
            // 
            // FormResult3
            // 
            this.Name = "FormResult3";
            this.Text = "訪問看護 同意済資格確認結果";
            this.ResumeLayout(false);

        }
    }
}
