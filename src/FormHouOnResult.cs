/*
 * Parses a bulk qualification-and-consent result XML into one HouOnResult per BulkConfirmUnit,
 * then lays those people out in the result grid. ReadResult appends to horList and copies the
 * single MessageHeader into every person. It also keeps the unit's body fields and raw ResultList
 * text so they can be registered later. Each qualification card under a unit becomes a HokenInfo.
 * ShowResult rebuilds the grid from horList, so it shows nothing until ReadResult has filled the
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BulkConfirm
{
    /// <summary>
    /// 同意済資格情報 一括取得結果（形式B）の共通部分。FormResult2（訪問診療・オンライン診療）と
    /// FormResult3（訪問看護）が登録先ごとの処理を持つ
    /// </summary>
    public class FormHouOnResult : FormResultBase
    {
        // 読み込んだ同意者（一人一件）。MsHead・MsBody・ResultListは登録用に結果ファイルの値を持つ
        protected readonly List<HouOnResult> horList = new List<HouOnResult>();

        public FormHouOnResult()
        {
            InitializeComponent();
        }

        /// <summary>
        /// horList is appended to and never cleared here, so a second call adds further people. The
        /// returned count comes from the root's NumberOfProcessingResult text, not from
        /// horList.Count.
        /// </summary>
        protected override int ReadResult(XDocument xdoc)
        {
            // The header is read once and its values are repeated in each person's MsHead.
            var xHead = xdoc.Root.Element("MessageHeader");
            // Descendants matches BulkConfirmUnit elements at any depth under the document.
            foreach (var xItem in xdoc.Descendants("BulkConfirmUnit"))
            {
                var hor = new HouOnResult
                {
                    SyokaiNo = Val(xItem, "ReferenceNumber"),
                    Valid = Val(xItem, "QualificationValidity"),
                    DouiFrom = Val(xItem, "ConsentDateFrom"),
                    DouiTo = Val(xItem, "ConsentDateTo"),
                    Syujutu = StrUty.GetBool(Val(xItem, "OperationInfoConsent")),
                    Sinryo = StrUty.GetBool(Val(xItem, "MedicalTreatmentInfoConsent")),
                    Yakuzai = StrUty.GetBool(Val(xItem, "MedicationInfoConsent")),
                    Tokken = StrUty.GetBool(Val(xItem, "SpecificHealthCheckupInfoConsent")),
                    Genteki = StrUty.GetBool(Val(xItem, "LimitApplicationCertificateConsent")),
                    Toksitu = StrUty.GetBool(Val(xItem, "SpecificDiseasesCertificateConsent")),
                    MsHead = new MesHead
                    {
                        ProcessExecutionTime = Val(xHead, "ProcessExecutionTime"),
                        QualificationConfirmationDate = Val(xHead, "QualificationConfirmationDate"),
                        MedicalInstitutionCode = Val(xHead, "MedicalInstitutionCode"),
                        ArbitraryFileIdentifier = Val(xHead, "ArbitraryFileIdentifier"),
                        ReferenceClassification = Val(xHead, "ReferenceClassification"),
                        SegmentOfResult = Val(xHead, "SegmentOfResult"),
                        ErrorMessage = Val(xHead, "ErrorMessage"),
                        CharacterCodeIdentifier = Val(xHead, "CharacterCodeIdentifier")
                    },
                    MsBody = new MesBody
                    {
                        ReferenceNumber = Val(xItem, "ReferenceNumber"),
                        PrescriptionIssueSelect = Val(xItem, "PrescriptionIssueSelect"),
                        ProcessingResultStatus = Val(xItem, "ProcessingResultStatus"),
                        QualificationValidity = Val(xItem, "QualificationValidity")
                    },
                    // CreateFaceXMLがそのまま書き出すResultList要素
                    ResultList = xItem.Element("ResultList")?.ToString() ?? ""
                };
                // Each card adds one HokenInfo, while the personal fields are overwritten on every
                // pass, so the last card's values are the ones kept.
                foreach (var xCard in xItem.Descendants("ResultOfQualificationConfirmation"))
                {
                    // 氏名・住所等はどの資格にも同じ本人の値が入っている
                    hor.Name = Val(xCard, "Name");
                    hor.Kana = Val(xCard, "NameKana");
                    hor.Sex = Val(xCard, "Sex1");
                    hor.Birth = Val(xCard, "Birthdate");
                    hor.Zip = Val(xCard, "PostNumber");
                    hor.Address = Val(xCard, "Address");
                    // 医療扶助（A1）の有効期間は医療券の日付
                    var sPre = Val(xCard, "InsuredCardClassification") == "A1" ? "MedicalTicket" : "InsuredCard";
                    hor.Hoken.Add(new HokenInfo
                    {
                        HokenKbn = Val(xCard, "InsuredCardClassification"),
                        HokensyaNo = Val(xCard, "InsurerNumber"),
                        Kigo = Val(xCard, "InsuredCardSymbol"),
                        Bango = Val(xCard, "InsuredIdentificationNumber"),
                        Eda = Val(xCard, "InsuredBranchNumber"),
                        ShikakuFrom = Val(xCard, sPre + "ValidDate"),
                        ShikakuTo = Val(xCard, sPre + "ExpirationDate")
                    });
                }
                horList.Add(hor);
            }
            // StrUty.GetInt turns the count text into the return value.
            return StrUty.GetInt(Val(xdoc.Root, "NumberOfProcessingResult"));
        }

        /// <summary>
        /// Searches all descendants of xElem rather than only its direct children, and leaves the
        /// choice of text from the matches to StrUty.GetValue.
        /// </summary>
        private static string Val(XElement xElem, string sName)
        {
            return StrUty.GetValue(xElem.Descendants(sName));
        }

        protected override void ShowResult()
        {
            // Clearing first keeps repeated calls from duplicating rows.
            dgvResult.Rows.Clear();
            // 一人の資格（保険証）ごとに一行。資格のない人も一行
            foreach (var hor in horList)
            {
                // A person with two cards yields two rows that repeat the name, consent dates and
                // flags. A person with no cards yields one row whose insurance columns come from
                // an empty HokenInfo.
                foreach (var ht in hor.Hoken.DefaultIfEmpty(new HokenInfo()))
                {
                    // The twenty values must stay in the same order as the twenty columns added to
                    // dgvResult in InitializeComponent.
                    dgvResult.Rows.Add(hor.SyokaiNo,
                        StrUty.GetValidity(hor.Valid),
                        StrUty.GetHokenKbn(ht.HokenKbn),
                        $"{hor.Name}({hor.Kana})",
                        StrUty.GetSex(hor.Sex),
                        StrUty.GetWarekiAlpha(hor.Birth),
                        ht.HokensyaNo,
                        ht.Kigo,
                        ht.Bango,
                        ht.Eda,
                        StrUty.GetWarekiAlpha(ht.ShikakuFrom),
                        StrUty.GetWarekiAlpha(ht.ShikakuTo),
                        StrUty.GetWarekiAlpha(hor.DouiFrom),
                        StrUty.GetWarekiAlpha(hor.DouiTo),
                        Doui(hor.Syujutu), Doui(hor.Sinryo), Doui(hor.Yakuzai),
                        Doui(hor.Tokken), Doui(hor.Genteki), Doui(hor.Toksitu));
                }
            }
        }

        /// <summary>
        /// A consent of true shows as ○ and a consent of false leaves the cell blank.
        /// </summary>
        private static string Doui(bool bDoui)
        {
            return bDoui ? "○" : "";
        }

        /// <summary>
        /// Adds the twenty result columns to dgvResult, and the order of AddRange fixes the column
        /// positions that ShowResult fills.
        /// </summary>
        private void InitializeComponent()
        {
            this.照会番号 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.資格有効性 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.区分 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.氏名 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.性別 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.生年月日 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.保険者番号 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.記号 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.番号 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.枝番 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.資格開始日 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.資格終了日 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.同意開始日 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.同意終了日 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.手術 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.診療 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.薬剤 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.特定健診 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.限度額 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.特定疾病 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dgvResult)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvResult
            // 
            this.dgvResult.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.照会番号,
            this.資格有効性,
            this.区分,
            this.氏名,
            this.性別,
            this.生年月日,
            this.保険者番号,
            this.記号,
            this.番号,
            this.枝番,
            this.資格開始日,
            this.資格終了日,
            this.同意開始日,
            this.同意終了日,
            this.手術,
            this.診療,
            this.薬剤,
            this.特定健診,
            this.限度額,
            this.特定疾病});
            // 
            // 照会番号
            // 
            this.照会番号.HeaderText = "照会番号";
            this.照会番号.Name = "照会番号";
            this.照会番号.Width = 90;
            // 
            // 資格有効性
            // 
            this.資格有効性.HeaderText = "資格有効性";
            this.資格有効性.Name = "資格有効性";
            this.資格有効性.Width = 90;
            // 
            // 区分
            // 
            this.区分.HeaderText = "区分";
            this.区分.Name = "区分";
            this.区分.Width = 140;
            // 
            // 氏名
            // 
            this.氏名.HeaderText = "氏名(カナ名)";
            this.氏名.Name = "氏名";
            this.氏名.Width = 170;
            // 
            // 性別
            // 
            this.性別.HeaderText = "性別";
            this.性別.Name = "性別";
            this.性別.Width = 40;
            // 
            // 生年月日
            // 
            this.生年月日.HeaderText = "生年月日";
            this.生年月日.Name = "生年月日";
            this.生年月日.Width = 80;
            // 
            // 保険者番号
            // 
            this.保険者番号.HeaderText = "保険者番号・負担者番号";
            this.保険者番号.Name = "保険者番号";
            this.保険者番号.Width = 100;
            // 
            // 記号
            // 
            this.記号.HeaderText = "記号";
            this.記号.Name = "記号";
            this.記号.Width = 70;
            // 
            // 番号
            // 
            this.番号.HeaderText = "番号・受給者番号";
            this.番号.Name = "番号";
            this.番号.Width = 100;
            // 
            // 枝番
            // 
            this.枝番.HeaderText = "枝番";
            this.枝番.Name = "枝番";
            this.枝番.Width = 40;
            // 
            // 資格開始日
            // 
            this.資格開始日.HeaderText = "資格開始日";
            this.資格開始日.Name = "資格開始日";
            this.資格開始日.Width = 80;
            // 
            // 資格終了日
            // 
            this.資格終了日.HeaderText = "資格終了日";
            this.資格終了日.Name = "資格終了日";
            this.資格終了日.Width = 80;
            // 
            // 同意開始日
            // 
            this.同意開始日.HeaderText = "同意開始日";
            this.同意開始日.Name = "同意開始日";
            this.同意開始日.Width = 80;
            // 
            // 同意終了日
            // 
            this.同意終了日.HeaderText = "同意終了日";
            this.同意終了日.Name = "同意終了日";
            this.同意終了日.Width = 80;
            // 
            // 手術
            // 
            this.手術.HeaderText = "手術";
            this.手術.Name = "手術";
            this.手術.Width = 40;
            // 
            // 診療
            // 
            this.診療.HeaderText = "診療";
            this.診療.Name = "診療";
            this.診療.Width = 40;
            // 
            // 薬剤
            // 
            this.薬剤.HeaderText = "薬剤";
            this.薬剤.Name = "薬剤";
            this.薬剤.Width = 40;
            // 
            // 特定健診
            // 
            this.特定健診.HeaderText = "特定健診";
            this.特定健診.Name = "特定健診";
            this.特定健診.Width = 60;
            // 
            // 限度額
            // 
            this.限度額.HeaderText = "限度額";
            this.限度額.Name = "限度額";
            this.限度額.Width = 50;
            // 
            // 特定疾病
            // 
            this.特定疾病.HeaderText = "特定疾病";
            this.特定疾病.Name = "特定疾病";
            this.特定疾病.Width = 60;
            // 
            // FormHouOnResult
            // 
            this.Name = "FormHouOnResult";
            ((System.ComponentModel.ISupportInitialize)(this.dgvResult)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.DataGridViewTextBoxColumn 照会番号;
        private System.Windows.Forms.DataGridViewTextBoxColumn 資格有効性;
        private System.Windows.Forms.DataGridViewTextBoxColumn 区分;
        private System.Windows.Forms.DataGridViewTextBoxColumn 氏名;
        private System.Windows.Forms.DataGridViewTextBoxColumn 性別;
        private System.Windows.Forms.DataGridViewTextBoxColumn 生年月日;
        private System.Windows.Forms.DataGridViewTextBoxColumn 保険者番号;
        private System.Windows.Forms.DataGridViewTextBoxColumn 記号;
        private System.Windows.Forms.DataGridViewTextBoxColumn 番号;
        private System.Windows.Forms.DataGridViewTextBoxColumn 枝番;
        private System.Windows.Forms.DataGridViewTextBoxColumn 資格開始日;
        private System.Windows.Forms.DataGridViewTextBoxColumn 資格終了日;
        private System.Windows.Forms.DataGridViewTextBoxColumn 同意開始日;
        private System.Windows.Forms.DataGridViewTextBoxColumn 同意終了日;
        private System.Windows.Forms.DataGridViewTextBoxColumn 手術;
        private System.Windows.Forms.DataGridViewTextBoxColumn 診療;
        private System.Windows.Forms.DataGridViewTextBoxColumn 薬剤;
        private System.Windows.Forms.DataGridViewTextBoxColumn 特定健診;
        private System.Windows.Forms.DataGridViewTextBoxColumn 限度額;
        private System.Windows.Forms.DataGridViewTextBoxColumn 特定疾病;
    }
}
