/*
 * Holds one person's eligibility-check result (HouOnResult), collects such results in a list
 * (HouOnResTable), and builds or refreshes a user record (QkanUser) from a result by passing name,
 * kana, zip, address and birth date through StrUty helpers. The default constructors set every
 * string to "" and create empty lists and new MesHead/MesBody objects, so readers need no null
 * checks until Dispose is called. The copy constructors copy references only, so lists and message
 * objects end up shared with the source. Dispose releases no external resource; it only sets
 * reference fields to null and flags to false, after which the properties return null.
 */
using System;
using System.Collections.Generic;

namespace BulkConfirm
{
	// 被保者一人の資格確認情報を格納するクラス
	public class HouOnResult : IDisposable
	{
		// メンバ
		private  string               _syokaiNo;		// 記号番号短縮形
		private  string               _name;			// 受給者本人の漢字氏名
		private  string               _kana;			// 受給者本人のフリガナ
		private  string               _sex;				// 受給者本人の性別
		private  string               _birth;			// 受給者本人の生年月日
		private  string               _zip;				// 受給者本人の〒番号
		private  string               _address;			// 受給者本人の住所
		private  string               _valid;			// 表面記載の有効期限
		/// <summary>
		/// Filled from outside; the default constructor starts it as an empty list, while the other
		/// constructors store whatever list reference they are given.
		/// </summary>
		private  List<HokenInfo>      _hoken;           // 公費・保険情報
		private  bool                 _syujutu;			// 治療の状況照会可否
		private  bool                 _sinryo;			// 診療の提供可否
		private  bool                 _yakuzai;			// 薬剤の提供可否
		private  bool                 _tokken;			// 薬剤履歴状況照会可否
		private  bool                 _genteki;			// 減額認定申請書情報
		private  bool                 _toksitu;			// 特定健診情報

		/// <summary>
		/// Both bounds are kept as plain strings and are never parsed or compared in this class.
		/// </summary>
		private  string               _douiFrom; // 同意書由来の情報提供範囲FROM
		private  string               _douiTo;	 // 同意書由来の情報提供範囲TO
		private  MesHead              _mshead;    // メッセージヘッダ
		private  MesBody              _msbody;      // メッセージボディ
		/// <summary>
		/// ResultList and Regist are only stored here; nothing in this class builds or reads their
		/// contents.
		/// </summary>
		private  string               _resultlist;  // 結果の連結文字列
		private  string               _regist;      // 登録用文字列

		// プロパティ
		public string  SyokaiNo  { get { return _syokaiNo;  } set { _syokaiNo = value;  } }
		public string  Name      { get { return _name;      } set { _name     = value;  } }
		public string  Kana      { get { return _kana;      } set { _kana     = value;  } }
		public string  Sex       { get { return _sex;       } set { _sex      = value;  } }
		public string  Birth     { get { return _birth;     } set { _birth    = value;  } }
		public string  Zip       { get { return _zip;       } set { _zip      = value;  } }
		public string  Address   { get { return _address;   } set { _address  = value;  } }
		public string  Valid     { get { return _valid;     } set { _valid    = value;  } }
        /// <summary>
        /// The setter swaps the list reference itself, so any other holder of the old list keeps
        /// seeing the old entries.
        /// </summary>
        public List<HokenInfo> Hoken
                                 { get { return _hoken; } set {  _hoken  = value; } }
        public bool    Syujutu   { get { return _syujutu;   } set { _syujutu  = value;  } }
		public bool    Sinryo    { get { return _sinryo;    } set { _sinryo   = value;  } }
		public bool    Yakuzai   { get { return _yakuzai;   } set { _yakuzai  = value;  } }
		public bool    Tokken    { get { return _tokken;    } set { _tokken   = value;  } }
		public bool    Genteki   { get { return _genteki;   } set { _genteki  = value;  } }
		public bool    Toksitu   { get { return _toksitu;   } set { _toksitu  = value;  } }
		public string DouiFrom { get { return _douiFrom; } set { _douiFrom  = value;  } }
		public string DouiTo   { get { return _douiTo;   } set { _douiTo    = value;  } }
		public MesHead MsHead
		{
			get {return _mshead;}
			set {_mshead = value;}
		}
		public MesBody MsBody
		{
			get {return _msbody;}
			set {_msbody = value;}
		}
		public string ResultList
		{
			get {return _resultlist;}
			set {_resultlist = value;}
		}
		public string Regist
		{
			get {return _regist;}
			set {_regist = value;}
		}
		// コンストラクタ
		public HouOnResult()
		{
			_syokaiNo = "";
			_name     = "";
			_kana     = "";
			_sex      = "";
			_birth    = "";
			_zip      = "";
			_address  = "";
			_valid    = "";
			_hoken = new  List<HokenInfo>();
			_syujutu  = false;
			_sinryo   = false;
			_yakuzai  = false;
			_tokken   = false;
			_genteki  = false;
			_toksitu  = false; 
			_douiFrom = ""; 
			_douiTo   = ""; 
			_mshead   = new MesHead(); 
			_msbody   = new MesBody();
			_resultlist             = "";
			_regist                 = "";
		}
		// 初期化付きコンストラクタ
		// プロパティのセットを一つづつはかったるいので、つくっときました。
		public HouOnResult( string sSyokai, string sName, string sKana,
			                string sSex,    string sBirth,string sZip,
			                string sAddress,string sValid,List<HokenInfo> lstHoken,  
			                bool  bSyujutu, bool  bSinryo,bool  bYakuzai,
			                bool  bTokken,  bool  bGenteki,bool  bToksitu,
			                string sDouiFrom,string sDouiTo, MesHead msHead,
			                MesBody msBody,   string sResultList,    string sRegist)
		{
			// Each argument is stored as given, with no null check and no copying, so a null
			// passed here stays null, and the caller's list and message objects become shared with
			// this instance.
			_syokaiNo               = sSyokai;
			_name                   = sName;
			_kana                   = sKana;
			_sex                    = sSex;
			_birth                  = sBirth;
			_zip                    = sZip;
			_address                = sAddress;
			_valid                  = sValid;
			_hoken                  = lstHoken;
			_syujutu                = bSyujutu;
			_sinryo                 = bSinryo;
			_yakuzai                = bYakuzai;
			_tokken                 = bTokken;
			_genteki                = bGenteki;
			_toksitu                = bToksitu; 
			_douiFrom               = sDouiFrom;
			_douiTo                 = sDouiTo;
			_mshead                 = msHead;
			_msbody                 = msBody;
			_resultlist             = sResultList;
			_regist                 = sRegist;
		}

		/// <summary>
		/// Shallow copy: strings and bools are copied, but Hoken, MsHead and MsBody point at the
		/// same objects as hor, so changing a list entry through either instance changes both.
		/// </summary>
		public HouOnResult( HouOnResult hor )
		{
			_syokaiNo               = hor.SyokaiNo;
			_name                   = hor.Name;
			_kana                   = hor.Kana;
			_sex                    = hor.Sex;
			_birth                  = hor.Birth;
			_zip                    = hor.Zip;
			_address                = hor.Address;
			_valid                  = hor.Valid;
			_hoken                  = hor.Hoken;
			_syujutu                = hor.Syujutu;
			_sinryo                 = hor.Sinryo;
			_yakuzai                = hor.Yakuzai;
			_tokken                 = hor.Tokken;
			_genteki                = hor.Genteki;
			_toksitu                = hor.Toksitu; 
			_douiFrom               = hor.DouiFrom;
			_douiTo                 = hor.DouiTo;
			_mshead                 = hor.MsHead;
			_msbody                 = hor.MsBody;
			_resultlist             = hor.ResultList;
			_regist                 = hor.Regist;
		}
		
		// メモリ解放
		public void Dispose()
		{
			// Nulls every reference field and resets every flag; after this, Hoken.Add or MsHead
			// member access through this object throws NullReferenceException.
			_syokaiNo               = null;
			_name                   = null;
			_kana                   = null;
			_sex                    = null;
			_birth                  = null;
			_zip                    = null;
			_address                = null;
			_valid                  = null;
			_hoken                  = null;
			_syujutu                = false;
			_sinryo                 = false;
			_yakuzai                = false;
			_tokken                 = false;
			_genteki                = false;
			_toksitu                = false; 
			_douiFrom               = null;
			_douiTo                 = null;
			_mshead			        = null; 
			_msbody			        = null; 
			_resultlist             = null;
			_regist                 = null;
		}
	}
	
	/// <summary>
	/// Wraps one public list of results; there is no lookup, sorting or duplicate check.
	/// </summary>
	public class HouOnResTable
	{
		/// <summary>
		/// A public field, so callers can replace or null it directly; the constructor only sets it
		/// when it is still null, which is always the case at construction time.
		/// </summary>
		public List<HouOnResult>	HouOnResList;

		// コンストラクタ
		public HouOnResTable()
		{
			// リスト初期化
			if (HouOnResList == null)  HouOnResList = new List<HouOnResult>();
		}
		
		// メンバ関数
		public void  AddResult(HouOnResult hor)
		{
            // Appends hor as is, including null or an entry already in the list; list order is
            // call order.
            HouOnResList.Add(hor);
        }
		
		public void  Clear()
		{
			// Drops the references only; the removed HouOnResult objects are not disposed.
			HouOnResList.Clear();
		}

	}


    /// <summary>
    /// User record whose name, address, zip and phone are each held in separate parts, with
    /// insurance and public-expense entries in two lists.
    /// </summary>
    public class QkanUser : IDisposable
    {
        // メンバ
        private string _Patient_Id;
        private string _Patient_Code;
        private string _Family_Name;
        private string _First_Name;
        private string _Family_Name_Kana;
        private string _First_Name_Kana;
        private string _Sex;
        private string _Birthday;
        private string _Last_Time;
        private string _Tel_First;
        private string _Tel_Second;
        private string _Tel_Third;
        private string _Zip_First;
        private string _Zip_Second;
        private string _Show_Flag;
        private string _Delete_Flag;
        private string _Address_First;
        private string _Address_Second;
        private string _Address_Third;
        private string _Update_Key;
        /// <summary>
        /// HokenList and KouhiList start empty in both the default and the HouOnResult
        /// constructors, and are shared rather than cloned by the copy constructor.
        /// </summary>
        private List<QkanHoken> _HokenList;
        private List<QkanKouhi> _KouhiList;

        // プロパティ
        public string Patient_Id
        {
            get { return _Patient_Id; }
            set { _Patient_Id = value; }
        }
        public string Patient_Code
        {
            get { return _Patient_Code; }
            set { _Patient_Code = value; }
        }
        public string Family_Name
        {
            get { return _Family_Name; }
            set { _Family_Name = value; }
        }
        public string First_Name
        {
            get { return _First_Name; }
            set { _First_Name = value; }
        }
        public string Family_Name_Kana
        {
            get { return _Family_Name_Kana; }
            set { _Family_Name_Kana = value; }
        }
        public string First_Name_Kana
        {
            get { return _First_Name_Kana; }
            set { _First_Name_Kana = value; }
        }
        public string Sex
        {
            get { return _Sex; }
            set { _Sex = value; }
        }
        public string Birthday
        {
            get { return _Birthday; }
            set { _Birthday = value; }
        }
        public string Last_Time
        {
            get { return _Last_Time; }
            set { _Last_Time = value; }
        }
        public string Tel_First
        {
            get { return _Tel_First; }
            set { _Tel_First = value; }
        }
        public string Tel_Second
        {
            get { return _Tel_Second; }
            set { _Tel_Second = value; }
        }
        public string Tel_Third
        {
            get { return _Tel_Third; }
            set { _Tel_Third = value; }
        }
        public string Zip_First
        {
            get { return _Zip_First; }
            set { _Zip_First = value; }
        }
        public string Zip_Second
        {
            get { return _Zip_Second; }
            set { _Zip_Second = value; }
        }
        public string Show_Flag
        {
            get { return _Show_Flag; }
            set { _Show_Flag = value; }
        }
        public string Delete_Flag
        {
            get { return _Delete_Flag; }
            set { _Delete_Flag = value; }
        }
        public string Address_First
        {
            get { return _Address_First; }
            set { _Address_First = value; }
        }
        public string Address_Second
        {
            get { return _Address_Second; }
            set { _Address_Second = value; }
        }
        public string Address_Third
        {
            get { return _Address_Third; }
            set { _Address_Third = value; }
        }
        public string Update_Key
        {
            get { return _Update_Key; }
            set { _Update_Key = value; }
        }
        public List<QkanHoken> HokenList
        {
            get { return _HokenList; }
            set { _HokenList = value; }
        }
        public List<QkanKouhi> KouhiList
        {
            get { return _KouhiList; }
            set { _KouhiList = value; }
        }

        // コンストラクタ
        public QkanUser()
        {
            // All twenty strings start as "" and both lists as empty lists, the same starting
            // state the class's Dispose later undoes.
            _Patient_Id = "";
            _Patient_Code = "";
            _Family_Name = "";
            _First_Name = "";
            _Family_Name_Kana = "";
            _First_Name_Kana = "";
            _Sex = "";
            _Birthday = "";
            _Last_Time = "";
            _Tel_First = "";
            _Tel_Second = "";
            _Tel_Third = "";
            _Zip_First = "";
            _Zip_Second = "";
            _Show_Flag = "";
            _Delete_Flag = "";
            _Address_First = "";
            _Address_Second = "";
            _Address_Third = "";
            _Update_Key = "";
            _HokenList = new List<QkanHoken>();
            _KouhiList = new List<QkanKouhi>();
            
        }
        /// <summary>
        /// Shallow copy like HouOnResult's: the two lists are the same objects as in qu, so adding
        /// an entry through one record adds it to both.
        /// </summary>
        public QkanUser(QkanUser qu)
        {
            _Patient_Id = qu.Patient_Id;
            _Patient_Code = qu.Patient_Code;
            _Family_Name = qu.Family_Name;
            _First_Name = qu.First_Name;
            _Family_Name_Kana = qu.Family_Name_Kana;
            _First_Name_Kana = qu.First_Name_Kana;
            _Sex = qu.Sex;
            _Birthday = qu.Birthday;
            _Last_Time = qu.Last_Time;
            _Tel_First = qu.Tel_First;
            _Tel_Second = qu.Tel_Second;
            _Tel_Third = qu.Tel_Third;
            _Zip_First = qu.Zip_First;
            _Zip_Second = qu.Zip_Second;
            _Show_Flag = qu.Show_Flag;
            _Delete_Flag = qu.Delete_Flag;
            _Address_First = qu.Address_First;
            _Address_Second = qu.Address_Second;
            _Address_Third = qu.Address_Third;
            _Update_Key = qu.Update_Key;
            _HokenList = qu.HokenList;
            _KouhiList = qu.KouhiList;
        }


        // 資格確認結果から利用者情報を作成
        public QkanUser(HouOnResult hor)
        {
            // Only the fields derived from hor are set here; Patient_Id, Patient_Code, Last_Time,
            // the three phone parts, both flags and Update_Key are not assigned and therefore stay
            // null rather than "". The name goes through QkanGetName, and list elements 0 and 1
            // become family and first name.
            List<string> tmpName = StrUty.QkanGetName(hor.Name);
            _Family_Name = StrUty.GetArrayValue(tmpName, 0);
            _First_Name = StrUty.GetArrayValue(tmpName, 1);
            // Kana is handled the same way as the name, by separate calls on the same helpers,
            // with element 0 as family and element 1 as first kana.
            List<string> tmpKana = StrUty.QkanGetName(hor.Kana);
            _Family_Name_Kana = StrUty.GetArrayValue(tmpKana, 0);
            _First_Name_Kana = StrUty.GetArrayValue(tmpKana, 1);
            // Sex is copied as is with no conversion, unlike birth date, zip and address.
            _Sex = hor.Sex;
            // The format string passed asks for a four-digit year, two-digit month and two-digit
            // day joined by hyphens, so the stored birthday follows that pattern rather than the
            // raw form in hor.Birth.
            _Birthday = StrUty.GetSeireki(hor.Birth,"yyyy-MM-dd");
            // The zip is split into two parts taken from elements 0 and 1.
            List<string> tmpZip = StrUty.QkanGetZip(hor.Zip);
            _Zip_First = StrUty.GetArrayValue(tmpZip, 0);
            _Zip_Second = StrUty.GetArrayValue(tmpZip, 1);
            // The address is split into three parts, from elements 0, 1 and 2 in order.
            List<string> tmpAddress = StrUty.QkanGetAddress(hor.Address);
            _Address_First = StrUty.GetArrayValue(tmpAddress, 0);
            _Address_Second = StrUty.GetArrayValue(tmpAddress, 1);
            _Address_Third = StrUty.GetArrayValue(tmpAddress, 2);
            // The insurance entries in hor.Hoken are not carried over; both lists start empty.
            _HokenList = new List<QkanHoken>();
            _KouhiList = new List<QkanKouhi>();

        }
        // 資格確認結果を利用者情報へ反映
        public void SetHouOnData(HouOnResult hor)
        {
            // Repeats the constructor's mapping on an existing record, so a change to one mapping
            // must be made in both places to keep them consistent.
            List<string> tmpName = StrUty.QkanGetName(hor.Name);
            _Family_Name = StrUty.GetArrayValue(tmpName, 0);
            _First_Name = StrUty.GetArrayValue(tmpName, 1);
            List<string> tmpKana = StrUty.QkanGetName(hor.Kana);
            _Family_Name_Kana = StrUty.GetArrayValue(tmpKana, 0);
            _First_Name_Kana = StrUty.GetArrayValue(tmpKana, 1);
            _Sex = hor.Sex;
            // Same conversion and format string as the constructor, so a record refreshed here and
            // one created from the same result get the same birthday text.
            _Birthday = StrUty.GetSeireki(hor.Birth, "yyyy-MM-dd");
            List<string> tmpZip = StrUty.QkanGetZip(hor.Zip);
            _Zip_First = StrUty.GetArrayValue(tmpZip, 0);
            _Zip_Second = StrUty.GetArrayValue(tmpZip, 1);
            // Patient_Id, Patient_Code, the phone parts, the flags, Update_Key and both lists are
            // not touched, so the record keeps its identity and insurance entries while the
            // personal details are overwritten.
            List<string> tmpAddress = StrUty.QkanGetAddress(hor.Address);
            _Address_First = StrUty.GetArrayValue(tmpAddress, 0);
            _Address_Second = StrUty.GetArrayValue(tmpAddress, 1);
            _Address_Third = StrUty.GetArrayValue(tmpAddress, 2);
        }
        

        // メモリ解放
        public void Dispose()
        {
            // Every string, including ones the HouOnResult constructor never set, becomes null;
            // callers must not use the record after this.
            _Patient_Id = null;
            _Patient_Code = null;
            _Family_Name = null;
            _First_Name = null;
            _Family_Name_Kana = null;
            _First_Name_Kana = null;
            _Sex = null;
            _Birthday = null;
            _Last_Time = null;
            _Tel_First = null;
            _Tel_Second = null;
            _Tel_Third = null;
            _Zip_First = null;
            _Zip_Second = null;
            _Show_Flag = null;
            _Delete_Flag = null;
            _Address_First = null;
            _Address_Second = null;
            _Address_Third = null;
            _Update_Key = null;

            // The lists are only dereferenced, not cleared, so a copy made with the copy
            // constructor still holds and sees their entries.
            _HokenList = null;
            _KouhiList = null;
        }
    }

}
