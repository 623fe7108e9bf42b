/*
 * Registers each consenting visiting-nursing person from the inherited horList into WebQKAN and
 * writes a result into each row of the inherited result grid. RegistQkan opens one QkanConnect for
 * the whole run. For each entry it finds or creates the WebQKAN user, then adds or updates one
 * insurance or public-expense record per qualification. The grid is filled by position, so its
 * rows must follow horList order, with one row per qualification, or one row for an entry that has
 * none. SetRegist runs only when every entry succeeded.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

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

        //WebQKAN登録
        private void button1_Click(object sender, EventArgs e)
        {
            // The wait cursor covers the whole registration. The warning text sends the user to
            // the grid and the error log, which hold the details for each row.
            Cursor = Cursors.WaitCursor;
            var bOK = RegistQkan();
            Cursor = Cursors.Default;
            MessageBox.Show(bOK ? "WebQKANへの登録が完了しました" : "登録できなかった利用者があります。登録結果とログをご確認ください",
                "WebQKAN登録", MessageBoxButtons.OK, bOK ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        /// <summary>
        /// 同意者ごとにWebQKANの利用者を登録・更新し、保険証を医療保険、医療扶助を公費として登録・更新する。
        /// 各行に結果を表示し、全員成功したらリクエストを登録済にする
        /// </summary>
        private bool RegistQkan()
        {
            var bAll = true;
            var iRow = 0;
            using (var qkan = new QkanConnect())
            {
                foreach (var hor in horList)
                {
                    // This is the number of grid rows this entry occupies. Three qualifications
                    // give 3 rows; an entry with none still gets 1 row for the user result.
                    var iCount = Math.Max(hor.Hoken.Count, 1);
                    var sRes = new string[iCount];
                    try
                    {
                        // 生年月日・性別で探し、複数いれば氏名で選ぶ
                        var lst = qkan.GetPatient(hor.Birth, hor.Sex, ref Program.qut);
                        // GetPatient signals failure either by leaving Program.qut null or by
                        // returning a null element. Either one aborts only this entry, through the
                        // catch.
                        if (Program.qut == null || lst.Contains(null))
                            throw new Exception("WebQKAN：利用者情報が取得できませんでした");
                        // When several users share the birth date and sex, the name is compared
                        // with full-width and half-width spaces removed. If none match, the list
                        // becomes empty and a new user is added below.
                        if (lst.Count > 1)
                            lst = lst.Where(x => x.Family_Name + x.First_Name == hor.Name.Replace("　", "").Replace(" ", "")).ToList();
                        if (lst.Count > 1)
                            throw new Exception("WebQKAN：同じ生年月日・性別・氏名の利用者が複数います");

                        QkanUser qku;
                        string sUser, sErr;
                        if (lst.Count == 0)
                        {
                            // No matching user exists, so one is built from the entry and passed
                            // by ref to AddPatient. Its Patient_Id is then used for every record
                            // added below.
                            qku = new QkanUser(hor);
                            sErr = qkan.AddPatient(ref qku);
                            sUser = "利用者登録";
                        }
                        else
                        {
                            qku = lst[0];
                            qku.SetHouOnData(hor);
                            sErr = qkan.UpdatePatient(ref qku);
                            sUser = "利用者更新";
                        }
                        // Any value other than "OK" is error text. It is thrown so the catch
                        // writes it to every still-empty row of this entry.
                        if (sErr != "OK")
                            throw new Exception(sErr);
                        if (hor.Hoken.Count == 0)
                            sRes[0] = sUser;

                        // 資格ごとに、期間の重なる登録があれば更新、なければ追加
                        var xCards = hor.Hoken.Count > 0 ? XElement.Parse(hor.ResultList).Descendants("ResultOfQualificationConfirmation").ToList() : null;
                        for (var i = 0; i < hor.Hoken.Count; i++)
                        {
                            var ht = hor.Hoken[i];
                            string sKind;
                            if (ht.HokenKbn == "A1")
                            {
                                // An existing type 1202 public-expense record whose period matches
                                // is reused. Removing it from the list stops a later qualification
                                // in this loop from updating the same record again.
                                var qk = qku.KouhiList.FirstOrDefault(x => x.Type == "1202" && StrUty.QkanCheckKikan(x, ht));
                                qku.KouhiList.Remove(qk);
                                sKind = qk == null ? "公費登録" : "公費更新";
                                qk = qk ?? new QkanKouhi { Type = "1202" };
                                qk.FutanNo = ht.HokensyaNo;
                                qk.JyukyushaNo = ht.Bango;
                                qk.StartDate = StrUty.GetSeireki(ht.ShikakuFrom, "yyyy-MM-dd");
                                qk.EndDate = StrUty.GetSeireki(ht.ShikakuTo, "yyyy-MM-dd");
                                sErr = sKind == "公費登録" ? qkan.AddKouhi(qku.Patient_Id, qk) : qkan.UpdateKouhi(qku.Patient_Id, qk);
                            }
                            else
                            {
                                // The same match-and-remove step is used for insurance records,
                                // but without a type filter.
                                var qh = qku.HokenList.FirstOrDefault(x => StrUty.QkanCheckKikan(x, ht));
                                qku.HokenList.Remove(qh);
                                sKind = qh == null ? "保険登録" : "保険更新";
                                qh = qh ?? new QkanHoken();
                                qh.H_bango = ht.HokensyaNo;
                                qh.Kigo = ht.Kigo;
                                qh.Bango = ht.Bango;
                                qh.EdaBan = ht.Eda;
                                qh.Kbn = StrUty.GetQkanHokenType(ht.HokensyaNo, ht.HokenKbn);
                                // The personal/family class is read from the matching confirmation
                                // element, not from the qualification.
                                qh.HonKzkKbn = StrUty.GetQkanHonKzkType(StrUty.GetValue(xCards[i].Elements("PersonalFamilyClassification")), ht.HokenKbn);
                                qh.StartDate = StrUty.GetSeireki(ht.ShikakuFrom, "yyyy-MM-dd");
                                qh.EndDate = StrUty.GetSeireki(ht.ShikakuTo, "yyyy-MM-dd");
                                sErr = sKind == "保険登録" ? qkan.AddHoken(qku.Patient_Id, qh) : qkan.UpdateHoken(qku.Patient_Id, qh);
                            }
                            sRes[i] = sErr == "OK" ? $"{sUser}・{sKind}" : sErr;
                            bAll &= sErr == "OK";
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.Write("WebQKAN：登録エラー", ex);
                        // Rows that were already set keep their own result; only empty ones get
                        // the error. For example, with 3 qualifications and a failure at i = 1,
                        // row 0 keeps its success text and rows 1 and 2 get the message.
                        for (var i = 0; i < iCount; i++)
                            sRes[i] = sRes[i] ?? ex.Message;
                        bAll = false;
                    }
                    // iRow always advances by iCount, even for a failed entry, so later entries
                    // stay on their own rows.
                    foreach (var s in sRes)
                        dgvResult.Rows[iRow++].Cells["登録結果"].Value = s;
                }
            }
            if (bAll)
                SetRegist();
            return bAll;
        }

        /// <summary>
        /// This runs after the base constructor has built the inherited grid and group box. It adds
        /// the result column, retitles the group box, and places button1 just left of the back
        /// button (728 + 118 + 6 = 852).
        /// </summary>
        private void InitializeComponent()
        {
            this.登録結果 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvResult)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvResult
            // 
            this.dgvResult.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.登録結果});
            // 
            // 登録結果
            // 
            this.登録結果.HeaderText = "登録結果";
            this.登録結果.Name = "登録結果";
            this.登録結果.Width = 200;
            // 
            // groupBox1
            // 
            this.groupBox1.Text = "訪問看護 同意済資格確認結果";
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(728, 498);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(118, 51);
            this.button1.TabIndex = 8;
            this.button1.Text = "WebQKAN登録";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 基底フォームの部品は自動スケール済みなので、追加したボタンも同じ倍率に合わせる
            this.button1.Scale(new System.Drawing.SizeF(this.CurrentAutoScaleDimensions.Width / 7F, this.CurrentAutoScaleDimensions.Height / 18F));
            // 
            // FormResult3
            // 
            this.Controls.Add(this.button1);
            this.Name = "FormResult3";
            this.Text = "訪問看護 同意済資格確認結果";
            ((System.ComponentModel.ISupportInitialize)(this.dgvResult)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The column Name must stay 登録結果, because RegistQkan finds cells by that name.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn 登録結果;
        private System.Windows.Forms.Button button1;
    }
}
