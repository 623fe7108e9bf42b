/*
 * Talks to a web API over HTTP POST with XML bodies. It reads and changes patient records and
 * their insurance (hoken) and public-expense (kouhi) lists. Each public method builds a request
 * body, takes a URL from the GetURL_* helpers and sends both through GetWebResponse. That call
 * sets process-wide ServicePointManager options, adds Basic authentication and a client
 * certificate, then returns the raw response text. Responses are parsed with XmlDocument, and an
 * Api_Result of "0000" counts as success. Write calls return "OK" or a message string. Patient
 * lookups refresh a QkanUserTable that the caller passes by ref: an empty or null table triggers a
 * full windowed fetch, and any other table triggers a fetch from today that is merged into
 * Program.qut.
 */
using System;
using System.Net;
using System.Xml;
using System.IO;
using System.Text;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace BulkConfirm
{
    /// <summary>
    /// Holds no connection between calls. Each request opens its own HttpWebRequest and reads its
    /// settings again from sd, so one instance can serve many calls in any order.
    /// </summary>
    class QkanConnect : IDisposable
    {
        /// <summary>
        /// Sent as the Content-Type header of every POST made by either GetWebResponse overload.
        /// </summary>
        readonly string CONTENT_TYPE = "application/xml";
        /// <summary>
        /// Milliseconds to sleep after the request body is written and before the response is
        /// requested, paid on every call.
        /// </summary>
        readonly int WAIT_TIME = 100;

        /// <summary>
        /// Only suppresses finalization. No field is closed or released here.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Settings source for host, port, credentials, certificate file and password, the TLS
        /// switches, the Kana mode and the patient-list window sizes. appSettings is read again at
        /// each use rather than cached.
        /// </summary>
        SetDoc sd = new SetDoc();

        //QKAN接続チェック
        public bool ConnectCheck(string sHost, string sPort, string sUser, string sPass, string sSSLFile, string sSSLPass, bool bTls13 = false)
        {
            // Uses the host, port, credentials and certificate passed in rather than those in sd.
            // Values can therefore be tried before they come from the settings.
            bool bConnect = false;
            try
            {
                // GetURL_Check removes one trailing slash, appends ":port" when a port is given
                // and adds the service-list path. An empty host throws inside it on url[-1]; that
                // is logged and yields "".
                string strURL = GetURL_Check(sHost, sPort);

                // Asks for the service list with an empty Target_Date. Only whether any body comes
                // back is used, not what it contains.
                string strBody = "<data>\r\n";
                strBody += "   <mservicelstreq type=\"record\">\r\n";
                strBody += "       <Target_Date type=\"string\"></Target_Date>\r\n";
                strBody += "   </mservicelstreq>\r\n";
                strBody += "</data>";

                // Goes through the seven-argument overload, which adds TLS 1.3 to the allowed
                // protocols only when bTls13 is true.
                string strResult = this.GetWebResponse(strURL, strBody, sUser, sPass, sSSLFile, sSSLPass, bTls13);
                // The XML is not parsed and Api_Result is not checked. A non-empty body of any
                // content makes the check succeed.
                bConnect = StrUty.NotEmpty(strResult);
            }
            catch (Exception ex)
            {
                // Any failure, including a WebException from the server or a bad URL, is rethrown
                // as a plain Exception carrying only the message. Callers cannot see the original
                // exception type or HTTP status.
                throw new Exception(ex.Message);
            }
            return bConnect;
        }

        //患者リスト取得
        public QkanUserTable GetPatientList()
        {
            // Stays null when every window fails, when iTimes is zero or less, or when any
            // exception occurs.
            QkanUserTable quTable = null;
            // iDays starts at 100 and iTimes at 10. Both are replaced by the QkanGetDays and
            // QkanGetTimes settings when those parse.
            int iDays = 100;
            int iTimes = 10;
            try
            {
                //取得日数取得
                int val = 0;
                // val is discarded. Once the setting's text form parses as an int, the setting
                // itself replaces the default.
                if (int.TryParse(sd.appSettings.QkanGetDays.ToString(), out val))
                {
                    iDays = sd.appSettings.QkanGetDays;
                }
                //取得期間取得
                if (int.TryParse(sd.appSettings.QkanGetTimes.ToString(), out val))
                {
                    iTimes = sd.appSettings.QkanGetTimes;
                }
                string strURL = GetURL_PatientList();

                // Walks backwards from today in iTimes consecutive windows of iDays days each, one
                // request per window.
                for (int n = 0; n < iTimes; n++)
                {
                    // With iDays = 100: n = 0 gives f = -100 and t = 0, so the window runs from
                    // 100 days ago to today. n = 1 gives -200 and -100. Neighbouring windows share
                    // their boundary date.
                    int f = (n + 1) * iDays * -1;
                    int t = (n + 0) * iDays * -1;

                    string date1, date2;
                    // DateTime.Now is read separately for each end, using the local clock, and
                    // only the date part is sent.
                    DateTime dt = DateTime.Now;
                    dt = dt.AddDays(f);
                    date1 = dt.ToString("yyyy-MM-dd");
                    dt = DateTime.Now;
                    dt = dt.AddDays(t);
                    date2 = dt.ToString("yyyy-MM-dd");

                    // The dates come from a fixed yyyy-MM-dd format and contain no XML special
                    // characters, so they are inserted without XmlText.
                    string strBody = "<data>\r\n";
                    strBody += "  <patientidlst1req type=\"record\">\r\n";
                    strBody += "    <Base_StartDate type=\"string\">" + date1 + "</Base_StartDate>\r\n";
                    strBody += "    <Base_EndDate type=\"string\">" + date2 + "</Base_EndDate>\r\n";
                    strBody += "  </patientidlst1req>\r\n";
                    strBody += "</data>";

                    // The two-argument overload takes the URL credentials, certificate and TLS
                    // choice from sd.
                    string strResult = this.GetWebResponse(strURL, strBody);
                    // An empty body skips this window without logging. An exception from the call
                    // jumps to the catch and throws away all windows gathered so far.
                    if (strResult != "")
                    {
                        // QkanUserTable is built from a file path, so each successful response is
                        // written to a temporary path. That path is scoped to this single
                        // iteration.
                        using (TempFile tmpfile = new TempFile())
                        {
                            XmlDocument doc = new XmlDocument();
                            // Malformed XML throws here and ends the whole fetch through the outer
                            // catch.
                            doc.Load(new StringReader(strResult));

                            // The XPath is relative to the document node, so it matches only when
                            // the root element is xmlio2.
                            XmlNode node = doc.SelectSingleNode("xmlio2/patientidlst1res/Api_Result");
                            if (node != null)
                            {
                                // Only "0000" is accepted. Any other code drops this window but
                                // lets later windows run.
                                if (node.InnerText == "0000")
                                {
                                    doc.Save(tmpfile.path);
                                    // The first window builds a table with no previous table. If
                                    // the first window failed, quTable is still null and later
                                    // windows pass that null in the same way.
                                    if (n == 0)
                                    {
                                        quTable = new QkanUserTable(tmpfile.path, null);
                                    }
                                    else
                                    {
                                        // Each later window builds a new table from its file plus
                                        // the table built so far. The result of each step replaces
                                        // quTable.
                                        quTable = new QkanUserTable(tmpfile.path, quTable);
                                    }
                                }
                                else
                                {
                                    // On a failure code the server's Api_Result_Message is logged
                                    // when present, and quTable keeps its earlier value.
                                    XmlNode msg = doc.SelectSingleNode("xmlio2/patientidlst1res/Api_Result_Message");
                                    if (msg != null)
                                    {
                                        ErrorLog.Write("WebQKAN：患者リスト取得エラー：" + msg.InnerText);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception discards even the windows that succeeded, so callers get null
                // rather than a partial list.
                quTable = null;
                ErrorLog.Write("WebQKAN：患者リスト取得エラー", ex);
            }
            if (quTable != null)
            {
                // Sorts by Patient_Id left-padded with '0' to ten characters, so numeric IDs order
                // by value: "9" becomes "0000000009" and sorts before "10", which becomes
                // "0000000010". IDs already ten or more characters long are compared unchanged.
                quTable.QkanUserList = quTable.QkanUserList.OrderBy(x => x.Patient_Id.PadLeft(10, '0')).ToList();
            }
            return quTable;
        }

        /// <summary>
        /// Fetches only patients from today's date and merges them into the shared Program.qut
        /// table instead of building the list from scratch.
        /// </summary>
        public QkanUserTable GetPatientListSabun()
        {
            QkanUserTable quTable = null;
            try
            {
                string strURL = GetURL_PatientList();

                string strBody = "<data>\r\n";
                strBody += "  <patientidlst1req type=\"record\">\r\n";
                // Only Base_StartDate is sent, set to today's local date. There is no Base_EndDate
                // element, unlike the windowed requests in GetPatientList.
                strBody += "    <Base_StartDate type=\"string\">" + DateTime.Now.ToString("yyyy-MM-dd") + "</Base_StartDate>\r\n";
                strBody += "  </patientidlst1req>\r\n";
                strBody += "</data>";

                string strResult = this.GetWebResponse(strURL, strBody);
                if (strResult != "")
                {
                    using (TempFile tmpfile = new TempFile())
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(new StringReader(strResult));

                        XmlNode node = doc.SelectSingleNode("xmlio2/patientidlst1res/Api_Result");
                        if (node != null)
                        {
                            if (node.InnerText == "0000")
                            {
                                doc.Save(tmpfile.path);
                                // The previous table here is Program.qut, not the table the
                                // GetPatient-style callers pass by ref. The merge is therefore
                                // based on whatever Program.qut holds at this moment.
                                quTable = new QkanUserTable(tmpfile.path, Program.qut);
                            }
                            else
                            {
                                XmlNode msg = doc.SelectSingleNode("xmlio2/patientidlst1res/Api_Result_Message");
                                if (msg != null)
                                {
                                    ErrorLog.Write("WebQKAN：患者リスト取得エラー：" + msg.InnerText);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure returns null, and callers store that null into their ref table.
                quTable = null;
                ErrorLog.Write("WebQKAN：患者リスト取得エラー", ex);
            }
            if (quTable != null)
            {
                // Same ten-digit zero-padded ordering as GetPatientList, so both paths return
                // lists in the same order.
                quTable.QkanUserList = quTable.QkanUserList.OrderBy(x => x.Patient_Id.PadLeft(10, '0')).ToList();
            }
            return quTable;
        }

        //患者リスト/患者ID
        public List<QkanUser> GetPatient(string sPtid, ref QkanUserTable quTable)
        {
            // A null or empty table triggers the full windowed fetch, and any other table triggers
            // the today-only fetch. The ref table is overwritten either way and becomes null if
            // the fetch fails.
            if (quTable == null || quTable.QkanUserList.Count == 0)
            {
                quTable = GetPatientList();
            }
            else
            {
                quTable = GetPatientListSabun();
            }

            List<QkanUser> lst = new List<QkanUser>();
            // If quTable came back null, the foreach throws NullReferenceException. That is logged
            // and an empty list is returned.
            try
            {
                foreach (QkanUser qu in quTable.QkanUserList)
                {
                    // Exact, case-sensitive string comparison of Patient_Id. The match is wrapped
                    // in new QkanUser(qu) before being added.
                    if (qu.Patient_Id == sPtid)
                    {
                        lst.Add(new QkanUser(qu));
                        // Stops at the first match, so the list holds zero or one entry.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write("WebQKAN：患者情報取得エラー", ex);
            }
            return lst;
        }

        public List<PTList> GetPtList(string sPtCode, ref QkanUserTable quTable)
        {
            // Same refresh rule as GetPatient: full fetch when the table is null or empty,
            // today-only fetch otherwise, and the ref table is replaced by the result.
            if (quTable == null || quTable.QkanUserList.Count == 0)
            {
                quTable = GetPatientList();
            }
            else
            {
                quTable = GetPatientListSabun();
            }

            List<PTList> lst = new List<PTList>();
            try
            {
                // Substring match on Patient_Code: "12" matches both "120" and "312". ToList
                // evaluates the filter before the loop, so a null Patient_Code throws before
                // anything is added and the list stays empty.
                foreach (QkanUser qu in quTable.QkanUserList.Where(x=>x.Patient_Code.Contains(sPtCode)).ToList())
                {
                    PTList ptl = new PTList();
                    ptl.ID = qu.Patient_Id;
                    ptl.PtID = qu.Patient_Code;
                    // Name and Kana join family and first parts with one space, e.g. "Family
                    // First".
                    ptl.Name = string.Format("{0} {1}", qu.Family_Name, qu.First_Name);
                    ptl.Kana = string.Format("{0} {1}", qu.Family_Name_Kana, qu.First_Name_Kana);
                    ptl.Sex = qu.Sex;
                    // Birth is StrUty.GetSeireki applied with the format argument "yyyyMMdd".
                    // GetPatientData fills Birthday with the "yyyy-MM-dd" argument instead.
                    ptl.Birth = StrUty.GetSeireki(qu.Birthday, "yyyyMMdd");
                    lst.Add(ptl);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write("WebQKAN：患者情報取得エラー", ex);
            }
            return lst;
        }

        public List<PTList> GetPtListName(string name, ref QkanUserTable quTable)
        {
            // Same refresh rule as the other lookups. The ref table is replaced by the freshly
            // fetched table, or by null.
            if (quTable == null || quTable.QkanUserList.Count == 0)
            {
                quTable = GetPatientList();
            }
            else
            {
                quTable = GetPatientListSabun();
            }

            List<PTList> lst = new List<PTList>();
            try
            {
                // Matches when either the family or the first name contains the text. An empty
                // name matches every patient, because String.Contains("") is true.
                foreach (QkanUser qu in quTable.QkanUserList.Where(x => x.Family_Name.Contains(name) || x.First_Name.Contains(name)).ToList())
                {
                    PTList ptl = new PTList();
                    ptl.ID = qu.Patient_Id;
                    ptl.PtID = qu.Patient_Code;
                    ptl.Name = string.Format("{0} {1}", qu.Family_Name, qu.First_Name);
                    ptl.Kana = string.Format("{0} {1}", qu.Family_Name_Kana, qu.First_Name_Kana);
                    ptl.Sex = qu.Sex;
                    // Fields are copied the same way as in GetPtList, so both searches return rows
                    // in the same shape.
                    ptl.Birth = StrUty.GetSeireki(qu.Birthday, "yyyyMMdd");
                    lst.Add(ptl);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write("WebQKAN：患者情報取得エラー", ex);
            }
            return lst;
        }

        //患者リスト/生年月日/性別
        public List<QkanUser> GetPatient(string sBirth, string sSex, ref QkanUserTable quTable)
        {
            // Same refresh rule as the other lookups. The ref table is replaced before searching.
            if (quTable == null || quTable.QkanUserList.Count == 0)
            {
                quTable = GetPatientList();
            }
            else
            {
                quTable = GetPatientListSabun();
            }

            List<QkanUser> lst = new List<QkanUser>();
            try
            {
                // An explicit null guard, so a failed fetch gives an empty list here without going
                // through the catch.
                if (quTable != null)
                {
                    foreach (QkanUser qu in quTable.QkanUserList)
                    {
                        // sBirth is converted with the "yyyy-MM-dd" argument on every row and
                        // compared with the stored Birthday. Sex is compared as exact text, so the
                        // caller must pass it in the same form the table stores.
                        if (qu.Birthday == StrUty.GetSeireki(sBirth, "yyyy-MM-dd") && qu.Sex == sSex)
                        {
                            // Each match costs one extra request for full details. GetPatientData
                            // returns null on an exception, so the list can hold null entries.
                            lst.Add(GetPatientData(qu.Patient_Id));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write("WebQKAN：患者情報取得エラー", ex);
            }
            return lst;
        }

        //患者詳細情報
        public QkanUser GetPatientData(string sPtid)
        {
            // Starts as a blank object. When the body is empty or Api_Result is not "0000", that
            // blank object is returned rather than null.
            QkanUser qku = new QkanUser();
            try
            {
                string strURL = GetURL_PatientData();

                string strBody = "<data>\r\n";
                strBody += "  <iryopatientinfv2req type=\"record\">\r\n";
                // The ID goes through XmlText, which escapes XML special characters and turns null
                // into an empty element.
                strBody += "    <Patient_Id type=\"integer\">" + XmlText(sPtid) + "</Patient_Id>\r\n";
                strBody += "  </iryopatientinfv2req>\r\n";
                strBody += "</data>";

                string strResult = this.GetWebResponse(strURL, strBody);
                if (strResult != "")
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(new StringReader(strResult));
                    // The XPaths below start with '/', so they are evaluated from the document
                    // root whichever node is passed.
                    XmlNode node = doc.DocumentElement;

                    // GetInnerText returns "" for a missing node, so a response without Api_Result
                    // counts as failure.
                    if (GetInnerText(node, "/xmlio2/iryopatientinfv2res/Api_Result") == "0000")
                    {
                        // If the response node is missing, patNode is null. GetInnerText swallows
                        // the resulting errors and each field below becomes "".
                        XmlNode patNode = node.SelectSingleNode("/xmlio2/iryopatientinfv2res");
                        qku.Update_Key = GetInnerText(patNode, "Update_Key");
                        qku.Patient_Id = GetInnerText(patNode, "Patient_Id");
                        qku.Patient_Code = GetInnerText(patNode, "Patient_Code");
                        qku.Family_Name = GetInnerText(patNode, "Patient_Family_Name");
                        qku.First_Name = GetInnerText(patNode, "Patient_First_Name");
                        qku.Family_Name_Kana = GetInnerText(patNode, "Patient_Family_Kana");
                        qku.First_Name_Kana = GetInnerText(patNode, "Patient_First_Kana");
                        // Sex and Birthday pass through StrUty helpers. Every other field is
                        // stored as the trimmed element text.
                        qku.Sex = StrUty.GetSex(GetInnerText(patNode, "Patient_Sex"));
                        qku.Birthday = StrUty.GetSeireki(GetInnerText(patNode, "Patient_Birthday"), "yyyy-MM-dd");
                        qku.Tel_First = GetInnerText(patNode, "Patient_Tel_First");
                        qku.Tel_Second = GetInnerText(patNode, "Patient_Tel_Second");
                        qku.Tel_Third = GetInnerText(patNode, "Patient_Tel_Third");
                        qku.Zip_First = GetInnerText(patNode, "Patient_Zip_First");
                        qku.Zip_Second = GetInnerText(patNode, "Patient_Zip_Second");
                        qku.Show_Flag = GetInnerText(patNode, "Show_Flag");
                        qku.Delete_Flag = GetInnerText(patNode, "Delete_Flag");
                        qku.Address_First = GetInnerText(patNode, "Address_First");
                        qku.Address_Second = GetInnerText(patNode, "Address_Second");
                        qku.Address_Third = GetInnerText(patNode, "Address_Third");

                        qku.HokenList = new List<QkanHoken>();
                        // Adds one QkanHoken per PatientIryoHistory_Information_child in document
                        // order. No children gives an empty, non-null list.
                        foreach (XmlNode hnode in node.SelectNodes("/xmlio2/iryopatientinfv2res/PatientIryoHistory_Information/PatientIryoHistory_Information_child"))
                        {
                            QkanHoken k = new QkanHoken();
                            k.Updatekey = GetInnerText(hnode, "Update_Key");
                            k.H_bango = GetInnerText(hnode, "Insurer_Id");
                            k.Kigo = GetInnerText(hnode, "Insured_Id_Kigou");
                            k.Bango = GetInnerText(hnode, "Insured_Id_Bangou");
                            k.EdaBan = GetInnerText(hnode, "Insured_Id_Edaban");
                            k.Rate = GetInnerText(hnode, "Insure_Rate");
                            k.Kbn = GetInnerText(hnode, "Insure_Type1");
                            k.HonKzkKbn = GetInnerText(hnode, "Insure_Type2");
                            k.StartDate = GetInnerText(hnode, "Insure_Valid_Start");
                            k.EndDate = GetInnerText(hnode, "Insure_Valid_End");
                            k.Kougaku = GetInnerText(hnode, "Kougaku_Ryouyouhi");
                            k.Jiyuu = GetInnerText(hnode, "Shokumujounojiyuu");
                            k.Memo = GetInnerText(hnode, "Memo");
                            qku.HokenList.Add(k);
                        }
                        qku.KouhiList = new List<QkanKouhi>();
                        // Same pattern for public-expense entries. KouhiList is always set to a
                        // list on the success path, even when it is empty.
                        foreach (XmlNode knode in node.SelectNodes("/xmlio2/iryopatientinfv2res/PatientIryoKohi_Information/PatientIryoKohi_Information_child"))
                        {
                            QkanKouhi k = new QkanKouhi();
                            k.UpdateKey = GetInnerText(knode, "Update_Key");
                            k.Type = GetInnerText(knode, "Kohi_Type");
                            k.FutanNo = GetInnerText(knode, "Insurer_Id");
                            k.JyukyushaNo = GetInnerText(knode, "Kohi_Recipient_No");
                            k.StartDate = GetInnerText(knode, "Kohi_Valid_Start");
                            k.EndDate = GetInnerText(knode, "Kohi_Valid_End");
                            k.FutanRatio = GetInnerText(knode, "Self_Pay");
                            qku.KouhiList.Add(k);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only an exception produces null; a server-side failure code does not.
                qku = null;
                ErrorLog.Write("WebQKAN：患者詳細情報取得エラー", ex);
            }
            return qku;
        }

        //患者登録
        public string AddPatient(ref QkanUser qku)
        {
            // Returns "OK" on success, otherwise a message. On success only, the caller's QkanUser
            // gets the Patient_Id and Update_Key the server assigned.
            string errStr = "";

            string strURL = GetURL_AddPatient();
            string strBody = GetRequest_AddData(qku);

            // Called outside the try, so network, certificate and HTTP-status exceptions from
            // GetWebResponse propagate to the caller instead of becoming a message.
            string strResult = this.GetWebResponse(strURL, strBody);
            if (StrUty.NotEmpty(strResult))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(new StringReader(strResult));
                    XmlNode node = doc.DocumentElement;
                    // On failure, later messages take precedence. Api_Result_Message is replaced
                    // by the warning message when the warning code is non-empty and not "000", and
                    // then by Patient_Result_Message under the same test. When both codes are set,
                    // the Patient_Result_Message is returned.
                    string sResult = GetInnerText(node, "/xmlio2/patientaddres/Api_Result");
                    if (sResult == "0000")
                    {
                        errStr = "OK";
                        qku.Patient_Id = GetInnerText(node, "/xmlio2/patientaddres/Patient_Id");
                        qku.Update_Key = GetInnerText(node, "/xmlio2/patientaddres/Update_Key");
                    }
                    else
                    {
                        //エラー、警告はxmlio2/patientaddres/Api_Result_Message
                        errStr = GetInnerText(node, "/xmlio2/patientaddres/Api_Result_Message");
                        // SelectSingleNode reads only the first warning child, so any further
                        // warnings are not reported.
                        sResult = GetInnerText(node, "/xmlio2/patientaddres/Patient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning");
                        if (StrUty.NotEmpty(sResult) && sResult != "000")
                        {
                            //警告はPatient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning_Message
                            errStr = GetInnerText(node, "/xmlio2/patientaddres/Patient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning_Message");
                        }

                        sResult = GetInnerText(node, "/xmlio2/patientaddres/Patient_Message_Information/Patient_Message_Info/Patient_Message_Info_child/Patient_Result");
                        if (StrUty.NotEmpty(sResult) && sResult != "000")
                        {
                            errStr = GetInnerText(node, "/xmlio2/patientaddres/Patient_Message_Information/Patient_Message_Info/Patient_Message_Info_child/Patient_Result_Message");
                        }
                        // The chosen message is both logged and returned, so the caller sees the
                        // same text as the log.
                        ErrorLog.Write(errStr);
                    }
                }
                catch (Exception ex)
                {
                    // A parse failure gets a fixed prefix plus the exception message, while only
                    // the bare message goes to the log.
                    errStr = "WebQKAN：患者情報登録に失敗しました\r\n" + ex.Message;
                    ErrorLog.Write(ex.Message);
                }
            }
            else
            {
                // Reached when the server returns an empty body without throwing.
                errStr = "WebQKAN：患者情報が登録できませんでした";
                ErrorLog.Write(errStr);
            }
            return errStr;
        }

        //患者更新
        public string UpdatePatient(ref QkanUser qku)
        {
            // Returns "OK" or a message, like AddPatient. Only Update_Key is written back into the
            // caller's object.
            string errStr = "";

            string strURL = GetURL_UpdatePatient();
            // The body carries Request_Number 02 and the caller's current Update_Key together with
            // the editable fields.
            string strBody = GetRequest_UpdateData(qku);

            string strResult = this.GetWebResponse(strURL, strBody);
            // Network exceptions from the call above are not caught here and reach the caller.
            if (StrUty.NotEmpty(strResult))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(new StringReader(strResult));
                    XmlNode node = doc.DocumentElement;
                    string sResult = GetInnerText(node, "/xmlio2/patientmodres/Api_Result");
                    // "W001" is also accepted as success here. AddPatient and DeletePatient accept
                    // only "0000".
                    if (sResult == "0000" || sResult == "W001")
                    {
                        errStr = "OK";
                        // The new Update_Key replaces the old one, so a following update or delete
                        // on this object sends the refreshed key.
                        qku.Update_Key = GetInnerText(node, "/xmlio2/patientmodres/Update_Key");
                    }
                    else
                    {
                        //エラー、警告はxmlio2/patientmodres/Api_Result_Message
                        errStr = GetInnerText(node, "/xmlio2/patientmodres/Api_Result_Message");
                        // Same precedence as AddPatient: Patient_Result_Message over the warning
                        // message over Api_Result_Message.
                        sResult = GetInnerText(node, "/xmlio2/patientmodres/Patient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning");
                        if (StrUty.NotEmpty(sResult) && sResult != "000")
                        {
                            //警告はPatient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning_Message
                            errStr = GetInnerText(node, "/xmlio2/patientmodres/Patient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning_Message");
                        }

                        sResult = GetInnerText(node, "/xmlio2/patientmodres/Patient_Message_Information/Patient_Message_Info/Patient_Message_Info_child/Patient_Result");
                        if (StrUty.NotEmpty(sResult) && sResult != "000")
                        {
                            errStr = GetInnerText(node, "/xmlio2/patientmodres/Patient_Message_Information/Patient_Message_Info/Patient_Message_Info_child/Patient_Result_Message");
                        }
                        ErrorLog.Write(errStr);
                    }
                }
                catch (Exception ex)
                {
                    // Parse failures return a prefixed message and log the bare exception text.
                    errStr = "WebQKAN：患者情報更新に失敗しました\r\n" + ex.Message;
                    ErrorLog.Write(ex.Message);
                }
            }
            else
            {
                // Empty response body without an exception.
                errStr = "WebQKAN：患者情報が更新できませんでした";
                ErrorLog.Write(errStr);
            }
            return errStr;
        }

        //患者削除
        public string DeletePatient(ref QkanUser qku)
        {
            // Returns "OK" or a message. On success Patient_Id and Update_Key are read back into
            // the caller's object.
            string errStr = "";

            // Deletion goes to the same patientmod endpoint as updates. Only the body's
            // Request_Number 03 tells them apart.
            string strURL = GetURL_UpdatePatient();
            string strBody = GetRequest_DeleteData(qku);

            string strResult = this.GetWebResponse(strURL, strBody);
            if (StrUty.NotEmpty(strResult))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(new StringReader(strResult));
                    XmlNode node = doc.DocumentElement;
                    string sResult = GetInnerText(node, "/xmlio2/patientmodres/Api_Result");
                    // Only "0000" counts as success; "W001" is not accepted here, unlike
                    // UpdatePatient.
                    if (sResult == "0000")
                    {
                        errStr = "OK";
                        qku.Patient_Id = GetInnerText(node, "/xmlio2/patientmodres/Patient_Id");
                        qku.Update_Key = GetInnerText(node, "/xmlio2/patientmodres/Update_Key");
                    }
                    else
                    {
                        //エラー、警告はxmlio2/patientmodres/Api_Result_Message
                        errStr = GetInnerText(node, "/xmlio2/patientmodres/Api_Result_Message");
                        // Same message precedence as AddPatient and UpdatePatient.
                        sResult = GetInnerText(node, "/xmlio2/patientmodres/Patient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning");
                        if (StrUty.NotEmpty(sResult) && sResult != "000")
                        {
                            //警告はPatient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning_Message
                            errStr = GetInnerText(node, "/xmlio2/patientmodres/Patient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning_Message");
                        }

                        sResult = GetInnerText(node, "/xmlio2/patientmodres/Patient_Message_Information/Patient_Message_Info/Patient_Message_Info_child/Patient_Result");
                        if (StrUty.NotEmpty(sResult) && sResult != "000")
                        {
                            errStr = GetInnerText(node, "/xmlio2/patientmodres/Patient_Message_Information/Patient_Message_Info/Patient_Message_Info_child/Patient_Result_Message");
                        }
                        ErrorLog.Write(errStr);
                    }
                }
                catch (Exception ex)
                {
                    errStr = "WebQKAN：患者情報削除に失敗しました\r\n" + ex.Message;
                    ErrorLog.Write(ex.Message);
                }
            }
            else
            {
                errStr = "WebQKAN：患者情報が削除できませんでした";
                ErrorLog.Write(errStr);
            }
            return errStr;
        }

        //患者保険登録
        public string AddHoken(QkanUser qku)
        {
            // The single-object and single-entry overloads all funnel into the list version, so
            // there is one request per call however many entries are sent.
            return AddHoken(qku.Patient_Id, qku.HokenList);
        }
        public string AddHoken(string sPtid, QkanHoken qh)
        {
            List<QkanHoken> lst = new List<QkanHoken>();
            // Wraps one entry in a new list so it goes out in the same array-shaped body.
            lst.Add(qh);
            return AddHoken(sPtid, lst);
        }
        public string AddHoken(string sPtid, List<QkanHoken> hokenlist)
        {
            // Returns "OK" or a message. Nothing is written back into the entries on success.
            string errStr = "";

            string strURL = GetURL_HokenUpdate();
            // Request_Number 01 with no per-entry Update_Key.
            string strBody = GetRequest_HokenAdd(sPtid, hokenlist);

            // Exceptions from the request propagate to the caller; only parse errors are caught
            // below.
            string strResult = this.GetWebResponse(strURL, strBody);
            if (StrUty.NotEmpty(strResult))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(new StringReader(strResult));
                    XmlNode node = doc.DocumentElement;
                    // The response root is iryohistorymodv2res for both adding and updating
                    // insurance entries.
                    string sResult = GetInnerText(node, "/xmlio2/iryohistorymodv2res/Api_Result");
                    if (sResult == "0000")
                    {
                        errStr = "OK";
                    }
                    else
                    {
                        //エラー、警告はxmlio2/iryohistorymodv2res/Api_Result_Message
                        errStr = GetInnerText(node, "/xmlio2/iryohistorymodv2res/Api_Result_Message");
                        // Same warning and Patient_Result precedence as the patient calls, read
                        // from the insurance response root.
                        sResult = GetInnerText(node, "/xmlio2/iryohistorymodv2res/Patient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning");
                        if (StrUty.NotEmpty(sResult) && sResult != "000")
                        {
                            //警告はPatient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning_Message
                            errStr = GetInnerText(node, "/xmlio2/iryohistorymodv2res/Patient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning_Message");
                        }

                        sResult = GetInnerText(node, "/xmlio2/iryohistorymodv2res/Patient_Message_Information/Patient_Message_Info/Patient_Message_Info_child/Patient_Result");
                        if (StrUty.NotEmpty(sResult) && sResult != "000")
                        {
                            errStr = GetInnerText(node, "/xmlio2/iryohistorymodv2res/Patient_Message_Information/Patient_Message_Info/Patient_Message_Info_child/Patient_Result_Message");
                        }
                        ErrorLog.Write(errStr);
                    }
                }
                catch (Exception ex)
                {
                    errStr = "WebQKAN：患者保険情報登録に失敗しました\r\n" + ex.Message;
                    ErrorLog.Write(ex.Message);
                }
            }
            else
            {
                errStr = "WebQKAN：患者保険情報が登録できませんでした";
                ErrorLog.Write(errStr);
            }
            return errStr;
        }

        //患者保険更新
        public string UpdateHoken(QkanUser qku)
        {
            // Sends the whole HokenList of the given patient in one request.
            return UpdateHoken(qku.Patient_Id, qku.HokenList);
        }
        public string UpdateHoken(string sPtid, QkanHoken qh)
        {
            List<QkanHoken> lst = new List<QkanHoken>();
            lst.Add(qh);
            return UpdateHoken(sPtid, lst);
        }
        public string UpdateHoken(string sPtid, List<QkanHoken> hokenlist)
        {
            string errStr = "";

            string strURL = GetURL_HokenUpdate();
            // Request_Number 02. Each entry's Updatekey is sent so the server can match existing
            // records.
            string strBody = GetRequest_HokenUpdate(sPtid, hokenlist);

            string strResult = this.GetWebResponse(strURL, strBody);
            if (StrUty.NotEmpty(strResult))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(new StringReader(strResult));
                    XmlNode node = doc.DocumentElement;
                    string sResult = GetInnerText(node, "/xmlio2/iryohistorymodv2res/Api_Result");
                    // Only "0000" is success. Entries are not refreshed with new keys afterwards,
                    // so callers needing fresh keys must fetch them through GetPatientData.
                    if (sResult == "0000")
                    {
                        errStr = "OK";
                    }
                    else
                    {
                        //エラー、警告はxmlio2/iryohistorymodv2res/Api_Result_Message
                        errStr = GetInnerText(node, "/xmlio2/iryohistorymodv2res/Api_Result_Message");
                        // Same message precedence as AddHoken.
                        sResult = GetInnerText(node, "/xmlio2/iryohistorymodv2res/Patient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning");
                        if (StrUty.NotEmpty(sResult) && sResult != "000")
                        {
                            //警告はPatient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning_Message
                            errStr = GetInnerText(node, "/xmlio2/iryohistorymodv2res/Patient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning_Message");
                        }

                        sResult = GetInnerText(node, "/xmlio2/iryohistorymodv2res/Patient_Message_Information/Patient_Message_Info/Patient_Message_Info_child/Patient_Result");
                        if (StrUty.NotEmpty(sResult) && sResult != "000")
                        {
                            errStr = GetInnerText(node, "/xmlio2/iryohistorymodv2res/Patient_Message_Information/Patient_Message_Info/Patient_Message_Info_child/Patient_Result_Message");
                        }
                        ErrorLog.Write(errStr);
                    }
                }
                catch (Exception ex)
                {
                    errStr = "WebQKAN：患者保険情報更新に失敗しました\r\n" + ex.Message;
                    ErrorLog.Write(ex.Message);
                }
            }
            else
            {
                errStr = "WebQKAN：患者保険情報が更新できませんでした";
                ErrorLog.Write(errStr);
            }
            return errStr;
        }

        //患者公費登録
        public string AddKouhi(QkanUser qku)
        {
            // Sends the whole KouhiList of the given patient in one request.
            return AddKouhi(qku.Patient_Id, qku.KouhiList);
        }
        public string AddKouhi(string sPtid, QkanKouhi qk)
        {
            List<QkanKouhi> lst = new List<QkanKouhi>();
            lst.Add(qk);
            return AddKouhi(sPtid, lst);
        }
        public string AddKouhi(string sPtid, List<QkanKouhi> kouhilist)
        {
            string errStr = "";

            // Both adding and updating public-expense entries go to the iryokohimod endpoint; the
            // body's Request_Number chooses the action.
            string strURL = GetURL_KouhiUpdate();
            string strBody = GetRequest_KouhiAdd(sPtid, kouhilist);

            string strResult = this.GetWebResponse(strURL, strBody);
            if (StrUty.NotEmpty(strResult))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(new StringReader(strResult));
                    XmlNode node = doc.DocumentElement;
                    // The response root checked is iryokohimodres.
                    string sResult = GetInnerText(node, "/xmlio2/iryokohimodres/Api_Result");
                    if (sResult == "0000")
                    {
                        errStr = "OK";
                    }
                    else
                    {
                        //エラー、警告はxmlio2/iryokohimodres/Api_Result_Message
                        errStr = GetInnerText(node, "/xmlio2/iryokohimodres/Api_Result_Message");
                        // Same message precedence as the other write calls.
                        sResult = GetInnerText(node, "/xmlio2/iryokohimodres/Patient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning");
                        if (StrUty.NotEmpty(sResult) && sResult != "000")
                        {
                            //警告はPatient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning_Message
                            errStr = GetInnerText(node, "/xmlio2/iryokohimodres/Patient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning_Message");
                        }

                        sResult = GetInnerText(node, "/xmlio2/iryokohimodres/Patient_Message_Information/Patient_Message_Info/Patient_Message_Info_child/Patient_Result");
                        if (StrUty.NotEmpty(sResult) && sResult != "000")
                        {
                            errStr = GetInnerText(node, "/xmlio2/iryokohimodres/Patient_Message_Information/Patient_Message_Info/Patient_Message_Info_child/Patient_Result_Message");
                        }
                        ErrorLog.Write(errStr);
                    }
                }
                catch (Exception ex)
                {
                    errStr = "WebQKAN：患者保険情報登録に失敗しました\r\n" + ex.Message;
                    ErrorLog.Write(ex.Message);
                }
            }
            else
            {
                errStr = "WebQKAN：患者保険情報が登録できませんでした";
                ErrorLog.Write(errStr);
            }
            return errStr;
        }

        //患者公費更新
        public string UpdateKouhi(QkanUser qku)
        {
            // Funnels to the list overload like UpdateHoken.
            return UpdateKouhi(qku.Patient_Id, qku.KouhiList);
        }
        public string UpdateKouhi(string sPtid, QkanKouhi qk)
        {
            List<QkanKouhi> lst = new List<QkanKouhi>();
            lst.Add(qk);
            return UpdateKouhi(sPtid, lst);
        }
        public string UpdateKouhi(string sPtid, List<QkanKouhi> kouhilist)
        {
            string errStr = "";

            string strURL = GetURL_KouhiUpdate();
            // Request_Number 02, with each entry's UpdateKey included.
            string strBody = GetRequest_KouhiUpdate(sPtid, kouhilist);

            string strResult = this.GetWebResponse(strURL, strBody);
            if (StrUty.NotEmpty(strResult))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(new StringReader(strResult));
                    XmlNode node = doc.DocumentElement;
                    // Only "0000" counts as success.
                    string sResult = GetInnerText(node, "/xmlio2/iryokohimodres/Api_Result");
                    if (sResult == "0000")
                    {
                        errStr = "OK";
                    }
                    else
                    {
                        //エラー、警告はxmlio2/iryokohimodres/Api_Result_Message
                        errStr = GetInnerText(node, "/xmlio2/iryokohimodres/Api_Result_Message");
                        // Same message precedence as the other write calls.
                        sResult = GetInnerText(node, "/xmlio2/iryokohimodres/Patient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning");
                        if (StrUty.NotEmpty(sResult) && sResult != "000")
                        {
                            //警告はPatient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning_Message
                            errStr = GetInnerText(node, "/xmlio2/iryokohimodres/Patient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning_Message");
                        }

                        sResult = GetInnerText(node, "/xmlio2/iryokohimodres/Patient_Message_Information/Patient_Message_Info/Patient_Message_Info_child/Patient_Result");
                        if (StrUty.NotEmpty(sResult) && sResult != "000")
                        {
                            errStr = GetInnerText(node, "/xmlio2/iryokohimodres/Patient_Message_Information/Patient_Message_Info/Patient_Message_Info_child/Patient_Result_Message");
                        }
                        ErrorLog.Write(errStr);
                    }
                }
                catch (Exception ex)
                {
                    errStr = "WebQKAN：患者保険情報登録に失敗しました\r\n" + ex.Message;
                    ErrorLog.Write(ex.Message);
                }
            }
            else
            {
                errStr = "WebQKAN：患者保険情報が登録できませんでした";
                ErrorLog.Write(errStr);
            }
            return errStr;
        }

        /// <summary>
        /// Sets the text of one element under /data/patientmodreq in an already parsed request
        /// document. A missing element is ignored and XPath errors are logged. The path is
        /// absolute, so root may be any node of that document.
        /// </summary>
        private void SetPatientData(ref XmlNode root, string sNode, string sValue)
        {
            try
            {
                XmlNode node = root.SelectSingleNode("/data/patientmodreq/" + sNode);
                if (node != null)
                {
                    node.InnerText = sValue;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write(ex.Message);
            }
        }

        /// <summary>
        /// Same as SetPatientData but under the HealthInsurance_Information element. Only the first
        /// matching element is changed.
        /// </summary>
        private void SetHokenData(ref XmlNode root, string sNode, string sValue)
        {
            try
            {
                XmlNode node = root.SelectSingleNode("/data/patientmodreq/HealthInsurance_Information/" + sNode);
                if (node != null)
                {
                    node.InnerText = sValue;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write(ex.Message);
            }
        }

        /// <summary>
        /// Targets only the first PublicInsurance_Information_child that has the named element.
        /// </summary>
        private void SetKouhiData(ref XmlNode root, string sNode, string sValue)
        {
            try
            {
                XmlNode node = root.SelectSingleNode("/data/patientmodreq/HealthInsurance_Information/PublicInsurance_Information/PublicInsurance_Information_child/" + sNode);
                if (node != null)
                {
                    node.InnerText = sValue;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write(ex.Message);
            }
        }

        /// <summary>
        /// Picks the iIndex-th match, counting from zero. An index past the end gives null from
        /// XmlNodeList, so nothing is set, and any exception is swallowed without logging.
        /// </summary>
        private void SetKouhiData(ref XmlNode root, int iIndex, string sNode, string sValue)
        {
            try
            {
                XmlNode node = root.SelectNodes("/data/patientmodreq/HealthInsurance_Information/PublicInsurance_Information/PublicInsurance_Information_child/" + sNode)[iIndex];
                if (node != null)
                {
                    node.InnerText = sValue;
                }
            }
            catch { }
        }

        //ＵＲＬ取得
        private string GetServerURL()
        {
            string url = "";
            try
            {
                url = sd.appSettings.QkanHost;
                // The length check lets an empty host pass through as "".
                if (url.Length > 0 && url[url.Length - 1] == '/')
                {
                    url = url.Substring(0, url.Length - 1);
                }
                if (sd.appSettings.QkanPort != "")
                {
                    url = url + ":" + sd.appSettings.QkanPort;
                }
            }
            catch (Exception ex)
            {
                // On failure the base becomes "", so every endpoint URL is left as just its path.
                ErrorLog.Write(ex.Message);
                url = "";
            }
            return url;
        }
        //ＵＲＬ取得
        private string GetURL_Check(string sHost, string sPort)
        {
            string url = "";
            try
            {
                // Unlike GetServerURL there is no length check, so an empty host throws on url[-1]
                // and is logged.
                url = sHost;
                if (url[url.Length - 1] == '/')
                {
                    url = url.Substring(0, url.Length - 1);
                }
                if (sPort != "")
                {
                    url = url + ":" + sPort;
                }
                url = url + "/api/mst01/mservicelst";
            }
            catch (Exception ex)
            {
                ErrorLog.Write(ex.Message);
                url = "";
            }
            return url;
        }
        //ＵＲＬ取得
        private string GetURL_PatientList()
        {
            // Each endpoint is the base from GetServerURL plus a fixed path, and the settings are
            // read on every call.
            return string.Format("{0}/api/patient01/patientidlst1", GetServerURL());
        }
        //ＵＲＬ取得
        private string GetURL_PatientData()
        {
            // Endpoint for one patient's details including insurance and public-expense histories.
            return string.Format("{0}/api/iryopatient01/iryopatientinfv2", GetServerURL());
        }
        // ＵＲＬ取得
        private string GetURL_AddPatient()
        {
            // Endpoint used by AddPatient.
            return string.Format("{0}/api/patient01/patientadd", GetServerURL());
        }
        // ＵＲＬ取得
        private string GetURL_UpdatePatient()
        {
            // Shared by UpdatePatient and DeletePatient.
            return string.Format("{0}/api/patient01/patientmod", GetServerURL());
        }
        //ＵＲＬ取得
        private string GetURL_HokenUpdate()
        {
            // Shared by AddHoken and UpdateHoken.
            return string.Format("{0}/api/iryopatient01/iryohistorymodv2", GetServerURL());
        }
        //ＵＲＬ取得
        private string GetURL_KouhiUpdate()
        {
            // Shared by AddKouhi and UpdateKouhi.
            return string.Format("{0}/api/iryopatient01/iryokohimod", GetServerURL());
        }
        //ＵＲＬ取得
        private string GetURL_HaitaKaijo()
        {
            // Unlike the other endpoints this path starts with api21 rather than api.
            return string.Format("{0}/api21/medicalmodv37", GetServerURL());
        }

        //リクエストデータ作成(Add)
        private string GetRequest_AddData(QkanUser qku)
        {
            //カナデータ、全角半角ひらがなで送信の場合
            string katakana_surname = qku.Family_Name_Kana;
            // Kana setting 0, 1 or 2 picks GetHankaku, GetZenkaku or GetHiragana for both kana
            // names. Any other value sends them unchanged.
            string katakana_name = qku.First_Name_Kana;
            switch (sd.appSettings.Kana)
            {
                case 0:
                    katakana_surname = StrUty.GetHankaku(katakana_surname);
                    katakana_name = StrUty.GetHankaku(katakana_name);
                    break;

                case 1:
                    katakana_surname = StrUty.GetZenkaku(katakana_surname);
                    katakana_name = StrUty.GetZenkaku(katakana_name);
                    break;

                case 2:
                    katakana_surname = StrUty.GetHiragana(katakana_surname);
                    katakana_name = StrUty.GetHiragana(katakana_name);
                    break;
            }

            // Sends names, kana, sex, birthday, both zip parts and address second and third. No
            // other QkanUser field, such as Address_First or the phone numbers, is included. Each
            // value is escaped by XmlText.
            return "<data>\r\n" +
                    "   <patientaddreq type=\"record\">\r\n" +
                    "       <Patient_Family_Name type=\"string\">" + XmlText(qku.Family_Name) + "</Patient_Family_Name>\r\n" +
                    "       <Patient_First_Name type=\"string\">" + XmlText(qku.First_Name) + "</Patient_First_Name>\r\n" +
                    "       <Patient_Family_Kana type=\"string\">" + XmlText(katakana_surname) + "</Patient_Family_Kana>\r\n" +
                    "       <Patient_First_Kana type=\"string\">" + XmlText(katakana_name) + "</Patient_First_Kana>\r\n" +
                    "       <Patient_Sex type=\"string\">" + XmlText(qku.Sex) + "</Patient_Sex>\r\n" +
                    "       <Patient_Birthday type=\"string\">" + XmlText(qku.Birthday) + "</Patient_Birthday>\r\n" +
                    "       <Patient_Zip_First type=\"string\">" + XmlText(qku.Zip_First) + "</Patient_Zip_First>\r\n" +
                    "       <Patient_Zip_Second type=\"string\">" + XmlText(qku.Zip_Second) + "</Patient_Zip_Second>\r\n" +
                    "       <Address_Second type=\"string\">" + XmlText(qku.Address_Second) + "</Address_Second>\r\n" +
                    "       <Address_Third type=\"string\">" + XmlText(qku.Address_Third) + "</Address_Third>\r\n" +
                    "   </patientaddreq>\r\n" +
                    "</data>";
        }

        //リクエストデータ作成(Update)
        private string GetRequest_UpdateData(QkanUser qku)
        {
            //カナデータ、全角半角ひらがなで送信の場合
            string katakana_surname = qku.Family_Name_Kana;
            string katakana_name = qku.First_Name_Kana;
            // Same kana conversion rule as GetRequest_AddData, so add and update send kana in the
            // same form.
            switch (sd.appSettings.Kana)
            {
                case 0:
                    katakana_surname = StrUty.GetHankaku(katakana_surname);
                    katakana_name = StrUty.GetHankaku(katakana_name);
                    break;

                case 1:
                    katakana_surname = StrUty.GetZenkaku(katakana_surname);
                    katakana_name = StrUty.GetZenkaku(katakana_name);
                    break;

                case 2:
                    katakana_surname = StrUty.GetHiragana(katakana_surname);
                    katakana_name = StrUty.GetHiragana(katakana_name);
                    break;
            }

            // Same fields as the add body, plus Request_Number 02 and the Update_Key the record
            // currently holds.
            return "<data>\r\n" +
                    "   <patientmodreq type=\"record\">\r\n" +
                    "       <Request_Number type=\"string\">02</Request_Number>\r\n" +
                    "       <Update_Key type=\"string\">" + XmlText(qku.Update_Key) + "</Update_Key>\r\n" +
                    "       <Patient_Family_Name type=\"string\">" + XmlText(qku.Family_Name) + "</Patient_Family_Name>\r\n" +
                    "       <Patient_First_Name type=\"string\">" + XmlText(qku.First_Name) + "</Patient_First_Name>\r\n" +
                    "       <Patient_Family_Kana type=\"string\">" + XmlText(katakana_surname) + "</Patient_Family_Kana>\r\n" +
                    "       <Patient_First_Kana type=\"string\">" + XmlText(katakana_name) + "</Patient_First_Kana>\r\n" +
                    "       <Patient_Sex type=\"string\">" + XmlText(qku.Sex) + "</Patient_Sex>\r\n" +
                    "       <Patient_Birthday type=\"string\">" + XmlText(qku.Birthday) + "</Patient_Birthday>\r\n" +
                    "       <Patient_Zip_First type=\"string\">" + XmlText(qku.Zip_First) + "</Patient_Zip_First>\r\n" +
                    "       <Patient_Zip_Second type=\"string\">" + XmlText(qku.Zip_Second) + "</Patient_Zip_Second>\r\n" +
                    "       <Address_Second type=\"string\">" + XmlText(qku.Address_Second) + "</Address_Second>\r\n" +
                    "       <Address_Third type=\"string\">" + XmlText(qku.Address_Third) + "</Address_Third>\r\n" +
                    "   </patientmodreq>\r\n" +
                    "</data>";
        }

        //リクエストデータ作成(Delete)
        private string GetRequest_DeleteData(QkanUser qku)
        {
            // Deletion needs only Request_Number 03 and the Update_Key, with no patient fields.
            return "<data>\r\n" +
                    "   <patientmodreq type=\"record\">\r\n" +
                    "       <Request_Number type=\"string\">03</Request_Number>\r\n" +
                    "       <Update_Key type=\"string\">" + XmlText(qku.Update_Key) + "</Update_Key>\r\n" +
                    "   </patientmodreq>\r\n" +
                    "</data>";
        }

        //リクエストデータ作成(Add)
        private string GetRequest_HokenAdd(string sPtid, List<QkanHoken> qhList)
        {
            //保険リスト
            string rstr = "<data>\r\n";
            // Request_Number 01, the patient ID and one child record per entry, in list order. An
            // empty list sends an empty array element.
            rstr += "  <iryohistorymodv2req type=\"record\">\r\n";
            rstr += "    <Request_Number type=\"string\">01</Request_Number>\r\n";
            rstr += "    <Patient_Id type=\"string\">" + XmlText(sPtid) + "</Patient_Id>\r\n";
            rstr += "    <PatientIryoHistory_Information type=\"array\">\r\n";
            foreach(QkanHoken qh in qhList)
            {
                rstr += "      <PatientIryoHistory_Information_child type=\"record\">\r\n";
                rstr += "        <Insurer_Id type=\"integer\">" + XmlText(qh.H_bango) + "</Insurer_Id>\r\n";
                rstr += "        <Insured_Id_Kigou type=\"string\">" + XmlText(qh.Kigo) + "</Insured_Id_Kigou>\r\n";
                rstr += "        <Insured_Id_Bangou type=\"string\">" + XmlText(qh.Bango) + "</Insured_Id_Bangou>\r\n";
                rstr += "        <Insured_Id_Edaban type=\"string\">" + XmlText(qh.EdaBan) + "</Insured_Id_Edaban>\r\n";
                rstr += "        <Insure_Rate type=\"integer\">" + XmlText(qh.Rate) + "</Insure_Rate>\r\n";
                rstr += "        <Insure_Type1 type=\"string\">" + XmlText(qh.Kbn) + "</Insure_Type1>\r\n";
                rstr += "        <Insure_Type2 type=\"string\">" + XmlText(qh.HonKzkKbn) + "</Insure_Type2>\r\n";
                rstr += "        <Insure_Valid_Start type=\"string\">" + XmlText(qh.StartDate) + "</Insure_Valid_Start>\r\n";
                // Insure_Valid_End is left out entirely when empty. The kouhi bodies always send
                // Kohi_Valid_End.
                if (StrUty.NotEmpty(qh.EndDate))
                {
                    rstr += "        <Insure_Valid_End type=\"string\">" + XmlText(qh.EndDate) + "</Insure_Valid_End>\r\n";
                }
                rstr += "      </PatientIryoHistory_Information_child>\r\n";
            }
            rstr += "    </PatientIryoHistory_Information>\r\n";
            rstr += "  </iryohistorymodv2req>\r\n";
            rstr += "</data>";
            return rstr;
        }

        //リクエストデータ作成(update)
        private string GetRequest_HokenUpdate(string sPtid, List<QkanHoken> qhList)
        {
            //保険リスト
            string rstr = "<data>\r\n";
            rstr += "  <iryohistorymodv2req type=\"record\">\r\n";
            // Request_Number 02. Unlike the add body, each child starts with that entry's
            // Updatekey.
            rstr += "    <Request_Number type=\"string\">02</Request_Number>\r\n";
            rstr += "    <Patient_Id type=\"string\">" + XmlText(sPtid) + "</Patient_Id>\r\n";
            rstr += "    <PatientIryoHistory_Information type=\"array\">\r\n";
            foreach (QkanHoken qh in qhList)
            {
                rstr += "      <PatientIryoHistory_Information_child type=\"record\">\r\n";
                rstr += "        <Update_Key type=\"string\">" + XmlText(qh.Updatekey) + "</Update_Key>\r\n";
                rstr += "        <Insurer_Id type=\"integer\">" + XmlText(qh.H_bango) + "</Insurer_Id>\r\n";
                rstr += "        <Insured_Id_Kigou type=\"string\">" + XmlText(qh.Kigo) + "</Insured_Id_Kigou>\r\n";
                rstr += "        <Insured_Id_Bangou type=\"string\">" + XmlText(qh.Bango) + "</Insured_Id_Bangou>\r\n";
                rstr += "        <Insured_Id_Edaban type=\"string\">" + XmlText(qh.EdaBan) + "</Insured_Id_Edaban>\r\n";
                rstr += "        <Insure_Rate type=\"integer\">" + XmlText(qh.Rate) + "</Insure_Rate>\r\n";
                rstr += "        <Insure_Type1 type=\"string\">" + XmlText(qh.Kbn) + "</Insure_Type1>\r\n";
                rstr += "        <Insure_Type2 type=\"string\">" + XmlText(qh.HonKzkKbn) + "</Insure_Type2>\r\n";
                rstr += "        <Insure_Valid_Start type=\"string\">" + XmlText(qh.StartDate) + "</Insure_Valid_Start>\r\n";
                // Same rule: the end date is sent only when it is not empty.
                if (StrUty.NotEmpty(qh.EndDate))
                {
                    rstr += "        <Insure_Valid_End type=\"string\">" + XmlText(qh.EndDate) + "</Insure_Valid_End>\r\n";
                }
                rstr += "      </PatientIryoHistory_Information_child>\r\n";
            }
            rstr += "    </PatientIryoHistory_Information>\r\n";
            rstr += "  </iryohistorymodv2req>\r\n";
            rstr += "</data>";
            return rstr;
        }

        //リクエストデータ作成(delete)
        private string GetRequest_HokenDelete(string sPtid, List<QkanHoken> qhList)
        {
            //保険リスト
            string rstr = "<data>\r\n";
            // Request_Number 03, with only each entry's Updatekey inside its child record.
            rstr += "  <iryohistorymodv2req type=\"record\">\r\n";
            rstr += "    <Request_Number type=\"string\">03</Request_Number>\r\n";
            rstr += "    <Patient_Id type=\"string\">" + XmlText(sPtid) + "</Patient_Id>\r\n";
            rstr += "    <PatientIryoHistory_Information type=\"array\">\r\n";
            foreach (QkanHoken qh in qhList)
            {
                rstr += "      <PatientIryoHistory_Information_child type=\"record\">\r\n";
                rstr += "        <Update_Key type=\"string\">" + XmlText(qh.Updatekey) + "</Update_Key>\r\n";
                rstr += "      </PatientIryoHistory_Information_child>\r\n";
            }
            rstr += "    </PatientIryoHistory_Information>\r\n";
            rstr += "  </iryohistorymodv2req>\r\n";
            rstr += "</data>";
            return rstr;
        }

        //リクエストデータ作成(Add)
        private string GetRequest_KouhiAdd(string sPtid, List<QkanKouhi> qkList)
        {
            //公費リスト
            string rstr = "<data>\r\n";
            // Request_Number 01, with one child per public-expense entry and no UpdateKey.
            rstr += "  <iryokohimodreq type=\"record\">\r\n";
            rstr += "    <Request_Number type=\"string\">01</Request_Number>\r\n";
            rstr += "    <Patient_Id type=\"string\">" + XmlText(sPtid) + "</Patient_Id>\r\n";
            rstr += "    <PatientIryoKohi_Information type=\"array\">\r\n";
            foreach (QkanKouhi qk in qkList)
            {
                rstr += "      <PatientIryoKohi_Information_child type=\"record\">\r\n";
                rstr += "        <Kohi_Type type=\"string\">" + XmlText(qk.Type) + "</Kohi_Type>\r\n";
                rstr += "        <Insurer_Id type=\"string\">" + XmlText(qk.FutanNo) + "</Insurer_Id>\r\n";
                rstr += "        <Kohi_Recipient_No type=\"string\">" + XmlText(qk.JyukyushaNo) + "</Kohi_Recipient_No>\r\n";
                rstr += "        <Kohi_Valid_Start type=\"string\">" + XmlText(qk.StartDate) + "</Kohi_Valid_Start>\r\n";
                // Sent even when empty, which produces an empty Kohi_Valid_End element.
                rstr += "        <Kohi_Valid_End type=\"string\">" + XmlText(qk.EndDate) + "</Kohi_Valid_End>\r\n";
                rstr += "        <Self_Pay type=\"integer\">" + XmlText(qk.FutanRatio) + "</Self_Pay>\r\n";
                rstr += "      </PatientIryoKohi_Information_child>\r\n";
            }
            rstr += "    </PatientIryoKohi_Information>\r\n";
            rstr += "  </iryokohimodreq>\r\n";
            rstr += "</data>";
            return rstr;
        }

        //リクエストデータ作成(Update)
        private string GetRequest_KouhiUpdate(string sPtid, List<QkanKouhi> qkList)
        {
            //公費リスト
            string rstr = "<data>\r\n";
            rstr += "  <iryokohimodreq type=\"record\">\r\n";
            // Request_Number 02, with each entry's UpdateKey written first in its child.
            rstr += "    <Request_Number type=\"string\">02</Request_Number>\r\n";
            rstr += "    <Patient_Id type=\"string\">" + XmlText(sPtid) + "</Patient_Id>\r\n";
            rstr += "    <PatientIryoKohi_Information type=\"array\">\r\n";
            foreach (QkanKouhi qk in qkList)
            {
                rstr += "      <PatientIryoKohi_Information_child type=\"record\">\r\n";
                rstr += "        <Update_Key type=\"string\">" + XmlText(qk.UpdateKey) + "</Update_Key>\r\n";
                rstr += "        <Kohi_Type type=\"string\">" + XmlText(qk.Type) + "</Kohi_Type>\r\n";
                rstr += "        <Insurer_Id type=\"string\">" + XmlText(qk.FutanNo) + "</Insurer_Id>\r\n";
                rstr += "        <Kohi_Recipient_No type=\"string\">" + XmlText(qk.JyukyushaNo) + "</Kohi_Recipient_No>\r\n";
                rstr += "        <Kohi_Valid_Start type=\"string\">" + XmlText(qk.StartDate) + "</Kohi_Valid_Start>\r\n";
                rstr += "        <Kohi_Valid_End type=\"string\">" + XmlText(qk.EndDate) + "</Kohi_Valid_End>\r\n";
                rstr += "        <Self_Pay type=\"integer\">" + XmlText(qk.FutanRatio) + "</Self_Pay>\r\n";
                rstr += "      </PatientIryoKohi_Information_child>\r\n";
            }
            rstr += "    </PatientIryoKohi_Information>\r\n";
            rstr += "  </iryokohimodreq>\r\n";
            rstr += "</data>";
            return rstr;
        }

        //リクエストデータ作成(Delete)
        private string GetRequest_KouhiDelete(string sPtid, List<QkanKouhi>qkList)
        {
            //公費リスト
            string rstr = "<data>\r\n";
            rstr += "  <iryokohimodreq type=\"record\">\r\n";
            // Request_Number 03, with only each entry's UpdateKey inside its child.
            rstr += "    <Request_Number type=\"string\">03</Request_Number>\r\n";
            rstr += "    <Patient_Id type=\"string\">" + XmlText(sPtid) + "</Patient_Id>\r\n";
            rstr += "    <PatientIryoKohi_Information type=\"array\">\r\n";
            foreach (QkanKouhi qk in qkList)
            {
                rstr += "      <PatientIryoKohi_Information_child type=\"record\">\r\n";
                rstr += "        <Update_Key type=\"string\">" + XmlText(qk.UpdateKey) + "</Update_Key>\r\n";
                rstr += "      </PatientIryoKohi_Information_child>\r\n";
            }
            rstr += "    </PatientIryoKohi_Information>\r\n";
            rstr += "  </iryokohimodreq>\r\n";
            rstr += "</data>";
            return rstr;
        }

        //リクエストデータ作成(開始)
        private string GetRequest_HaitaKaijoStart()
        {
            // Request_Number 00 with Program.KarteUid in both Karte_Uid and Delete_Karte_Uid,
            // Program.OrcaUid as Delete_Orca_Uid, an empty Orca_Uid and the answer "Ok". The
            // Program values are inserted as they are.
            return "<data>\r\n" +
                    "  <medicalv3req7 type=\"record\">\r\n" +
                    "    <Request_Number type=\"string\">00</Request_Number>\r\n" +
                    "    <Karte_Uid type=\"string\">" + Program.KarteUid + "</Karte_Uid>\r\n" +
                    "    <Orca_Uid type=\"string\"></Orca_Uid>\r\n" +
                    "    <Delete_Information type=\"record\">\r\n" +
                    "      <Delete_Karte_Uid type=\"string\">" + Program.KarteUid + "</Delete_Karte_Uid>\r\n" +
                    "      <Delete_Orca_Uid type=\"string\">" + Program.OrcaUid + "</Delete_Orca_Uid>\r\n" +
                    "    </Delete_Information>\r\n" +
                    "    <Select_Answer type=\"string\">Ok</Select_Answer>\r\n" +
                    "  </medicalv3req7>\r\n" +
                    "</data>\r\n";
        }
        //リクエストデータ作成(繰返)
        private string GetRequest_HaitaKaijoLoop(string sDelUid, string sOrcaUid = "", string sAnswer = "")
        {
            // Request_Number 01. The caller supplies the UID to delete and, optionally, the
            // current Orca_Uid and an answer. The defaults of "" give empty elements.
            return "<data>\r\n" +
                    "  <medicalv3req7 type=\"record\">\r\n" +
                    "    <Request_Number type=\"string\">01</Request_Number>\r\n" +
                    "    <Karte_Uid type=\"string\">" + Program.KarteUid + "</Karte_Uid>\r\n" +
                    "    <Orca_Uid type=\"string\">" + XmlText(sOrcaUid) + "</Orca_Uid>\r\n" +
                    "    <Delete_Information type=\"record\">\r\n" +
                    "      <Delete_Karte_Uid type=\"string\">" + Program.KarteUid + "</Delete_Karte_Uid>\r\n" +
                    "      <Delete_Orca_Uid type=\"string\">" + XmlText(sDelUid) + "</Delete_Orca_Uid>\r\n" +
                    "    </Delete_Information>\r\n" +
                    "    <Select_Answer type=\"string\">" + XmlText(sAnswer) + "</Select_Answer>\r\n" +
                    "  </medicalv3req7>\r\n" +
                    "</data>\r\n";
        }

        //WEBにデータを送る
        private string GetWebResponse(string URL, string BODY, string sUser, string sPass, string sSSLFile, string sSSLPass, bool bTLS13)
        {
            // Returns the response body as text. Anything thrown before then reaches the caller.
            string rstr = "";
            try
            {
                // The callback is installed only when none is registered. It is process-wide, so
                // once set it checks every HTTPS request in the process, and a callback set
                // elsewhere earlier is left in place.
                if (ServicePointManager.ServerCertificateValidationCallback == null)
                {
                    ServicePointManager.ServerCertificateValidationCallback = OnRemoteCertificateValidationCallback;
                }
                // SecurityProtocol is also process-wide and is overwritten on each call. The
                // latest call decides the protocols for later requests from any code.
                if (bTLS13)
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
                }
                else
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                }

                // ContentLength is the UTF-8 byte count, not the character count. A kana character
                // takes three bytes, so a ten-character kana name adds thirty bytes.
                byte[] data = Encoding.UTF8.GetBytes(BODY);
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(URL);
                req.Method = "POST";
                req.ContentType = CONTENT_TYPE;
                req.ContentLength = data.Length;
                // Basic credentials are the Base64 of "user:pass" encoded as ASCII, in which any
                // non-ASCII character becomes '?'.
                string auth = Convert.ToBase64String(Encoding.ASCII.GetBytes(sUser + ":" + sPass));
                req.Headers.Add("Authorization", "Basic " + auth);
                // The client certificate is loaded from the file on every call. A missing file or
                // wrong password throws before any network traffic.
                X509Certificate2 cert = new X509Certificate2(sSSLFile, sSSLPass);
                req.ClientCertificates.Add(cert);

                // The body must be written and its stream closed before GetResponse is called.
                using (Stream stream = req.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                Thread.Sleep(WAIT_TIME);
                // GetResponse throws WebException for HTTP error statuses, so only successful
                // responses reach the reader below.
                using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
                {
                    if (res != null)
                    {
                        using (Stream st2 = res.GetResponseStream())
                        using (StreamReader sr = new StreamReader(st2))
                        {
                            // StreamReader defaults to UTF-8 unless the body starts with another
                            // byte-order mark.
                            rstr = sr.ReadToEnd();
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                // Only WebException is caught. Rethrowing with throw ex restarts its stack trace
                // at this line, and other exception types pass through untouched.
                throw ex;
            }
            return rstr;
        }

        private string GetWebResponse(string URL, string BODY)
        {
            // Same steps as the seven-argument overload, but credentials, certificate and protocol
            // choices come from sd.
            string rstr = "";
            try
            {
                if (ServicePointManager.ServerCertificateValidationCallback == null)
                {
                    ServicePointManager.ServerCertificateValidationCallback = OnRemoteCertificateValidationCallback;
                }
                // Protocols change only when UseSSL is on. Otherwise the process keeps whatever
                // value was set last, possibly by an earlier ConnectCheck.
                if (sd.appSettings.UseSSL)
                {
                    if (sd.appSettings.UseTLS13)
                    {
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
                    }
                    else
                    {
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    }
                }

                byte[] data = Encoding.UTF8.GetBytes(BODY);
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(URL);
                req.Method = "POST";
                req.ContentType = CONTENT_TYPE;
                req.ContentLength = data.Length;
                // Credentials are taken from settings at each call, using the same ASCII Base64
                // form as the other overload.
                string auth = Convert.ToBase64String(Encoding.ASCII.GetBytes(sd.appSettings.QkanUser + ":" + sd.appSettings.QkanPass));
                req.Headers.Add("Authorization", "Basic " + auth);
                // The certificate is loaded whether or not UseSSL is set, so the settings must
                // always name a loadable file.
                X509Certificate2 cert = new X509Certificate2(sd.appSettings.QkanSSLFile, sd.appSettings.QkanSSLPass);
                req.ClientCertificates.Add(cert);

                using (Stream stream = req.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                // Adds the fixed 100 ms to every request, so GetPatientList with ten windows
                // spends at least one second sleeping.
                Thread.Sleep(WAIT_TIME);
                using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
                {
                    if (res != null)
                    {
                        using (Stream st2 = res.GetResponseStream())
                        using (StreamReader sr = new StreamReader(st2))
                        {
                            rstr = sr.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception type is caught and rethrown with throw ex, which restarts its
                // stack trace here.
                throw ex;
            }
            return rstr;
        }

        /// <summary>
        /// Accepts the server certificate only when there are no policy errors. Otherwise it logs
        /// one line for each error flag present and rejects the connection.
        /// </summary>
        private bool OnRemoteCertificateValidationCallback(
            Object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // 証明書の検証が成功した場合
            if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
            {
                // trueを返す。
                return true;
            }

            // 検証エラーが発生した場合はログを記録する。
            if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors) == System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors)
            {
                ErrorLog.Write("ChainStatusが、空でない配列を返しました");
            }
            if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch) == System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch)
            {
                ErrorLog.Write("証明書名が不一致です");
            }
            if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable) == System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable)
            {
                ErrorLog.Write("証明書が利用できません");
            }
            // falseを返す。
            return false;
        }

        /// <summary>
        /// Returns the trimmed text of the first node matching the XPath. A missing node, a null
        /// nRoot or a malformed XPath all give "" because every exception is swallowed. Absolute
        /// paths are evaluated from the document root whichever node is passed.
        /// </summary>
        private string GetInnerText(XmlNode nRoot, string sNodeName)
        {
            string rStr = "";
            try
            {
                XmlNode node = nRoot.SelectSingleNode(sNodeName);
                if (node != null)
                {
                    rStr = node.InnerText.Trim();
                }
            }
            catch { }
            return rStr;
        }

        /// <summary>
        /// SecurityElement.Escape turns &amp;, &lt;, &gt;, " and ' into entities, e.g. "A&amp;B"
        /// becomes "A&amp;amp;B". A null value becomes "" so the element is sent empty.
        /// </summary>
        private static string XmlText(string value)
        {
            return value == null ? "" : SecurityElement.Escape(value);
        }
    }
}
