/*
 * Shows a dialog that compares the running assembly's version with a version string fetched over
 * HTTP from the configured update URL. Loading the form runs CheckVersion under a wait cursor, and
 * CheckVersion fills the labels. A network, setting or parse failure inside its try block is
 * logged and shown as a message rather than thrown.
 */
namespace BulkConfirm
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Net;
    using System.Windows.Forms;

    /// <summary>
    /// バージョンアップの確認（設定UpdateURLから最新のバージョン番号を取得して比べる）
    /// </summary>
    public class FormUpdate : Form
    {
        /// <summary>
        /// In milliseconds, so the wait for GetResponse is limited to 10 seconds.
        /// </summary>
        private const int TIME_OUT = 10000;

        private Label label1;
        private Label label2;
        private Label lbNow;
        private Label lbNew;
        private Label lbMes;
        private Button btnClose;

        public FormUpdate()
        {
            this.InitializeComponent();
        }

        private void FormUpdate_Load(object sender, EventArgs e)
        {
            // CheckVersion runs synchronously on the UI thread, so the dialog stays unresponsive
            // until it returns, which can take up to the timeout.
            this.Cursor = Cursors.WaitCursor;
            this.CheckVersion();
            this.Cursor = Cursors.Default;
        }

        // 実行中のバージョンと更新元の最新バージョンを比べる
        private void CheckVersion()
        {
            Version vNow = typeof(FormUpdate).Assembly.GetName().Version;
            this.lbNow.Text = vNow.ToString(3);
            this.lbNew.Text = "";
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(new SetDoc().appSettings.UpdateURL);
                req.Timeout = TIME_OUT;
                string sNew;
                using (WebResponse res = req.GetResponse())
                using (StreamReader sr = new StreamReader(res.GetResponseStream()))
                {
                    // Trim strips a trailing newline or spaces, so a body of "1.2.3" plus a line
                    // break still parses.
                    sNew = sr.ReadToEnd().Trim();
                }
                // The Version constructor throws on text that is not two to four numeric parts,
                // which lands in the catch with lbNew still empty.
                Version vNew = new Version(sNew);
                this.lbNew.Text = sNew;
                // 桁の少ない番号は不足分を0より小さく扱うので、1.0.0は1.0.0.0より新しくならない
                this.lbMes.Text = (vNew > vNow) ? "新しいバージョンがあります。" : "お使いのバージョンは最新です。";
            }
            catch (Exception ex)
            {
                ErrorLog.Write("バージョンアップの確認エラー", ex);
                this.lbMes.Text = "最新バージョンを確認できませんでした。\r\n" + ex.Message;
            }
        }

        #region Windows フォーム デザイナーで生成されたコード

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.label2 = new Label();
            this.lbNow = new Label();
            this.lbNew = new Label();
            this.lbMes = new Label();
            this.btnClose = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(24, 20);
            this.label1.Text = "現在のバージョン";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(24, 46);
            this.label2.Text = "最新のバージョン";
            // 
            // lbNow
            // 
            this.lbNow.AutoSize = true;
            this.lbNow.Location = new Point(150, 20);
            // 
            // lbNew
            // 
            this.lbNew.AutoSize = true;
            this.lbNew.Location = new Point(150, 46);
            // 
            // lbMes
            // 
            this.lbMes.Location = new Point(24, 78);
            this.lbMes.Size = new Size(356, 54);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = DialogResult.OK;
            this.btnClose.Location = new Point(296, 140);
            this.btnClose.Size = new Size(84, 28);
            this.btnClose.Text = "閉じる";
            // 
            // FormUpdate
            // 
            this.AcceptButton = this.btnClose;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(396, 182);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lbNow);
            this.Controls.Add(this.lbNew);
            this.Controls.Add(this.lbMes);
            this.Controls.Add(this.btnClose);
            this.Font = new Font("メイリオ", 9F);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "バージョンアップの確認";
            this.Load += new EventHandler(this.FormUpdate_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
