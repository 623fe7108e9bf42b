/*
 * QkanHoken and QkanKouhi are string-only records for one insurance history entry and one
 * public-expense entry, and every field starts empty. QkanUserTable builds a user list from a
 * patientidlst1 response XML file. It starts from a copy of the previous table's list, turns each
 * Patient_Information_child node into a QkanUser, and replaces any entry with the same Patient_Id.
 * A refresh therefore adds new users and updates known ones, while users absent from the file stay
 * in the list.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace BulkConfirm
{
	// WebQKANの医療保険履歴一件
	public class QkanHoken
	{
		// メンバ
		private  string _updatekey;		// 更新キー
		private  string _h_bango;		// 保険者番号
		private  string _kigo;			// 記号
		private  string _bango;			// 番号
		private  string _edaBan;		// 枝番
		private  string _rate;			// 給付割合
		private  string _kbn;			// 保険種別
		private  string _honKzkKbn;		// 本人家族区分
		private  string _startDate;		// 有効開始日
		private  string _endDate;		// 有効終了日
		private  string _kougaku;		// 高額療養費
		private  string _jiyuu;			// 職務上の事由
		private  string _memo;			// メモ

		// プロパティ
		public string Updatekey { get { return _updatekey; } set { _updatekey = value; } }
		public string H_bango   { get { return _h_bango;   } set { _h_bango   = value; } }
		public string Kigo      { get { return _kigo;      } set { _kigo      = value; } }
		public string Bango     { get { return _bango;     } set { _bango     = value; } }
		public string EdaBan    { get { return _edaBan;    } set { _edaBan    = value; } }
		public string Rate      { get { return _rate;      } set { _rate      = value; } }
		public string Kbn       { get { return _kbn;       } set { _kbn       = value; } }
		public string HonKzkKbn { get { return _honKzkKbn; } set { _honKzkKbn = value; } }
		public string StartDate { get { return _startDate; } set { _startDate = value; } }
		public string EndDate   { get { return _endDate;   } set { _endDate   = value; } }
		public string Kougaku   { get { return _kougaku;   } set { _kougaku   = value; } }
		public string Jiyuu     { get { return _jiyuu;     } set { _jiyuu     = value; } }
		public string Memo      { get { return _memo;      } set { _memo      = value; } }

		// コンストラクタ
		public QkanHoken()
		{
			// Empty strings rather than null let unset fields be compared and displayed without
			// null checks.
			_updatekey = ""; _h_bango = ""; _kigo = ""; _bango = ""; _edaBan = ""; _rate = ""; _kbn = "";
			_honKzkKbn = ""; _startDate = ""; _endDate = ""; _kougaku = ""; _jiyuu = ""; _memo = "";
		}
	}

	// WebQKANの公費一件
	public class QkanKouhi
	{
		// メンバ
		private  string _updateKey;		// 更新キー
		private  string _type;			// 公費種別
		private  string _futanNo;		// 負担者番号
		private  string _jyukyushaNo;	// 受給者番号
		private  string _startDate;		// 有効開始日
		private  string _endDate;		// 有効終了日
		private  string _futanRatio;	// 本人負担

		// プロパティ
		public string UpdateKey   { get { return _updateKey;   } set { _updateKey   = value; } }
		public string Type        { get { return _type;        } set { _type        = value; } }
		public string FutanNo     { get { return _futanNo;     } set { _futanNo     = value; } }
		public string JyukyushaNo { get { return _jyukyushaNo; } set { _jyukyushaNo = value; } }
		public string StartDate   { get { return _startDate;   } set { _startDate   = value; } }
		public string EndDate     { get { return _endDate;     } set { _endDate     = value; } }
		public string FutanRatio  { get { return _futanRatio;  } set { _futanRatio  = value; } }

		// コンストラクタ
		public QkanKouhi()
		{
			// Same empty default as QkanHoken.
			_updateKey = ""; _type = ""; _futanNo = ""; _jyukyushaNo = ""; _startDate = ""; _endDate = ""; _futanRatio = "";
		}
	}

	/// <summary>
	/// WebQKANの利用者一覧。patientidlst1の応答ファイルを読み、前回の一覧にPatient_Idで重ねる。
	/// </summary>
	public class QkanUserTable
	{
		private  List<QkanUser> _qkanUserList;

		public List<QkanUser> QkanUserList { get { return _qkanUserList; } set { _qkanUserList = value; } }

		public QkanUserTable(string sFile, QkanUserTable previous)
		{
			// The list is copied, so adding and removing here leaves previous.QkanUserList as it
			// was; the QkanUser objects in it are shared, not copied.
			_qkanUserList = previous != null ? new List<QkanUser>(previous.QkanUserList) : new List<QkanUser>();
			var doc = new XmlDocument();
			// XmlDocument.Load throws on a missing file or malformed XML, and this constructor
			// does not catch it.
			doc.Load(sFile);
			// The path is absolute from the root, so a file with another root element yields no
			// nodes, and the result equals the previous list.
			foreach (XmlNode n in doc.SelectNodes("/xmlio2/patientidlst1res/Patient_Information/Patient_Information_child"))
			{
				var qu = new QkanUser();
				qu.Patient_Id = Text(n, "Patient_Id");
				qu.Patient_Code = Text(n, "Patient_Code");
				qu.Family_Name = Text(n, "Patient_Family_Name");
				qu.First_Name = Text(n, "Patient_First_Name");
				qu.Family_Name_Kana = Text(n, "Patient_Family_Kana");
				qu.First_Name_Kana = Text(n, "Patient_First_Kana");
				// 性別はコードのまま（患者リストと照合に使う）、生年月日はyyyy-MM-ddで持つ
				qu.Sex = Text(n, "Patient_Sex");
				// StrUty.GetSeireki converts the birthday text to the given format.
				qu.Birthday = StrUty.GetSeireki(Text(n, "Patient_Birthday"), "yyyy-MM-dd");
				qu.Last_Time = Text(n, "Last_Time");
				qu.Show_Flag = Text(n, "Show_Flag");
				qu.Delete_Flag = Text(n, "Delete_Flag");
				// 同じ利用者は新しい内容で置き換える
				_qkanUserList.RemoveAll(x => x.Patient_Id == qu.Patient_Id);
				_qkanUserList.Add(qu);
			}
		}

		private static string Text(XmlNode n, string name)
		{
			// The path is relative to the node; a missing element gives "" instead of an
			// exception, and found text is trimmed.
			XmlNode c = n.SelectSingleNode(name);
			return c == null ? "" : c.InnerText.Trim();
		}
	}
}
