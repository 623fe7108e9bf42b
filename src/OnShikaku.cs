using System;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace BulkConfirm
{
    /// <summary>
    /// Holds one SetDoc for settings and two poll limits fixed at construction. Every method runs
    /// synchronously and sleeps on the calling thread while it waits for a reply, for up to about
    /// TimeOutCount seconds per reply.
    /// </summary>
    class OnShikaku : IDisposable
    {
        /// <summary>
        /// Prefix of every session string that GetKeyData returns. It is also the name of the
        /// folder under the user temp path that ZIP replies are unpacked into, and the default of
        /// the sKey parameters. Changing it changes every request and reply file name this class
        /// writes and looks for.
        /// </summary>
        private const string APPKEY = "BKCON";

        /// <summary>
        /// Number of polls ResFileSearch makes when it is given a count of 0, which every call in
        /// this class does. At SLEEP_TIME milliseconds per poll, a TimeOutCount of 30 gives 150
        /// polls, about 30 seconds of waiting.
        /// </summary>
        private int SLEEP_COUNT;

        /// <summary>
        /// Twice SLEEP_COUNT. A TimeOutCount of 30 gives 300 polls, about 60 seconds at SLEEP_TIME
        /// per poll.
        /// </summary>
        private int SLEEP_COUNT2;

        /// <summary>
        /// Pause in milliseconds between directory listings in ResFileSearch. The poll counts are
        /// fixed multiples of TimeOutCount, so lowering this value both polls more often and
        /// shortens the total wait.
        /// </summary>
        private const int SLEEP_TIME = 200;

        /// <summary>
        /// Settings source for every method. The request, response and face folders, hospital code,
        /// trace flag and PDF month range are read from its appSettings each time they are used.
        /// Only the two poll counts are copied once, in the constructor.
        /// </summary>
        private SetDoc sd = new SetDoc();


        /// <summary>
        /// The (int) cast applies to TimeOutCount alone, before the multiplication, so a fractional
        /// setting is truncated first. The counts are fixed here, so later changes to the setting
        /// do not affect an existing instance.
        /// </summary>
        public OnShikaku()
        {
            this.SLEEP_COUNT = (int)this.sd.appSettings.TimeOutCount * 5;
            this.SLEEP_COUNT2 = (int)this.sd.appSettings.TimeOutCount * 10;
        }

        /// <summary>
        /// Nothing is held that needs releasing, so Dispose is empty and wrapping an instance in
        /// using releases nothing.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// 委託先資格情報の一括取得要求
        /// </summary>
        public string CreateFujoRequest(string sScope)
        {
            // The ReceptionNumber from the first-round reply, or empty when writing fails, the
            // reply times out or cannot be read, or it comes back as an .err file. Pass a
            // non-empty value to CreateFujoResultRequest to start the download round.
            string sUkeNo = "";
            try
            {
                // The trace scope spans building the request, writing it and the whole blocking
                // wait inside WatchFujoReqCheck.
                using (new WriteTrace("委託先資格情報の一括取得要求", MethodBase.GetCurrentMethod().Name))
                {
                    //要求ヘッダ
                    var (session, key) = this.GetKeyData();
                    // Request and reply share only the session part of the name: the reply is
                    // searched for as OQSmutic01res_ plus the same session. The session, not the
                    // GUID key, therefore ties the two files together. Two calls within the same
                    // second get the same session and so the same file names.
                    string sReqFile = "OQSmutic01req_" + session + ".xml";

                    //医療機関コード
                    string HospCode = this.sd.appSettings.HospCode;
                    // The GUID key appears only as ArbitraryFileIdentifier in the header. HospCode
                    // is read from settings on every call, so a settings change applies to the
                    // next request.
                    XElement MsHead = new XElement("MessageHeader", new XElement("MedicalInstitutionCode", HospCode), new XElement("ArbitraryFileIdentifier", key));

                    //DB
                    XElement MsBody = new XElement("MessageBody", new XElement("QualificationConfirmSearchInfo", new XElement("MedicalTreatmentMonth", sScope)));

                    //XMLファイル作成
                    string FileReq = Path.Combine(this.sd.appSettings.ReqDir, sReqFile);
                    // UTF8Encoding(false) writes no byte order mark, and its WebName "utf-8" is
                    // the encoding named in the XML declaration, so the declaration and the
                    // written bytes agree.
                    Encoding encoding = new UTF8Encoding(false);
                    // XmlMsg is the root, with exactly two children: header first, then body.
                    // Every document built in this class uses this shape.
                    XDocument xDocument = new XDocument(new XDeclaration("1.0", encoding.WebName, ""), new XElement("XmlMsg", MsHead, MsBody));

                    //バックアップ
                    FileUty.Backup(this.sd, "req", sReqFile, xDocument, encoding, "委託先資格情報の一括取得要求ファイル作成");

                    // The writer is disposed before the wait begins, so the request file is
                    // complete and closed on disk before polling for its reply starts. The backup
                    // call above is given the document object, not this file.
                    using (XmlTextWriter xmlTextWriter = new XmlTextWriter(FileReq, encoding))
                    {
                        xDocument.Save(xmlTextWriter);
                        if (this.sd.appSettings.ChkTrace)
                            TraceLog.Write("委託先資格情報の一括取得要求ファイル作成 " + FileReq, null, "", MethodBase.GetCurrentMethod().Name);
                    }
                    // Only the session is passed, and the watcher builds its own reply pattern
                    // from it. This call blocks until a reply appears or the poll limit runs out.
                    sUkeNo = this.WatchFujoReqCheck(session);
                }
            }
            catch (Exception ex)
            {
                // Any exception raised while building or writing ends with an empty number. It is
                // logged to ErrorLog and not rethrown.
                sUkeNo = "";
                ErrorLog.Write("委託先資格情報の一括取得要求 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
           }

            return sUkeNo;
        }


        /// <summary>
        /// 委託先資格情報の一括取得要求結果取得
        /// </summary>
        public string WatchFujoReqCheck(string sFileKey)
        {
            // Stays empty on timeout, on an .err reply and on any read failure. The caller cannot
            // tell these cases apart from the return value alone.
            string sUkeNo = "";

            // The .* pattern accepts any extension. ResFileSearch prefers a .pdf match, turns an
            // .err match into an empty result, and otherwise returns the last match listed. A
            // count of 0 means the default of SLEEP_COUNT polls.
            string ResFile = this.ResFileSearch(string.Format("OQSmutic01res_{0}.*", sFileKey), "委託先資格情報の一括取得要求", 0);
            // Leaving here skips the backup and deletion, so a reply that was not found is not
            // touched in the response folder.
            if (!StrUty.NotEmpty(ResFile))
                return sUkeNo;

            try
            {
                using (new WriteTrace("委託先資格情報の一括取得要求結果読込", MethodBase.GetCurrentMethod().Name))
                {
                    // The reply is parsed through the TempFile's path. ResFile itself stays in
                    // place until the backup and deletion after the trace scope.
                    using (TempFile tempFile = new TempFile(ResFile))
                        sUkeNo = StrUty.GetValue(XDocument.Load(tempFile.path).Descendants("ReceptionNumber"));
                }
                //バックアップ
                FileUty.Backup(this.sd, "res", ResFile, "委託先資格情報の一括取得結果読込");
                // Backup runs before deletion, so the reply is recorded before it leaves the
                // response folder. Both run inside the try, so a failure in either clears the
                // reception number even though it had already been read.
                FileUty.DelResFile(ResFile, this.sd.appSettings.ResDir);
            }
            catch (Exception ex)
            {
                // Resetting here keeps the contract that a non-empty number is returned only after
                // the reply was read, backed up and deleted.
                sUkeNo = "";
                ErrorLog.Write("委託先資格情報の一括取得要求結果読込 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return sUkeNo;
        }


        /// <summary>
        /// 委託先資格情報の一括取得ダウンロード要求
        /// </summary>
        public BulkReq CreateFujoResultRequest(string sUkeNo)
        {
            // Null is the only failure signal. Write errors, timeouts, non-ZIP replies and
            // exceptions all return null, so callers must test for it before reading the BulkReq.
            BulkReq br = null;
            try
            {
                using (new WriteTrace("委託先資格情報の一括取得ダウンロード要求", MethodBase.GetCurrentMethod().Name))
                {
                    //要求ヘッダ
                    var (session, key) = this.GetKeyData();
                    // The 02 prefix pairs with the 02 reply pattern in WatchFujoResultCheck. A
                    // fresh session is made here, so this round's file names are unrelated to the
                    // first round's, and only the ReceptionNumber in the body links the two
                    // rounds.
                    string sReqFile = "OQSmutic02req_" + session + ".xml";

                    //医療機関コード
                    string HospCode = this.sd.appSettings.HospCode;
                    // Same header as the first round: hospital code plus a new GUID key.
                    XElement MsHead = new XElement("MessageHeader", new XElement("MedicalInstitutionCode", HospCode), new XElement("ArbitraryFileIdentifier", key));

                    //対象受付番号
                    XElement MsBody = new XElement("MessageBody", new XElement("ReceptionNumber", sUkeNo));

                    //XMLファイル作成
                    string FileReq = Path.Combine(this.sd.appSettings.ReqDir, sReqFile);
                    Encoding encoding = new UTF8Encoding(false);
                    XDocument xDocument = new XDocument(new XDeclaration("1.0", encoding.WebName, ""), new XElement("XmlMsg", MsHead, MsBody));

                    //バックアップ
                    FileUty.Backup(this.sd, "req", sReqFile, xDocument, encoding, "委託先資格情報の一括取得ダウンロード要求ファイル作成");

                    using (XmlTextWriter xmlTextWriter = new XmlTextWriter(FileReq, encoding))
                    {
                        xDocument.Save(xmlTextWriter);
                        if (this.sd.appSettings.ChkTrace)
                            TraceLog.Write("委託先資格情報の一括取得ダウンロード要求ファイル作成 " + FileReq, null, "", MethodBase.GetCurrentMethod().Name);
                    }
                    // The ZIP reply is read, and its result files are saved, inside this call
                    // before it returns.
                    br = WatchFujoResultCheck(session);
                }
            }
            catch (Exception ex)
            {
                // An exception in the request-writing part also yields null. Any partially written
                // request file is not removed here.
                br = null;
                ErrorLog.Write("委託先資格情報の一括取得ダウンロード要求 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return br;
        }

        /// <summary>
        /// 委託先資格情報の一括取得要求ダウンロード結果取得
        /// </summary>
        public BulkReq WatchFujoResultCheck(string sFileKey)
        {
            // Stays null when the reply times out, is not a .zip, contains no .xml entries, or
            // fails to extract or parse.
            BulkReq br = null;

            // The reply pattern uses the session handed over by CreateFujoResultRequest, with the
            // 02 reply prefix.
            string ResFile = this.ResFileSearch(string.Format("OQSmutic02res_{0}.*", sFileKey), "委託先資格情報の一括取得結果", 0);
            if (!StrUty.NotEmpty(ResFile))
                return br;

            try
            {
                using (WriteTrace writeTrace = new WriteTrace("委託先資格情報の一括取得結果読込", MethodBase.GetCurrentMethod().Name))
                {
                    // Only a .zip reply is read. Any other extension leaves br null, but the
                    // backup and deletion below still run, so that reply is consumed without
                    // producing a result.
                    if (Path.GetExtension(ResFile).ToUpper() == ".ZIP")
                    {
                        Encoding encoding = new UTF8Encoding(false);

                        //一時フォルダにzip解凍
                        string TempFolder = Path.Combine(Path.GetTempPath(), APPKEY);
                        if (Directory.Exists(TempFolder)) Directory.Delete(TempFolder, true);   // 例外で残った前回の展開分
                        // Every ZIP reader in this class unpacks into this same fixed folder and
                        // deletes it before and after use. Two of them running at once under the
                        // same user would therefore remove each other's files. The encoding
                        // argument decides how entry names inside the archive are decoded.
                        ZipFile.ExtractToDirectory(ResFile, TempFolder, encoding);

                        //一時フォルダのXMLから取得結果読込
                        foreach (var file in Directory.GetFileSystemEntries(TempFolder, "*.xml", SearchOption.AllDirectories))
                        {
                            // Each .xml anywhere under the folder, subfolders included, is handled
                            // on its own. br is replaced for every file, so with several files
                            // only the last one enumerated decides the returned status and
                            // message.
                            XDocument doc = XDocument.Load(file);

                            // bDl records that the reply itself was accepted (SegmentOfResult
                            // "1"), even if the processing status then reports an error. It
                            // reaches the caller as resStatus.
                            bool bDl = false;
                            string ErrMes = "";

                            //取得結果読込
                            string resStats = StrUty.GetValue(doc.Descendants("SegmentOfResult"));
                            string date = StrUty.GetValue(doc.Descendants("ProcessExecutionTime"));
                            string UkeNo = StrUty.GetValue(doc.Descendants("ReceptionNumber"));
                            // This reader takes the count from NumberOfProcessingResult and copies
                            // it into the success message as text, without parsing it.
                            string count = StrUty.GetValue(doc.Descendants("NumberOfProcessingResult"));

                            // Any value other than exactly "1" is handled as a reply-level error:
                            // only ErrorMessage is read and nothing is saved.
                            if (resStats != "1")
                            {
                                //エラー
                                ErrMes = StrUty.GetValue(doc.Descendants("ErrorMessage"));
                            }
                            else
                            {
                                // Reached only for an accepted reply. The processing status below
                                // decides whether the document is saved.
                                bDl = true;

                                // A ProcessingResultStatus of "2" takes the processing message
                                // instead of saving. Any other value saves the document under
                                // result and UkeNo, using the entry's own file name.
                                if (StrUty.GetValue(doc.Descendants("ProcessingResultStatus")) == "2")
                                {
                                    //エラー
                                    ErrMes = StrUty.GetValue(doc.Descendants("ProcessingResultMessage"));
                                }
                                else
                                {
                                    //保存
                                    FileUty.Save(this.sd, "result", UkeNo, Path.GetFileName(file), doc, encoding, "委託先資格情報の一括取得結果保存");
                                }
                            }

                            // A non-empty ErrMes is logged and passed on as the message. An empty
                            // one is replaced by the count text. For example, if the reply is
                            // rejected but its ErrorMessage is empty, the count text is used and
                            // only resStatus false shows the failure.
                            if (StrUty.NotEmpty(ErrMes))
                            {
                                // The trace scope is closed before the error is logged; the
                                // enclosing using calls Dispose on the same object again when it
                                // ends.
                                writeTrace.Dispose();
                                ErrorLog.Write(ErrMes, null, "", MethodBase.GetCurrentMethod().Name);
                            }
                            else
                            {
                                ErrMes = string.Format("取得済み({0}件)", count);
                            }

                            //取得結果
                            br = new BulkReq(date: date, etcInfo: "", uketuke: "", enqTime: "", errMessage: ErrMes, resUrl: "", resTime: "", resStatus: bDl);
                        }

                        //一時フォルダ削除
                        Directory.Delete(TempFolder, true);
                    }
                }
                //バックアップ
                FileUty.Backup(this.sd, "res", ResFile, "委託先資格情報の一括取得結果読込");
                // Runs for every reply that gets this far, whether or not it was read. An
                // exception during extraction or parsing skips this step, leaving the reply in the
                // response folder and the unpacked files in the temp folder until the next ZIP
                // read clears them.
                FileUty.DelResFile(ResFile, this.sd.appSettings.ResDir);
            }
            catch (Exception ex)
            {
                // Any result built from earlier files is discarded, so a failure on any entry
                // returns null for the whole archive.
                br = null;
                ErrorLog.Write("委託先資格情報の一括取得結果読込 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return br;
        }


        /// <summary>
        /// 訪問診療 同意済資格情報一括取得要求
        /// </summary>
        public string CreateHomonRequest(string sFrom, string sTo)
        {
            // Same contract as CreateFujoRequest: a ReceptionNumber for CreateHomonResultRequest,
            // or empty on any failure.
            string sUkeNo = "";
            try
            {
                using (new WriteTrace("訪問診療 同意済資格情報一括取得要求", MethodBase.GetCurrentMethod().Name))
                {
                    //要求ヘッダ
                    var (session, key) = this.GetKeyData();
                    // The OQSmuhvq01 prefix pairs with the reply pattern in WatchHomonReqCheck,
                    // linked through the session.
                    string sReqFile = "OQSmuhvq01req_" + session + ".xml";

                    //医療機関コード
                    string HospCode = this.sd.appSettings.HospCode;
                    XElement MsHead = new XElement("MessageHeader", new XElement("MedicalInstitutionCode", HospCode), new XElement("ArbitraryFileIdentifier", key));

                    //DB
                    string HomonCode = "2";
                    // The body carries the consent date range exactly as given, with
                    // MedicalTreatmentFlag fixed at "2". sFrom and sTo are not checked or
                    // reformatted here.
                    XElement MsBody = new XElement("MessageBody", new XElement("QualificationConfirmSearchInfo",
                        new XElement("ConsentDateFrom", sFrom),
                        new XElement("ConsentDateTo", sTo),
                        new XElement("MedicalTreatmentFlag", HomonCode)
                        ));

                    //XMLファイル作成
                    string FileReq = Path.Combine(this.sd.appSettings.ReqDir, sReqFile);
                    Encoding encoding = new UTF8Encoding(false);
                    XDocument xDocument = new XDocument(new XDeclaration("1.0", encoding.WebName, ""), new XElement("XmlMsg", MsHead, MsBody));

                    //バックアップ
                    FileUty.Backup(this.sd, "req", sReqFile, xDocument, encoding, "訪問診療 同意済資格情報一括取得要求ファイル作成");

                    using (XmlTextWriter xmlTextWriter = new XmlTextWriter(FileReq, encoding))
                    {
                        xDocument.Save(xmlTextWriter);
                        if (this.sd.appSettings.ChkTrace)
                            TraceLog.Write("訪問診療 同意済資格情報一括取得要求ファイル作成 " + FileReq, null, "", MethodBase.GetCurrentMethod().Name);
                    }
                    
                    // The request file is closed before this call, so the wait starts only after
                    // it is fully written.
                    sUkeNo = this.WatchHomonReqCheck(session);
                }
            }
            catch (Exception ex)
            {
                sUkeNo = "";
                ErrorLog.Write("訪問診療 同意済資格情報一括取得要求 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return sUkeNo;
        }

        /// <summary>
        /// 訪問診療 同意済資格情報一括取得要求結果取得
        /// </summary>
        public string WatchHomonReqCheck(string sFileKey)
        {
            string sUkeNo = "";

            // The reply is found by session under the OQSmuhvq01res prefix. Timeout or an .err
            // reply returns empty without touching the response folder.
            string ResFile = this.ResFileSearch(string.Format("OQSmuhvq01res_{0}.*", sFileKey), "訪問診療 同意済資格情報一括取得要求", 0);
            if (!StrUty.NotEmpty(ResFile))
                return sUkeNo;

            try
            {
                using (new WriteTrace("訪問診療 同意済資格情報一括取得要求結果読込", MethodBase.GetCurrentMethod().Name))
                {
                    using (TempFile tempFile = new TempFile(ResFile))
                        sUkeNo = StrUty.GetValue(XDocument.Load(tempFile.path).Descendants("ReceptionNumber"));
                }
                //バックアップ
                FileUty.Backup(this.sd, "res", ResFile, "訪問診療 同意済資格情報一括取得要求ファイル作成");
                // Deletion follows the backup. A failure in either resets the number to empty in
                // the catch below.
                FileUty.DelResFile(ResFile, this.sd.appSettings.ResDir);
            }
            catch (Exception ex)
            {
                sUkeNo = "";
                ErrorLog.Write("訪問診療 同意済資格情報一括取得要求結果読込 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return sUkeNo;
        }



        /// <summary>
        /// 訪問診療 同意済資格情報の一括取得ダウンロード要求
        /// </summary>
        public BulkReq CreateHomonResultRequest(string sUkeNo)
        {
            BulkReq br = null;
            try
            {
                using (new WriteTrace("訪問診療 同意済資格情報一括取得ダウンロード要求", MethodBase.GetCurrentMethod().Name))
                {
                    //要求ヘッダ
                    var (session, key) = this.GetKeyData();
                    // The second-round request for this flow. The reply is expected under the
                    // OQSmuhvq02res prefix with this new session.
                    string sReqFile = "OQSmuhvq02req_" + session + ".xml";

                    //医療機関コード
                    string HospCode = this.sd.appSettings.HospCode;
                    XElement MsHead = new XElement("MessageHeader", new XElement("MedicalInstitutionCode", HospCode), new XElement("ArbitraryFileIdentifier", key));

                    //対象受付番号
                    XElement MsBody = new XElement("MessageBody", new XElement("ReceptionNumber", sUkeNo));

                    //XMLファイル作成
                    string FileReq = Path.Combine(this.sd.appSettings.ReqDir, sReqFile);
                    Encoding encoding = new UTF8Encoding(false);
                    XDocument xDocument = new XDocument(new XDeclaration("1.0", encoding.WebName, ""), new XElement("XmlMsg", MsHead, MsBody));


                    //バックアップ
                    FileUty.Backup(this.sd, "req", sReqFile, xDocument, encoding, "訪問診療 同意済資格情報一括取得ダウンロード要求ファイル作成");

                    using (XmlTextWriter xmlTextWriter = new XmlTextWriter(FileReq, encoding))
                    {
                        xDocument.Save(xmlTextWriter);
                        if (this.sd.appSettings.ChkTrace)
                            TraceLog.Write("訪問診療 同意済資格情報一括取得ダウンロード要求ファイル作成 " + FileReq, null, "", MethodBase.GetCurrentMethod().Name);
                    }
                    // Blocks in WatchHomonResultCheck until the ZIP reply is read or the wait
                    // ends.
                    br = this.WatchHomonResultCheck(session);
                }
            }
            catch (Exception ex)
            {
                br = null;
                ErrorLog.Write("訪問診療 同意済資格情報の一括取得ダウンロード要求 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return br;
        }

        /// <summary>
        /// 訪問診療 同意済資格情報の一括取得要求ダウンロード結果取得
        /// </summary>
        public BulkReq WatchHomonResultCheck(string sFileKey)
        {
            BulkReq br = null;

            // Same reading pattern as WatchFujoResultCheck, applied to this flow's 02 reply.
            string ResFile = this.ResFileSearch(string.Format("OQSmuhvq02res_{0}.*", sFileKey), "訪問診療 同意済資格情報一括取得結果", 0);
            if (!StrUty.NotEmpty(ResFile))
                return br;

            try
            {
                using (WriteTrace writeTrace = new WriteTrace("訪問診療 同意済資格情報一括取得結果読込", MethodBase.GetCurrentMethod().Name))
                {
                    // A non-ZIP reply returns null but is still backed up and deleted below.
                    if (Path.GetExtension(ResFile).ToUpper() == ".ZIP")
                    {
                        Encoding encoding = new UTF8Encoding(false);

                        //一時フォルダにzip解凍
                        string TempFolder = Path.Combine(Path.GetTempPath(), APPKEY);
                        if (Directory.Exists(TempFolder)) Directory.Delete(TempFolder, true);   // 例外で残った前回の展開分
                        ZipFile.ExtractToDirectory(ResFile, TempFolder, encoding);

                        //一時フォルダのXMLから取得結果読込
                        foreach (var file in Directory.GetFileSystemEntries(TempFolder, "*.xml", SearchOption.AllDirectories))
                        {
                            // br is rebuilt for every .xml, so the last file enumerated decides
                            // the result.
                            XDocument doc = XDocument.Load(file);

                            bool bDl = false;
                            string ErrMes = "";

                            //取得結果読込
                            string resStats = StrUty.GetValue(doc.Descendants("SegmentOfResult"));
                            string date = StrUty.GetValue(doc.Descendants("ProcessExecutionTime"));
                            string UkeNo = StrUty.GetValue(doc.Descendants("ReceptionNumber"));
                            // This reader takes the count from NumberOfNormalProcessing, where
                            // WatchFujoResultCheck uses NumberOfProcessingResult.
                            string count = StrUty.GetValue(doc.Descendants("NumberOfNormalProcessing"));

                            if (resStats != "1")
                            {
                                //エラー
                                ErrMes = StrUty.GetValue(doc.Descendants("ErrorMessage"));
                            }
                            else
                            {
                                bDl = true;

                                // A status of "2" reports the processing message. Other statuses
                                // save the document under result and the reply's ReceptionNumber.
                                if (StrUty.GetValue(doc.Descendants("ProcessingResultStatus")) == "2")
                                {
                                    //エラー
                                    ErrMes = StrUty.GetValue(doc.Descendants("ProcessingResultMessage"));
                                }
                                else
                                {
                                    //保存
                                    FileUty.Save(this.sd, "result", UkeNo, Path.GetFileName(file), doc, encoding, "訪問診療 同意済資格情報一括取得結果保存");
                                }
                            }

                            // An error is logged per file. Without one, the count text becomes the
                            // message, even when the reply was rejected with an empty
                            // ErrorMessage.
                            if (StrUty.NotEmpty(ErrMes))
                            {
                                writeTrace.Dispose();
                                ErrorLog.Write(ErrMes, null, "", MethodBase.GetCurrentMethod().Name);
                            }
                            else
                            {
                                ErrMes = string.Format("取得済み({0}件)", count);
                            }

                            //取得結果
                            br = new BulkReq(date: date, etcInfo: "", uketuke: "", enqTime: "", errMessage: ErrMes, resUrl: "", resTime: "", resStatus: bDl);
                        }

                        //一時フォルダ削除
                        Directory.Delete(TempFolder, true);
                    }
                }
                //バックアップ
                FileUty.Backup(this.sd, "res", ResFile, "訪問診療 同意済資格情報一括取得結果読込");
                // Reached even when nothing was read, so every reply this method finds is removed
                // from the response folder unless an exception intervenes.
                FileUty.DelResFile(ResFile, this.sd.appSettings.ResDir);
            }
            catch (Exception ex)
            {
                br = null;
                ErrorLog.Write("訪問診療 同意済資格情報一括取得結果読込 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return br;
        }

        /// <summary>
        /// オンライン診療 同意済資格情報一括取得要求
        /// </summary>
        public string CreateOnsinRequest(string sDFrom, string sDTo, string sSFrom, string sSTo)
        {
            string sUkeNo = "";
            try
            {
                using (new WriteTrace("オンライン診療 同意済資格情報一括取得要求", MethodBase.GetCurrentMethod().Name))
                {
                    //要求ヘッダ
                    var (session, key) = this.GetKeyData();
                    // The OQSmuonq01 prefix pairs with WatchOnsinReqCheck through the session.
                    string sReqFile = "OQSmuonq01req_" + session + ".xml";

                    //医療機関コード
                    string HospCode = this.sd.appSettings.HospCode;
                    XElement MsHead = new XElement("MessageHeader", new XElement("MedicalInstitutionCode", HospCode), new XElement("ArbitraryFileIdentifier", key));

                    //DB
                    string OnsinCode = "3";
                    // Two ranges, consent and examination, each passed through unchanged, plus
                    // MedicalTreatmentFlag "3".
                    XElement MsBody = new XElement("MessageBody", new XElement("QualificationConfirmSearchInfo",
                        new XElement("ConsentDateFrom", sDFrom),
                        new XElement("ConsentDateTo", sDTo),
                        new XElement("ExaminationDateFrom", sSFrom),
                        new XElement("ExaminationDateTo", sSTo),
                        new XElement("MedicalTreatmentFlag", OnsinCode)
                        ));

                    //XMLファイル作成
                    string FileReq = Path.Combine(this.sd.appSettings.ReqDir, sReqFile);
                    Encoding encoding = new UTF8Encoding(false);
                    XDocument xDocument = new XDocument(new XDeclaration("1.0", encoding.WebName, ""), new XElement("XmlMsg", MsHead, MsBody));

                    //バックアップ
                    FileUty.Backup(this.sd, "req", sReqFile, xDocument, encoding, "オンライン診療 同意済資格情報一括取得要求ファイル作成");

                    using (XmlTextWriter xmlTextWriter = new XmlTextWriter(FileReq, encoding))
                    {
                        xDocument.Save(xmlTextWriter);
                        if (this.sd.appSettings.ChkTrace)
                            TraceLog.Write("オンライン診療 同意済資格情報一括取得要求ファイル作成 " + FileReq, null, "", MethodBase.GetCurrentMethod().Name);
                    }

                    // Returns the reply's ReceptionNumber, or empty on timeout, an .err reply or a
                    // read failure.
                    sUkeNo = this.WatchOnsinReqCheck(session);
                }
            }
            catch (Exception ex)
            {
                sUkeNo = "";
                ErrorLog.Write("オンライン診療 同意済資格情報一括取得要求 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return sUkeNo;
        }

        /// <summary>
        /// オンライン診療 同意済資格情報一括取得要求結果取得
        /// </summary>
        public string WatchOnsinReqCheck(string sFileKey)
        {
            string sUkeNo = "";

            // The reply is found under the OQSmuonq01res prefix with the session from
            // CreateOnsinRequest.
            string ResFile = this.ResFileSearch(string.Format("OQSmuonq01res_{0}.*", sFileKey), "オンライン診療 同意済資格情報一括取得要求", 0);
            if (!StrUty.NotEmpty(ResFile))
                return sUkeNo;

            try
            {
                using (new WriteTrace("オンライン診療 同意済資格情報一括取得要求結果読込", MethodBase.GetCurrentMethod().Name))
                {
                    using (TempFile tempFile = new TempFile(ResFile))
                        sUkeNo = StrUty.GetValue(XDocument.Load(tempFile.path).Descendants("ReceptionNumber"));
                }
                //バックアップ
                FileUty.Backup(this.sd, "res", ResFile, "オンライン診療 同意済資格情報一括取得要求ファイル作成");
                // Removed only after a successful backup. An exception in either step clears the
                // result.
                FileUty.DelResFile(ResFile, this.sd.appSettings.ResDir);
            }
            catch (Exception ex)
            {
                sUkeNo = "";
                ErrorLog.Write("オンライン診療 同意済資格情報一括取得要求結果読込 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return sUkeNo;
        }



        /// <summary>
        /// オンライン診療 同意済資格情報の一括取得ダウンロード要求
        /// </summary>
        public BulkReq CreateOnsinResultRequest(string sUkeNo)
        {
            BulkReq br = null;
            try
            {
                using (new WriteTrace("オンライン診療 同意済資格情報一括取得ダウンロード要求", MethodBase.GetCurrentMethod().Name))
                {
                    //要求ヘッダ
                    var (session, key) = this.GetKeyData();
                    string sReqFile = "OQSmuhvq02req_" + session + ".xml";

                    //医療機関コード
                    string HospCode = this.sd.appSettings.HospCode;
                    XElement MsHead = new XElement("MessageHeader", new XElement("MedicalInstitutionCode", HospCode), new XElement("ArbitraryFileIdentifier", key));

                    //対象受付番号
                    XElement MsBody = new XElement("MessageBody", new XElement("ReceptionNumber", sUkeNo));

                    //XMLファイル作成
                    string FileReq = Path.Combine(this.sd.appSettings.ReqDir, sReqFile);
                    Encoding encoding = new UTF8Encoding(false);
                    XDocument xDocument = new XDocument(new XDeclaration("1.0", encoding.WebName, ""), new XElement("XmlMsg", MsHead, MsBody));


                    //バックアップ
                    FileUty.Backup(this.sd, "req", sReqFile, xDocument, encoding, "オンライン診療 同意済資格情報一括取得ダウンロード要求ファイル作成");

                    using (XmlTextWriter xmlTextWriter = new XmlTextWriter(FileReq, encoding))
                    {
                        xDocument.Save(xmlTextWriter);
                        if (this.sd.appSettings.ChkTrace)
                            TraceLog.Write("オンライン診療 同意済資格情報一括取得ダウンロード要求ファイル作成 " + FileReq, null, "", MethodBase.GetCurrentMethod().Name);
                    }
                    // Waits for and reads the ZIP reply before returning. Null reports any
                    // failure.
                    br = this.WatchOnsinResultCheck(session);
                }
            }
            catch (Exception ex)
            {
                br = null;
                ErrorLog.Write("オンライン診療 同意済資格情報の一括取得ダウンロード要求 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return br;
        }

        /// <summary>
        /// オンライン診療 同意済資格情報の一括取得要求ダウンロード結果取得
        /// </summary>
        public BulkReq WatchOnsinResultCheck(string sFileKey)
        {
            BulkReq br = null;

            string ResFile = this.ResFileSearch(string.Format("OQSmuhvq02res_{0}.*", sFileKey), "オンライン診療 同意済資格情報一括取得結果", 0);
            if (!StrUty.NotEmpty(ResFile))
                return br;

            try
            {
                using (WriteTrace writeTrace = new WriteTrace("オンライン診療 同意済資格情報一括取得結果読込", MethodBase.GetCurrentMethod().Name))
                {
                    // Only .zip replies produce a BulkReq. Other extensions give null after backup
                    // and deletion.
                    if (Path.GetExtension(ResFile).ToUpper() == ".ZIP")
                    {
                        Encoding encoding = new UTF8Encoding(false);

                        //一時フォルダにzip解凍
                        string TempFolder = Path.Combine(Path.GetTempPath(), APPKEY);
                        if (Directory.Exists(TempFolder)) Directory.Delete(TempFolder, true);   // 例外で残った前回の展開分
                        ZipFile.ExtractToDirectory(ResFile, TempFolder, encoding);

                        //一時フォルダのXMLから取得結果読込
                        foreach (var file in Directory.GetFileSystemEntries(TempFolder, "*.xml", SearchOption.AllDirectories))
                        {
                            // Each .xml in the archive overwrites br, so only the last file's
                            // status reaches the caller.
                            XDocument doc = XDocument.Load(file);

                            bool bDl = false;
                            string ErrMes = "";

                            //取得結果読込
                            string resStats = StrUty.GetValue(doc.Descendants("SegmentOfResult"));
                            string date = StrUty.GetValue(doc.Descendants("ProcessExecutionTime"));
                            string UkeNo = StrUty.GetValue(doc.Descendants("ReceptionNumber"));
                            // Uses NumberOfNormalProcessing for the count, like
                            // WatchHomonResultCheck.
                            string count = StrUty.GetValue(doc.Descendants("NumberOfNormalProcessing"));

                            if (resStats != "1")
                            {
                                //エラー
                                ErrMes = StrUty.GetValue(doc.Descendants("ErrorMessage"));
                            }
                            else
                            {
                                bDl = true;

                                // A ProcessingResultStatus of "2" reports the processing message
                                // instead of saving the document.
                                if (StrUty.GetValue(doc.Descendants("ProcessingResultStatus")) == "2")
                                {
                                    //エラー
                                    ErrMes = StrUty.GetValue(doc.Descendants("ProcessingResultMessage"));
                                }
                                else
                                {
                                    //保存
                                    FileUty.Save(this.sd, "result", UkeNo, Path.GetFileName(file), doc, encoding, "オンライン診療 同意済資格情報一括取得結果保存");
                                }
                            }

                            // Logged errors keep their text. Otherwise the count text is used as
                            // the message.
                            if (StrUty.NotEmpty(ErrMes))
                            {
                                writeTrace.Dispose();
                                ErrorLog.Write(ErrMes, null, "", MethodBase.GetCurrentMethod().Name);
                            }
                            else
                            {
                                ErrMes = string.Format("取得済み({0}件)", count);
                            }

                            //取得結果
                            br = new BulkReq(date: date, etcInfo: "", uketuke: "", enqTime: "", errMessage: ErrMes, resUrl: "", resTime: "", resStatus: bDl);
                        }

                        //一時フォルダ削除
                        Directory.Delete(TempFolder, true);
                    }
                }
                //バックアップ
                FileUty.Backup(this.sd, "res", ResFile, "オンライン診療 同意済資格情報一括取得結果読込");
                // Runs after the trace scope whether or not a BulkReq was built.
                FileUty.DelResFile(ResFile, this.sd.appSettings.ResDir);
            }
            catch (Exception ex)
            {
                br = null;
                ErrorLog.Write("オンライン診療 同意済資格情報一括取得結果読込 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return br;
        }

        /// <summary>
        /// 患者資格有効性一括取得要求
        /// </summary>
        public string CreateYukoCheckRequest(List<PTList> ppt)
        {
            // Reset for each patient. It records whether any search entry went into the body for
            // that patient, and patients left false are listed in sWarn.
            bool bAdded;
            string sUkeNo = "";
            string sWarn = "";
            // Program.sErrMes is a shared static slot. It is cleared at entry so a message from an
            // earlier call does not linger, then set when the body stays empty or some patients
            // were left out.
            Program.sErrMes = "";

            //リスト内の患者番号で日レセ問い合わせ
            try
            {
                using (new WriteTrace(betten: "患者資格有効性一括取得要求", method: MethodBase.GetCurrentMethod().Name))
                {
                    //要求ヘッダ
                    var (session, key) = this.GetKeyData();
                    string sReqFile = "OQSmuquc01req_" + session + ".xml";
                    //医療機関コード
                    string HospCode = this.sd.appSettings.HospCode;
                    // Today's local date as yyyyMMdd, evaluated once for the whole batch.
                    string date = DateTime.Now.ToString("yyyyMMdd");

                    //MessageHeader
                    XElement MsHead = new XElement("MessageHeader", new XElement("QualificationConfirmationDate", date), new XElement("MedicalInstitutionCode", HospCode), new XElement("ArbitraryFileIdentifier", key));
                    //MessageBody
                    XElement MsBody = new XElement("MessageBody");

                    // One OrcaConnect serves the whole list and is disposed when the loop ends,
                    // before the request file is written.
                    using (OrcaConnect orca = new OrcaConnect())
                    {
                        foreach (PTList pt in ppt)
                        {
                            List<Shikaku> ski;
                            Shikaku sk = new Shikaku();

                            // One lookup per list entry. Only the first record returned is
                            // examined below.
                            ski = orca.GetPatient(pt.ID, true);

                            bAdded = false;

                            //保険問い合わせ
                            if (ski.Count > 0)
                            {
                                //一件ごとにみる
                                foreach (Shikaku s in ski)
                                {
                                    // Although this is a loop, every path leaves after the first
                                    // record: a mismatch breaks, and the unconditional break at
                                    // the end follows a match. Later records are never examined.
                                    sk = s;

                                    // If the first record's sex or birth date differs from the
                                    // list entry, the patient is dropped entirely; the next record
                                    // is not tried.
                                    if (!ComparePatient(pt, sk))
                                    {
                                        break;
                                    }
                                    // An entry is made when any one of insurer number, symbol or
                                    // number is present. H_bango is padded even when only Kigo or
                                    // Bango is set, so it must not be null here.
                                    if (StrUty.NotEmpty(sk.H_bango) || StrUty.NotEmpty(sk.Kigo) || StrUty.NotEmpty(sk.Bango))
                                    {
                                        // PadLeft(8) right-aligns with spaces to eight characters.
                                        // For example, "123456" becomes two spaces followed by
                                        // "123456", and longer values are left unchanged.
                                        XElement xItem = new XElement("QualificationConfirmSearchInfo",
                                                new XElement("InsurerNumber", sk.H_bango.PadLeft(8)),
                                                new XElement("InsuredCardSymbol", sk.Kigo),
                                                new XElement("InsuredIdentificationNumber", sk.Bango),
                                                new XElement("InsuredBranchNumber", sk.EdaBan),
                                                new XElement("Birthdate", StrUty.GetSeireki(sk.Birth, "yyyyMMdd")),
                                                new XElement("ArbitraryIdentifier", sk.PtID)
                                                );
                                        // The insurance entry is added before the public entries
                                        // are looked at, so it comes first in the body for this
                                        // patient.
                                        MsBody.Add(xItem);
                                        bAdded = true;
                                    }

                                    //公費情報
                                    sk.KouhiList = sk.KouhiList.OrderByDescending(x => x.StartDate).ToList();

                                    // The list was sorted newest StartDate first, so the first
                                    // Class "012" entry is the most recent. At most one such entry
                                    // is added, on top of any insurance entry, so one patient can
                                    // contribute two search entries.
                                    foreach (Kouhi k in sk.KouhiList)
                                    {
                                        if (k.Class == "012")
                                        {
                                            XElement xKoItem = new XElement("QualificationConfirmSearchInfo",
                                                new XElement("InsurerNumber", k.FutanNo.PadLeft(8)),
                                                new XElement("InsuredIdentificationNumber", k.JyukyushaNo),
                                                new XElement("Birthdate", StrUty.GetSeireki(sk.Birth, "yyyyMMdd")),
                                                new XElement("ArbitraryIdentifier", sk.PtID)
                                                );
                                            MsBody.Add(xKoItem);
                                            bAdded = true;
                                            //該当生保を使っていたら最新の一件を持つ
                                            break;
                                        }
                                    }

                                    // Ends the record loop after the first matched record, whether
                                    // or not anything was added.
                                    break;
                                }
                            }

                            // Patients whose first record failed the comparison, or who had no
                            // insurance fields and no qualifying public entry, are collected here.
                            // The request still goes out for the rest of the list.
                            if (!bAdded)
                            {
                                // Each dropped patient adds a line starting with CRLF, holding
                                // PtID and Name from the list entry.
                                sWarn += string.Format("\r\n[番号:{0} 名前:{1}]", pt.PtID, pt.Name);
                            }
                        }
                    }

                    // An XElement with no content serializes to exactly this self-closing text, so
                    // the test means no patient produced an entry. The method then returns before
                    // any file is written.
                    if (MsBody.ToString() == "<MessageBody />")
                    {
                        Program.sErrMes = "リスト内の患者の保険情報・生保情報が取得できません。日レセ接続設定およびリスト内患者の保険情報・生保情報をご確認ください。";
                        // Returning inside the using blocks still disposes the trace scope. The
                        // caller gets an empty number and can tell this case from a timeout only
                        // by the non-empty Program.sErrMes.
                        return "";
                    }

                    //Messageタグ
                    Encoding enc = new UTF8Encoding(false);
                    XDocument dc = new XDocument(new XDeclaration("1.0", enc.WebName, ""), new XElement("XmlMsg", MsHead, MsBody));

                    //最後に要求ファイルのバックアップを残す
                    FileUty.Backup(this.sd, "req", sReqFile, dc, enc, "患者資格有効性一括取得要求ファイル作成");

                    //要求ファイル作成
                    string FileReq = Path.Combine(this.sd.appSettings.ReqDir, sReqFile);
                    // Written after the backup and after the Orca connection is closed. The reply
                    // is read by WatchYukoReqCheck under the OQSmuquc01res prefix.
                    using (XmlTextWriter xmlTextWriter = new XmlTextWriter(FileReq, enc))
                    {
                        dc.Save(xmlTextWriter);
                        if (this.sd.appSettings.ChkTrace)
                            TraceLog.Write(betten: "患者資格有効性一括取得要求ファイル作成 " + FileReq, ex: null, id: "", method: MethodBase.GetCurrentMethod().Name);
                    }

                    //結果レスポンス取得
                    sUkeNo = WatchYukoReqCheck(session);

                    //未送信患者情報ログ
                    if (StrUty.NotEmpty(sWarn))
                    {
                        // The warning is set after the wait, even when no reception number came
                        // back. Of the list builders, only this one also writes it to ErrorLog;
                        // the others only leave it in Program.sErrMes.
                        Program.sErrMes = "以下の患者の保険情報・生保情報が取得出来なかったため、問合せから除外しました。" + sWarn;
                        ErrorLog.Write(Program.sErrMes, null, "", "CreateYukoCheckRequest");
                    }
                }
            }
            catch (Exception ex)
            {
                sUkeNo = "";
                ErrorLog.Write("患者資格有効性一括取得要求 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return sUkeNo;
        }


        /// <summary>
        /// Builds the same OQSmuquc01 validity request as CreateYukoCheckRequest, but reads
        /// patients through QkanConnect, and waits in WatchYukoReqCheck. No sex or birth-date check
        /// is made: a patient is used when QkanConnect returns a non-empty Patient_Id. The
        /// insurance entry with the latest StartDate is used, and the latest Type "1202" public
        /// entry is added independently, so one patient can give two search entries. Returns the
        /// reception number, or empty with Program.sErrMes set when nothing could be added.
        /// </summary>
        public string CreateYukoCheckQkanRequest(List<PTList> ppt)
        {
            bool bAdded;
            string sUkeNo = "";
            string sWarn = "";
            // Cleared at entry. It is set again only when the body is empty or some users were
            // left out.
            Program.sErrMes = "";

            //リスト内の患者番号でQKAN問い合わせ
            try
            {
                using (new WriteTrace(betten: "WebQKAN資格有効性一括取得要求", method: MethodBase.GetCurrentMethod().Name))
                {
                    //要求ヘッダ
                    var (session, key) = this.GetKeyData();
                    // Same request and reply prefix as CreateYukoCheckRequest, so the same watcher
                    // reads the reply.
                    string sReqFile = "OQSmuquc01req_" + session + ".xml";
                    //医療機関コード
                    string HospCode = this.sd.appSettings.HospCode;
                    string date = DateTime.Now.ToString("yyyyMMdd");

                    //MessageHeader
                    XElement MsHead = new XElement("MessageHeader",
                        new XElement("QualificationConfirmationDate", date),
                        new XElement("MedicalInstitutionCode", HospCode),
                        new XElement("ArbitraryFileIdentifier", key)
                        );
                    //MessageBody
                    XElement MsBody = new XElement("MessageBody");

                    // One QkanConnect serves the whole list and is disposed before the request is
                    // written.
                    using (QkanConnect qkan = new QkanConnect())
                    {
                        foreach (PTList pt in ppt)
                        {
                            QkanUser qu;

                            // The Patient_Id test below is the only check on the returned object.
                            // An empty id skips both insurance and public entries for this user.
                            qu = qkan.GetPatientData(pt.ID);

                            bAdded = false;

                            //保険問い合わせ
                            if (StrUty.NotEmpty(qu.Patient_Id))
                            {
                                // With no insurance entries, the user can still qualify through a
                                // public entry.
                                if (qu.HokenList.Count > 0)
                                {
                                    //リストの先頭の医療保険情報を使う
                                    qu.HokenList = qu.HokenList.OrderByDescending(x => x.StartDate).ToList();
                                    // After the descending sort, index 0 is the entry with the
                                    // latest StartDate. Entries with equal StartDate keep their
                                    // original relative order, because OrderByDescending is
                                    // stable.
                                    QkanHoken k = qu.HokenList[0];

                                    // The entry qualifies when any of insurer number, symbol or
                                    // number is present. The padding needs H_bango to be non-null
                                    // even when only Kigo or Bango is set.
                                    if (StrUty.NotEmpty(k.H_bango) || StrUty.NotEmpty(k.Kigo) || StrUty.NotEmpty(k.Bango))
                                    {
                                        XElement xItem = new XElement("QualificationConfirmSearchInfo",
                                                new XElement("InsurerNumber", k.H_bango.PadLeft(8)),
                                                new XElement("InsuredCardSymbol", k.Kigo),
                                                new XElement("InsuredIdentificationNumber", k.Bango),
                                                new XElement("InsuredBranchNumber", k.EdaBan),
                                                new XElement("Birthdate", StrUty.GetSeireki(qu.Birthday, "yyyyMMdd")),
                                                new XElement("ArbitraryIdentifier", qu.Patient_Id)
                                                );
                                        MsBody.Add(xItem);
                                        bAdded = true;
                                    }
                                }

                                //公費情報
                                qu.KouhiList = qu.KouhiList.OrderByDescending(x => x.StartDate).ToList();

                                // Runs whether or not an insurance entry was added, newest
                                // StartDate first. Only the first Type "1202" entry is taken.
                                foreach (QkanKouhi k in qu.KouhiList)
                                {
                                    // The type is compared as an exact string.
                                    if (k.Type == "1202")
                                    {
                                        XElement xKoItem = new XElement("QualificationConfirmSearchInfo",
                                                new XElement("InsurerNumber", k.FutanNo.PadLeft(8)),
                                                new XElement("InsuredIdentificationNumber", k.JyukyushaNo),
                                                new XElement("Birthdate", StrUty.GetSeireki(qu.Birthday, "yyyyMMdd")),
                                                new XElement("ArbitraryIdentifier", qu.Patient_Id)
                                                );
                                        MsBody.Add(xKoItem);
                                        bAdded = true;

                                        //該当生保を使っていたら最新の一件を持つ
                                        break;
                                    }
                                }

                            }
                            // Users with an empty Patient_Id, or with nothing qualifying, are
                            // listed with PtID and Name from the list entry.
                            if (!bAdded)
                            {
                                sWarn += string.Format("\r\n[番号:{0} 名前:{1}]", pt.PtID, pt.Name);
                            }
                        }
                    }

                    // The same empty-body test as the Orca variant. Its message names the
                    // connection settings and user records to check.
                    if (MsBody.ToString() == "<MessageBody />")
                    {
                        Program.sErrMes = "リスト内の利用者の医療保険情報・生保情報が取得できません。WebQKAN接続設定およびリスト内利用者の医療保険情報・生保情報をご確認ください。";
                        return "";
                    }

                    //Messageタグ
                    Encoding enc = new UTF8Encoding(false);
                    XDocument dc = new XDocument(new XDeclaration("1.0", enc.WebName, ""), new XElement("XmlMsg", MsHead, MsBody));

                    //最後に要求ファイルのバックアップを残す
                    FileUty.Backup(this.sd, "req", sReqFile, dc, enc, "WebQKAN資格有効性一括取得要求ファイル作成");

                    //要求ファイル作成
                    string FileReq = Path.Combine(this.sd.appSettings.ReqDir, sReqFile);
                    using (XmlTextWriter xmlTextWriter = new XmlTextWriter(FileReq, enc))
                    {
                        dc.Save(xmlTextWriter);
                        if (this.sd.appSettings.ChkTrace)
                            TraceLog.Write(betten: "WebQKAN資格有効性一括取得要求ファイル作成 " + FileReq, ex: null, id: "", method: MethodBase.GetCurrentMethod().Name);
                    }

                    //結果レスポンス取得
                    sUkeNo = WatchYukoReqCheck(session);
                    //未送信患者情報ログ

                    if (StrUty.NotEmpty(sWarn))
                    {
                        // Set after the wait, and not written to ErrorLog in this method.
                        Program.sErrMes = "以下の利用者の医療保険情報・生保情報が取得出来なかったため、問合せから除外しました。" + sWarn;
                    }
                }

            }
            catch (Exception ex)
            {
                sUkeNo = "";
                ErrorLog.Write("WebQKAN資格有効性一括取得要求 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }


            return sUkeNo;
        }

        /// <summary>
        /// 患者資格有効性一括取得要求結果取得
        /// </summary>
        public string WatchYukoReqCheck(string sFileKey)
        {
            string sUkeNo = "";

            // Shared by CreateYukoCheckRequest and CreateYukoCheckQkanRequest. The session alone
            // tells their replies apart.
            string ResFile = this.ResFileSearch(string.Format("OQSmuquc01res_{0}.*", sFileKey), "患者資格有効性一括取得要求", 0);
            if (!StrUty.NotEmpty(ResFile))
                return sUkeNo;

            try
            {
                using (new WriteTrace("患者資格有効性一括取得要求結果読込", MethodBase.GetCurrentMethod().Name))
                {
                    using (TempFile tempFile = new TempFile(ResFile))
                        sUkeNo = StrUty.GetValue(XDocument.Load(tempFile.path).Descendants("ReceptionNumber"));
                }
                //バックアップ
                FileUty.Backup(this.sd, "res", ResFile, "患者資格有効性一括取得要求結果読込");
                // Removes the reply only after a successful read and backup. An exception clears
                // the result.
                FileUty.DelResFile(ResFile, this.sd.appSettings.ResDir);
            }
            catch (Exception ex)
            {
                sUkeNo = "";
                ErrorLog.Write("患者資格有効性一括取得要求結果読込 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return sUkeNo;
        }



        /// <summary>
        /// 患者資格有効性一括取得ダウンロード要求
        /// </summary>
        public BulkReq CreateYukoCheckResultRequest(string sUkeNo)
        {
            // Null reports any failure, including a non-ZIP, non-XML reply.
            BulkReq br = null;
            try
            {
                using (new WriteTrace("患者資格有効性一括取得ダウンロード要求", MethodBase.GetCurrentMethod().Name))
                {
                    //要求ヘッダ
                    var (session, key) = this.GetKeyData();
                    // The 02 prefix pairs with the OQSmuquc02res pattern in WatchYukoCheckResult.
                    string sReqFile = "OQSmuquc02req_" + session + ".xml";

                    //医療機関コード
                    string HospCode = this.sd.appSettings.HospCode;
                    XElement MsHead = new XElement("MessageHeader", new XElement("MedicalInstitutionCode", HospCode), new XElement("ArbitraryFileIdentifier", key));

                    //対象受付番号
                    XElement MsBody = new XElement("MessageBody", new XElement("ReceptionNumber", sUkeNo));

                    //XMLファイル作成
                    string FileReq = Path.Combine(this.sd.appSettings.ReqDir, sReqFile);
                    Encoding encoding = new UTF8Encoding(false);
                    XDocument xDocument = new XDocument(new XDeclaration("1.0", encoding.WebName, ""), new XElement("XmlMsg", MsHead, MsBody));

                    //バックアップ
                    FileUty.Backup(this.sd, "req", sReqFile, xDocument, encoding, "患者資格有効性一括取得ダウンロード要求ファイル作成");

                    using (XmlTextWriter xmlTextWriter = new XmlTextWriter(FileReq, encoding))
                    {
                        xDocument.Save(xmlTextWriter);
                        if (this.sd.appSettings.ChkTrace)
                            TraceLog.Write("患者資格有効性一括取得ダウンロード要求ファイル作成 " + FileReq, null, "", MethodBase.GetCurrentMethod().Name);
                    }
                    // The result reader accepts both a ZIP archive and a single XML reply.
                    br = this.WatchYukoCheckResult(session);
                }
            }
            catch (Exception ex)
            {
                br = null;
                ErrorLog.Write("患者資格有効性一括取得ダウンロード要求 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return br;
        }

        /// <summary>
        /// 患者資格有効性一括取得要求ダウンロード結果取得
        /// </summary>
        public BulkReq WatchYukoCheckResult(string sFileKey)
        {
            BulkReq br = null;

            // Found by session. Timeout or .err returns null with the response folder untouched.
            string ResFile = this.ResFileSearch(string.Format("OQSmuquc02res_{0}.*", sFileKey), "患者資格有効性一括取得結果", 0);
            if (!StrUty.NotEmpty(ResFile))
                return br;

            try
            {
                using (WriteTrace writeTrace = new WriteTrace("患者資格有効性一括取得結果読込", MethodBase.GetCurrentMethod().Name))
                {

                    // The ZIP branch condenses all result files into one BulkReq, built after the
                    // loop.
                    if (Path.GetExtension(ResFile).ToUpper() == ".ZIP")
                    {
                        Encoding encoding = new UTF8Encoding(false);

                        //一時フォルダにzip解凍
                        string TempFolder = Path.Combine(Path.GetTempPath(), APPKEY);
                        if (Directory.Exists(TempFolder)) Directory.Delete(TempFolder, true);   // 例外で残った前回の展開分
                        ZipFile.ExtractToDirectory(ResFile, TempFolder, encoding);

                        //一時フォルダのXMLから取得結果読込
                        var files = Directory.GetFileSystemEntries(TempFolder, "*.xml", SearchOption.AllDirectories);
                        // Counts are summed over every .xml in the archive. For example, two files
                        // reporting 100 results with 3 errors and 50 with 0 give 150 and 3.
                        int RCount = 0, ECount = 0;
                        // bDl becomes true when any file has SegmentOfResult "1" and stays true.
                        // ErrMes keeps the message of the last rejected file. A mix of accepted
                        // and rejected files therefore returns resStatus true together with an
                        // error message.
                        bool bDl = false;
                        string ErrMes = "";
                        string date = "";
                        foreach (var file in files)
                        {
                            //取得結果読込
                            XDocument doc = XDocument.Load(file);
                            string resStats = StrUty.GetValue(doc.Descendants("SegmentOfResult"));
                            // date is overwritten per file, so the returned date comes from the
                            // last file enumerated.
                            date = StrUty.GetValue(doc.Descendants("ProcessExecutionTime"));
                            string UkeNo = StrUty.GetValue(doc.Descendants("ReceptionNumber"));
                            string count = StrUty.GetValue(doc.Descendants("NumberOfProcessingResult"));
                            string error = StrUty.GetValue(doc.Descendants("NumberOfError"));
                            // The summed values feed only the success message.
                            RCount += StrUty.GetInt(count, 0);
                            ECount += StrUty.GetInt(error, 0);

                            // Unlike the readers for the other bulk flows, no
                            // ProcessingResultStatus check is made here. Every accepted file is
                            // saved.
                            if (resStats != "1")
                            {
                                //エラー
                                ErrMes = StrUty.GetValue(doc.Descendants("ErrorMessage"));
                            }
                            else
                            {
                                // Saved under result and the file's own ReceptionNumber, with the
                                // entry's file name.
                                bDl = true;
                                //保存
                                FileUty.Save(this.sd, "result", UkeNo, Path.GetFileName(file), doc, encoding, "患者資格有効性一括取得結果保存");
                            }
                        }

                        // Decided once for the whole archive, after all files are read.
                        if (StrUty.NotEmpty(ErrMes))
                        {
                            writeTrace.Dispose();
                            ErrorLog.Write(ErrMes, null, "", MethodBase.GetCurrentMethod().Name);
                        }
                        else
                        {
                            // The success text uses the summed counts: the 150 and 3 of the
                            // example become 取得済み(150件中エラー3件).
                            ErrMes = string.Format("取得済み({0}件中エラー{1}件)", RCount.ToString(), ECount.ToString());
                        }
                        //取得結果
                        br = new BulkReq(date: date, etcInfo: "", uketuke: "", enqTime: "", errMessage: ErrMes, resUrl: "", resTime: "", resStatus: bDl);

                        //一時フォルダ削除
                        Directory.Delete(TempFolder, true);
                    }

                    // A plain .xml reply is read through TempFile. The two extension tests are
                    // separate ifs, but one name cannot end in both, so at most one branch runs.
                    // Any other extension returns null after the backup and deletion below.
                    if (Path.GetExtension(ResFile).ToUpper() == ".XML")
                    {
                        //ファイル読込
                        using (TempFile tempFile = new TempFile(ResFile))
                        {
                            Encoding encoding = new UTF8Encoding(false);

                            // A single reply document. Its fields are read the same way as in each
                            // ZIP entry.
                            XDocument doc = XDocument.Load(tempFile.path);
                            bool bDl = false;
                            string ErrMes = "";
                            //取得結果読込
                            string resStats = StrUty.GetValue(doc.Descendants("SegmentOfResult"));
                            string date = StrUty.GetValue(doc.Descendants("ProcessExecutionTime"));
                            string UkeNo = StrUty.GetValue(doc.Descendants("ReceptionNumber"));
                            string count = StrUty.GetValue(doc.Descendants("NumberOfProcessingResult"));
                            string error = StrUty.GetValue(doc.Descendants("NumberOfError"));

                            if (resStats != "1")
                            {
                                //エラー
                                ErrMes = StrUty.GetValue(doc.Descendants("ErrorMessage"));
                            }
                            else
                            {
                                bDl = true;
                                //保存
                                FileUty.Save(this.sd, "result", UkeNo, Path.GetFileName(ResFile), doc, encoding, "患者資格有効性一括取得結果保存");
                            }

                            if (StrUty.NotEmpty(ErrMes))
                            {
                                writeTrace.Dispose();
                                ErrorLog.Write(ErrMes, null, "", MethodBase.GetCurrentMethod().Name);
                            }
                            else
                            {
                                // Here the counts are the reply's own text, inserted without
                                // parsing, rather than summed integers.
                                ErrMes = string.Format("取得済み({0}件中エラー{1}件)", count, error);
                            }
                            //取得結果
                            br = new BulkReq(date: date, etcInfo: "", uketuke: "", enqTime: "", errMessage: ErrMes, resUrl: "", resTime: "", resStatus: bDl);
                        }
                    }
                }
                //バックアップ
                FileUty.Backup(this.sd, "res", ResFile, "患者資格有効性一括取得結果読込");
                // Runs for both the ZIP and XML branches, and for any other extension.
                FileUty.DelResFile(ResFile, this.sd.appSettings.ResDir);
            }
            catch (Exception ex)
            {
                br = null;
                ErrorLog.Write("患者資格有効性一括取得結果読込 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return br;
        }

        /// <summary>
        /// 訪問診療 資格有効性一括取得要求
        /// </summary>
        public string CreateHoumonYukoCheckRequest(List<PTList> ppt)
        {
            // Set only when a first matching record yields an insurance or public entry.
            bool bAdded;
            string sUkeNo = "";
            string sWarn = "";
            Program.sErrMes = "";

            //リスト内の患者番号で日レセ問い合わせ
            try
            {
                using (new WriteTrace(betten: "訪問診療 資格有効性一括取得要求", method: MethodBase.GetCurrentMethod().Name))
                {
                    //要求ヘッダ
                    var (session, key) = this.GetKeyData();
                    // The 03 prefix is shared with CreateKangoYukoCheckRequest. The reply is read
                    // by WatchHoumonYukoReqCheck.
                    string sReqFile = "OQSmuhvq03req_" + session + ".xml";
                    //医療機関コード
                    string HospCode = this.sd.appSettings.HospCode;
                    string date = DateTime.Now.ToString("yyyyMMdd");

                    //MessageHeader
                    XElement MsHead = new XElement("MessageHeader", new XElement("QualificationConfirmationDate", date), new XElement("MedicalInstitutionCode", HospCode), new XElement("ArbitraryFileIdentifier", key));
                    //MessageBody
                    XElement MsBody = new XElement("MessageBody");

                    // The connection stays open for the whole list and is closed before the
                    // request is written.
                    using (OrcaConnect orca = new OrcaConnect())
                    {
                        foreach (PTList pt in ppt)
                        {
                            List<Shikaku> ski;
                            Shikaku sk = new Shikaku();

                            // Each patient's records are scanned below for the first one that
                            // matches.
                            ski = orca.GetPatient(pt.ID, true);

                            bAdded = false;

                            if (ski.Count > 0)
                            {
                                //一件ごとにみる
                                foreach (Shikaku s in ski)
                                {
                                    // sk ends up as the record that was used, or the last record
                                    // tried.
                                    sk = s;

                                    // Unlike CreateYukoCheckRequest, a mismatched record is
                                    // skipped with continue, so the first record matching sex and
                                    // birth date is the one used.
                                    if (!ComparePatient(pt, sk))
                                    {
                                        continue;
                                    }

                                    //保険
                                    if (StrUty.NotEmpty(sk.H_bango) || StrUty.NotEmpty(sk.Kigo) || StrUty.NotEmpty(sk.Bango))
                                    {
                                        // Insurance entries carry both display flags as 1, while
                                        // the public-entry form below sends them as 0.
                                        XElement xItem = new XElement("QualificationConfirmSearchInfo",
                                                new XElement("InsurerNumber", sk.H_bango.PadLeft(8)),
                                                new XElement("InsuredCardSymbol", sk.Kigo),
                                                new XElement("InsuredIdentificationNumber", sk.Bango),
                                                new XElement("InsuredBranchNumber", sk.EdaBan),
                                                new XElement("Birthdate", StrUty.GetSeireki(sk.Birth, "yyyyMMdd")),
                                                new XElement("LimitApplicationCertificateRelatedDisplayFlg", 1),
                                                new XElement("SpecificDiseasesCertificateListDisplayFlg", 1),
                                                new XElement("ArbitraryIdentifier", sk.PtID)
                                                );
                                        MsBody.Add(xItem);
                                        bAdded = true;
                                    }

                                    // Once an insurance entry exists the public list is not
                                    // consulted, so each patient gives at most one search entry.
                                    if (bAdded)
                                    {
                                        break;
                                    }

                                    //公費情報
                                    sk.KouhiList = sk.KouhiList.OrderByDescending(x => x.StartDate).ToList();

                                    // Sorted newest StartDate first, so the most recent Class
                                    // "012" entry is the one taken.
                                    foreach (Kouhi k in sk.KouhiList)
                                    {
                                        if (k.Class == "012")
                                        {
                                            XElement xKoItem = new XElement("QualificationConfirmSearchInfo",
                                                new XElement("InsurerNumber", k.FutanNo),
                                                new XElement("InsuredIdentificationNumber", k.JyukyushaNo),
                                                new XElement("Birthdate", StrUty.GetSeireki(sk.Birth, "yyyyMMdd")),
                                                new XElement("LimitApplicationCertificateRelatedDisplayFlg", 0),
                                                new XElement("SpecificDiseasesCertificateListDisplayFlg", 0),
                                                new XElement("ArbitraryIdentifier", sk.PtID)
                                                );
                                            MsBody.Add(xKoItem);
                                            bAdded = true;
                                            //該当生保を使っていたら最新の一件を持つ
                                            break;
                                        }
                                    }
                                    // The loop ends after the first matching record, whether or
                                    // not anything was added for it.
                                    break;
                                }
                            }


                            if (!bAdded)
                            {
                                sWarn += string.Format("\r\n[番号:{0} 名前:{1}]", pt.PtID, pt.Name);
                            }
                        }
                    }

                    // The emptiness test runs before MedicalTreatmentFlag is appended. After that
                    // append the body would never serialize as empty.
                    if (MsBody.ToString() == "<MessageBody />")
                    {
                        Program.sErrMes = "リスト内の患者の保険情報・生保情報が取得できません。日レセ接続設定およびリスト内患者の保険情報・生保情報をご確認ください。";
                        return "";
                    }

                    //MedicalTreatmentFlag
                    MsBody.Add(new XElement("MedicalTreatmentFlag", 2));

                    //Messageタグ
                    Encoding enc = new UTF8Encoding(false);
                    XDocument dc = new XDocument(new XDeclaration("1.0", enc.WebName, ""), new XElement("XmlMsg", MsHead, MsBody));

                    //最後に要求ファイルのバックアップを残す
                    FileUty.Backup(this.sd, "req", sReqFile, dc, enc, "訪問 資格有効性一括取得要求ファイル作成");

                    //要求ファイル作成
                    string FileReq = Path.Combine(this.sd.appSettings.ReqDir, sReqFile);
                    using (XmlTextWriter xmlTextWriter = new XmlTextWriter(FileReq, enc))
                    {
                        dc.Save(xmlTextWriter);
                        if (this.sd.appSettings.ChkTrace)
                            TraceLog.Write(betten: "訪問 資格有効性一括取得要求ファイル作成 " + FileReq, ex: null, id: "", method: MethodBase.GetCurrentMethod().Name);
                    }

                    //結果レスポンス取得
                    sUkeNo = WatchHoumonYukoReqCheck(session);
                   
                    //未送信患者情報ログ
                    if (StrUty.NotEmpty(sWarn))
                    {
                        // Set after the wait, and not written to ErrorLog here.
                        Program.sErrMes = "以下の患者の保険情報・生保情報が取得出来なかったため、問合せから除外しました。" + sWarn;
                    }
                }
            }
            catch (Exception ex)
            {
                sUkeNo = "";
                ErrorLog.Write("訪問 資格有効性一括取得要求 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return sUkeNo;
        }

        /// <summary>
        /// 訪問診療 資格有効性一括取得要求結果取得
        /// </summary>
        public string WatchHoumonYukoReqCheck(string sFileKey)
        {
            string sUkeNo = "";

            // Reads the reply to the 03 request by session and returns its ReceptionNumber, or
            // empty.
            string ResFile = this.ResFileSearch(string.Format("OQSmuhvq03res_{0}.*", sFileKey), "訪問 資格有効性一括取得要求", 0);
            if (!StrUty.NotEmpty(ResFile))
                return sUkeNo;

            try
            {
                using (new WriteTrace("訪問 資格有効性一括取得要求結果読込", MethodBase.GetCurrentMethod().Name))
                {
                    using (TempFile tempFile = new TempFile(ResFile))
                        sUkeNo = StrUty.GetValue(XDocument.Load(tempFile.path).Descendants("ReceptionNumber"));
                }
                //バックアップ
                FileUty.Backup(this.sd, "res", ResFile, "訪問 資格有効性一括取得要求結果読込");
                FileUty.DelResFile(ResFile, this.sd.appSettings.ResDir);
            }
            catch (Exception ex)
            {
                sUkeNo = "";
                ErrorLog.Write("訪問 資格有効性一括取得要求結果読込 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return sUkeNo;
        }



        /// <summary>
        /// 訪問 資格有効性一括取得ダウンロード要求
        /// </summary>
        public BulkReq CreateHoumonYukoCheckResultRequest(string sUkeNo)
        {
            BulkReq br = null;
            try
            {
                using (new WriteTrace("訪問 資格有効性一括取得ダウンロード要求", MethodBase.GetCurrentMethod().Name))
                {
                    //要求ヘッダ
                    string session = this.GetKeyData().Item1;
                    // Only the session part of GetKeyData is used. It names both this request and
                    // the reply that WatchHoumonYukoCheckResult looks for.
                    string sReqFile = "OQSmuhvq04req_" + session + ".xml";

                    //医療機関コード
                    string HospCode = this.sd.appSettings.HospCode;
                    // This header holds only the hospital code, with no ArbitraryFileIdentifier
                    // element.
                    XElement MsHead = new XElement("MessageHeader", new XElement("MedicalInstitutionCode", HospCode));

                    //対象受付番号
                    XElement MsBody = new XElement("MessageBody", new XElement("ReceptionNumber", sUkeNo));

                    //XMLファイル作成
                    string FileReq = Path.Combine(this.sd.appSettings.ReqDir, sReqFile);
                    Encoding encoding = new UTF8Encoding(false);
                    XDocument xDocument = new XDocument(new XDeclaration("1.0", encoding.WebName, ""), new XElement("XmlMsg", MsHead, MsBody));

                    //バックアップ
                    FileUty.Backup(this.sd, "req", sReqFile, xDocument, encoding, "訪問 資格有効性一括取得ダウンロード要求ファイル作成");

                    using (XmlTextWriter xmlTextWriter = new XmlTextWriter(FileReq, encoding))
                    {
                        xDocument.Save(xmlTextWriter);
                        if (this.sd.appSettings.ChkTrace)
                            TraceLog.Write("訪問 資格有効性一括取得ダウンロード要求ファイル作成 " + FileReq, null, "", MethodBase.GetCurrentMethod().Name);
                    }
                    // The OQSmuhvq04res reply is expected under this same session.
                    br = this.WatchHoumonYukoCheckResult(session);
                }
            }
            catch (Exception ex)
            {
                br = null;
                ErrorLog.Write("訪問 資格有効性一括取得ダウンロード要求 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return br;
        }

        /// <summary>
        /// 訪問 資格有効性一括取得要求ダウンロード結果取得
        /// </summary>
        public BulkReq WatchHoumonYukoCheckResult(string sFileKey)
        {
            BulkReq br = null;
            // Found by session with the 04 reply prefix.
            string ResFile = this.ResFileSearch(string.Format("OQSmuhvq04res_{0}.*", sFileKey), "訪問 資格有効性一括取得結果", 0);
            if (!StrUty.NotEmpty(ResFile))
                return br;

            try
            {
                using (WriteTrace writeTrace = new WriteTrace("訪問 資格有効性一括取得結果読込", MethodBase.GetCurrentMethod().Name))
                {
                    // The ZIP branch sums counts across every .xml entry and builds one BulkReq
                    // after the loop.
                    if (Path.GetExtension(ResFile).ToUpper() == ".ZIP")
                    {
                        Encoding encoding = new UTF8Encoding(false);

                        //一時フォルダにzip解凍
                        string TempFolder = Path.Combine(Path.GetTempPath(), APPKEY);
                        if (Directory.Exists(TempFolder)) Directory.Delete(TempFolder, true);   // 例外で残った前回の展開分
                        ZipFile.ExtractToDirectory(ResFile, TempFolder, encoding);

                        //一時フォルダのXMLから取得結果読込
                        var files = Directory.GetFileSystemEntries(TempFolder, "*.xml", SearchOption.AllDirectories);
                        // Totals start at zero. For example, entries reporting 40 with 1 error and
                        // 60 with 2 give 100 and 3.
                        int RCount = 0, ECount = 0;
                        bool bDl = false;
                        string ErrMes = "";
                        string date = "";
                        foreach (var file in files)
                        {
                            //取得結果読込
                            XDocument doc = XDocument.Load(file);
                            // Any value other than "1" counts as a rejected file. bDl stays true
                            // once any file is accepted.
                            string resStats = StrUty.GetValue(doc.Descendants("SegmentOfResult"));
                            date = StrUty.GetValue(doc.Descendants("ProcessExecutionTime"));
                            string UkeNo = StrUty.GetValue(doc.Descendants("ReceptionNumber"));
                            string count = StrUty.GetValue(doc.Descendants("NumberOfProcessingResult"));
                            string error = StrUty.GetValue(doc.Descendants("NumberOfError"));
                            RCount += StrUty.GetInt(count, 0);
                            ECount += StrUty.GetInt(error, 0);

                            if (resStats != "1")
                            {
                                //エラー
                                ErrMes = StrUty.GetValue(doc.Descendants("ErrorMessage"));
                            }
                            else
                            {
                                bDl = true;
                                //保存
                                FileUty.Save(this.sd, "result", UkeNo, Path.GetFileName(file), doc, encoding, "訪問 資格有効性一括取得結果保存");
                            }
                        }

                        if (StrUty.NotEmpty(ErrMes))
                        {
                            writeTrace.Dispose();
                            ErrorLog.Write(ErrMes, null, "", MethodBase.GetCurrentMethod().Name);
                        }
                        else
                        {
                            ErrMes = string.Format("取得済み({0}件中エラー{1}件)", RCount.ToString(), ECount.ToString());
                        }
                        //取得結果
                        br = new BulkReq(date: date, etcInfo: "", uketuke: "", enqTime: "", errMessage: ErrMes, resUrl: "", resTime: "", resStatus: bDl);

                        //一時フォルダ削除
                        Directory.Delete(TempFolder, true);
                    }

                    // A single XML reply is read through TempFile. Its counts are copied as text.
                    if (Path.GetExtension(ResFile).ToUpper() == ".XML")
                    {
                        //ファイル読込
                        using (TempFile tempFile = new TempFile(ResFile))
                        {
                            Encoding encoding = new UTF8Encoding(false);

                            XDocument doc = XDocument.Load(tempFile.path);
                            bool bDl = false;
                            string ErrMes = "";
                            //取得結果読込
                            string resStats = StrUty.GetValue(doc.Descendants("SegmentOfResult"));
                            string date = StrUty.GetValue(doc.Descendants("ProcessExecutionTime"));
                            string UkeNo = StrUty.GetValue(doc.Descendants("ReceptionNumber"));
                            string count = StrUty.GetValue(doc.Descendants("NumberOfProcessingResult"));
                            string error = StrUty.GetValue(doc.Descendants("NumberOfError"));

                            if (resStats != "1")
                            {
                                //エラー
                                ErrMes = StrUty.GetValue(doc.Descendants("ErrorMessage"));
                            }
                            else
                            {
                                bDl = true;
                                //保存
                                FileUty.Save(this.sd, "result", UkeNo, Path.GetFileName(ResFile), doc, encoding, "訪問 資格有効性一括取得結果保存");
                            }

                            if (StrUty.NotEmpty(ErrMes))
                            {
                                writeTrace.Dispose();
                                ErrorLog.Write(ErrMes, null, "", MethodBase.GetCurrentMethod().Name);
                            }
                            else
                            {
                                ErrMes = string.Format("取得済み({0}件中エラー{1}件)", count, error);
                            }
                            //取得結果
                            br = new BulkReq(date: date, etcInfo: "", uketuke: "", enqTime: "", errMessage: ErrMes, resUrl: "", resTime: "", resStatus: bDl);
                        }
                    }
                }
                //バックアップ
                FileUty.Backup(this.sd, "res", ResFile, "訪問 資格有効性一括取得結果読込");
                // Backup then deletion, for every reply found, unless an exception occurred first.
                FileUty.DelResFile(ResFile, this.sd.appSettings.ResDir);
            }
            catch (Exception ex)
            {
                br = null;
                ErrorLog.Write("訪問 資格有効性一括取得結果読込 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return br;
        }


        /// <summary>
        /// オンライン診療 資格有効性一括取得要求
        /// </summary>
        public string CreateOnlineYukoCheckRequest(List<PTList> ppt)
        {
            // Unlike the other list builders, this one neither clears nor sets Program.sErrMes,
            // keeps no list of dropped patients and has no empty-body check. An empty MessageBody
            // request is still written and waited on when no patient yields an entry.
            string sUkeNo = "";

            //リスト内の患者番号でOrca問い合わせ

            try
            {
                using (new WriteTrace(betten: "オンライン診療 資格有効性一括取得要求", method: MethodBase.GetCurrentMethod().Name))
                {
                    //要求ヘッダ
                    var (session, key) = this.GetKeyData();
                    // Shares the OQSmuquc01 prefix with CreateYukoCheckRequest and
                    // CreateYukoCheckQkanRequest.
                    string sReqFile = "OQSmuquc01req_" + session + ".xml";
                    //医療機関コード
                    string HospCode = this.sd.appSettings.HospCode;
                    string date = DateTime.Now.ToString("yyyyMMdd");

                    //MessageHeader
                    XElement MsHead = new XElement("MessageHeader", new XElement("QualificationConfirmationDate", date), new XElement("MedicalInstitutionCode", HospCode), new XElement("ArbitraryFileIdentifier", key));

                    //MessageBody
                    XElement MsBody = new XElement("MessageBody");
                    // Declared outside the loop and reassigned for each patient that has records.
                    Shikaku sk = new Shikaku();
                    using (OrcaConnect orca = new OrcaConnect())
                    {
                        foreach (PTList pt in ppt)
                        {
                            List<Shikaku> ski;
                            // Called with false here, where the other Orca-based builders pass
                            // true.
                            ski = orca.GetPatient(pt.ID, false);

                            //保険問い合わせ
                            if (ski.Count > 0)
                            {
                                // The first record is taken with no sex or birth-date comparison.
                                sk = ski[0];

                                // Only a non-empty insurer number qualifies here. A symbol or
                                // number alone is not enough.
                                if (StrUty.NotEmpty(sk.H_bango))
                                {
                                    XElement xItem = new XElement("QualificationConfirmSearchInfo",
                                            new XElement("InsurerNumber", sk.H_bango.PadLeft(8)),
                                            new XElement("InsuredCardSymbol", sk.Kigo),
                                            new XElement("InsuredIdentificationNumber", sk.Bango),
                                            new XElement("InsuredBranchNumber", sk.EdaBan),
                                            new XElement("Birthdate", StrUty.GetSeireki(sk.Birth, "yyyyMMdd")),
                                            new XElement("ArbitraryIdentifier", sk.PtID)
                                            );
                                    MsBody.Add(xItem);
                                }

                                //公費情報
                                if (sk.KouhiList.Count > 0)
                                {
                                    // Walks the public list in the order it was returned, without
                                    // the StartDate sort the other builders apply, and stops at
                                    // the first Class "012" entry.
                                    for (int j = 0; j < sk.KouhiList.Count; j++)
                                    {
                                        if (sk.KouhiList[j].Class == "012")
                                        {
                                            Kouhi k = sk.KouhiList[j];
                                            XElement xKoItem = new XElement("QualificationConfirmSearchInfo",
                                                    new XElement("InsurerNumber", k.FutanNo.PadLeft(8)),
                                                    new XElement("InsuredIdentificationNumber", k.JyukyushaNo),
                                                    new XElement("Birthdate", StrUty.GetSeireki(sk.Birth, "yyyyMMdd")),
                                                    new XElement("ArbitraryIdentifier", sk.PtID)
                                                    );
                                            MsBody.Add(xKoItem);
                                            //該当生保を使っていたら最新の一件を持つ
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //Messageタグ
                    Encoding enc = new UTF8Encoding(false);
                    // No MedicalTreatmentFlag is added to this body.
                    XDocument dc = new XDocument(new XDeclaration("1.0", enc.WebName, ""), new XElement("XmlMsg", MsHead, MsBody));

                    //最後に要求ファイルのバックアップを残す
                    FileUty.Backup(this.sd, "req", sReqFile, dc, enc, "オンライン診療 資格有効性一括取得要求ファイル作成");

                    //要求ファイル作成
                    string FileReq = Path.Combine(this.sd.appSettings.ReqDir, sReqFile);
                    using (XmlTextWriter xmlTextWriter = new XmlTextWriter(FileReq, enc))
                    {
                        dc.Save(xmlTextWriter);
                        if (this.sd.appSettings.ChkTrace)
                            TraceLog.Write(betten: "オンライン診療 資格有効性一括取得要求ファイル作成 " + FileReq, ex: null, id: "", method: MethodBase.GetCurrentMethod().Name);
                    }

                    //結果レスポンス取得
                    sUkeNo = WatchOnlineYukoReqCheck(session);

                }

            }
            catch (Exception ex)
            {
                sUkeNo = "";
                ErrorLog.Write("オンライン診療 資格有効性一括取得要求 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }


            return sUkeNo;
        }

        /// <summary>
        /// オンライン診療 資格有効性一括取得要求結果取得
        /// </summary>
        public string WatchOnlineYukoReqCheck(string sFileKey)
        {
            string sUkeNo = "";

            // Reads the OQSmuquc01 reply by session and returns its ReceptionNumber, or empty.
            string ResFile = this.ResFileSearch(string.Format("OQSmuquc01res_{0}.*", sFileKey), "オンライン診療 資格有効性一括取得要求", 0);
            if (!StrUty.NotEmpty(ResFile))
                return sUkeNo;

            try
            {
                using (new WriteTrace("オンライン診療 資格有効性一括取得要求結果読込", MethodBase.GetCurrentMethod().Name))
                {
                    using (TempFile tempFile = new TempFile(ResFile))
                        sUkeNo = StrUty.GetValue(XDocument.Load(tempFile.path).Descendants("ReceptionNumber"));
                }
                //バックアップ
                FileUty.Backup(this.sd, "res", ResFile, "オンライン診療 資格有効性一括取得要求結果読込");
                FileUty.DelResFile(ResFile, this.sd.appSettings.ResDir);
            }
            catch (Exception ex)
            {
                sUkeNo = "";
                ErrorLog.Write("オンライン診療 資格有効性一括取得要求結果読込 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return sUkeNo;
        }



        /// <summary>
        /// オンライン診療 資格有効性一括取得ダウンロード要求
        /// </summary>
        public BulkReq CreateOnlineYukoCheckResultRequest(string sUkeNo)
        {
            BulkReq br = null;
            try
            {
                using (new WriteTrace("オンライン診療 資格有効性一括取得ダウンロード要求", MethodBase.GetCurrentMethod().Name))
                {
                    //要求ヘッダ
                    var (session, key) = this.GetKeyData();
                    // Pairs with the OQSmuquc02res pattern in WatchOnlineYukoCheckResult.
                    string sReqFile = "OQSmuquc02req_" + session + ".xml";

                    //医療機関コード
                    string HospCode = this.sd.appSettings.HospCode;
                    XElement MsHead = new XElement("MessageHeader", new XElement("MedicalInstitutionCode", HospCode), new XElement("ArbitraryFileIdentifier", key));

                    //対象受付番号
                    XElement MsBody = new XElement("MessageBody", new XElement("ReceptionNumber", sUkeNo));

                    //XMLファイル作成
                    string FileReq = Path.Combine(this.sd.appSettings.ReqDir, sReqFile);
                    Encoding encoding = new UTF8Encoding(false);
                    XDocument xDocument = new XDocument(new XDeclaration("1.0", encoding.WebName, ""), new XElement("XmlMsg", MsHead, MsBody));

                    //バックアップ
                    FileUty.Backup(this.sd, "req", sReqFile, xDocument, encoding, "オンライン診療 資格有効性一括取得ダウンロード要求ファイル作成");

                    using (XmlTextWriter xmlTextWriter = new XmlTextWriter(FileReq, encoding))
                    {
                        xDocument.Save(xmlTextWriter);
                        if (this.sd.appSettings.ChkTrace)
                            TraceLog.Write("オンライン診療 資格有効性一括取得ダウンロード要求ファイル作成 " + FileReq, null, "", MethodBase.GetCurrentMethod().Name);
                    }
                    // Null comes back on timeout, on an unsupported extension or on any read
                    // failure.
                    br = this.WatchOnlineYukoCheckResult(session);
                }
            }
            catch (Exception ex)
            {
                br = null;
                ErrorLog.Write("オンライン診療 資格有効性一括取得ダウンロード要求 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return br;
        }

        /// <summary>
        /// オンライン診療 資格有効性一括取得要求ダウンロード結果取得
        /// </summary>
        public BulkReq WatchOnlineYukoCheckResult(string sFileKey)
        {
            BulkReq br = null;

            // Found by session. Timeout or .err returns null without touching the response folder.
            string ResFile = this.ResFileSearch(string.Format("OQSmuquc02res_{0}.*", sFileKey), "オンライン診療 資格有効性一括取得結果", 0);
            if (!StrUty.NotEmpty(ResFile))
                return br;

            try
            {
                using (WriteTrace writeTrace = new WriteTrace("オンライン診療 資格有効性一括取得結果読込", MethodBase.GetCurrentMethod().Name))
                {

                    // Counts are summed across all entries of the archive, and one BulkReq is
                    // built after the loop.
                    if (Path.GetExtension(ResFile).ToUpper() == ".ZIP")
                    {
                        Encoding encoding = new UTF8Encoding(false);

                        //一時フォルダにzip解凍
                        string TempFolder = Path.Combine(Path.GetTempPath(), APPKEY);
                        if (Directory.Exists(TempFolder)) Directory.Delete(TempFolder, true);   // 例外で残った前回の展開分
                        ZipFile.ExtractToDirectory(ResFile, TempFolder, encoding);

                        //一時フォルダのXMLから取得結果読込
                        var files = Directory.GetFileSystemEntries(TempFolder, "*.xml", SearchOption.AllDirectories);
                        // Summed per file. bDl turns true once any entry is accepted, and date
                        // keeps the last entry's value.
                        int RCount = 0, ECount = 0;
                        bool bDl = false;
                        string ErrMes = "";
                        string date = "";

                        foreach (var file in files)
                        {
                            //取得結果読込
                            XDocument doc = XDocument.Load(file);
                            string resStats = StrUty.GetValue(doc.Descendants("SegmentOfResult"));
                            date = StrUty.GetValue(doc.Descendants("ProcessExecutionTime"));
                            string UkeNo = StrUty.GetValue(doc.Descendants("ReceptionNumber"));
                            string count = StrUty.GetValue(doc.Descendants("NumberOfProcessingResult"));
                            string error = StrUty.GetValue(doc.Descendants("NumberOfError"));
                            RCount += StrUty.GetInt(count, 0);
                            ECount += StrUty.GetInt(error, 0);

                            if (resStats != "1")
                            {
                                //エラー
                                ErrMes = StrUty.GetValue(doc.Descendants("ErrorMessage"));
                            }
                            else
                            {
                                bDl = true;
                                //保存
                                FileUty.Save(this.sd, "result", UkeNo, Path.GetFileName(file), doc, encoding, "オンライン診療 資格有効性一括取得結果保存");
                            }
                        }

                        //取得結果
                        if (StrUty.NotEmpty(ErrMes))
                        {
                            writeTrace.Dispose();
                            ErrorLog.Write(ErrMes, null, "", MethodBase.GetCurrentMethod().Name);
                        }
                        else
                        {
                            ErrMes = string.Format("取得済み({0}件中エラー{1}件)", RCount.ToString(), ECount.ToString());
                        }
                        br = new BulkReq(date: date, etcInfo: "", uketuke: "", enqTime: "", errMessage: ErrMes, resUrl: "", resTime: "", resStatus: bDl);

                        //一時フォルダ削除
                        Directory.Delete(TempFolder, true);
                    }

                    // The single-XML branch uses the reply's own count text.
                    if (Path.GetExtension(ResFile).ToUpper() == ".XML")
                    {
                        //ファイル読込
                        using (TempFile tempFile = new TempFile(ResFile))
                        {
                            Encoding encoding = new UTF8Encoding(false);

                            XDocument doc = XDocument.Load(tempFile.path);
                            bool bDl = false;
                            string ErrMes = "";
                            //取得結果読込
                            string resStats = StrUty.GetValue(doc.Descendants("SegmentOfResult"));
                            string date = StrUty.GetValue(doc.Descendants("ProcessExecutionTime"));
                            string UkeNo = StrUty.GetValue(doc.Descendants("ReceptionNumber"));
                            string count = StrUty.GetValue(doc.Descendants("NumberOfProcessingResult"));
                            string error = StrUty.GetValue(doc.Descendants("NumberOfError"));

                            if (resStats != "1")
                            {
                                //エラー
                                ErrMes = StrUty.GetValue(doc.Descendants("ErrorMessage"));
                            }
                            else
                            {
                                bDl = true;
                                //保存
                                FileUty.Save(this.sd, "result", UkeNo, Path.GetFileName(ResFile), doc, encoding, "オンライン診療 資格有効性一括取得結果保存");
                            }

                            if (StrUty.NotEmpty(ErrMes))
                            {
                                writeTrace.Dispose();
                                ErrorLog.Write(ErrMes, null, "", MethodBase.GetCurrentMethod().Name);
                            }
                            else
                            {
                                ErrMes = string.Format("取得済み({0}件中エラー{1}件)", count, error);
                            }
                            //取得結果
                            br = new BulkReq(date: date, etcInfo: "", uketuke: "", enqTime: "", errMessage: ErrMes, resUrl: "", resTime: "", resStatus: bDl);
                        }
                    }
                }
                //バックアップ
                FileUty.Backup(this.sd, "res", ResFile, "オンライン診療 資格有効性一括取得結果読込");
                // Runs whether or not either branch matched the extension.
                FileUty.DelResFile(ResFile, this.sd.appSettings.ResDir);
            }
            catch (Exception ex)
            {
                br = null;
                ErrorLog.Write("オンライン診療 資格有効性一括取得結果読込 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return br;
        }
        /// <summary>
        /// Builds the OQSmuhvq03 validity request from QkanConnect data, using the same prefix as
        /// CreateHoumonYukoCheckRequest, and waits in WatchKangoYukoReqCheck for the reception
        /// number. The latest insurance entry is used when it has an insurer number, symbol or
        /// number. Only when that entry is not added is the latest Type "1202" public entry tried,
        /// so each user gives at most one entry. Birth date and ArbitraryIdentifier come from the
        /// list entry (pt.Birth, pt.ID), not from the QkanUser record. An empty body sets
        /// Program.sErrMes and returns empty.
        /// </summary>
        public string CreateKangoYukoCheckRequest(List<PTList> ppt)
        {
            bool bAdded;
            string sUkeNo = "";
            string sWarn = "";
            Program.sErrMes = "";

            //リスト内の患者番号でQKAN問い合わせ
            try
            {
                using (new WriteTrace(betten: "訪問看護 資格有効性一括取得要求", method: MethodBase.GetCurrentMethod().Name))
                {
                    //要求ヘッダ
                    var (session, key) = this.GetKeyData();
                    // Same file prefix as the Orca-based 03 request, so the session alone
                    // separates their replies.
                    string sReqFile = "OQSmuhvq03req_" + session + ".xml";
                    //医療機関コード
                    string HospCode = this.sd.appSettings.HospCode;
                    string date = DateTime.Now.ToString("yyyyMMdd");

                    //MessageHeader
                    XElement MsHead = new XElement("MessageHeader",
                        new XElement("QualificationConfirmationDate", date),
                        new XElement("MedicalInstitutionCode", HospCode),
                        new XElement("ArbitraryFileIdentifier", key)
                        );
                    //MessageBody
                    XElement MsBody = new XElement("MessageBody");

                    using (QkanConnect qkan = new QkanConnect())
                    {
                        foreach (PTList pt in ppt)
                        {
                            QkanUser qu;

                            // Users with an empty Patient_Id get no entry and are listed in sWarn.
                            qu = qkan.GetPatientData(pt.ID);

                            bAdded = false;

                            //保険問い合わせ
                            if (StrUty.NotEmpty(qu.Patient_Id))
                            {
                                // The entry with the latest StartDate is chosen after the
                                // descending sort.
                                if (qu.HokenList.Count > 0)
                                {
                                    //リストの先頭の医療保険情報を使う
                                    qu.HokenList = qu.HokenList.OrderByDescending(x => x.StartDate).ToList();
                                    QkanHoken k = qu.HokenList[0];

                                    // Padding H_bango needs it to be non-null even when only Kigo
                                    // or Bango is present.
                                    if (StrUty.NotEmpty(k.H_bango) || StrUty.NotEmpty(k.Kigo) || StrUty.NotEmpty(k.Bango))
                                    {
                                        XElement xItem = new XElement("QualificationConfirmSearchInfo",
                                                new XElement("InsurerNumber", k.H_bango.PadLeft(8)),
                                                new XElement("InsuredCardSymbol", k.Kigo),
                                                new XElement("InsuredIdentificationNumber", k.Bango),
                                                new XElement("InsuredBranchNumber", k.EdaBan),
                                                new XElement("Birthdate", StrUty.GetSeireki(pt.Birth, "yyyyMMdd")),
                                                new XElement("LimitApplicationCertificateRelatedDisplayFlg", 1),
                                                new XElement("SpecificDiseasesCertificateListDisplayFlg", 1),
                                                new XElement("ArbitraryIdentifier", pt.ID)
                                                );
                                        MsBody.Add(xItem);
                                        bAdded = true;
                                    }
                                }

                                // Public entries are consulted only when no insurance entry was
                                // added, so one user yields at most one entry.
                                if (!bAdded)
                                {
                                    //公費情報
                                    qu.KouhiList = qu.KouhiList.OrderByDescending(x => x.StartDate).ToList();

                                    foreach (QkanKouhi k in qu.KouhiList)
                                    {
                                        // The first Type "1202" entry, newest StartDate first, is
                                        // used. Its display flags are 0.
                                        if (k.Type == "1202")
                                        {
                                            XElement xKoItem = new XElement("QualificationConfirmSearchInfo",
                                                    new XElement("InsurerNumber", k.FutanNo.PadLeft(8)),
                                                    new XElement("InsuredIdentificationNumber", k.JyukyushaNo),
                                                    new XElement("Birthdate", StrUty.GetSeireki(pt.Birth, "yyyyMMdd")),
                                                    new XElement("LimitApplicationCertificateRelatedDisplayFlg", 0),
                                                    new XElement("SpecificDiseasesCertificateListDisplayFlg", 0),
                                                    new XElement("ArbitraryIdentifier", pt.ID)
                                                    );
                                            MsBody.Add(xKoItem);
                                            bAdded = true;

                                            //該当生保を使っていたら最新の一件を持つ
                                            break;
                                        }
                                    }
                                }

                            }
                            if (!bAdded)
                            {
                                sWarn += string.Format("\r\n[番号:{0} 名前:{1}]", pt.PtID, pt.Name);
                            }
                        }
                    }

                    // Tested before MedicalTreatmentFlag is appended, so a list with no qualifying
                    // user writes no file.
                    if (MsBody.ToString() == "<MessageBody />")
                    {
                        Program.sErrMes = "リスト内の利用者の医療保険情報・生保情報が取得できません。WebQKAN接続設定およびリスト内利用者の医療保険情報・生保情報をご確認ください。";
                        return "";
                    }

                    //MedicalTreatmentFlag
                    MsBody.Add(new XElement("MedicalTreatmentFlag", 2));

                    //Messageタグ
                    Encoding enc = new UTF8Encoding(false);
                    XDocument dc = new XDocument(new XDeclaration("1.0", enc.WebName, ""), new XElement("XmlMsg", MsHead, MsBody));

                    //最後に要求ファイルのバックアップを残す
                    FileUty.Backup(this.sd, "req", sReqFile, dc, enc, "訪問看護 資格有効性一括取得要求ファイル作成");

                    //要求ファイル作成
                    string FileReq = Path.Combine(this.sd.appSettings.ReqDir, sReqFile);
                    using (XmlTextWriter xmlTextWriter = new XmlTextWriter(FileReq, enc))
                    {
                        dc.Save(xmlTextWriter);
                        if (this.sd.appSettings.ChkTrace)
                            TraceLog.Write(betten: "訪問看護 資格有効性一括取得要求ファイル作成 " + FileReq, ex: null, id: "", method: MethodBase.GetCurrentMethod().Name);
                    }

                    //結果レスポンス取得
                    sUkeNo = WatchKangoYukoReqCheck(session);
                    //未送信患者情報ログ
                    if (StrUty.NotEmpty(sWarn))
                    {
                        // Set after the wait and not logged to ErrorLog.
                        Program.sErrMes = "以下の利用者の医療保険情報・生保情報が取得出来なかったため、問合せから除外しました。" + sWarn;
                    }
                }

            }
            catch (Exception ex)
            {
                sUkeNo = "";
                ErrorLog.Write("訪問看護 資格有効性一括取得要求 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }


            return sUkeNo;
        }

        /// <summary>
        /// 訪問看護 資格有効性一括取得要求結果取得
        /// </summary>
        public string WatchKangoYukoReqCheck(string sFileKey)
        {
            string sUkeNo = "";

            // Reads the 03 reply by session and returns its ReceptionNumber, or empty.
            string ResFile = this.ResFileSearch(string.Format("OQSmuhvq03res_{0}.*", sFileKey), "訪問看護 資格有効性一括取得要求", 0);
            if (!StrUty.NotEmpty(ResFile))
                return sUkeNo;

            try
            {
                using (new WriteTrace("訪問看護 資格有効性一括取得要求結果読込", MethodBase.GetCurrentMethod().Name))
                {
                    using (TempFile tempFile = new TempFile(ResFile))
                        sUkeNo = StrUty.GetValue(XDocument.Load(tempFile.path).Descendants("ReceptionNumber"));
                }
                //バックアップ
                FileUty.Backup(this.sd, "res", ResFile, "訪問看護 資格有効性一括取得要求結果読込");
                FileUty.DelResFile(ResFile, this.sd.appSettings.ResDir);
            }
            catch (Exception ex)
            {
                sUkeNo = "";
                ErrorLog.Write("訪問看護 資格有効性一括取得要求結果読込 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return sUkeNo;
        }

        /// <summary>
        /// 疎通チェック
        /// </summary>
        public bool CreateCommCheck()
        {
            // True only when the reply arrives in time and its SegmentOfResult is "1". Every
            // failure, a timeout included, gives false with no message to the caller.
            bool bStats = false;
            try
            {
                using (new WriteTrace("疎通チェック", MethodBase.GetCurrentMethod().Name))
                {
                    string HospCode = this.sd.appSettings.HospCode;

                    //要求ヘッダ
                    var (session, key) = this.GetKeyData();

                    // Uses the OQSsiinq01 prefix. Unlike the other requests, it is not backed up
                    // before writing.
                    string sReqFile = "OQSsiinq01req_" + session + ".xml";

                    XElement MsHead = new XElement("MessageHeader",
                        new XElement("MedicalInstitutionCode", HospCode),
                        new XElement("ArbitraryFileIdentifier", key));
                    
                    // InquiryFlag "00" is the whole body.
                    XElement MsBody = new XElement("MessageBody",
                        new XElement("InquiryFlag", "00"));
                    
                    Encoding enc = new UTF8Encoding(false);
                    XDocument dc = new XDocument(new XDeclaration("1.0", enc.WebName, ""), new XElement("XmlMsg", MsHead, MsBody));
                    string fileName = Path.Combine(this.sd.appSettings.ReqDir, sReqFile);
                    using (XmlTextWriter xmlTextWriter = new XmlTextWriter(fileName, enc))
                    {
                        dc.Save(xmlTextWriter);
                        if (this.sd.appSettings.ChkTrace)
                            TraceLog.Write(betten: "疎通チェック要求ファイル作成 " + fileName, ex: null, id: "", method: MethodBase.GetCurrentMethod().Name);
                    }
                    // The result is decided entirely by WatchCommCheck.
                    bStats = WatchCommCheck(session);
                }

            }
            catch (Exception ex)
            {
                bStats = false;
                ErrorLog.Write("疎通チェック要求 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return bStats;
        }

        /// <summary>
        /// 疎通チェック
        /// </summary>
        public bool WatchCommCheck(string sFileKey)
        {
            bool bRet = false;

            // When the reply times out or is an .err file, this stays empty and false is returned.
            string ResFile = ResFileSearch(string.Format("OQSsiinq01res_{0}.*", sFileKey), "疎通チェック", 0);
            if (StrUty.NotEmpty(ResFile))
            {
                try
                {
                    using (new WriteTrace("疎通チェック結果読込", MethodBase.GetCurrentMethod().Name))
                    {
                        using (TempFile tempFile = new TempFile(ResFile))
                        {
                            XDocument doc = XDocument.Load(tempFile.path);

                            string resStats = StrUty.GetValue(doc.Descendants("SegmentOfResult"));

                            // A rejected reply's ErrorMessage reaches the trace log only when
                            // ChkTrace is on. Otherwise only false reports the failure.
                            if (resStats != "1")
                            {
                                if (this.sd.appSettings.ChkTrace)
                                    TraceLog.Write(StrUty.GetValue(doc.Descendants("ErrorMessage")), null, "", MethodBase.GetCurrentMethod().Name);
                            }
                            else
                            {
                                bRet = true;
                            }
                        }
                    }
                    // The reply is deleted without a backup.
                    FileUty.DelResFile(ResFile, this.sd.appSettings.ResDir);
                }
                catch (Exception ex)
                {
                    bRet = false;
                    ErrorLog.Write("疎通チェック結果読込 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
                }
            }

            return bRet;
        }

        /// <summary>
        /// 薬剤情報等閲覧PDF要求送信
        /// </summary>
        public string CreateYakurekiRequest(HokenInfo Hoken, int iKbn = 2, int iType = 1, int iSyohou = 0, string sKey = APPKEY)
        {
            // Returns the full path of a PDF reply, an error text from the XML reply, an exception
            // message from reading it, or empty. Callers must tell a path from a message
            // themselves.
            string sRet = "";
            try
            {
                using (new WriteTrace(betten: "薬歴情報要求ファイル作成", method: MethodBase.GetCurrentMethod().Name))
                {
                    //MessageHeader
                    string HospCode = this.sd.appSettings.HospCode;
                    //要求ヘッダ
                    var (session, key) = this.GetKeyData();

                    DateTime dt = DateTime.Now;
                    // Turns the PDFMonth setting into a negative month shift. PDFMonth 3 gives -2,
                    // so sFrom is two months before the current month and, with sTo as the current
                    // month, the range spans three months. PDFMonth 1 gives a single month; 0
                    // gives +1, which puts sFrom after sTo.
                    int iMonthOffset = ((int)this.sd.appSettings.PDFMonth - 1) * -1;
                    string sFrom = dt.AddMonths(iMonthOffset).ToString("yyyyMM");
                    string sTo = dt.ToString("yyyyMM");

                    // Both possible reply names are fixed in advance, .xml and .pdf with the same
                    // session, so the watcher can tell which one arrived by exact name.
                    string sReqFile = "YZKsiquc01req_" + session + ".xml";
                    string sResFile = "YZKsiquc01res_" + session + ".xml";
                    string sPdfFile = "YZKsiquc01res_" + session + ".pdf";

                    // Unlike the bulk requests, this header carries the patient's insurance
                    // identity. The insurer number is right-aligned to eight characters with
                    // spaces.
                    XElement MsHead = new XElement("MessageHeader",
                        new XElement("MedicalInstitutionCode", HospCode),
                        new XElement("InsurerNumber", Hoken.HokensyaNo.PadLeft(8, ' ')),
                        new XElement("InsuranceCardSymbol", Hoken.Kigo),
                        new XElement("InsuredPersonIdentificationNumber", Hoken.Bango),
                        new XElement("BranchNumber", Hoken.Eda),
                        new XElement("ArbitraryFileIdentifier", key));

                    // Integer options are sent as decimal text. With the defaults that is
                    // FileCategory 1, PrDiInfClassification 0 and MedicalTreatmentFlag 2. Start
                    // and end are yyyyMM.
                    XElement MsBody = new XElement("MessageBody",
                        new XElement("StartDate", sFrom),
                        new XElement("EndDate", sTo),
                        new XElement("FileCategory", iType.ToString()),
                        new XElement("PrDiInfClassification", iSyohou.ToString()),
                        new XElement("MedicalTreatmentFlag", iKbn.ToString()));

                    Encoding enc = new UTF8Encoding(false);
                    XDocument dc = new XDocument(new XDeclaration("1.0", enc.WebName, ""), new XElement("XmlMsg", MsHead, MsBody));

                    //管理用にバックアップ
                    FileUty.Backup(this.sd, "req", sReqFile, dc, enc, "薬剤情報要求バックアップファイル作成");

                    string sNewFile = Path.Combine(this.sd.appSettings.ReqDir, sReqFile);

                    //TCP送信用XMLファイル
                    using (XmlTextWriter writer = new XmlTextWriter(sNewFile, enc))
                    {
                        //XDocumentからファイル作成
                        dc.Save(writer);
                        if (this.sd.appSettings.ChkTrace)
                            TraceLog.Write(betten: "薬剤情報要求ファイル作成 " + sNewFile, ex: null, id: "", method: MethodBase.GetCurrentMethod().Name);
                    }
                    // Waits for either reply form and returns a path or a message.
                    sRet = WatchYakureki(session, sResFile, sPdfFile);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write("薬歴情報要求ファイル作成 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
                sRet = "";
            }

            return sRet;
        }


        /// <summary>
        /// 薬剤情報等閲覧PDF受取監視
        /// </summary>
        public string WatchYakureki(string sFileKey, string sResFileName, string sPdfFileName)
        {
            string ResFile = "";
            string sRet = "";

            string ResFilePattern = string.Format("YZKsiquc01res_{0}.*", sFileKey);

            // A .pdf is preferred over other matches in the same listing. An .err reply or a
            // timeout gives an empty result.
            ResFile = ResFileSearch(ResFilePattern, "薬剤・診療情報", 0);
            if (StrUty.NotEmpty(ResFile))
            {
                // The name must equal one of the two expected names exactly, compared
                // case-sensitively. A match with any other name falls through, returns empty and
                // leaves the file in place.
                if (Path.GetFileName(ResFile) == sResFileName)
                {
                    //薬剤・診療情報取得結果XML読込み
                    sRet = ReadYakurekiFile(ResFile);
                }
                else if (Path.GetFileName(ResFile) == sPdfFileName)
                {
                    // The PDF is returned by path and left in the response folder; nothing here
                    // moves or deletes it.
                    sRet = ResFile;
                }
            }
            return sRet;
        }


        /// <summary>
        /// 薬剤・診療情報取得結果XML読込み
        /// </summary>
        public string ReadYakurekiFile(string sResFile)
        {
            // An empty result means the XML carried no ResultCode "9". The XML is still backed up
            // and deleted, and no PDF path is returned.
            string sRet = "";

            try
            {
                using (new WriteTrace("薬剤・診療情報取得結果XML読込", MethodBase.GetCurrentMethod().Name))
                {
                    //XML読込み
                    XDocument doc = XDocument.Load(sResFile);

                    //結果コード9(エラー)以外は処理
                    string ResultCode = StrUty.GetValue(doc.Descendants("ResultCode"));
                    string ErrCode = StrUty.GetValue(doc.Descendants("MessageId"));

                    // Only ResultCode "9" produces text. The two known MessageIds map to fixed
                    // messages, and any other uses the reply's MessageContents.
                    if (ResultCode == "9")
                    {
                        switch (ErrCode)
                        {
                            case "YZKO1001E":
                                sRet = "薬剤情報等のデータが存在しません";
                                break;

                            case "YZKO1002E":
                                sRet = "閲覧同意情報が存在しません";
                                break;

                            default:
                                sRet = StrUty.GetValue(doc.Descendants("MessageContents"));
                                break;
                        }
                    }

                    //バックアップ
                    FileUty.Backup(this.sd, "res", sResFile, "薬剤情報等PDF");

                    // Deleted with File.Delete right after the backup, not through
                    // FileUty.DelResFile as the bulk readers do.
                    System.IO.File.Delete(sResFile);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write("薬剤・診療情報P取得結果XML読込 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
                // The exception message itself becomes the return value, so callers receive it as
                // an error text.
                sRet = ex.Message;
            }

            return sRet;
        }


        /// <summary>
        /// 特定健診情報閲覧PDF要求送信
        /// </summary>
        public string CreateKensinRequest(HokenInfo Hoken, int iKbn = 2, string sKey = APPKEY)
        {
            // Returns a PDF path, an error text, a timeout text from WatchKensin, an exception
            // message, or empty on a write failure.
            string sRet = "";
            try
            {
                using (new WriteTrace(betten: "健診情報要求ファイル作成", method: MethodBase.GetCurrentMethod().Name))
                {
                    //MessageHeader
                    string HospCode = this.sd.appSettings.HospCode;
                    //要求ヘッダ
                    var (session, key) = this.GetKeyData();

                    // Both possible reply names, .xml and .pdf, are fixed here with the same
                    // session.
                    string sReqFile = "TKKsiquc01req_" + session + ".xml";
                    string sResFile = "TKKsiquc01res_" + session + ".xml";
                    string sPdfFile = "TKKsiquc01res_" + session + ".pdf";

                    XElement MsHead = new XElement("MessageHeader",
                        new XElement("MedicalInstitutionCode", HospCode),
                        new XElement("InsurerNumber", Hoken.HokensyaNo.PadLeft(8, ' ')),
                        new XElement("InsuranceCardSymbol", Hoken.Kigo),
                        new XElement("InsuredPersonIdentificationNumber", Hoken.Bango),
                        new XElement("BranchNumber", Hoken.Eda),
                        new XElement("ArbitraryFileIdentifier", key));

                    // The body holds a fixed FileCategory "1" and the treatment flag from iKbn,
                    // which is 2 unless given.
                    XElement MsBody = new XElement("MessageBody",
                        new XElement("FileCategory", "1"),
                        new XElement("MedicalTreatmentFlag", iKbn.ToString()));

                    Encoding enc = new UTF8Encoding(false);
                    XDocument dc = new XDocument(new XDeclaration("1.0", enc.WebName, ""), new XElement("XmlMsg", MsHead, MsBody));

                    //管理用にバックアップ
                    FileUty.Backup(this.sd, "req", sReqFile, dc, enc, "健診情報要求ファイル作成");

                    string sNewFile = Path.Combine(this.sd.appSettings.ReqDir, sReqFile);

                    //XDocumentからファイル作成
                    using (XmlTextWriter xmlTextWriter = new XmlTextWriter(sNewFile, enc))
                    {
                        dc.Save(xmlTextWriter);
                        if (this.sd.appSettings.ChkTrace)
                            TraceLog.Write(betten: "健診情報要求ファイル作成 " + sNewFile, ex: null, id: "", method: MethodBase.GetCurrentMethod().Name);
                    }
                    // Waits in WatchKensin, which picks the PDF or the XML reply by exact name.
                    sRet = WatchKensin(session, sResFile, sPdfFile);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write("健診情報要求ファイル作成 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
                sRet = "";
            }

            return sRet;
        }


        /// <summary>
        /// 健診情報閲覧PDF受取監視
        /// </summary>
        public string WatchKensin(string sFileKey, string sResFileName, string sPdfFileName)
        {
            string ResFile = "";
            string sRet = "";

            string ResFilePattern = string.Format("TKKsiquc01res_{0}.*", sFileKey);

            ResFile = ResFileSearch(ResFilePattern, "健診情報", 0);
            if (StrUty.NotEmpty(ResFile))
            {
                if (Path.GetFileName(ResFile) == sResFileName)
                {
                    //特定健診情報取得結果XML読込み
                    sRet = ReadKensinFile(ResFile);
                }
                else if (Path.GetFileName(ResFile) == sPdfFileName)
                {
                    sRet = ResFile;
                }
            }
            else
            {
                // Unlike WatchYakureki, a timeout or an .err reply returns this fixed text instead
                // of an empty string.
                sRet = "結果取得タイムアウト";
            }

            return sRet;
        }


        /// <summary>
        /// 特定健診情報取得結果XML読込み
        /// </summary>
        public string ReadKensinFile(string sResFile)
        {
            // Empty unless the XML carries ResultCode "9". The XML is deleted either way once the
            // backup succeeds.
            string sRet = "";

            try
            {
                using (new WriteTrace("健診情報取得結果XML読込", MethodBase.GetCurrentMethod().Name))
                {
                    //XML読込み
                    XDocument doc = XDocument.Load(sResFile);

                    //結果コード9(エラー)以外は処理
                    string ResultCode = StrUty.GetValue(doc.Descendants("ResultCode"));
                    string ErrCode = StrUty.GetValue(doc.Descendants("MessageId"));

                    if (ResultCode == "9")
                    {
                        switch (ErrCode)
                        {
                            case "TKKO1001E":
                                sRet = "特定健診情報が存在しません";
                                break;

                            case "TKKO1002E":
                                sRet = "閲覧同意情報が存在しません";
                                break;

                            // Unknown MessageIds give a fixed failure text rather than the reply's
                            // own message.
                            default:
                                sRet = "特定健診情報PDFの取得に失敗しました";
                                break;
                        }
                    }

                    //バックアップ
                    FileUty.Backup(this.sd, "res", sResFile, "特定健診情報PDF");

                    // Removed directly after the backup, as in ReadYakurekiFile.
                    System.IO.File.Delete(sResFile);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write("特定健診情報取得結果XML読込 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
                sRet = ex.Message;
            }

            return sRet;
        }

        /// <summary>
        /// 取得結果ファイル作成
        /// </summary>
        public bool CreateFaceXML(HouOnResult hor)
        {
            // True only when the file exists after writing. Any exception, including a parse
            // failure of ResultList, gives false.
            bool bRet = false;

            try
            {
                using (new WriteTrace(betten: "日レセ登録用資格確認結果XMLファイル作成", method: MethodBase.GetCurrentMethod().Name))
                {
                    // The name ends in a timestamp down to the ten-thousandth of a second (ffff),
                    // so files from calls in the same second still differ. The hospital code comes
                    // from settings, not from hor.
                    string fileName = Path.Combine(sd.appSettings.FaceDir, string.Format("OQSsiquc01res_face_{0}_{1}.xml", sd.appSettings.HospCode, DateTime.Now.ToString("yyyyMMddHHmmssffff")));

                    //MessageHeader
                    XElement MsHead = new XElement("MessageHeader",
                        new XElement("MedicalInstitutionCode", hor.MsHead.MedicalInstitutionCode),
                        new XElement("ArbitraryFileIdentifier", hor.MsHead.ArbitraryFileIdentifier),
                        new XElement("ProcessExecutionTime", hor.MsHead.ProcessExecutionTime),
                        new XElement("QualificationConfirmationDate", hor.MsHead.QualificationConfirmationDate),
                        new XElement("ReferenceClassification", hor.MsHead.ReferenceClassification),
                        new XElement("SegmentOfResult", hor.MsHead.SegmentOfResult),
                        new XElement("CharacterCodeIdentifier", hor.MsHead.CharacterCodeIdentifier)
                        );
                    //MessageBody
                    string sResultList = hor.ResultList.ToString();

                    // XElement.Parse needs ResultList's text to be a single well-formed element.
                    // Otherwise it throws and the method returns false without writing.
                    XElement MsBody = new XElement("MessageBody",
                        new XElement("PrescriptionIssueSelect", hor.MsBody.PrescriptionIssueSelect),
                        new XElement("ProcessingResultStatus", hor.MsBody.ProcessingResultStatus),
                        new XElement("QualificationValidity", hor.MsBody.QualificationValidity),
                        //子要素以下を変数から作って追加
                        XElement.Parse(sResultList)
                        );

                    //ファイル書き出し
                    Encoding enc = new UTF8Encoding(false);
                    // This declaration states standalone "no", unlike the request files.
                    XDocument dc = new XDocument(new XDeclaration("1.0", enc.WebName, "no"), new XElement("XmlMsg", MsHead, MsBody));

                    // Written straight into FaceDir, with no backup and no wait for any reply.
                    using (XmlTextWriter writer = new XmlTextWriter(fileName, enc))
                    {
                        //XDocumentからファイル作成
                        dc.Save(writer);
                        if (this.sd.appSettings.ChkTrace)
                            TraceLog.Write(betten: "日レセ登録用資格確認結果XMLファイル作成 " + fileName, ex: null, id: "", method: MethodBase.GetCurrentMethod().Name);
                    }

                    //ファイル存在確認
                    if (File.Exists(fileName))
                    {
                        //成功
                        bRet = true;
                    }
                }
            }
            catch (Exception ex)
            {
                bRet = false;
                ErrorLog.Write("日レセ登録用資格確認結果XMLファイル作成 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return bRet;
        }


        /// <summary>
        /// 救急時医療情報リクエストファイル作成
        /// </summary>
        public string CreateEmergencyRequest(HokenInfo Hoken, string sBirth, string sSex, int iKbn, bool bDoui, string sFolder, string sKey = APPKEY)
        {
            // Returns the last XML message from a ZIP reply (empty when that message was empty),
            // the text of an .err reply, an exception message, or empty on timeout or write
            // failure.
            string sRet = "";
            try
            {
                using (new WriteTrace(betten: "救急時医療情報要求ファイル作成", method: MethodBase.GetCurrentMethod().Name))
                {
                    //MessageHeader
                    string HospCode = this.sd.appSettings.HospCode;

                    //要求ヘッダ
                    var (session, key) = this.GetKeyData();

                    string sReqFile = "OQSsiems01req_" + session + ".xml";

                    // These are the defaults. NinsyoMode 1 swaps the two completion values, while
                    // the method codes "01" and "02" stay in place.
                    string twoFacA1 = "1";
                    string twoFacA2 = "3";
                    string Results = "3";

                    if (sd.appSettings.NinsyoMode == 1)
                    {
                        twoFacA1 = "3";
                        twoFacA2 = "1";
                    }

                    // StatusOfEmergencyCon is "1" when bDoui is true and "3" otherwise.
                    if (bDoui)
                    {
                        Results = "1";
                    }

                    XElement MsHead = new XElement("MessageHeader",
                        new XElement("MedicalInstitutionCode", HospCode),
                        new XElement("ArbitraryFileIdentifier", key));

                    // Only the insurance fields, birth date, sex and MedicalInformationRequest sit
                    // inside QualificationConfirmSearchInfo. The treatment flag, authentication
                    // and emergency elements after it are direct children of MessageBody.
                    XElement MsBody = new XElement("MessageBody",
                        new XElement("QualificationConfirmSearchInfo",
                        new XElement("InsurerNumber", Hoken.HokensyaNo.PadLeft(8, ' ')),
                        new XElement("InsuredCardSymbol", Hoken.Kigo),
                        new XElement("InsuredIdentificationNumber", Hoken.Bango),
                        new XElement("InsuredBranchNumber", Hoken.Eda),
                        new XElement("Birthdate", sBirth),
                        new XElement("Sex", sSex),
                        new XElement("MedicalInformationRequest",
                            new XElement("MedicalInformationType", iKbn.ToString()),
                            new XElement("MedicalInformationFileCategory", "1")
                            )),
                            new XElement("MedicalTreatmentFlag", "4"),
                            new XElement("TwoFacAuthCompFirst", twoFacA1),
                            new XElement("TwoFacAuthMethodFirst", "01"),
                            new XElement("TwoFacAuthCompSecond", twoFacA2),
                            new XElement("TwoFacAuthMethodSecond", "02"),
                            new XElement("EmergencyViewAuth", "1"),
                            new XElement("StatusOfEmergencyCon", Results));

                    Encoding enc = new UTF8Encoding(false);
                    XDocument dc = new XDocument(new XDeclaration("1.0", enc.WebName, ""), new XElement("XmlMsg", MsHead, MsBody));

                    //管理用にバックアップ
                    FileUty.Backup(this.sd, "req", sReqFile, dc, enc, "救急時医療情報要求バックアップファイル作成");

                    string sNewFile = Path.Combine(this.sd.appSettings.ReqDir, sReqFile);

                    //TCP送信用XMLファイル
                    using (XmlTextWriter writer = new XmlTextWriter(sNewFile, enc))
                    {
                        //XDocumentからファイル作成
                        dc.Save(writer);
                        if (this.sd.appSettings.ChkTrace)
                            TraceLog.Write(betten: "救急時医療情報要求ファイル作成 " + sNewFile, ex: null, id: "", method: MethodBase.GetCurrentMethod().Name);
                    }

                    // sFolder is passed through to ReadEmergencyFile, where the PDF entries of a
                    // ZIP reply are saved.
                    sRet = WatchEmergency(session, sFolder);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write("救急時医療情報要求ファイル作成 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
                sRet = "";
            }

            return sRet;
        }


        /// <summary>
        /// 救急時医療情報取得受取監視
        /// </summary>
        public string WatchEmergency(string sFileKey, string sFolder)
        {
            string ResFile = "";

            string sRet = "";

            string ResFilePattern = string.Format("OQSsiems01res_{0}.*", sFileKey);

            // There is no timeout text here. A missing reply returns empty, the same value a ZIP
            // whose last XML had no message returns.
            ResFile = ResFileSearch(ResFilePattern, "救急時医療情報", 0);
            if (StrUty.NotEmpty(ResFile))
            {
                sRet = ReadEmergencyFile(ResFile, sFolder);
            }

            return sRet;
        }


        /// <summary>
        /// 救急時医療情報取得結果XML読込み
        /// </summary>
        public string ReadEmergencyFile(string sResFile, string sFolder)
        {
            // sDateNm is built once per call, so every XML result of one reply is saved under the
            // same EMG_ folder name. Two replies read within the same second share that name.
            string sRet = "";

            //日時フォルダ名
            string sDateNm = "EMG_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            try
            {
                using (new WriteTrace(betten: "救急時医療情報取得結果XML読込", method: MethodBase.GetCurrentMethod().Name))
                {
                    // A ZIP reply is unpacked into the shared APPKEY temp folder used by the bulk
                    // readers.
                    if (Path.GetExtension(sResFile).ToUpper() == ".ZIP")
                    {
                        Encoding encoding = new UTF8Encoding(false);

                        //一時フォルダにzip解凍
                        string TempFolder = Path.Combine(Path.GetTempPath(), APPKEY);
                        if (Directory.Exists(TempFolder)) Directory.Delete(TempFolder, true);   // 例外で残った前回の展開分
                        ZipFile.ExtractToDirectory(sResFile, TempFolder, encoding);

                        //一時フォルダのファイルから取得結果読込
                        foreach (var file in Directory.GetFileSystemEntries(TempFolder, "*", SearchOption.AllDirectories))
                        {
                            // Every entry is checked, subfolders included. .pdf files go to
                            // sFolder through FileUty.SaveEmgPdfFile, .xml files are parsed, and
                            // other files and directories are ignored.
                            if (Path.GetExtension(file).ToUpper() == ".PDF")
                            {
                                FileUty.SaveEmgPdfFile(this.sd, sFolder, file);
                            }
                            else if (Path.GetExtension(file).ToUpper() == ".XML")
                            {
                                //ファイル読込
                                XDocument doc = XDocument.Load(file);

                                string ErrMes = "";
                                //取得結果読込
                                string resStats = StrUty.GetValue(doc.Descendants("SegmentOfResult"));
                                string date = StrUty.GetValue(doc.Descendants("ProcessExecutionTime"));
                                string UkeNo = StrUty.GetValue(doc.Descendants("ReceptionNumber"));
                                string count = StrUty.GetValue(doc.Descendants("NumberOfProcessingResult"));

                                // A rejected reply (SegmentOfResult not "1") reports its
                                // ErrorMessage and nothing is saved.
                                if (resStats != "1")
                                {
                                    //エラー
                                    ErrMes = StrUty.GetValue(doc.Descendants("ErrorMessage"));
                                }
                                else
                                {
                                    // For an accepted reply the processing message decides. Empty
                                    // means success and the document is saved; any text is treated
                                    // as an error and the document is not saved.
                                    ErrMes = StrUty.GetValue(doc.Descendants("ProcessingResultMessage"));

                                    if (StrUty.IsEmpty(ErrMes))
                                        FileUty.Save(this.sd, "result", sDateNm, Path.GetFileName(file), doc, encoding, "救急時医療情報取得結果保存");

                                }

                                if (StrUty.NotEmpty(ErrMes))
                                {
                                    ErrorLog.Write(ErrMes, null, "", MethodBase.GetCurrentMethod().Name);
                                }
                                // Only the last XML's message survives, so an empty return means
                                // the last XML read carried no error.
                                sRet = ErrMes;
                            }
                        }
                        //一時フォルダ削除
                        Directory.Delete(TempFolder, true);
                    }
                    else if (Path.GetExtension(sResFile).ToUpper() == ".ERR")
                    {
                        //ファイル読込
                        using (StreamReader reader = new StreamReader(sResFile))
                        {
                            // The whole .err file is returned as read. It is not deleted or backed
                            // up here.
                            sRet = reader.ReadToEnd();
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write("救急時医療情報取得結果XML読込 例外エラー", ex, "", MethodBase.GetCurrentMethod().Name);
                sRet = ex.Message;
            }

            return sRet;
        }

        /// <summary>
        /// Matches on sex and birth date only. Both birth dates pass through the same
        /// StrUty.GetSeireki formatting to yyyyMMdd before they are compared.
        /// </summary>
        private bool ComparePatient(PTList pt, Shikaku sk)
        {
            bool bRet = false;

            if (pt.Sex == sk.Sex && StrUty.GetSeireki(pt.Birth, "yyyyMMdd") == StrUty.GetSeireki(sk.Birth, "yyyyMMdd"))
            {
                bRet = true;
                // A match writes the insurance fields to TraceLog regardless of the ChkTrace
                // setting.
                TraceLog.Write(string.Format("{0},{1},{2},{3}", sk.H_bango, sk.Kigo, sk.Bango, sk.EdaBan), null, "", "ComparePatient");

            }

            return bRet;
        }

        // query1/session/key送出用FileKey取得
        private (string, string) GetKeyData()
        {
            //query1/session
            string session = APPKEY + DateTime.Now.ToString("MMddHHmmss");

            //query1/key
            string key = Guid.NewGuid().ToString("N");

            // The session is APPKEY followed by ten digits for month, day, hour, minute and
            // second, fifteen characters in all. It has no year and no fraction of a second, so
            // calls within the same second return the same session. The key is 32 hex digits, the
            // GUID without hyphens.
            return (session, key);
        }

        ///問合せppidに結果ファイル名が一致するか？
        private string ResFileSearch(string sChkFilePattern, string sFuncName, int iCount = 0)
        {
            // Returns a full path or empty. Empty covers a timeout, an .err reply and a listing
            // failure.
            string sRet = "";
            string sTimeOutMes = string.Format("{0}結果の取得がタイムアウトしました", sFuncName);

            try
            {
                // Every caller in this class passes 0, so the limit is SLEEP_COUNT polls.
                if (iCount == 0)
                    iCount = SLEEP_COUNT;

                // Each pass lists the matching entries. The first pass that finds any decides the
                // outcome without waiting; only empty passes sleep.
                for (int i = 0; i < iCount; ++i)
                {
                    // With a search pattern, GetFileSystemEntries matches directories as well as
                    // files, and the order of the result follows the file system.
                    string[] sFileList = Directory.GetFileSystemEntries(this.sd.appSettings.ResDir, sChkFilePattern);

                    if (sFileList.Length > 0)
                    {
                        sTimeOutMes = "";
                        foreach (string sCurFile in sFileList)
                        {
                            // An .err match throws with its own text as the message. The catch
                            // below logs it, and the caller gets empty, as on a timeout.
                            if (Path.GetExtension(sCurFile).ToUpper() == ".ERR")
                            {
                                throw new Exception(File.ReadAllText(sCurFile));
                            }
                            else if (Path.GetExtension(sCurFile).ToUpper() == ".PDF")
                            {
                                // A .pdf wins at once, even over matches listed before it.
                                sRet = Path.Combine(this.sd.appSettings.ResDir, sCurFile);
                                break;
                            }

                            // Otherwise the last other entry listed is kept. An .err listed after
                            // it still throws.
                            sRet = Path.Combine(this.sd.appSettings.ResDir, sCurFile);
                        }
                        // Leaves after the first non-empty listing. The timeout message was
                        // already cleared, so none is logged.
                        break;
                    }
                    // Only passes that found nothing reach this sleep.
                    Thread.Sleep(SLEEP_TIME);
                }

                // Still set only when every pass came back empty. The timeout is then logged and
                // the result stays empty.
                if (StrUty.NotEmpty(sTimeOutMes))
                {
                    ErrorLog.Write(sTimeOutMes, null, "", MethodBase.GetCurrentMethod().Name);
                }
            }
            catch (Exception ex)
            {
                // The path chosen so far is discarded, so an .err reply never yields a path.
                sRet = "";
                ErrorLog.Write("結果取得時にエラーが発生しました。詳細はログファイルを参照下さい", ex, "", MethodBase.GetCurrentMethod().Name);
            }

            return sRet;
        }
    }
}
