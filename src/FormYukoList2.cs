/*
 * Extends the inherited result grid with two read-only columns for the limit-certificate and
 * specific-disease certificate codes. On load it fills them from horTable.HouOnResList after the
 * base form has written its rows.
 */
using System;
using System.Linq;

namespace BulkConfirm
{
    /// <summary>
    /// 訪問診療（viewmode 0: 日レセ）・訪問看護（viewmode 1: WebQKAN）の資格有効性結果。
    /// 一覧・絞込・印刷はFormYukoListのもので、訪問の要求で求めた二つの証の列を足す
    /// </summary>
    public class FormYukoList2 : FormYukoList
    {
        public FormYukoList2()
        {
            // The two columns are added after the base constructor has built the grid, so they
            // come after the base columns, and SetWidth then applies YukoListColNew by position
            // from column 0.
            InitializeComponent();
            // FormYukoListのコンストラクタで足りなかった証の列の幅
            ColWidth.SetWidth(dgvResList, new SetDoc().appSettings.YukoListColNew);
        }

        private void FormYukoList2_Load(object sender, EventArgs e)
        {
            // FormYukoListが書いた行（一人の資格ごと、資格のない人も一行）の順に証の区分を書き足す
            var i = 0;
            foreach (var hrt in horTable.HouOnResList)
            {
                // DefaultIfEmpty supplies one blank HokenInfo for a person with no cards, which
                // keeps i in step with the single row the base form wrote for that person.
                foreach (var ht in hrt.Hoken.DefaultIfEmpty(new HokenInfo()))
                {
                    // Cells are found by each column's Index, so the codes land in the added
                    // columns wherever they sit; StrUty turns the raw codes into display text.
                    dgvResList.Rows[i].Cells[限度額適用認定証.Index].Value = StrUty.GetGtKbn(ht.GentekiKbn);
                    dgvResList.Rows[i].Cells[特定疾病療養受療証.Index].Value = StrUty.GetTsKbn(ht.ToksituKbn);
                    i++;
                }
            }
        }

        private void InitializeComponent()
        {
            this.限度額適用認定証 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.特定疾病療養受療証 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dgvResList)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvResList
            // 
            this.dgvResList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.限度額適用認定証,
            this.特定疾病療養受療証});
            // 
            // 限度額適用認定証
            // 
            this.限度額適用認定証.HeaderText = "限度額適用認定証";
            this.限度額適用認定証.Name = "限度額適用認定証";
            this.限度額適用認定証.ReadOnly = true;
            this.限度額適用認定証.Width = 150;
            // 
            // 特定疾病療養受療証
            // 
            this.特定疾病療養受療証.HeaderText = "特定疾病療養受療証";
            this.特定疾病療養受療証.Name = "特定疾病療養受療証";
            this.特定疾病療養受療証.ReadOnly = true;
            this.特定疾病療養受療証.Width = 150;
            // 
            // FormYukoList2
            // 
            this.Name = "FormYukoList2";
            this.Load += new System.EventHandler(this.FormYukoList2_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvResList)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.DataGridViewTextBoxColumn 限度額適用認定証;
        private System.Windows.Forms.DataGridViewTextBoxColumn 特定疾病療養受療証;
    }
}
