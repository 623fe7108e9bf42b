/*
 * Shows the receipt number, a processed count and a result grid for one bulk request, reading
 * every XML file under that request's result folder on load. Load calls the overridable ReadResult
 * once per file and then ShowResult once, so derived forms fill the grid. SetRegist marks the
 * request in Program.brTable and saves the table.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;

namespace BulkConfirm
{
    /// <summary>
    /// 一括取得結果表示の共通部分（受付番号・処理件数・結果一覧・戻る）。
    /// result/受付番号/*.xml を読み、読込みと一覧の列は派生フォームが受け持つ
    /// </summary>
    public partial class FormResultBase : Form
    {
        /// <summary>
        /// Set this before the form is shown, because Load uses it for the label and the folder
        /// path, and SetRegist uses it for the lookup.
        /// </summary>
        public string pUkeNo = "";

        public FormResultBase()
        {
            InitializeComponent();
        }

        private void FormResultBase_Load(object sender, EventArgs e)
        {
            lbUkeNo.Text = pUkeNo;
            var resPath = Path.Combine(Application.StartupPath, "result", pUkeNo);
            // When the folder is missing, the count stays blank and ShowResult is never called.
            if (!Directory.Exists(resPath))
            {
                MessageBox.Show("結果が取得されていません");
                return;
            }
            var iKensu = 0;
            // Subfolders are included, and the count shown is the sum of the ReadResult return
            // values.
            foreach (var xPath in Directory.GetFileSystemEntries(resPath, "*.xml", SearchOption.AllDirectories))
                iKensu += ReadResult(XDocument.Load(xPath));
            lbKensu.Text = $"{iKensu}件";
            ShowResult();
        }

        /// <summary>
        /// 結果ファイル一つを読み込み、その処理件数を返す
        /// </summary>
        protected virtual int ReadResult(XDocument xdoc)
        {
            return 0;
        }

        /// <summary>
        /// 結果リスト表示
        /// </summary>
        protected virtual void ShowResult()
        {
        }

        /// <summary>
        /// 登録が済んだリクエストを登録済にして、リクエスト一覧を保存する
        /// </summary>
        protected void SetRegist()
        {
            var br = Program.brTable.BulkReqList.Find(x => x.UkeNo == pUkeNo);
            // If no request has this number, nothing is changed or saved.
            if (br != null)
            {
                br.Regist = "登録済";
                Program.brTable.Save();
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
