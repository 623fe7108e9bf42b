/*
 * Writes XML documents and copies files into folders under the application start path or the
 * configured backup, PDF and emergency-PDF folders, taking every on/off switch from
 * sd.appSettings. Save, both Backup overloads and Move share one pattern: build the target folder,
 * create it if missing, write or copy with overwrite, and pass any exception to ErrorLog.Write
 * instead of throwing. Each backup first calls DelOldBackup, so every backup also prunes the whole
 * backup tree by age. Move then removes the temp-folder copy of the file and hands off to
 * DelResFile. GetFileEncode guesses a file's encoding by trial decoding.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Windows.Forms;

namespace BulkConfirm
{
    static class FileUty
    {
        /// <summary>
        /// 指定されたファイルを保存する。
        /// 保存先はアプリケーションのパスからの相対指定とする
        /// </summary>
        public static void Save(SetDoc sd, string sSubFolder, string sUkeNo, string sFile, XDocument XDoc, Encoding enc, string sTraceLogMes )
        {
            // Any exception, such as a bad path or a denied folder, is logged and swallowed, so
            // the caller gets no signal that the file was not written.
            try
            {
                // The target is StartupPath\sSubFolder\sUkeNo\sFile, e.g. Save(sd, "req", "123",
                // "a.xml", ...) writes <startup>\req\123\a.xml.
                string sDir = System.IO.Path.Combine(Application.StartupPath, sSubFolder, sUkeNo);
                // CreateDirectory also creates missing parent folders, so sSubFolder need not
                // exist beforehand.
                if (!Directory.Exists(sDir))
                    Directory.CreateDirectory(sDir);
                string sPath = System.IO.Path.Combine(sDir, sFile);
                // The writer creates or overwrites the file at sPath and encodes the output with
                // enc.
                using (XmlTextWriter writer = new XmlTextWriter(sPath, enc))
                {
                    XDoc.Save(writer);
                    // The trace text is sTraceLogMes followed by the full path in brackets, e.g.
                    // "msg[C:\app\req\123\a.xml]".
                    if (sd.appSettings.ChkTrace)    TraceLog.Write(string.Format("{0}[{1}]", sTraceLogMes, sPath));
                }
            }
            catch (Exception e)
            {
                ErrorLog.Write("ファイル保存エラー", e);
            }
        }
        /// <summary>
        /// 指定されたファイルを退避する。
        /// 退避先はフォルダ指定（バックアップ先）
        /// </summary>
        public static void Backup(SetDoc sd, string sSubFolder, string sFileName, XDocument XDoc, Encoding enc, string sTraceLogMes)
        {
            // Same steps as Save, but rooted at BackupDir\sSubFolder with no sUkeNo level, and
            // nothing happens unless ChkBackup is on.
            try
            {
                // バックアップは選択されている場合のみ
                if (sd.appSettings.ChkBackup)
                {
                    // 保存先フォルダがない場合は作成する
                    string sBkDir = System.IO.Path.Combine(sd.appSettings.BackupDir, sSubFolder);
                    if (!Directory.Exists(sBkDir))
                        Directory.CreateDirectory(sBkDir);
                    // バックアップ先を検索して古いものは削除する
                    DelOldBackup((int)sd.appSettings.DelBackup * -1, sd.appSettings.BackupDir);
                    // ファイル保存
                    string sPath = System.IO.Path.Combine(sd.appSettings.BackupDir, sSubFolder, sFileName);
                    using (XmlTextWriter writer = new XmlTextWriter(sPath, enc))
                    {
                        XDoc.Save(writer);
                        if (sd.appSettings.ChkTrace) TraceLog.Write(string.Format("{0}[{1}]", sTraceLogMes, sPath));
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLog.Write("ファイルバックアップエラー", e);
            }

        }
        /// <summary>
        /// 指定されたファイルを退避する。
        /// 退避先はフォルダ指定（バックアップ先）
        /// </summary>
        public static void Backup(SetDoc sd, string sSubFolder, string sResFilePath, string sTraceLogMes)
        {
            // Copies an existing file instead of serializing XML; the trace line names the source
            // path, not the backup copy.
            try
            {
                // バックアップは選択されている場合のみ
                if (sd.appSettings.ChkBackup)
                {
                    // 保存先フォルダがない場合は作成する
                    string sBkDir = System.IO.Path.Combine(sd.appSettings.BackupDir, sSubFolder);
                    if (!Directory.Exists(sBkDir))
                        Directory.CreateDirectory(sBkDir);
                    // バックアップ先を検索して古いものは削除する
                    DelOldBackup((int)sd.appSettings.DelBackup * -1, sd.appSettings.BackupDir);
                    // ファイル保存
                    string sPath = System.IO.Path.Combine(sBkDir, Path.GetFileName(sResFilePath));
                    // Overwrite is true, so an earlier backup with the same file name is replaced.
                    File.Copy(sResFilePath, sPath, true);
                    if (sd.appSettings.ChkTrace) TraceLog.Write(string.Format("{0}[{1}]", sTraceLogMes, sResFilePath));
                }
            }
            catch (Exception e)
            {
                ErrorLog.Write("ファイルバックアップエラー", e);
            }

        }

        /// <summary>
        /// 退避した結果ファイルを指定のフォルダから削除する
        /// </summary>
        public static void Move(SetDoc sd,string sFilePath,string sSubFolder)
        {
            // The copy into the backup folder happens only when ChkBackup is on and the file
            // exists, but the temp-file removal and DelResFile below run in every case, deleting
            // matching files from appSettings.ResDir rather than from the folder of sFilePath.
            try
            {
                // バックアップ
                if (sd.appSettings.ChkBackup)
                {
                    if (File.Exists(sFilePath))
                    {
                        // 保存先フォルダがない場合は作成する
                        string sBkDir = System.IO.Path.Combine(sd.appSettings.BackupDir, sSubFolder);
                        if (!Directory.Exists(sBkDir))
                            Directory.CreateDirectory(sBkDir);
                        // バックアップ先を検索して古いものは削除する
                        DelOldBackup((int)sd.appSettings.DelBackup * -1, sd.appSettings.BackupDir);
                        // ファイル保存
                        string sPath = System.IO.Path.Combine(sd.appSettings.BackupDir, sSubFolder, Path.GetFileName(sFilePath));
                        File.Copy(sFilePath, sPath, true);
                    }
                }
                // 一時ファイル削除
                string sTempFile = Path.Combine(Path.GetTempPath(), Path.GetFileName(sFilePath));
                if (File.Exists(sTempFile))
                {
                    File.Delete(sTempFile);
                }
                // 結果を削除する
                DelResFile(sFilePath, sd.appSettings.ResDir);
            }
            catch (Exception e)
            {
                // The logged message carries the exception text and the file path, since several
                // steps above can fail for the same file.
                ErrorLog.Write(string.Format("ファイル退避エラー\r\n{0}\r\nファイル名[{1}]",e.Message,sFilePath), e);
            }
        }

        /// <summary>
        /// 指定のフォルダから復路結果ファイル、結果ファイルを削除する
        /// </summary>
        public static bool DelResFile(string sResFilePath, string sResFolder)
        {
            // Stays true only if listing the folder and every single deletion succeed.
            bool sts = true;
            try
            {
                // Only the answer's own files (any extension) and its request's are deleted; other
                // answers in sResFolder stay.
                string sFile = Path.GetFileNameWithoutExtension(sResFilePath).Replace("res_", "req_");

                // For sResFilePath "x\res_ABC.xml", the base names "req_ABC" and "res_ABC" match,
                // so res_ABC.xml, res_ABC.pdf and req_ABC.xml are all deleted; the == comparison
                // is case-sensitive, and Replace changes every "res_" in the name.
                foreach (string file in Directory.GetFiles(sResFolder).Where(f => Path.GetFileNameWithoutExtension(f) == sFile || Path.GetFileNameWithoutExtension(f) == Path.GetFileNameWithoutExtension(sResFilePath)))
                {
                    string sRetFilePath = Path.Combine(sResFolder, file);
                    // Each delete has its own try so one locked file does not stop the rest; the
                    // failure is only recorded in sts.
                    try
                    {
                        File.Delete(sRetFilePath);
                    }
                    catch (Exception e)
                    {
                        sts = false;
                        ErrorLog.Write( string.Format("{0} ファイル削除時にエラーがありました。詳細はログファイルを参照下さい", sRetFilePath), e);
                    }
                }
            }
            catch (Exception e)
            {
                sts = false;
                ErrorLog.Write("ファイル削除時にエラーがありました。詳細はログファイルを参照下さい", e);
            }
            return sts;
        }
        /// <summary>
        /// Deletes every file in sResFolder whose name contains "res_BKCON" and ends in .pdf,
        /// returning false if the listing or any deletion fails.
        /// </summary>
        public static bool DelPdfFile(string sResFolder)
        {
            bool sts = true;
            try
            {
                foreach (string file in Directory.GetFiles(sResFolder,"*res_BKCON*.pdf"))
                {
                    string sRetFilePath = Path.Combine(sResFolder, file);
                    try
                    {
                        File.Delete(sRetFilePath);
                    }
                    catch (Exception e)
                    {
                        sts = false;
                        ErrorLog.Write(string.Format("{0} PDFファイル削除時にエラーがありました。詳細はログファイルを参照下さい", sRetFilePath), e);
                    }
                }
            }
            catch (Exception e)
            {
                sts = false;
                ErrorLog.Write("PDFファイル削除時にエラーがありました。詳細はログファイルを参照下さい", e);
            }
            return sts;
        }
        /// <summary>
        /// 診療・健診PDFファイルを指定のフォルダに保存する
        /// </summary>
        public static void SavePdfFile(SetDoc sd, string sMotoPDF, string sPtID, string sPtName)
        {
            try
            {
                // When PDF saving is off, the method returns before even checking that the source
                // exists.
                if (!(sd.appSettings.ChkPDF)) return;

                if (!File.Exists(sMotoPDF))
                {
                    throw new Exception("指定されたPDFファイルが存在しません:" + sMotoPDF);
                }
                // The first three characters of this name decide the type on the next line; a name
                // shorter than three characters makes Substring throw, which is logged below.
                string sPDFName = Path.GetFileName(sMotoPDF);

                // PDFファイルの保存ルール：特定健診情報／薬剤・診療情報
                string sType = (sPDFName.Substring(0, 3) == "TKK") ? "特定健診情報" : "薬剤・診療情報";
                // Only the day is used, so with the name patterns of cases 1 to 3 a second save
                // for the same patient and type on the same day overwrites the first.
                string sDate = DateTime.Now.ToString("yyyyMMdd");

                // 保存先フォルダがない場合は作成する
                string sDir = sd.appSettings.PDFDir;
                if (!Directory.Exists(sDir))
                    Directory.CreateDirectory(sDir);

                // PDFのファイル名を決定
                switch (sd.appSettings.PDFName)
                {
                    case 1:     // 患者ID_患者名_種類_日時.PDF
                        // E.g. ID "123", name "NAME", a health-check PDF gives
                        // "123_NAME_特定健診情報_yyyyMMdd.PDF" with today's date.
                        sPDFName = string.Format("{0}_{1}_{2}_{3}.PDF"
                            , sPtID, sPtName, sType, sDate);
                        break;
                    case 2:     // 患者名_種類_患者ID_日時.PDF
                        sPDFName = string.Format("{0}_{1}_{2}_{3}.PDF"
                            , sPtName, sType, sPtID, sDate);
                        break;
                    case 3:     // 種類_患者ID_患者名_日時.PDF
                        sPDFName = string.Format("{0}_{1}_{2}_{3}.PDF"
                            , sType, sPtID, sPtName, sDate);
                        break;
                    // PadRight only pads: ID "77123" becomes "77123XXXXXXXXXXXXXXX" (5 + 15
                    // characters), while an ID of 20 or more characters is kept whole.
                    case 4:     // 取得結果ファイルに準拠[TKKsiquc01res_77XXXXXXXXXXXXXXXXXX.PDF]
                        if (sType == "特定健診情報")
                        {
                            sPDFName = string.Format("TKKsiquc01res_{0}.PDF"
                                , sPtID.PadRight(20, 'X'));
                        }
                        else
                        {
                            sPDFName = string.Format("YZKsiquc01res_{0}.PDF"
                                , sPtID.PadRight(20, 'X'));
                        }
                        break;
                }
                string sSaveName = Path.Combine(sDir, sPDFName);
                // Overwrite is true, so an existing PDF with the same name is replaced.
                File.Copy(sMotoPDF, sSaveName, true);
            }
            catch (Exception e)
            {
                ErrorLog.Write("PDFファイル保存エラー", e);
            }
        }
        /// <summary>
        /// 救急時用医療情報PDFを指定のフォルダに保存する
        /// </summary>
        public static string SaveEmgPdfFile(SetDoc sd, string sDateDir, string sMotoPDF)
        {
            // Returns the full path of the copy, or "" on any failure, so callers test for an
            // empty string.
            string sPDF = "";
            try
            {
                if (!File.Exists(sMotoPDF))
                {
                    throw new Exception("指定された救急時医療情報PDFファイルが存在しません:"+sMotoPDF);
                }

                // 保存先フォルダがない場合は作成する
                string sDir = Path.Combine(sd.appSettings.EmgPDFDir, sDateDir);
                // The copy goes into a per-call subfolder sDateDir under EmgPDFDir, created with
                // its parents if absent.
                if (!Directory.Exists(sDir))
                    Directory.CreateDirectory(sDir);

                sPDF = Path.Combine(sDir, Path.GetFileName(sMotoPDF));
                File.Copy(sMotoPDF, sPDF, true);
            }
            catch (Exception e)
            {
                ErrorLog.Write("救急時医療情報PDFファイル保存エラー", e);
                // Reset because the copy can fail after sPDF has already been assigned.
                sPDF = "";
            }
            return sPDF;
        }

        /// <summary>
        /// 指定された日付(deldate)より古いファイルを削除する
        /// </summary>
        private static void DelOldBackup(double deldate, string sBackupDir)
        {
            try
            {
                // DateTime.Today is local midnight, so with deldate -30 the cutoff is midnight 30
                // days ago and the comparison is inclusive.
                DateTime BeforeTime = DateTime.Today.AddDays(deldate);
                System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(sBackupDir);
                // AllDirectories makes every subfolder of the backup root share one retention
                // limit.
                foreach (System.IO.FileInfo fInfo in dirInfo.GetFiles("*", System.IO.SearchOption.AllDirectories))
                {
                    if (fInfo.LastWriteTime <= BeforeTime)
                    {
                        //備考： 各ファイル削除ミスると、それっきりで止まる。
                        fInfo.Delete();
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLog.Write("ファイル削除エラー", e);
            }
        }
        /// <summary>
        ///   ファイルのエンコーディングを取得する
        /// </summary>
        /// <remarks>
        ///   UTF-8、Shift_JIS、UTF-16LE、UTF-16BE、EUC-JP の中から判別する。
        /// </remarks>
        /// <param name="path">ファイルパス</param>
        /// <returns>エンコーディング</returns>
        public static Encoding GetFileEncode(string path)
        {
            // BOMが付いていない場合はコードが取得できないので、ここで判別する
            var replacement = new DecoderReplacementFallback("\uFFFD[FALLBACK]");

            // GetEncoding returns a read-only instance whose DecoderFallback cannot be set, hence
            // the Clone before replacing it.
            Func<int, Encoding> replaceEncoding = cp =>
            {
                Encoding cencoding = (Encoding)Encoding.GetEncoding(cp).Clone();
                cencoding.DecoderFallback = replacement;

                return cencoding;
            };

            // UTF-8, 932(SJIS), 1200(UTF-16LE), 1201(UTF-16BE), 51932(EUC-JP)のみ
            // http://www.iana.org/assignments/character-sets
            int[] codePages = { 65001, 932, 1200, 1201, 51932 };

            // Starting at int.MaxValue guarantees the first code page is taken, and the strict <
            // keeps the earlier code page on a tie, so UTF-8 wins ties; an empty file gives 0 for
            // all and returns UTF-8.
            int min = int.MaxValue;
            Encoding detect = null;

            // Unlike the other helpers there is no try/catch here, so a missing file or an
            // unavailable code page throws to the caller.
            byte[] bytes = File.ReadAllBytes(path);

            // Invalid bytes decode to the 11-character fallback text, costing extra UTF-8 bytes,
            // so wrong guesses score higher; e.g. the bytes "AB" cost 2 UTF-8 bytes as UTF-8 but 3
            // as UTF-16LE, where they become the single character U+4241.
            foreach (int cp in codePages)
            {
                Encoding encoding = replaceEncoding(cp);

                // サロゲートペアの場合、2文字とカウントされる
                string decoded = encoding.GetString(bytes);

                // UTF-8に変換したときのバイト数でチェック
                int len = Encoding.UTF8.GetByteCount(decoded);

                // 最小のバイト数のEncoding
                if (len < min)
                {
                    min = len;
                    detect = encoding;
                }
            }

            return detect;
        }
    }
}
