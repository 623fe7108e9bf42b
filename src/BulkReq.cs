/*
 * Holds one row of the bulk-acquisition request list as plain strings plus a Checked flag, and
 * keeps the whole list in bulkreq.xml through XmlStore. BulkReqTable reads the file as soon as it
 * is constructed. ReLoad and Save each replace or write the entire list in one step. Changes made
 * to BulkReqList stay in memory until Save is called.
 */
using System;
using System.Collections.Generic;

namespace BulkConfirm
{
	// 一括取得リクエスト一件
	public class BulkReq
	{
		// メンバ
		private  string _reqDate;	// リクエスト日時
		private  string _kbn;		// 区分
		private  string _scope;		// 取得診療年月日
		private  string _scope2;	// 取得同意済範囲
		private  string _result;	// 結果
		private  string _regist;	// 結果登録（"未"／"登録済"）
		private  string _ukeNo;		// 受付番号
		private  bool   _checked;	// 結果取得済み

		// プロパティ
		public string ReqDate { get { return _reqDate; } set { _reqDate = value; } }
		public string Kbn     { get { return _kbn;     } set { _kbn     = value; } }
		public string Scope   { get { return _scope;   } set { _scope   = value; } }
		public string Scope2  { get { return _scope2;  } set { _scope2  = value; } }
		public string Result  { get { return _result;  } set { _result  = value; } }
		public string Regist  { get { return _regist;  } set { _regist  = value; } }
		public string UkeNo   { get { return _ukeNo;   } set { _ukeNo   = value; } }
		public bool   Checked { get { return _checked; } set { _checked = value; } }

		// コンストラクタ
		public BulkReq() : this("", "", "", "", "", "", "")
		{
		}

		// 一覧の列の順
		public BulkReq(string sReqDate, string sKbn, string sScope, string sScope2, string sResult, string sRegist, string sUkeNo)
		{
			_reqDate = sReqDate;
			_kbn     = sKbn;
			_scope   = sScope;
			_scope2  = sScope2;
			_result  = sResult;
			_regist  = sRegist;
			_ukeNo   = sUkeNo;
			// Rows built from list columns always start as not yet fetched; the response
			// constructor overwrites this afterwards.
			_checked = false;
		}

		// 結果問合せの応答
		public BulkReq(string date, string etcInfo, string uketuke, string enqTime, string errMessage, string resUrl, string resTime, bool resStatus)
			: this(date, "", "", "", errMessage, "", uketuke)
		{
			// Only date, errMessage and uketuke are carried over, as ReqDate, Result and UkeNo;
			// Kbn, Scope, Scope2 and Regist stay empty.
			_checked = resStatus;
		}
	}

	/// <summary>
	/// リクエスト一覧。実行ファイルと同じフォルダのbulkreq.xmlに保存する
	/// </summary>
	public class BulkReqTable
	{
		/// <summary>
		/// ReLoad assigns a new list object, so any reference kept to the old list stops tracking
		/// the table.
		/// </summary>
		public List<BulkReq> BulkReqList = new List<BulkReq>();

		public BulkReqTable()
		{
			ReLoad();
		}

		public void ReLoad()
		{
			// Replaces the in-memory list with the file contents, dropping any unsaved edits.
			BulkReqList = XmlStore.Load<List<BulkReq>>("bulkreq.xml");
		}

		public bool Save()
		{
			// Writes the whole list and passes XmlStore's success flag back to the caller.
			return XmlStore.Save("bulkreq.xml", BulkReqList);
		}
	}
}
