/*
 * AppSettings is a plain field bag that XmlSerializer writes to and reads from setting.xml through
 * XmlStore. SetDoc holds one instance, loads it when constructed and writes all of it on Save.
 * ReLoad replaces the whole object, so references to the old appSettings kept elsewhere still hold
 * the old values. The field initializers are the values used when the file is missing or
 * unreadable, and for any element absent from the file.
 */
using System;
using System.Drawing;

namespace BulkConfirm
{
	// 設定値（setting.xml）
	public class AppSettings
	{
		// オンライン資格確認端末
		public string ReqDir = "";			// リクエストフォルダ
		public string ResDir = "";			// 結果フォルダ
		public string HospCode = "";		// 医療機関コード
		public decimal TimeOutCount = 30;	// 応答待ち時間（秒）
		public decimal IntervalMin = 5;		// 自動問合せ間隔（分）
		public bool UseAccount = false;		// リクエストフォルダにアカウントで接続する
		public string AccID = "";
		public string AccPass = "";
		public string FaceDir = "";			// 日レセ取込用フォルダ
		// 日レセ
		public string Host = "";
		public string Port = "";
		public string User = "";
		public string Pass = "";
		public bool UseWebORCA = false;
		public bool UseSSL = false;
		public bool UseTLS13 = false;
		public string SSLFile = "";
		public string SSLPass = "";
		// WebQKAN
		public string QkanHost = "";
		public string QkanPort = "";
		public string QkanUser = "";
		public string QkanPass = "";
		public string QkanSSLFile = "";
		public string QkanSSLPass = "";
		public int QkanGetDays = 100;		// 利用者一覧の取得日数
		public int QkanGetTimes = 10;		// 利用者一覧の取得回数
		public int Kana = 0;				// カナの変換
		// ログ・バックアップ
		public bool ChkTrace = false;
		public bool ChkBackup = false;
		public string BackupDir = "";
		public decimal DelBackup = 30;		// バックアップ保存日数
		// PDF
		public bool ChkPDF = false;
		public string PDFDir = "";
		public int PDFName = 1;
		public decimal PDFMonth = 1;
		// 救急時医療情報閲覧
		public bool UseEmg = false;
		public string EmgPDFDir = "";
		public int NinsyoMode = 0;
		// ウィンドウ
		public bool ChkTasktray = false;
		public Rectangle FrmMainRect = new Rectangle(100, 100, 980, 490);
		public Rectangle FrmYukoListRect = new Rectangle(120, 120, 860, 560);
		public Rectangle FrmEditPtListRect = new Rectangle(140, 140, 680, 522);
		public int[] MainListCol = new int[0];
		public int[] YukoListColNew = new int[0];
		public int[] PtEditListCol = new int[0];
		// バージョンアップの確認
		public string UpdateURL = "";		// 最新バージョン番号の取得先
	}

	/// <summary>
	/// 実行ファイルと同じフォルダのsetting.xmlを読み書きする
	/// </summary>
	public class SetDoc
	{
		public AppSettings appSettings;

		public SetDoc()
		{
			// Each SetDoc reads the file when it is created, so it sees what was last saved at
			// that moment.
			ReLoad();
		}

		public void ReLoad()
		{
			// Never null: XmlStore.Load returns a new AppSettings when the file is missing or
			// fails to load.
			appSettings = XmlStore.Load<AppSettings>("setting.xml");
		}

		public void Save()
		{
			XmlStore.Save("setting.xml", appSettings);
		}
	}
}
