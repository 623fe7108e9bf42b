using System;

namespace BulkConfirm
{
    /// <summary>
    /// 訪問診療・オンライン診療 同意済資格情報 一括取得結果
    /// </summary>
    public class FormResult2 : FormHouOnResult
    {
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

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FormResult2
            // 
            this.Name = "FormResult2";
            this.Text = "訪問診療 同意済資格確認結果";
            this.Load += new System.EventHandler(this.FormResult2_Load);
            this.ResumeLayout(false);

        }
    }
}
