/*
 * A message dialog built in code: the constructor gathers the three buttons into an array and
 * starts with a single OK button, then callers set font, icon, title, button set, message, default
 * button and checkbox before showing it. SetResult fixes how many buttons are visible, and
 * LayoutButtons and SetDefButton only use that many. SetMessage sizes the window from the message
 * font, the icon's visibility and the bottom panel height, so SetFontSize, SetImage and ShowCheck
 * belong before it. A button click stores the button's position in btRtn and the checkbox state in
 * ckRtn and then closes, and callers read both fields afterwards.
 */
namespace BulkConfirm
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// RevMsgBoxの画面（メッセージ・アイコン・ボタン・チェックボックス）
    /// </summary>
    public class RevMsgWindow : Form
    {
        // 押されたボタンの位置（左から0）。ボタンが押されずに閉じたときは-1
        public int btRtn = -1;

        // チェックボックスがチェックされていれば1
        public int ckRtn = 0;

        /// <summary>
        /// Left-to-right order, and an index into this array is what btRtn reports.
        /// </summary>
        private Button[] buttons;

        /// <summary>
        /// Count of visible buttons, 1 to 3, set by SetResult; only the first iButtons entries are
        /// laid out or can become the default.
        /// </summary>
        private int iButtons = 1;

        public RevMsgWindow()
        {
            this.InitializeComponent();
            // Built after InitializeComponent, once the button fields exist; button_Click finds
            // the sender's position in this array.
            this.buttons = new Button[] { this.button1, this.button2, this.button3 };
            this.SetResult("btOK");
        }

        public void SetFontSize(float fSize)
        {
            this.rtMessage.Font = new Font(this.Font.FontFamily, fSize);
        }

        public void SetImage(MessageBoxIcon icon)
        {
            Icon ico;
            switch (icon)
            {
                // Hand and Stop share Error's value and Exclamation shares Warning's, so they
                // match these cases; None and any other value show the information icon.
                case MessageBoxIcon.Error: ico = SystemIcons.Error; break;
                case MessageBoxIcon.Question: ico = SystemIcons.Question; break;
                case MessageBoxIcon.Warning: ico = SystemIcons.Warning; break;
                default: ico = SystemIcons.Information; break;
            }
            this.pbIcon.Image = ico.ToBitmap();
            this.pbIcon.Visible = true;
        }

        public void SetTitle(string sTitle)
        {
            this.Text = sTitle;
        }

        // bt: btOK, btOKCancel, btYesNo, btYesNoCancel
        public void SetResult(string bt)
        {
            string[] sTexts;
            switch (bt)
            {
                case "btOKCancel": sTexts = new[] { "OK", "キャンセル" }; break;
                case "btYesNo": sTexts = new[] { "はい", "いいえ" }; break;
                case "btYesNoCancel": sTexts = new[] { "はい", "いいえ", "キャンセル" }; break;
                default: sTexts = new[] { "OK" }; break;
            }
            this.iButtons = sTexts.Length;
            for (int i = 0; i < this.buttons.Length; i++)
            {
                // For btYesNo, buttons 0 and 1 show はい and いいえ and the third is hidden.
                this.buttons[i].Visible = i < sTexts.Length;
                if (i < sTexts.Length)
                    this.buttons[i].Text = sTexts[i];
            }
            // Escは最後のボタン
            this.CancelButton = this.buttons[this.iButtons - 1];
            this.LayoutButtons();
        }

        // メッセージの大きさに合わせて画面の大きさを決め、上下中央に表示
        public void SetMessage(string sText)
        {
            Size sz = TextRenderer.MeasureText(sText, this.rtMessage.Font, new Size(700, 0), TextFormatFlags.WordBreak);
            int iIcon = this.pbIcon.Visible ? this.pbIcon.Width + 12 : 0;
            // The icon adds its width plus 12, then a 60 margin, clamped to 360..800: a 300-wide
            // text with the 44-wide icon gives 300+56+60 = 416.
            int iWidth = Math.Min(Math.Max(sz.Width + iIcon + 60, 360), 800);
            // A 20-high message gives max(60, 80) = 80, plus the bottom panel, which is 48 or 80
            // after ShowCheck.
            int iHeight = Math.Max(sz.Height + 40, 80) + this.pnBottom.Height;
            this.ClientSize = new Size(iWidth, iHeight);
            // The panel width follows the new client size, so the buttons are right-aligned again.
            this.LayoutButtons();
            this.rtMessage.SetMiddleStr(sText);
        }

        public void SetDefButton(MessageBoxDefaultButton def)
        {
            int i = (def == MessageBoxDefaultButton.Button3) ? 2 : (def == MessageBoxDefaultButton.Button2) ? 1 : 0;
            // A default on a hidden button, such as Button3 with only two buttons, falls back to
            // the first.
            if (i >= this.iButtons)
                i = 0;
            this.AcceptButton = this.buttons[i];
            this.ActiveControl = this.buttons[i];
        }

        // チェックボックスはボタンの上の行に出す
        public void ShowCheck()
        {
            this.chkBox.Visible = true;
            // Buttons sit at Height - 38, so 80 puts them at y 42, below the checkbox at y 8.
            this.pnBottom.Height = 80;
            this.LayoutButtons();
        }

        // ボタンを下端に右寄せで並べる
        private void LayoutButtons()
        {
            int x = this.pnBottom.ClientSize.Width - 12;
            for (int i = this.iButtons - 1; i >= 0; i--)
            {
                // For a panel 360 wide with three 88-wide buttons, x starts at 348 and the buttons
                // land at 260, 164 and 68.
                x -= this.buttons[i].Width;
                this.buttons[i].Location = new Point(x, this.pnBottom.Height - 38);
                x -= 8;
            }
        }

        private void button_Click(object sender, EventArgs e)
        {
            // The sender is one of the three buttons, so this gives 0, 1 or 2 by position.
            this.btRtn = Array.IndexOf(this.buttons, sender);
            this.ckRtn = this.chkBox.Checked ? 1 : 0;
            this.Close();
        }

        #region Windows フォーム デザイナーで生成されたコード

        private PictureBox pbIcon;
        private CustomRichText rtMessage;
        private Panel pnMessage;
        private Panel pnBottom;
        private CheckBox chkBox;
        private Button button1;
        private Button button2;
        private Button button3;

        private void InitializeComponent()
        {
            this.pbIcon = new PictureBox();
            this.rtMessage = new CustomRichText();
            this.pnMessage = new Panel();
            this.pnBottom = new Panel();
            this.chkBox = new CheckBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.button3 = new Button();
            this.pnMessage.SuspendLayout();
            this.pnBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // pbIcon
            // 
            this.pbIcon.Dock = DockStyle.Left;
            this.pbIcon.Size = new Size(44, 32);
            this.pbIcon.SizeMode = PictureBoxSizeMode.CenterImage;
            this.pbIcon.Visible = false;
            // 
            // rtMessage
            // 
            this.rtMessage.BackColor = SystemColors.Window;
            this.rtMessage.TabStop = false;
            // 
            // pnMessage
            // 
            this.pnMessage.Controls.Add(this.rtMessage);
            this.pnMessage.Controls.Add(this.pbIcon);
            this.pnMessage.Dock = DockStyle.Fill;
            this.pnMessage.Padding = new Padding(12, 12, 12, 0);
            // 
            // pnBottom
            // 
            this.pnBottom.Controls.Add(this.chkBox);
            this.pnBottom.Controls.Add(this.button1);
            this.pnBottom.Controls.Add(this.button2);
            this.pnBottom.Controls.Add(this.button3);
            this.pnBottom.Dock = DockStyle.Bottom;
            this.pnBottom.Size = new Size(360, 48);
            // 
            // chkBox
            // 
            this.chkBox.AutoSize = true;
            this.chkBox.Location = new Point(14, 8);
            this.chkBox.Text = "今後このメッセージを表示しない";
            this.chkBox.Visible = false;
            // 
            // button1 - button3
            // 
            this.button1.Size = new Size(88, 28);
            this.button1.Click += new EventHandler(this.button_Click);
            this.button2.Size = new Size(88, 28);
            this.button2.Click += new EventHandler(this.button_Click);
            this.button3.Size = new Size(88, 28);
            this.button3.Click += new EventHandler(this.button_Click);
            // 
            // RevMsgWindow
            // 
            this.ClientSize = new Size(360, 140);
            this.ControlBox = false;
            this.Controls.Add(this.pnMessage);
            this.Controls.Add(this.pnBottom);
            this.Font = new Font("メイリオ", 9F);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.pnMessage.ResumeLayout(false);
            this.pnBottom.ResumeLayout(false);
            this.pnBottom.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
