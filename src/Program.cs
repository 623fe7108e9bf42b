/*
 * Entry point of the application, plus process-wide state shared by the forms: the request table,
 * the selected index and the last message. The delete helpers remove entries from
 * brTable.BulkReqList and return what brTable.Save returns.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

[assembly: InternalsVisibleTo("BulkConfirm.Tests")]

namespace BulkConfirm
{
	static class Program
	{
		public static BulkReqTable brTable = new BulkReqTable();	// リクエスト一覧
		public static int brIndex = 0;								// 選択行（一覧の位置）
		public static string sErrMes = "";							// 直前の処理のメッセージ
		public static QkanUserTable qut = null;						// WebQKAN利用者一覧
		public static string OrcaUid = "";							// 日レセの排他制御UID
		/// <summary>
		/// A new GUID is made at each start, so each run of the client gets a different id.
		/// </summary>
		public static string KarteUid = Guid.NewGuid().ToString();	// このクライアントのUID

		/// <summary>
		/// Windows Forms needs the single-threaded apartment on the UI thread.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new FormMain());
		}

		// 選択中のリクエスト
		public static BulkReq GetCurrentBR()
		{
			// A negative or past-the-end brIndex returns null instead of throwing.
			if (brIndex >= 0 && brIndex < brTable.BulkReqList.Count)
				return brTable.BulkReqList[brIndex];
			return null;
		}

		// 選択中のリクエストを削除
		public static bool DeleteReq()
		{
			if (GetCurrentBR() == null)
				return false;
			// brIndex is not changed here, so after removal it points at the next entry or past
			// the end.
			brTable.BulkReqList.RemoveAt(brIndex);
			return brTable.Save();
		}

		// 日レセ・WebQKANに登録済みのリクエストをすべて削除
		public static bool DeleteRegisteredReqAll()
		{
			// Only an exact match on the Regist text is removed.
			brTable.BulkReqList.RemoveAll(x => x.Regist == "登録済");
			return brTable.Save();
		}

		// 結果取得済み・エラー返却のリクエストをすべて削除
		public static bool DeleteFetchedReqAll()
		{
			// Both checked requests and those whose Result holds text, such as an error, are
			// removed.
			brTable.BulkReqList.RemoveAll(x => x.Checked || StrUty.NotEmpty(x.Result));
			return brTable.Save();
		}
	}
}
