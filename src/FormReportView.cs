/*
 * Shows a DataTable as a landscape print preview and prints it as pages of ruled rows. The caller
 * sets pDT, pReportName and pPtNum before the form loads. Load titles the window and attaches
 * printDocument1 to the preview only when a printer is configured. BeginPrint resets the row and
 * page counters. Each PrintPage call draws the title, the time and page number, a header row and
 * as many data rows as fit, and the next page resumes at iRow. DrawRow splits the margin width
 * among the columns in proportion to Widths.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace BulkConfirm
{
    /// <summary>
    /// 結果リストの印刷プレビュー
    /// </summary>
    public partial class FormReportView : Form
    {
        /// <summary>
        /// Each row's ItemArray fills the columns by position, in table order; must be set before
        /// the preview first renders.
        /// </summary>
        public DataTable pDT;
        public string pReportName = "";
        /// <summary>
        /// Replaces the empty first header at print time.
        /// </summary>
        public string pPtNum = "患者番号";

        // 列見出し（先頭はpPtNum）と列幅の比率。FormYukoListの表示列0～11に合わせる
        static readonly string[] Headers = { "", "資格有効性", "区分", "氏名(カナ名)", "性別", "生年月日",
            "保険者番号・\r\n負担者番号", "記号", "番号・\r\n受給者番号", "枝番", "資格開始日", "資格終了日" };
        /// <summary>
        /// Only the ratios matter: the sum is 1015, so column 3 (170) gets 170/1015, about 16.7%,
        /// of the margin width. Keep one entry per Headers entry.
        /// </summary>
        static readonly float[] Widths = { 70, 90, 120, 170, 35, 75, 90, 80, 100, 35, 75, 75 };

        /// <summary>
        /// These persist across PrintPage calls; each preview or print pass starts from BeginPrint,
        /// so both passes begin at row 0 and page 1.
        /// </summary>
        int iRow;   // 次に印刷する行
        int iPage;  // 印刷中のページ

        public FormReportView()
        {
            InitializeComponent();
            // Set here so the preview renders landscape from its first layout.
            printDocument1.DefaultPageSettings.Landscape = true;
        }

        private void FormReportView_Load(object sender, EventArgs e)
        {
            Text = pReportName;
            printDocument1.DocumentName = pReportName;
            // プレビューにはプリンタが要る（Monoではないとエラー画面になる）
            if (printDocument1.PrinterSettings.IsValid)
                printPreviewControl1.Document = printDocument1;
            else
            {
                lbMes.Text = "プリンタが設定されていないため、印刷プレビューを表示できません";
                btnPrint.Enabled = false;
            }
        }

        private void printDocument1_BeginPrint(object sender, PrintEventArgs e)
        {
            iRow = 0;
            iPage = 0;
        }

        private void printDocument1_PrintPage(object sender, PrintPageEventArgs e)
        {
            var g = e.Graphics;
            var m = e.MarginBounds;
            // プリンタへはポイント単位で描き、文字の大きさもその単位（World）で指定する
            // （Monoのプリンタ出力では、1/100インチ単位だと文字の位置だけがずれ、ポイント指定の文字は大きく出る）
            var unit = GraphicsUnit.Point;
            if (!printDocument1.PrintController.IsPreview)
            {
                g.PageUnit = GraphicsUnit.Point;
                // MarginBounds is in hundredths of an inch and one hundredth is 0.72 point, so a
                // 1000-wide margin (10 inches) becomes 720 points.
                m = Rectangle.Round(new RectangleF(m.X * 0.72F, m.Y * 0.72F, m.Width * 0.72F, m.Height * 0.72F));
                unit = GraphicsUnit.World;
            }
            // Incremented before drawing, so the first page reads 1.
            iPage++;
            using (var fTitle = new Font(Font.FontFamily, 14F, FontStyle.Bold, unit))
            using (var f = new Font(Font.FontFamily, 8F, FontStyle.Regular, unit))
            {
                // タイトル、印刷日時とページ
                float y = m.Top;
                // The date and page text goes right-aligned in a box of the title's height, on the
                // title's line.
                var hTitle = fTitle.GetHeight(g);
                g.DrawString(pReportName, fTitle, Brushes.Black, m.Left, y);
                using (var sfRight = new StringFormat { Alignment = StringAlignment.Far })
                    g.DrawString($"{DateTime.Now:yyyy/MM/dd HH:mm}　{iPage}ページ", f, Brushes.Black, new RectangleF(m.Left, y, m.Width, hTitle), sfRight);
                y += hTitle + 8;

                // 列見出し、明細行（入るだけ）
                var hLine = f.GetHeight(g);
                // Copies the static array so that writing pPtNum into slot 0 does not change
                // Headers.
                var head = Headers.ToArray();
                head[0] = pPtNum;
                // The header gets two lines of height plus 4 because several headers contain a
                // line break.
                DrawRow(g, f, head, m, y, hLine * 2 + 4, true);
                y += hLine * 2 + 4;
                // Stops when the next row (hLine+4) would cross the bottom margin; an empty table
                // prints only the header.
                while (iRow < pDT.Rows.Count && y + hLine + 4 <= m.Bottom)
                {
                    DrawRow(g, f, pDT.Rows[iRow].ItemArray.Select(v => v.ToString()).ToArray(), m, y, hLine + 4, false);
                    y += hLine + 4;
                    iRow++;
                }
            }
            // While rows remain, the print system calls PrintPage again and it continues from
            // iRow.
            e.HasMorePages = iRow < pDT.Rows.Count;
        }

        // 一行を罫線付きで描く
        private static void DrawRow(Graphics g, Font f, string[] values, Rectangle m, float y, float h, bool bHead)
        {
            var total = Widths.Sum();
            float x = m.Left;
            using (var sf = new StringFormat { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter })
            {
                // Headers are centred and may wrap at their line breaks; data cells stay on one
                // line and end in an ellipsis when too long.
                if (bHead)
                    sf.Alignment = StringAlignment.Center;
                else
                    sf.FormatFlags = StringFormatFlags.NoWrap;
                for (var i = 0; i < Widths.Length; i++)
                {
                    var rc = new RectangleF(x, y, m.Width * Widths[i] / total, h);
                    if (bHead)
                        g.FillRectangle(Brushes.Gainsboro, rc);
                    g.DrawRectangle(Pens.Black, rc.X, rc.Y, rc.Width, rc.Height);
                    // A row with fewer values than columns gets blank cells; values past the
                    // twelfth are not drawn.
                    g.DrawString(i < values.Length ? values[i] : "", f, Brushes.Black, rc, sf);
                    x += rc.Width;
                }
            }
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            // プレビューが描いた後、Monoはプレビュー用の印刷コントローラを残すので、プリンタへ出すコントローラで印刷する
            printDocument1.PrintController = new StandardPrintController();
            // Print raises BeginPrint again, so the counters restart after the preview's pass.
            printDocument1.Print();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
