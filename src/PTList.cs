/*
 * PTList holds one person from a patient list as six strings. PTListTable loads a whole list of
 * them through XmlStore from an XML file chosen by kind number and writes it back. Construct the
 * table to load it, edit ArrayPTList, then call Save to write to the same file.
 */
using System;
using System.Collections.Generic;

namespace BulkConfirm
{
	// 患者（利用者）リストの一人分
	public class PTList
	{
		// メンバ
		private  string _id;	// 日レセ患者ID／WebQKAN Patient_Id
		private  string _ptID;	// 患者番号／利用者コード
		private  string _name;	// 氏名
		private  string _kana;	// カナ氏名
		private  string _birth;	// 生年月日
		private  string _sex;	// 性別

		// プロパティ
		public string ID    { get { return _id;    } set { _id    = value; } }
		public string PtID  { get { return _ptID;  } set { _ptID  = value; } }
		public string Name  { get { return _name;  } set { _name  = value; } }
		public string Kana  { get { return _kana;  } set { _kana  = value; } }
		public string Birth { get { return _birth; } set { _birth = value; } }
		public string Sex   { get { return _sex;   } set { _sex   = value; } }

		// コンストラクタ
		public PTList() : this("", "", "", "", "", "")
		{
		}

		/// <summary>
		/// The parameterless constructor chains here with empty strings, so a new PTList has no
		/// null fields.
		/// </summary>
		public PTList(string sID, string sPtID, string sName, string sKana, string sBirth, string sSex)
		{
			_id    = sID;
			_ptID  = sPtID;
			_name  = sName;
			_kana  = sKana;
			_birth = sBirth;
			_sex   = sSex;
		}
	}

	/// <summary>
	/// 種類ごとに保存する患者リスト（0 日レセ, 1 訪問看護, 2 訪問診療, 3 WebQKAN）
	/// </summary>
	public class PTListTable
	{
		public List<PTList> ArrayPTList = new List<PTList>();

		private readonly string sFile;

		public PTListTable(int iKind)
		{
			// Kind 2, for example, gives ptlist2.xml, and Save reuses this name.
			sFile = string.Format("ptlist{0}.xml", iKind);
			// Whatever Load returns replaces the empty list from the field initializer.
			ArrayPTList = XmlStore.Load<List<PTList>>(sFile);
		}

		public void Save()
		{
			XmlStore.Save(sFile, ArrayPTList);
		}
	}
}
