/*
 * Plain holders for qualification-confirmation results. Shikaku holds one insurance qualification
 * with its list of Kouhi entries, and HokenInfo holds one insurance card from a result. FujoResult
 * holds one medical-assistance recipient, and MesHead and MesBody hold the header and the
 * per-person body of a result file. Apart from Shikaku.KouhiList every property is a string stored
 * as given, with no format check. Each parameterless constructor sets every field, so a new object
 * never returns null.
 */
using System;
using System.Collections.Generic;

namespace BulkConfirm
{
	// 保険証（資格）一件の情報を格納するクラス
	public class Shikaku
	{
		// メンバ
		private  string      _ptID;			// 患者番号
		private  string      _name;			// 漢字氏名
		private  string      _nameKana;		// カナ氏名
		private  string      _sex;			// 性別
		/// <summary>
		/// Dates are plain strings; nothing in this class fixes or checks their format.
		/// </summary>
		private  string      _birth;		// 生年月日
		private  string      _h_bango;		// 保険者番号
		private  string      _insurerName;	// 保険者名
		private  string      _kigo;			// 記号
		private  string      _bango;		// 番号
		private  string      _edaBan;		// 枝番
		private  string      _honKzkKbn;	// 本人家族区分
		private  string      _startDate;	// 資格取得日
		private  string      _endDate;		// 資格喪失日
		/// <summary>
		/// One qualification can carry several public-expense entries.
		/// </summary>
		private  List<Kouhi> _kouhiList;	// 公費

		// プロパティ
		public string      PtID        { get { return _ptID;        } set { _ptID        = value; } }
		public string      Name        { get { return _name;        } set { _name        = value; } }
		public string      NameKana    { get { return _nameKana;    } set { _nameKana    = value; } }
		public string      Sex         { get { return _sex;         } set { _sex         = value; } }
		public string      Birth       { get { return _birth;       } set { _birth       = value; } }
		public string      H_bango     { get { return _h_bango;     } set { _h_bango     = value; } }
		public string      InsurerName { get { return _insurerName; } set { _insurerName = value; } }
		public string      Kigo        { get { return _kigo;        } set { _kigo        = value; } }
		public string      Bango       { get { return _bango;       } set { _bango       = value; } }
		public string      EdaBan      { get { return _edaBan;      } set { _edaBan      = value; } }
		public string      HonKzkKbn   { get { return _honKzkKbn;   } set { _honKzkKbn   = value; } }
		public string      StartDate   { get { return _startDate;   } set { _startDate   = value; } }
		public string      EndDate     { get { return _endDate;     } set { _endDate     = value; } }
		/// <summary>
		/// The setter replaces the whole list, so code still holding the old list no longer sees
		/// later changes made through this property.
		/// </summary>
		public List<Kouhi> KouhiList   { get { return _kouhiList;   } set { _kouhiList   = value; } }

		// コンストラクタ
		public Shikaku()
		{
			// Empty strings rather than null, so display and comparison work on fields that were
			// never set.
			_ptID = ""; _name = ""; _nameKana = ""; _sex = ""; _birth = "";
			_h_bango = ""; _insurerName = ""; _kigo = ""; _bango = ""; _edaBan = "";
			_honKzkKbn = ""; _startDate = ""; _endDate = "";
			// Starts as an empty list so entries can be added to a new Shikaku without creating
			// the list first.
			_kouhiList = new List<Kouhi>();
		}
	}

	// 公費一件の情報を格納するクラス
	public class Kouhi
	{
		// メンバ
		private  string _id;			// 公費の連番（日レセ）
		private  string _class;			// 公費種別
		private  string _name;			// 公費名称
		private  string _futanNo;		// 負担者番号
		private  string _jyukyushaNo;	// 受給者番号
		private  string _startDate;		// 適用開始日
		private  string _endDate;		// 適用終了日
		private  string _flg;			// 登録区分 "REGIST"（新規）/ "UPDATE"（変更）

		// プロパティ
		public string ID          { get { return _id;          } set { _id          = value; } }
		public string Class       { get { return _class;       } set { _class       = value; } }
		public string Name        { get { return _name;        } set { _name        = value; } }
		public string FutanNo     { get { return _futanNo;     } set { _futanNo     = value; } }
		public string JyukyushaNo { get { return _jyukyushaNo; } set { _jyukyushaNo = value; } }
		public string StartDate   { get { return _startDate;   } set { _startDate   = value; } }
		public string EndDate     { get { return _endDate;     } set { _endDate     = value; } }
		/// <summary>
		/// The setter takes any string; the two values in the field comment are not enforced here.
		/// </summary>
		public string Flg         { get { return _flg;         } set { _flg         = value; } }

		// コンストラクタ
		public Kouhi()
		{
			// Same empty default as Shikaku.
			_id = ""; _class = ""; _name = ""; _futanNo = ""; _jyukyushaNo = "";
			_startDate = ""; _endDate = ""; _flg = "";
		}
	}

	// 資格確認結果の保険証一件を格納するクラス
	public class HokenInfo
	{
		// メンバ
		private  string _hokenKbn;		// 保険証区分
		private  string _hokensyaNo;	// 保険者番号（医療扶助は負担者番号）
		private  string _kigo;			// 記号
		private  string _bango;			// 番号（医療扶助は受給者番号）
		private  string _eda;			// 枝番
		private  string _shikakuFrom;	// 有効開始日
		private  string _shikakuTo;		// 有効終了日
		/// <summary>
		/// Kept as raw codes; FormYukoList2 turns this one into display text with StrUty.GetGtKbn.
		/// </summary>
		private  string _gentekiKbn;	// 限度額適用認定証区分
		/// <summary>
		/// Turned into display text with StrUty.GetTsKbn in FormYukoList2.
		/// </summary>
		private  string _toksituKbn;	// 特定疾病療養受療証区分

		// プロパティ
		public string HokenKbn    { get { return _hokenKbn;    } set { _hokenKbn    = value; } }
		public string HokensyaNo  { get { return _hokensyaNo;  } set { _hokensyaNo  = value; } }
		public string Kigo        { get { return _kigo;        } set { _kigo        = value; } }
		public string Bango       { get { return _bango;       } set { _bango       = value; } }
		public string Eda         { get { return _eda;         } set { _eda         = value; } }
		public string ShikakuFrom { get { return _shikakuFrom; } set { _shikakuFrom = value; } }
		public string ShikakuTo   { get { return _shikakuTo;   } set { _shikakuTo   = value; } }
		public string GentekiKbn  { get { return _gentekiKbn;  } set { _gentekiKbn  = value; } }
		public string ToksituKbn  { get { return _toksituKbn;  } set { _toksituKbn  = value; } }

		// コンストラクタ
		public HokenInfo()
		{
			// FormYukoList2 passes an all-empty HokenInfo to DefaultIfEmpty, so a person with no
			// card still gets one row, built from these empty codes.
			_hokenKbn = ""; _hokensyaNo = ""; _kigo = ""; _bango = ""; _eda = "";
			_shikakuFrom = ""; _shikakuTo = ""; _gentekiKbn = ""; _toksituKbn = "";
		}
	}

	// 医療扶助の受給者一人の情報を格納するクラス
	public class FujoResult
	{
		// メンバ
		private  string _futansyaNo;	// 負担者番号
		private  string _jukyusyaNo;	// 受給者番号
		private  string _name;			// 漢字氏名
		private  string _kana;			// カナ氏名
		private  string _sex;			// 性別
		private  string _birth;			// 生年月日
		private  string _shikakuFrom;	// 医療券有効開始日
		private  string _shikakuTo;		// 医療券有効終了日
		/// <summary>
		/// The registration result is kept as text; this class does not interpret it.
		/// </summary>
		private  string _regist;		// 登録結果

		// プロパティ
		public string FutansyaNo  { get { return _futansyaNo;  } set { _futansyaNo  = value; } }
		public string JukyusyaNo  { get { return _jukyusyaNo;  } set { _jukyusyaNo  = value; } }
		public string Name        { get { return _name;        } set { _name        = value; } }
		public string Kana        { get { return _kana;        } set { _kana        = value; } }
		public string Sex         { get { return _sex;         } set { _sex         = value; } }
		public string Birth       { get { return _birth;       } set { _birth       = value; } }
		public string ShikakuFrom { get { return _shikakuFrom; } set { _shikakuFrom = value; } }
		public string ShikakuTo   { get { return _shikakuTo;   } set { _shikakuTo   = value; } }
		public string Regist      { get { return _regist;      } set { _regist      = value; } }

		// コンストラクタ
		public FujoResult()
		{
			// Every field starts empty, as in the other result classes.
			_futansyaNo = ""; _jukyusyaNo = ""; _name = ""; _kana = ""; _sex = ""; _birth = "";
			_shikakuFrom = ""; _shikakuTo = ""; _regist = "";
		}
	}

	// 結果ファイルのMessageHeader
	public class MesHead
	{
		// メンバ
		private  string _processExecutionTime;
		/// <summary>
		/// The header fields keep the element names of the result file, and their values are stored
		/// as text with no parsing or validation.
		/// </summary>
		private  string _qualificationConfirmationDate;
		private  string _medicalInstitutionCode;
		private  string _arbitraryFileIdentifier;
		private  string _referenceClassification;
		private  string _segmentOfResult;
		private  string _errorMessage;
		private  string _characterCodeIdentifier;

		// プロパティ
		public string ProcessExecutionTime          { get { return _processExecutionTime;          } set { _processExecutionTime          = value; } }
		public string QualificationConfirmationDate { get { return _qualificationConfirmationDate; } set { _qualificationConfirmationDate = value; } }
		public string MedicalInstitutionCode        { get { return _medicalInstitutionCode;        } set { _medicalInstitutionCode        = value; } }
		public string ArbitraryFileIdentifier       { get { return _arbitraryFileIdentifier;       } set { _arbitraryFileIdentifier       = value; } }
		public string ReferenceClassification       { get { return _referenceClassification;       } set { _referenceClassification       = value; } }
		public string SegmentOfResult               { get { return _segmentOfResult;               } set { _segmentOfResult               = value; } }
		public string ErrorMessage                  { get { return _errorMessage;                  } set { _errorMessage                  = value; } }
		public string CharacterCodeIdentifier       { get { return _characterCodeIdentifier;       } set { _characterCodeIdentifier       = value; } }

		// コンストラクタ
		public MesHead()
		{
			// A header whose fields are never set reads as empty strings rather than null.
			_processExecutionTime = ""; _qualificationConfirmationDate = ""; _medicalInstitutionCode = "";
			_arbitraryFileIdentifier = ""; _referenceClassification = ""; _segmentOfResult = "";
			_errorMessage = ""; _characterCodeIdentifier = "";
		}
	}

	// 結果ファイルのMessageBody（一人分）
	public class MesBody
	{
		// メンバ
		private  string _referenceNumber;
		/// <summary>
		/// One MesBody describes one person; its status and validity fields are stored as received,
		/// not turned into enums or flags.
		/// </summary>
		private  string _prescriptionIssueSelect;
		private  string _processingResultStatus;
		private  string _qualificationValidity;

		// プロパティ
		public string ReferenceNumber         { get { return _referenceNumber;         } set { _referenceNumber         = value; } }
		public string PrescriptionIssueSelect { get { return _prescriptionIssueSelect; } set { _prescriptionIssueSelect = value; } }
		public string ProcessingResultStatus  { get { return _processingResultStatus;  } set { _processingResultStatus  = value; } }
		public string QualificationValidity   { get { return _qualificationValidity;   } set { _qualificationValidity   = value; } }

		// コンストラクタ
		public MesBody()
		{
			// Same empty default as MesHead.
			_referenceNumber = ""; _prescriptionIssueSelect = ""; _processingResultStatus = ""; _qualificationValidity = "";
		}
	}
}
