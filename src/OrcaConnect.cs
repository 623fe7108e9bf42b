/*
 * Talks to a patient API over XML and HTTP. Each public method builds a request body as a string,
 * posts it through GetWebResponse to a URL built from the settings in sd, parses the reply with
 * XmlDocument, and maps elements into Shikaku, PTList or Kouhi objects or into status strings.
 * Replies are judged by their Api_Result element: the list and registration endpoints use "00" as
 * the success code, while patientmodv32 and medicalmodv37 use "000". The public-insurance flow
 * shares Program.OrcaUid and Program.KarteUid between calls, so it must run fetch, then update,
 * then request 03, in that order. Lock entries that remain are deleted by polling loops that list
 * them, answer each one and retry with sleeps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using System.Net.Security;

namespace BulkConfirm
{
    /// <summary>
    /// Instances hold only the settings object sd. The Orca_Uid the server hands back lives in the
    /// static Program.OrcaUid, so every instance in the process shares it, and the background
    /// HaitaKaijoPtid task shares it too.
    /// </summary>
    class OrcaConnect : IDisposable
    {
        /// <summary>
        /// Used as the Content-Type of every POST in GetWebResponse(URL, BODY); the GET overload
        /// sets no content type.
        /// </summary>
        private const string CONTENT_TYPE = @"application/xml";
        /// <summary>
        /// Milliseconds that both GetWebResponse overloads sleep before reading each response.
        /// Every API call therefore costs at least 100 ms, and the lock loops multiply this by
        /// their passes and retries.
        /// </summary>
        private const int WAIT_TIME = 100;
        /// <summary>
        /// Releases nothing itself: it only tells the garbage collector to skip finalization, which
        /// lets callers wrap the class in a using block.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Tests a connection with the caller's host, port, credentials and certificate rather than
        /// the saved settings; only ChkTrace still comes from sd. It returns true when the GET
        /// comes back with any non-empty body. The body is not parsed, so an API-level error reply
        /// still counts as a success.
        /// </summary>
        public bool ConnectCheck(string sHost,string sPort,string sUser,string sPass,
            bool bWebORCA,bool bSSL,string sSSLFile,string sSSLPass,bool bTls13=false)
        {
            bool bRet = false;
            try
            {
                // The URL ends in an empty id, so the request checks reachability and credentials
                // without naming a patient.
                string sURL = GetURL_Check(sHost, sPort, bWebORCA);
                string sRetData = GetWebResponse(sURL, sUser, sPass, bSSL, sSSLFile, sSSLPass,bTls13);
                bRet = StrUty.NotEmpty(sRetData);
            }
            catch (Exception ex)
            {
                // Every failure, WebException included, is rethrown as a plain Exception that
                // carries only the original message, so callers can only catch Exception, not a
                // more specific type.
                throw new Exception(ex.Message);
            }
            return bRet;
        }
        /// <summary>
        /// 患者情報取得
        /// </summary>
        /// <param name="sPtID"></param>
        /// <param name="bKouhi"></param>
        /// <returns></returns>
        public List<Shikaku> GetPatient(string sPtID,bool bKouhi=false)
        {
            // Looks up one patient by ID through patientlst2v2 and returns a list holding at most
            // one Shikaku. The list stays empty when the reply is empty, is not "00", reports zero
            // patients, or anything throws; exceptions are logged, not rethrown. The record gets
            // the identity fields, the first eligible health insurance and, only when bKouhi is
            // true, every public-insurance entry.
            List<Shikaku> pList = new List<Shikaku>();
            try
            {
                string sURL = GetURL_PatientIns();
                // Patient_ID_Information is typed as an array in the request, but only one child
                // carrying sPtID is sent.
                string sXml = "<data>\r\n";
                sXml += "   <patientlst2req type=\"record\">\r\n";
                sXml += "   	<Patient_ID_Information type=\"array\">\r\n";
                sXml += "   	    <Patient_ID_Information_child type=\"record\">\r\n";
                sXml += "   	        <Patient_ID type=\"string\">" + sPtID + "</Patient_ID>\r\n";
                sXml += "   	    </Patient_ID_Information_child>\r\n";
                sXml += "   	</Patient_ID_Information>\r\n";
                sXml += "   </patientlst2req>\r\n";
                sXml += "</data>";
                string sRetData = GetWebResponse(sURL, sXml);
                // An empty body skips parsing and leaves the list empty without any log entry.
                if (sRetData != "")
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(new StringReader(sRetData));
                    XmlNode root = doc.DocumentElement;
                    // SelectSingleNode returns null when Api_Result is missing, so InnerText
                    // throws here; the outer catch logs it and the method returns an empty list.
                    if (root.SelectSingleNode("/xmlio2/patientlst2res/Api_Result").InnerText == "00")
                    {
                        // GetInnerValue turns a missing or non-numeric count into 0, which sends
                        // control to the else branch below. For example "" or "x" gives 0, and "1"
                        // gives 1.
                        int nTargetCount = GetInnerValue(root, "/xmlio2/patientlst2res/Target_Patient_Count");
                        // Writes the ID and the count to TraceLog on every "00" reply, whatever
                        // the ChkTrace setting that gates GetWebResponse's own tracing.
                        TraceLog.Write(string.Format("{0},{1}", sPtID, nTargetCount.ToString()));
                        if (nTargetCount > 0)
                        {
                            // One Shikaku is filled by the loop below. If the reply held several
                            // Patient_Information_child nodes, each pass overwrites the same
                            // fields and only the last child's identity values remain.
                            Shikaku sq = new Shikaku();
                            foreach (XmlNode cn in root.SelectNodes("/xmlio2/patientlst2res/Patient_Information/Patient_Information_child"))
                            {
                                sq.PtID = GetInnerText(cn, "Patient_ID");
                                sq.Name = GetInnerText(cn, "WholeName");
                                sq.NameKana = GetInnerText(cn, "WholeName_inKana");
                                sq.Birth = GetInnerText(cn, "BirthDate");
                                sq.Sex = GetInnerText(cn, "Sex");
                            }
                            // This absolute XPath collects insurance children from every patient
                            // child in the reply, not only from the child the loop above ended on.
                            XmlNodeList nodes = root.SelectNodes("/xmlio2/patientlst2res/Patient_Information/Patient_Information_child/HealthInsurance_Information/HealthInsurance_Information_child");
                            if (nodes.Count > 0)
                            {
                                foreach (XmlNode cn in nodes)
                                {
                                    string cls = GetInnerText(cn, "InsuranceProvider_Class");
                                    // Entries with InsuranceProvider_Class 971, 973, 975 or 980
                                    // are passed over. The first entry with any other class, an
                                    // empty one included, fills the insurance fields, and the
                                    // break stops the scan. If every entry has one of these four
                                    // classes, the insurance fields are never assigned.
                                    if (cls != "971" && cls != "973" && cls != "975" && cls != "980")
                                    {
                                        sq.H_bango = GetInnerText(cn, "InsuranceProvider_Number");
                                        // InsurerName joins the class and the full name with one
                                        // space; a class "A" with name "B" gives "A B".
                                        sq.InsurerName = GetInnerText(cn, "InsuranceProvider_Class") + " " + GetInnerText(cn, "InsuranceProvider_WholeName");
                                        sq.Kigo = GetInnerText(cn, "HealthInsuredPerson_Symbol");
                                        sq.Bango = GetInnerText(cn, "HealthInsuredPerson_Number");
                                        sq.EdaBan = GetInnerText(cn, "HealthInsuredPerson_Branch_Number");
                                        sq.StartDate = GetInnerText(cn, "Certificate_StartDate");
                                        sq.EndDate = GetInnerText(cn, "Certificate_ExpiredDate");
                                        sq.HonKzkKbn = GetInnerText(cn, "RelationToInsuredPerson");
                                        break;
                                    }
                                }
                            }
                            // Public-insurance entries are read only on request. Every entry
                            // becomes a Kouhi with no class filter, and its Name joins class and
                            // name with a space, the same format as InsurerName.
                            if (bKouhi)
                            {
                                foreach (XmlNode cn in root.SelectNodes("/xmlio2/patientlst2res/Patient_Information/Patient_Information_child/PublicInsurance_Information/PublicInsurance_Information_child"))
                                {
                                    Kouhi kh = new Kouhi();
                                    kh.Class = GetInnerText(cn, "PublicInsurance_Class");
                                    kh.Name = GetInnerText(cn, "PublicInsurance_Class") + " " + GetInnerText(cn, "PublicInsurance_Name");
                                    kh.FutanNo = GetInnerText(cn, "PublicInsurer_Number");
                                    kh.JyukyushaNo = GetInnerText(cn, "PublicInsuredPerson_Number");
                                    kh.StartDate = GetInnerText(cn, "Certificate_IssuedDate");
                                    kh.EndDate = GetInnerText(cn, "Certificate_ExpiredDate");
                                    sq.KouhiList.Add(kh);
                                }
                            }
                            // The record is added only after the insurance and public-insurance
                            // steps, so an exception during either of them leaves the returned
                            // list empty.
                            pList.Add(sq);
                        }
                        else
                        {
                            // A zero count with patient nodes present is logged with the ID and
                            // the first patient's name; a zero count with no patient nodes is not
                            // logged at all.
                            XmlNodeList listPatient = root.SelectNodes("/xmlio2/patientlst2res/Patient_Information/Patient_Information_child");
                            if (listPatient.Count > 0)
                            {
                                XmlNode cn = listPatient[0];
                                string sMsg = string.Format(" 患者番号[{0}] {1}", sPtID, GetInnerText(cn, "WholeName"));
                                ErrorLog.Write("ORCA患者情報取得エラー" + sMsg);
                            }
                        }
                    }
                    else
                    {
                        // GetInnerText takes an absolute path from the document root here. A
                        // missing message yields "", so the log line is then just the fixed
                        // prefix.
                        string sMsg = GetInnerText(root, "/xmlio2/patientlst2res/Api_Result_Message");
                        ErrorLog.Write("ORCA患者情報取得エラー" + sMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write("ORCA患者情報取得エラー", ex);
            }
            return pList;
        }

        /// <summary>
        ///     患者取得XMLファイル連携処理
        /// </summary>
        /// <param name="sPtID"></param>
        /// <returns></returns>
        public List<PTList> GetPtList(string sPtID)
        {
            // Sends the same patientlst2v2 request as GetPatient(sPtID) but maps every patient
            // child into a PTList with no insurance data. A "00" result alone is not enough: the
            // count must also be above 0. Any other reply returns an empty list silently, and
            // exceptions are logged and also yield an empty list.
            List<PTList> pList = new List<PTList>();
            try
            {
                string sURL = GetURL_PatientIns();
                string sXml = "<data>\r\n";
                sXml += "   <patientlst2req type=\"record\">\r\n";
                sXml += "   	<Patient_ID_Information type=\"array\">\r\n";
                sXml += "   	    <Patient_ID_Information_child type=\"record\">\r\n";
                sXml += "   	        <Patient_ID type=\"string\">" + sPtID + "</Patient_ID>\r\n";
                sXml += "   	    </Patient_ID_Information_child>\r\n";
                sXml += "   	</Patient_ID_Information>\r\n";
                sXml += "   </patientlst2req>\r\n";
                sXml += "</data>";
                string sRetData = GetWebResponse(sURL, sXml);
                if (sRetData != "")
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(new StringReader(sRetData));
                    XmlNode root = doc.DocumentElement;
                    // A count of 0, whether reported by the server or produced from a missing or
                    // non-numeric element, gives an empty list with no log entry.
                    if (root.SelectSingleNode("/xmlio2/patientlst2res/Api_Result").InnerText == "00" &&
                        GetInnerValue(root, "/xmlio2/patientlst2res/Target_Patient_Count") > 0)
                    {
                        foreach (XmlNode cn in root.SelectNodes("/xmlio2/patientlst2res/Patient_Information/Patient_Information_child"))
                        {
                            PTList pt = new PTList();
                            // ID and PtID both take Patient_ID, so code keyed on either field sees
                            // the same value.
                            pt.ID = GetInnerText(cn, "Patient_ID");
                            pt.PtID = GetInnerText(cn, "Patient_ID");
                            pt.Name = GetInnerText(cn, "WholeName");
                            pt.Kana = GetInnerText(cn, "WholeName_inKana");
                            // Birth is passed through StrUty.GetSeireki with the pattern yyyyMMdd,
                            // whereas the Shikaku methods store BirthDate as the raw reply text.
                            pt.Birth = StrUty.GetSeireki(GetInnerText(cn, "BirthDate"), "yyyyMMdd");
                            pt.Sex = GetInnerText(cn, "Sex");
                            pList.Add(pt);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write("ORCA患者情報取得エラー", ex);
            }
            return pList;
        }

        /// <summary>
        /// Searches by name through patientlst3v2, sending birth range, sex and InOut as empty
        /// elements. The reply is then parsed with the same patientlst2res paths, success test and
        /// PTList mapping as GetPtList, so empty-list and logging behaviour match that method.
        /// </summary>
        public List<PTList> GetPtListName(string sName)
        {
            List<PTList> pList = new List<PTList>();
            try
            {
                string sURL = GetURL_PatientName();
                string sXml = "<data>\r\n";
                sXml += "   <patientlst3req type=\"record\">\r\n";
                sXml += "   	<WholeName type=\"string\">" + sName + "</WholeName>\r\n";
                sXml += "   	<Birth_StartDate type=\"record\"></Birth_StartDate>\r\n";
                sXml += "   	<Birth_EndDate type=\"record\"></Birth_EndDate>\r\n";
                sXml += "   	<Sex type=\"record\"></Sex>\r\n";
                sXml += "   	<InOut type=\"record\"></InOut>\r\n";
                sXml += "   </patientlst3req>\r\n";
                sXml += "</data>";
                string sRetData = GetWebResponse(sURL, sXml);
                if (sRetData != "")
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(new StringReader(sRetData));
                    XmlNode root = doc.DocumentElement;
                    if (root.SelectSingleNode("/xmlio2/patientlst2res/Api_Result").InnerText == "00" &&
                        GetInnerValue(root, "/xmlio2/patientlst2res/Target_Patient_Count") > 0)
                    {
                        foreach (XmlNode cn in root.SelectNodes("/xmlio2/patientlst2res/Patient_Information/Patient_Information_child"))
                        {
                            PTList pt = new PTList();
                            pt.ID = GetInnerText(cn, "Patient_ID");
                            pt.PtID = GetInnerText(cn, "Patient_ID");
                            pt.Name = GetInnerText(cn, "WholeName");
                            pt.Kana = GetInnerText(cn, "WholeName_inKana");
                            pt.Birth = StrUty.GetSeireki(GetInnerText(cn, "BirthDate"), "yyyyMMdd");
                            pt.Sex = GetInnerText(cn, "Sex");
                            pList.Add(pt);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write("ORCA患者情報取得エラー", ex);
            }
            return pList;
        }

        /// <summary>
        /// Lists the patients from appointlstv2 for sDate, making one PTList per
        /// Appointlst_Information_child, so a patient listed under two children appears twice.
        /// Unlike the other list methods it returns null, not an empty list, when anything throws,
        /// so callers must check for null before iterating.
        /// </summary>
        public List<PTList> GetYoyakuPtList(string sDate)
        {
            List<PTList> pList = new List<PTList>();
            try
            {
                string sURL = GetURL_YoyakuList();
                string sXml = "<data>\r\n";
                sXml += "   <appointlstreq type=\"record\">\r\n";
                sXml += "       <Appointment_Date type=\"string\">" + sDate + "</Appointment_Date>\r\n";
                sXml += "   </appointlstreq>\r\n";
                sXml += "</data>";
                string sRetData = GetWebResponse(sURL, sXml);
                if (sRetData != "")
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(new StringReader(sRetData));
                    XmlNode root = doc.DocumentElement;
                    // A "00" result is not paired with a count check here; a reply with no
                    // appointment children simply yields an empty list.
                    if (root.SelectSingleNode("/xmlio2/appointlstres/Api_Result").InnerText == "00")
                    {
                        foreach (XmlNode cn in root.SelectNodes("/xmlio2/appointlstres/Appointlst_Information/Appointlst_Information_child/Patient_Information"))
                        {
                            PTList pt = new PTList();
                            pt.ID = GetInnerText(cn, "Patient_ID");
                            pt.PtID = GetInnerText(cn, "Patient_ID");
                            pt.Name = GetInnerText(cn, "WholeName");
                            pt.Kana = GetInnerText(cn, "WholeName_inKana");
                            pt.Birth = StrUty.GetSeireki(GetInnerText(cn, "BirthDate"), "yyyyMMdd");
                            pt.Sex = GetInnerText(cn, "Sex");
                            pList.Add(pt);
                        }
                    }
                    else
                    {
                        // A non-"00" reply is shown in a modal MessageBox, which blocks the
                        // calling thread until it is dismissed. If the message node is missing,
                        // the NullReferenceException lands in the catch and the method returns
                        // null.
                        MessageBox.Show(root.SelectSingleNode("/xmlio2/appointlstres/Api_Result_Message").InnerText);
                    }
                }
            }
            catch (Exception ex)
            {
                pList = null;
                ErrorLog.Write("ORCA予約患者情報取得エラー", ex);
            }
            return pList;
        }

        /// <summary>
        /// 患者保険取得XMLファイル連携処理
        /// </summary>
        /// <param name="sName"></param>
        /// <param name="sBirth"></param>
        /// <param name="sSex"></param>
        /// <returns></returns>
        public List<Shikaku> GetPatient(string sName,string sBirth,string sSex)
        {
            // Searches patientlst3v2 by name with Birth_StartDate and Birth_EndDate both set to
            // sBirth, a one-day range, and returns one Shikaku per patient child. sBirth is sent
            // as given, without the GetSeireki step the six-argument overload applies. Records are
            // added inside the loop, so an exception partway through leaves the earlier ones in
            // the returned list.
            List<Shikaku> pList = new List<Shikaku>();
            try
            {
                string sURL = GetURL_PatientIns2();
                string sXml = "<data>\r\n";
                sXml += "   <patientlst3req type=\"record\">\r\n";
                sXml += "   	<WholeName type=\"string\">" + sName + "</WholeName>\r\n";
                sXml += "   	<Birth_StartDate type=\"string\">" + sBirth + "</Birth_StartDate>\r\n";
                sXml += "   	<Birth_EndDate type=\"string\">" + sBirth + "</Birth_EndDate>\r\n";
                sXml += "   	<Sex type=\"string\">" + sSex + "</Sex>\r\n";
                sXml += "   	<InOut type=\"string\"></InOut>\r\n";
                sXml += "   </patientlst3req>\r\n";
                sXml += "</data>";
                string sRetData = GetWebResponse(sURL, sXml);
                if (sRetData != "")
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(new StringReader(sRetData));
                    XmlNode root = doc.DocumentElement;
                    if (root.SelectSingleNode("/xmlio2/patientlst2res/Api_Result").InnerText == "00")
                    {
                        foreach (XmlNode cn in root.SelectNodes("/xmlio2/patientlst2res/Patient_Information/Patient_Information_child"))
                        {
                            Shikaku sq = new Shikaku();
                            sq.PtID = GetInnerText(cn, "Patient_ID");
                            sq.Name = GetInnerText(cn, "WholeName");
                            sq.NameKana = GetInnerText(cn, "WholeName_inKana");
                            sq.Birth = GetInnerText(cn, "BirthDate");
                            sq.Sex = GetInnerText(cn, "Sex");

                            // The relative XPath keeps the insurance search inside this patient,
                            // unlike the absolute path in GetPatient(sPtID), so each record gets
                            // its own first eligible insurance.
                            XmlNodeList nodes = cn.SelectNodes("HealthInsurance_Information/HealthInsurance_Information_child");
                            if (nodes.Count > 0)
                            {
                                foreach (XmlNode cn2 in nodes)
                                {
                                    string cls = GetInnerText(cn2, "InsuranceProvider_Class");
                                    // Same rule as the other lookups: classes 971, 973, 975 and
                                    // 980 never fill the fields, and only the first other entry is
                                    // used.
                                    if (cls != "971" && cls != "973" && cls != "975" && cls != "980")
                                    {
                                        sq.H_bango = GetInnerText(cn2, "InsuranceProvider_Number");
                                        sq.InsurerName = GetInnerText(cn2, "InsuranceProvider_Class") + " " + GetInnerText(cn2, "InsuranceProvider_WholeName");
                                        sq.Kigo = GetInnerText(cn2, "HealthInsuredPerson_Symbol");
                                        sq.Bango = GetInnerText(cn2, "HealthInsuredPerson_Number");
                                        sq.EdaBan = GetInnerText(cn2, "HealthInsuredPerson_Branch_Number");
                                        sq.StartDate = GetInnerText(cn2, "Certificate_StartDate");
                                        sq.EndDate = GetInnerText(cn2, "Certificate_ExpiredDate");
                                        sq.HonKzkKbn = GetInnerText(cn2, "RelationToInsuredPerson");
                                        break;
                                    }
                                }
                            }
                            // Every patient child is added, whether or not it had an eligible
                            // insurance entry.
                            pList.Add(sq);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write("ORCA患者情報取得エラー", ex);
            }
            return pList;
        }
        
        /// <summary>
        /// Builds the same request and mapping as the three-argument overload, but sends a literal
        /// "*" as WholeName instead of a caller value. The birth date and sex are the only caller
        /// inputs, and sBirth is again sent without conversion.
        /// </summary>
        public List<Shikaku> GetPatient(string sBirth,string sSex)
        {
            List<Shikaku> pList = new List<Shikaku>();
            // The catch sits inside the WriteTrace scope, so the scope is disposed normally on
            // failure as well as on success.
            using (var wt = new WriteTrace("ORCA患者情報取得","GetPatient"))
            {
                try
                {
                    string sURL = GetURL_PatientIns2();
                    string sXml = "<data>\r\n";
                    sXml += "   <patientlst3req type=\"record\">\r\n";
                    sXml += "   	<WholeName type=\"string\">*</WholeName>\r\n";
                    sXml += "   	<Birth_StartDate type=\"string\">" + sBirth + "</Birth_StartDate>\r\n";
                    sXml += "   	<Birth_EndDate type=\"string\">" + sBirth + "</Birth_EndDate>\r\n";
                    sXml += "   	<Sex type=\"string\">" + sSex + "</Sex>\r\n";
                    sXml += "   	<InOut type=\"string\"></InOut>\r\n";
                    sXml += "   </patientlst3req>\r\n";
                    sXml += "</data>";
                    string sRetData = GetWebResponse(sURL, sXml);
                    if (sRetData != "")
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(new StringReader(sRetData));
                        XmlNode root = doc.DocumentElement;
                        if (root.SelectSingleNode("/xmlio2/patientlst2res/Api_Result").InnerText == "00")
                        {
                            foreach (XmlNode cn in root.SelectNodes("/xmlio2/patientlst2res/Patient_Information/Patient_Information_child"))
                            {
                                Shikaku sq = new Shikaku();
                                sq.PtID = GetInnerText(cn, "Patient_ID");
                                sq.Name = GetInnerText(cn, "WholeName");
                                sq.NameKana = GetInnerText(cn, "WholeName_inKana");
                                sq.Birth = GetInnerText(cn, "BirthDate");
                                sq.Sex = GetInnerText(cn, "Sex");

                                XmlNodeList nodes = cn.SelectNodes("HealthInsurance_Information/HealthInsurance_Information_child");
                                if (nodes.Count > 0)
                                {
                                    foreach (XmlNode cn2 in nodes)
                                    {
                                        string cls = GetInnerText(cn2, "InsuranceProvider_Class");
                                        if (cls != "971" && cls != "973" && cls != "975" && cls != "980")
                                        {
                                            sq.H_bango = GetInnerText(cn2, "InsuranceProvider_Number");
                                            sq.InsurerName = GetInnerText(cn2, "InsuranceProvider_Class") + " " + GetInnerText(cn2, "InsuranceProvider_WholeName");
                                            sq.Kigo = GetInnerText(cn2, "HealthInsuredPerson_Symbol");
                                            sq.Bango = GetInnerText(cn2, "HealthInsuredPerson_Number");
                                            sq.EdaBan = GetInnerText(cn2, "HealthInsuredPerson_Branch_Number");
                                            sq.StartDate = GetInnerText(cn2, "Certificate_StartDate");
                                            sq.EndDate = GetInnerText(cn2, "Certificate_ExpiredDate");
                                            sq.HonKzkKbn = GetInnerText(cn2, "RelationToInsuredPerson");
                                            break;
                                        }
                                    }
                                }
                                pList.Add(sq);
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    ErrorLog.Write("ORCA患者情報取得エラー", ex);
                }
            }
            return pList;
        }
        /// <summary>
        ///     患者取得XMLファイル連携処理
        /// </summary>
        /// <param name="sBirth"></param>
        /// <param name="sSex"></param>
        /// <param name="H_bango"></param>
        /// <param name="Kigo"></param>
        /// <param name="Bango"></param>
        /// <param name="EdaBan"></param>
        /// <returns></returns>
        public List<Shikaku> GetPatient(string sBirth, string sSex,string H_bango,string Kigo,string Bango,string EdaBan="")
        {
            // Finds patients by birth date and sex, then keeps only those whose first eligible
            // health insurance matches the given insurer number, symbol and number; the branch
            // number is checked only when supplied. Only one insurance per patient is compared, so
            // a patient whose matching insurance follows another eligible entry is not returned.
            List<Shikaku> pList = new List<Shikaku>();
            // Unlike the two- and three-argument overloads, the birth date is passed through
            // StrUty.GetSeireki with the pattern yyyy-MM-dd before it goes into the request.
            sBirth = StrUty.GetSeireki(sBirth, "yyyy-MM-dd");
            try
            {
                string sURL = GetURL_PatientIns2();
                string sXml = "<data>\r\n";
                sXml += "   <patientlst3req type=\"record\">\r\n";
                sXml += "   	<WholeName type=\"string\">*</WholeName>\r\n";
                sXml += "   	<Birth_StartDate type=\"string\">" + sBirth + "</Birth_StartDate>\r\n";
                sXml += "   	<Birth_EndDate type=\"string\">" + sBirth + "</Birth_EndDate>\r\n";
                sXml += "   	<Sex type=\"string\">" + sSex + "</Sex>\r\n";
                sXml += "   	<InOut type=\"string\"></InOut>\r\n";
                sXml += "   </patientlst3req>\r\n";
                sXml += "</data>";
                string sRetData = GetWebResponse(sURL, sXml);
                if (sRetData != "")
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(new StringReader(sRetData));
                    XmlNode root = doc.DocumentElement;
                    if (root.SelectSingleNode("/xmlio2/patientlst2res/Api_Result").InnerText == "00")
                    {
                        foreach (XmlNode cn in root.SelectNodes("/xmlio2/patientlst2res/Patient_Information/Patient_Information_child"))
                        {
                            Shikaku sq = new Shikaku();
                            sq.PtID = GetInnerText(cn, "Patient_ID");
                            sq.Name = GetInnerText(cn, "WholeName");
                            sq.NameKana = GetInnerText(cn, "WholeName_inKana");
                            sq.Birth = GetInnerText(cn, "BirthDate");
                            sq.Sex = GetInnerText(cn, "Sex");

                            XmlNodeList nodes = cn.SelectNodes("HealthInsurance_Information/HealthInsurance_Information_child");
                            if (nodes.Count > 0)
                            {
                                foreach (XmlNode cn2 in nodes)
                                {
                                    string cls = GetInnerText(cn2, "InsuranceProvider_Class");
                                    if (cls != "971" && cls != "973" && cls != "975" && cls != "980")
                                    {
                                        sq.H_bango = GetInnerText(cn2, "InsuranceProvider_Number");
                                        sq.InsurerName = GetInnerText(cn2, "InsuranceProvider_Class") + " " + GetInnerText(cn2, "InsuranceProvider_WholeName");
                                        sq.Kigo = GetInnerText(cn2, "HealthInsuredPerson_Symbol");
                                        sq.Bango = GetInnerText(cn2, "HealthInsuredPerson_Number");
                                        sq.EdaBan = GetInnerText(cn2, "HealthInsuredPerson_Branch_Number");
                                        sq.StartDate = GetInnerText(cn2, "Certificate_StartDate");
                                        sq.EndDate = GetInnerText(cn2, "Certificate_ExpiredDate");
                                        sq.HonKzkKbn = GetInnerText(cn2, "RelationToInsuredPerson");
                                        break;
                                    }
                                }
                            }
                            // Each of the three comparisons goes through StrUty.IgnoreWidth, and
                            // all three must hold before the branch number is considered.
                            if (StrUty.IgnoreWidth(sq.H_bango, H_bango) &&
                                    StrUty.IgnoreWidth(sq.Kigo, Kigo) &&
                                    StrUty.IgnoreWidth(sq.Bango, Bango))
                            {
                                // An empty EdaBan skips the branch comparison entirely, so records
                                // with any branch number pass the filter.
                                if (EdaBan=="" || StrUty.IgnoreWidth(sq.EdaBan, EdaBan))
                                {
                                    pList.Add(sq);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write("ORCA患者情報取得エラー", ex);
            }
            return pList;
        }

        /// <summary>
        ///     ORCA新規患者登録連携
        /// </summary>
        /// <param name="sName"></param>
        /// <param name="sKana"></param>
        /// <param name="sBirth"></param>
        /// <param name="sSex"></param>
        /// <param name="sPTID"></param>
        /// <returns></returns>
        public string AddPatient(string sName, string sKana, string sBirth, string sSex, string sPTID = "*")
        {
            // Registers a patient through patientmodv2 class 01 and reports the outcome as a
            // string. It returns "OK" for Api_Result "00", "WARNING" for "K0", the result message
            // with a trailing CRLF for any other code, and "" when the reply is empty or anything
            // throws. When the caller gives no ID, the default "*" is sent as Patient_ID.
            string sRet = "";
            string sWarningMsg = "";
            try
            {
                string sURL = GetURL_AddPatient();
                string sXml = "<data>\r\n";
                sXml += "   <patientmodreq type=\"record\">\r\n";
                sXml += "   	<Patient_ID type=\"string\">" + sPTID + "</Patient_ID>\r\n";
                sXml += "   	<WholeName type=\"string\">" + sName + "</WholeName>\r\n";
                sXml += "   	<WholeName_inKana type=\"string\">" + sKana + "</WholeName_inKana>\r\n";
                // sBirth goes through StrUty.GetSeireki with yyyy-MM-dd before it is written into
                // BirthDate.
                sXml += "   	<BirthDate type=\"string\">" + StrUty.GetSeireki(sBirth,"yyyy-MM-dd") + "</BirthDate>\r\n";
                sXml += "   	<Sex type=\"string\">" + sSex + "</Sex>\r\n";
                sXml += "   </patientmodreq>\r\n";
                sXml += "</data>";
                string sRetData = GetWebResponse(sURL, sXml);
                // An empty body returns "" without a log entry, the same value an exception
                // produces.
                if (sRetData != "")
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(new StringReader(sRetData));
                    XmlNode root = doc.DocumentElement;
                    XmlNode rNode = root.SelectSingleNode("/xmlio2/patientmodres/Api_Result");
                    // rNode is null when the reply lacks Api_Result; the resulting
                    // NullReferenceException is caught below and the method returns "".
                    if (rNode.InnerText == "00")
                    {
                        sRet = "OK";
                    }
                    else if (rNode.InnerText == "K0")
                    {
                        sRet = "WARNING";
                        // The result message and the first warning message are each followed by
                        // CRLF, then Trim strips the outer whitespace, so an empty warning leaves
                        // only the result message in the log.
                        sWarningMsg += GetInnerText(root, "/xmlio2/patientmodres/Api_Result_Message")+"\r\n";
                        sWarningMsg += GetInnerText(root, "/xmlio2/patientmodres/Api_Warning_Message1")+"\r\n";
                        sWarningMsg = sWarningMsg.Trim();
                        ErrorLog.Write(sWarningMsg);
                    }
                    else
                    {
                        // The returned text keeps its trailing CRLF, so callers comparing it must
                        // allow for that; only the logged copy is trimmed.
                        sRet = GetInnerText(root, "/xmlio2/patientmodres/Api_Result_Message") + "\r\n";
                        sWarningMsg = GetInnerText(root, "/xmlio2/patientmodres/Api_Warning_Message1") + "\r\n";
                        sWarningMsg = sRet.Trim();
                        ErrorLog.Write(sWarningMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write("ORCA新規患者登録エラー", ex);
            }
            return sRet;
        }
        /// <summary>
        /// 保険種別の取得処理
        /// </summary>
        /// <param name="hokenList"></param>
        /// <param name="kouhiList"></param>
        public void GetHokenSyubetsu(ref List<string> hokenList,ref List<string> kouhiList)
        {
            // Fills hokenList and kouhiList with "class name" strings for each health-insurance
            // and public-insurance type the server reports for today's date. Both lists are
            // cleared before the request and again on any exception, so a failure never leaves a
            // partial list. Both lists must be non-null, because the first Clear calls run outside
            // the try block.
            string sDateYMD = DateTime.Now.ToString("yyyy-MM-dd");
            hokenList.Clear();
            kouhiList.Clear();
            try
            {
                string sURL = GetURL_HokenSyubetsu();
                string sXml = GetRequest_HokenSyubetsu(sDateYMD);
                string sRetData = GetWebResponse(sURL, sXml);
                if (sRetData != "")
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(new StringReader(sRetData));
                    XmlNode root = doc.DocumentElement;
                    // Api_Result is not checked; whatever children the reply holds are read, so a
                    // reply without them just leaves both lists empty.
                    foreach (XmlNode cn in root.SelectNodes("/xmlio2/insuranceinfres/Insurance_Information/HealthInsurance_Information/HealthInsurance_Information_child"))
                    {
                        string sGuide = GetInnerText(cn, "InsuranceProvider_Class") + " " + GetInnerText(cn, "InsuranceProvider_WholeName");
                        hokenList.Add(sGuide);
                    }
                    foreach (XmlNode cn in root.SelectNodes("/xmlio2/insuranceinfres/Insurance_Information/PublicInsurance_Information/PublicInsurance_Information_child"))
                    {
                        string sGuide = GetInnerText(cn, "PublicInsurance_Class") + " " + GetInnerText(cn, "PublicInsurance_Name");
                        kouhiList.Add(sGuide);
                    }
                }
            }
            catch (Exception ex)
            {
                hokenList.Clear();
                kouhiList.Clear();
                ErrorLog.Write("ORCA患者保険情報取得エラー", ex);
            }
        }
        /// <summary>
        ///     ORCA患者の公費情報取得XMLファイル連携処理
        /// </summary>
        /// <param name="sPtID"></param>
        /// <param name="kouhiList"></param>
        /// <returns></returns>
        public string GetORCAKouhi(string sPtID, ref List<Kouhi> kouhiList)
        {
            // Reads a patient's public-insurance entries into kouhiList and returns "OK" on
            // success or an error message. It runs three steps on patientmodv32. First,
            // GetPatientKouhi sends request 01, fills the list and stores the server's Orca_Uid in
            // Program.OrcaUid. Then SetPatientKouhi sends request 02 with no entries, and
            // PatientHaitaKaijo sends request 03. Every request body copies Program.OrcaUid, so
            // the fetch must come first.
            string ret = "";
            // Clearing the shared Orca_Uid makes the first request go out with an empty one. It
            // also stops a value left from an earlier patient from triggering request 03 below.
            Program.OrcaUid = "";
            using (new WriteTrace("公費取得", "GetORCAKouhi"))
            {
                try
                {
                    // GetPatientKouhi returns "" on success and a message otherwise, so IsEmpty is
                    // the success test. Its network exceptions are not caught inside it and land
                    // in the catch here.
                    ret = GetPatientKouhi(sPtID, ref kouhiList, true);
                    if (StrUty.IsEmpty(ret))
                    {
                        // An empty list makes GetRequest_KouhiTourokuData emit no
                        // PublicInsurance_Info_child, so this call sends the fetched Orca_Uid back
                        // with no entries; the list read above is not passed on.
                        ret = SetPatientKouhi(sPtID, new List<Kouhi>());
                    }
                }
                catch (Exception ex)
                {
                    ret = "公費取得に失敗しました\r\n" + ex.Message;
                    ErrorLog.Write(ret);
                }
                finally
                {
                    // Request 03 is sent only after full success and only when the server handed
                    // back an Orca_Uid. Its result replaces ret, so a failure in that step turns
                    // the whole call into a failure.
                    if (ret == "OK" && StrUty.NotEmpty(Program.OrcaUid))
                    {
                        ret = PatientHaitaKaijo(sPtID);
                    }
                    if (ret != "OK")
                    {
                        // Any non-"OK" result, including one from request 03 above, starts
                        // HaitaKaijoPtid on the thread pool without waiting for it. This method
                        // therefore returns at once, while that loop may keep polling for up to
                        // ten passes.
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            HaitaKaijoPtid(sPtID);
                        });
                    }
                }
            }
            return ret;
        }
        /// <summary>
        ///     ORCA患者の公費情報登録XMLファイル連携処理
        /// </summary>
        /// <param name="sPtID"></param>
        /// <param name="KouhiList"></param>
        /// <returns></returns>
        public string SetORCAKouhi(string sPtID,List<Kouhi> KouhiList)
        {
            // Writes KouhiList to the server for sPtID using the same fetch, update and request 03
            // sequence as GetORCAKouhi. The fetch runs with bGetFlg false, so it only sets
            // Program.OrcaUid and reports errors, and the local kouhiList stays empty.
            // GetRequest_KouhiTourokuData decides from each entry's Flg whether and how that entry
            // is sent.
            string ret = "";
            Program.OrcaUid = "";
            List<Kouhi> kouhiList = new List<Kouhi>();
            using (new WriteTrace("ORCA 患者公費情報更新", "SetORCAKouhi"))
            {
                try
                {
                    ret = GetPatientKouhi(sPtID, ref kouhiList, false);

                    if (StrUty.IsEmpty(ret))
                    {
                        ret = SetPatientKouhi(sPtID, KouhiList);
                        // A failed update gets a fixed failure prefix and CRLF ahead of the
                        // server's text, while a failed fetch is returned without that prefix.
                        if (ret != "OK")
                        {
                            ret = "公費登録に失敗しました\r\n" + ret;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ret = "公費登録に失敗しました\r\n" + ex.Message;
                    ErrorLog.Write(ret);
                }
                finally
                {
                    // Same finally logic as GetORCAKouhi: request 03 after success with an
                    // Orca_Uid, and background per-patient cleanup on any non-"OK" result.
                    if (ret == "OK" && StrUty.NotEmpty(Program.OrcaUid))
                    {
                        ret = PatientHaitaKaijo(sPtID);
                    }
                    if (ret != "OK")
                    {
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            HaitaKaijoPtid(sPtID);
                        });
                    }
                }
            }
            return ret;
        }

        /// <summary>
        ///     患者公費情報取得処理(1回目)
        /// </summary>
        /// <param name="sPtid"></param>
        /// <param name="KouhiList"></param>
        /// <param name="bGetFlg"></param>
        /// <returns></returns>
        private string GetPatientKouhi(string sPtid, ref List<Kouhi> KouhiList, bool bGetFlg = true)
        {
            // Sends request 01 for the patient and returns "" on success or a message on failure,
            // filling KouhiList only when bGetFlg is true. GetWebResponse runs outside the inner
            // try, so network errors propagate to the caller, while parse errors and missing nodes
            // become a failure message.
            string msg = "";
            // Cleared before the request, so the caller's list is empty on every failure path and
            // holds only fresh entries on success.
            KouhiList.Clear();
            using (new WriteTrace("ORCA 患者公費情報取得", "GetPatientKouhi"))
            {
                string baseUrl = GetURL_UpdateKouhi();
                string body = GetRequest_KouhiData("01", sPtid);
                string result = GetWebResponse(baseUrl, body);

                if (StrUty.NotEmpty(result))
                {
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(new StringReader(result));
                        XmlNode root = doc.DocumentElement;
                        // Set before Api_Result is checked, so an error reply that carries an
                        // Orca_Uid still leaves it for the lock requests built afterwards, which
                        // copy Program.OrcaUid. A reply without one sets it to "".
                        Program.OrcaUid = GetInnerText(root, "/xmlio2/patientmodv3res2/Orca_Uid");
                        if (GetInnerText(root, "/xmlio2/patientmodv3res2/Api_Result") == "000")
                        {
                            if (bGetFlg)
                            {
                                XmlNodeList pubNodes = root.SelectNodes("/xmlio2/patientmodv3res2/PublicInsurance_Information/PublicInsurance_Info/PublicInsurance_Info_child");
                                foreach (XmlNode cn in pubNodes)
                                {
                                    Kouhi kh = new Kouhi();
                                    // Only the name is trimmed; the other fields keep any padding
                                    // the reply holds.
                                    kh.Name = GetInnerText(cn, "PublicInsurance_Name").Trim();
                                    kh.Class = GetInnerText(cn, "PublicInsurance_Class");
                                    // ID holds PublicInsurance_Id, which
                                    // GetRequest_KouhiTourokuData sends back for entries flagged
                                    // UPDATE.
                                    kh.ID = GetInnerText(cn, "PublicInsurance_Id");
                                    kh.FutanNo = GetInnerText(cn, "PublicInsurer_Number");
                                    kh.JyukyushaNo = GetInnerText(cn, "PublicInsuredPerson_Number");
                                    kh.StartDate = GetInnerText(cn, "Certificate_IssuedDate");
                                    kh.EndDate = GetInnerText(cn, "Certificate_ExpiredDate");
                                    KouhiList.Add(kh);
                                }
                            }
                        }
                        else
                        {
                            // This direct InnerText throws when Api_Result_Message is missing, and
                            // the catch below turns that into the generic failure message.
                            msg = root.SelectSingleNode("/xmlio2/patientmodv3res2/Api_Result_Message").InnerText;
                            ErrorLog.Write(msg);
                            string sErrMsg = "";
                            // The message starts as Api_Result_Message. The patient warning
                            // message replaces it when its code is non-empty and not "000", and
                            // the patient result message then replaces that under the same rule,
                            // so when both codes are set the result message is returned. Each
                            // replacement is logged, even when its message is empty.
                            string sCode = GetInnerText(root, "/xmlio2/patientmodv3res2/Patient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning");
                            if(StrUty.NotEmpty(sCode) && sCode != "000"){
                                sErrMsg = root.SelectSingleNode("/xmlio2/patientmodv3res2/Patient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning_Message").InnerText;
                                if(StrUty.NotEmpty(sErrMsg)){
                                    msg = sErrMsg;
                                }
                                ErrorLog.Write(sErrMsg);
                            }
                            sCode = GetInnerText(root, "/xmlio2/patientmodv3res2/Patient_Message_Information/Patient_Message_Info/Patient_Message_Info_child/Patient_Result");
                            if(StrUty.NotEmpty(sCode) && sCode != "000"){
                                sErrMsg = root.SelectSingleNode("/xmlio2/patientmodv3res2/Patient_Message_Information/Patient_Message_Info/Patient_Message_Info_child/Patient_Result_Message").InnerText;
                                if(StrUty.NotEmpty(sErrMsg)){
                                    msg = sErrMsg;
                                }
                                ErrorLog.Write(sErrMsg);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        msg = "公費取得に失敗しました\r\n" + ex.Message;
                        ErrorLog.Write(ex.Message);
                    }
                }
                else
                {
                    // An empty body counts as a failure here, unlike the list methods, which
                    // return empty lists silently.
                    msg = "日レセの公費情報が取得できませんでした";
                    ErrorLog.Write(msg);
                }
            }
            return msg;
        }
        /// <summary>
        ///     患者公費情報登録処理
        /// </summary>
        /// <param name="sPtid"></param>
        /// <param name="KouhiList"></param>
        /// <returns></returns>
        private string SetPatientKouhi(string sPtid,List<Kouhi> KouhiList)
        {
            // Sends request 02 with the given entries and returns "OK" on Api_Result "000";
            // otherwise it returns the most specific message it finds. The body carries
            // Program.OrcaUid, so GetPatientKouhi must have run earlier in the same flow. Network
            // exceptions from GetWebResponse propagate, while parse and missing-node errors come
            // back as a failure message.
            string msg = "";
            using (new WriteTrace("ORCA 患者公費情報更新", "SetPatientKouhi"))
            {
                string baseUrl = GetURL_UpdateKouhi();
                string body = GetRequest_KouhiTourokuData(sPtid,KouhiList);
                string result = GetWebResponse(baseUrl, body);
                if (StrUty.NotEmpty(result))
                {
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(new StringReader(result));
                        XmlNode root = doc.DocumentElement;
                        string sRet = GetInnerText(root, "/xmlio2/patientmodv3res2/Api_Result");
                        if (sRet == "000")
                        {
                            msg = "OK";
                        }
                        else
                        {
                            // Same order as GetPatientKouhi: the result message, then the warning
                            // message, then the patient result message, each taking over only when
                            // its code is non-empty and not "000". Only the final choice is
                            // logged.
                            msg = root.SelectSingleNode("/xmlio2/patientmodv3res2/Api_Result_Message").InnerText;
                            sRet = GetInnerText(root, "/xmlio2/patientmodv3res2/Patient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning");
                            if (StrUty.NotEmpty(sRet) && sRet != "000")
                            {
                                msg = root.SelectSingleNode("/xmlio2/patientmodv3res2/Patient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning_Message").InnerText;
                            }
                            sRet = GetInnerText(root, "/xmlio2/patientmodv3res2/Patient_Message_Information/Patient_Message_Info/Patient_Message_Info_child/Patient_Result");
                            if (StrUty.NotEmpty(sRet) && sRet != "000")
                            {
                                msg = root.SelectSingleNode("/xmlio2/patientmodv3res2/Patient_Message_Information/Patient_Message_Info/Patient_Message_Info_child/Patient_Result_Message").InnerText;
                            }
                            ErrorLog.Write(msg);
                        }
                    }
                    catch (Exception ex)
                    {
                        msg = "公費登録に失敗しました\r\n" + ex.Message;
                        ErrorLog.Write(ex.Message);
                    }
                }
                else
                {
                    msg = "日レセの公費情報が登録できませんでした";
                    ErrorLog.Write(msg);
                }
            }
            return msg;
        }
        /// <summary>
        ///     患者排他解除処理
        /// </summary>
        /// <param name="sPtid"></param>
        /// <returns></returns>
        private string PatientHaitaKaijo(string sPtid)
        {
            // Sends request 03 with Select_Answer No and returns "OK" when Api_Result is "000". On
            // any other code it picks the most specific message, then sends an empty request 02
            // and request 03 a second time. It returns "OK" only if that second request 03
            // succeeds; otherwise the message chosen first stands. A network exception from the
            // first request propagates to the caller.
            string msg = "OK";
            using (new WriteTrace("患者排他解除", "PatientHaitaKaijo"))
            {
                string baseUrl = GetURL_UpdateKouhi();
                // bCancel true adds Select_Answer No, and the body copies Program.OrcaUid, which
                // is why callers come here only when it is non-empty.
                string body = GetRequest_KouhiData("03", sPtid, true);
                string result = GetWebResponse(baseUrl, body);
                if (StrUty.NotEmpty(result))
                {
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(new StringReader(result));
                        XmlNode root = doc.DocumentElement;
                        string sRet = GetInnerText(root, "/xmlio2/patientmodv3res2/Api_Result");
                        if (sRet != "000")
                        {
                            msg = root.SelectSingleNode("/xmlio2/patientmodv3res2/Api_Result_Message").InnerText;
                            // Patient_Select is checked first, then the warning, then the patient
                            // result, so the last one that applies supplies the message.
                            sRet = GetInnerText(root, "/xmlio2/patientmodv3res2/Patient_Select_Information/Patient_Select");
                            if (StrUty.NotEmpty(sRet) && sRet != "000")
                            {
                                msg = root.SelectSingleNode("/xmlio2/patientmodv3res2/Patient_Select_Information/Patient_Select_Message").InnerText;
                            }
                            sRet = GetInnerText(root, "/xmlio2/patientmodv3res2/Patient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning");
                            if (StrUty.NotEmpty(sRet) && sRet != "000")
                            {
                                msg = root.SelectSingleNode("/xmlio2/patientmodv3res2/Patient_Warning_Information/Patient_Warning_Info/Patient_Warning_Info_child/Patient_Warning_Message").InnerText;
                            }
                            sRet = GetInnerText(root, "/xmlio2/patientmodv3res2/Patient_Message_Information/Patient_Message_Info/Patient_Message_Info_child/Patient_Result");
                            if (StrUty.NotEmpty(sRet) && sRet != "000")
                            {
                                msg = root.SelectSingleNode("/xmlio2/patientmodv3res2/Patient_Message_Information/Patient_Message_Info/Patient_Message_Info_child/Patient_Result_Message").InnerText;
                            }

                            // 排他解除をもう一回実行する
                            SetPatientKouhi(sPtid, new List<Kouhi>());
                            // The second attempt is judged on Api_Result alone. The return value
                            // of the SetPatientKouhi call just before is ignored, and an empty or
                            // non-"000" second reply keeps the message chosen above.
                            body = GetRequest_KouhiData("03", sPtid, true);
                            result = GetWebResponse(baseUrl, body);
                            if (StrUty.NotEmpty(result))
                            {
                                // Reusing doc replaces its content; a second reply that cannot be
                                // parsed throws and is reported by the catch with the fixed
                                // failure prefix.
                                doc.Load(new StringReader(result));
                                if (GetInnerText(doc.DocumentElement, "/xmlio2/patientmodv3res2/Api_Result") == "000")
                                {
                                    msg = "OK";
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        msg = "排他解除に失敗しました\r\n" + ex.Message;
                    }
                }
                else
                {
                    // An empty first reply fails without any second attempt.
                    msg = "排他解除に失敗しました";
                }
            }
            if (msg != "OK")
            {
                ErrorLog.Write(msg);
            }
            return msg;
        }

        #region 排他解除
        /// <summary>
        /// Returns the full lock list when at least one entry's Lock_Karte_Uid equals
        /// Program.KarteUid. It returns null when no entry matches, when the list cannot be
        /// fetched, or when the reply is not "000". The list also holds entries with other
        /// Karte_Uid values, so callers still filter by Karte_Uid.
        /// </summary>
        public XmlNodeList HaitaCheck()
        {
            XmlNodeList hList = null;
            using (new WriteTrace("排他チェック","HaitaCheck"))
            {
                try{
                    bool bCheck = false;
                    hList = GetHaitaList();
                    if (hList != null)
                    {
                        foreach (XmlNode cn in hList)
                        {
                            // The reply value is trimmed, but Program.KarteUid is compared as it
                            // stands.
                            if (GetInnerText(cn, "Lock_Karte_Uid").Trim() == Program.KarteUid)
                            {
                                bCheck = true;
                                break;
                            }
                        }
                        if (!bCheck) {
                            hList = null;
                        }
                    }
                }
                catch(Exception ex){
                    // A failure is logged, and whatever hList held at that point is returned.
                    ErrorLog.Write(ex.Message);
                }
            }
            return hList;
        }
        /// <summary>
        ///     全排他解除処理
        /// </summary>
        public void HaitaKaijoAll()
        {
            // Deletes every lock entry owned by Program.KarteUid in up to ten passes. Each pass
            // answers each owned entry through GetHaitaOrcaUid and HaitaKaijoOrcaUid, waits 1.5 s
            // and re-reads the list. It stops early when a pass finds no owned entry or the list
            // comes back null. The worst case is ten passes, about 15 s of sleeps plus request
            // time.
            XmlNodeList hList = HaitaCheck();
            if (hList != null)
            {
                using (new WriteTrace("全排他解除","HaitaKaijoAll"))
                {
                    try
                    {
                        // The first pass uses the list from HaitaCheck, which is known to contain
                        // an owned entry, so at least one owned entry is processed once this loop
                        // is reached.
                        for (int j = 0; j < 10; j++)
                        {
                            bool bChk = false;
                            if (hList != null)
                            {
                                foreach (XmlNode cn in hList)
                                {
                                    if (GetInnerText(cn, "Lock_Karte_Uid").Trim() == Program.KarteUid)
                                    {
                                        bChk = true;
                                        string sUID = GetInnerText(cn, "Lock_Orca_Uid").Trim();
                                        // An empty code means GetHaitaOrcaUid either got "000" on
                                        // its first request or failed; either way no answering
                                        // request is sent for this entry.
                                        string sCode = GetHaitaOrcaUid(sUID);
                                        if (StrUty.NotEmpty(sCode))
                                        {
                                            HaitaKaijoOrcaUid(sUID, sCode);
                                        }
                                    }
                                }
                            }
                            if (!bChk)
                            {
                                break;
                            }
                            System.Threading.Thread.Sleep(1500);
                            // The list is re-read after the wait so the next pass sees only
                            // entries that remain; a fetch failure or a non-"000" reply ends the
                            // loop.
                            hList = GetHaitaList();
                            if (hList == null)
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.Write(ex.Message);
                    }
                }
            }
        }
        /// <summary>
        ///     患者指定排他解除処理
        /// </summary>
        /// <param name="sPtid"></param>
        void HaitaKaijoPtid(string sPtid)
        {
            // Deletes lock entries that match both Program.KarteUid and the patient ID, re-reading
            // the list at the start of each of up to ten passes with 500 ms waits between them. It
            // runs on the thread pool when started from the public-insurance methods, so it
            // reports only through ErrorLog.
            using (new WriteTrace("患者指定排他解除","HaitaKaijoPtid"))
            {
                try
                {
                    for (int j = 0; j < 10; j++)
                    {
                        bool bChk = false;
                        XmlNodeList hList = GetHaitaList();
                        if (hList != null)
                        {
                            foreach (XmlNode cn in hList)
                            {
                                string sKarteUid = GetInnerText(cn, "Lock_Karte_Uid").Trim();
                                string sPatientID = GetInnerText(cn, "Lock_Patient_ID").Trim();
                                // Both reply values are trimmed before comparison, but sPtid is
                                // compared as given, so leading or trailing spaces in it prevent a
                                // match.
                                if (sKarteUid == Program.KarteUid && sPatientID == sPtid)
                                {
                                    bChk = true;
                                    string sUID = GetInnerText(cn, "Lock_Orca_Uid").Trim();
                                    string sCode = GetHaitaOrcaUid(sUID);
                                    if (StrUty.NotEmpty(sCode))
                                    {
                                        HaitaKaijoOrcaUid(sUID, sCode);
                                    }
                                }
                            }
                        }
                        // A pass with no matching entry, a null list included, ends the loop. An
                        // entry that keeps coming back runs all ten passes, about 5 s of sleeps.
                        if (!bChk)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(500);
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.Write(ex.Message);
                }
            }
        }
        
        /// <summary>
        /// 排他リスト取得処理
        /// </summary>
        /// <returns></returns>
        public XmlNodeList GetHaitaList()
        {
            // Sends request 00 to medicalmodv37 and returns the Lock_Information_child nodes when
            // Api_Result is "000", otherwise null. The node list keeps its XmlDocument reachable,
            // so callers can read it after this method returns. An empty body is logged, and any
            // exception is logged and also yields null.
            XmlNodeList nodes = null;
            using (new WriteTrace("排他情報取得", "GetHaitaList"))
            {
                try
                {
                    string sURL = GetURL_HaitaKaijo();
                    // The body copies Program.KarteUid and Program.OrcaUid into both the top-level
                    // and the Delete_Information fields, so what it asks for depends on that
                    // shared state at call time.
                    string sXml = GetRequest_HaitaKaijoStart();
                    string sRetData = GetWebResponse(sURL, sXml);
                    if (StrUty.NotEmpty(sRetData))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(new StringReader(sRetData));
                        XmlNode root = doc.DocumentElement;
                        // A non-"000" reply returns null without a log entry, which looks the same
                        // to callers as a failed fetch.
                        if (GetInnerText(root, "/xmlio2/medicalv3res7/Api_Result") == "000")
                        {
                            nodes = root.SelectNodes("/xmlio2/medicalv3res7/Lock_Information/Lock_Information_child");
                        }
                    }
                    else
                    {
                        ErrorLog.Write("排他リストの取得に失敗しました");
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.Write(ex.Message);
                    nodes = null;
                }
            }
            return nodes;
        }
        /// <summary>
        /// 排他解除UID取得処理
        /// </summary>
        /// <param name="sDeleteUid"></param>
        /// <returns></returns>
        public string GetHaitaOrcaUid(string sDeleteUid)
        {
            // Runs the first part of a two-request exchange for one lock entry. It sends request
            // 01 naming sDeleteUid with an empty Orca_Uid and no answer. When that reply is not
            // "000", it takes the reply's Orca_Uid and resends with it and the answer Ok, up to
            // five times 500 ms apart, until "000", then returns that Orca_Uid. It returns "" when
            // the first reply is "000" or anything throws.
            string sRet = "";
            using (new WriteTrace("排他UID取得", "GetHaitaOrcaUid"))
            {
                try
                {
                    string sURL = GetURL_HaitaKaijo();
                    string sXml = GetRequest_HaitaKaijoLoop(sDeleteUid);
                    string sRetData = GetWebResponse(sURL, sXml);
                    XmlDocument doc = new XmlDocument();
                    // An empty body makes Load throw XmlException, which the outer catch logs and
                    // turns into an empty return.
                    doc.Load(new StringReader(sRetData));
                    XmlNode root = doc.DocumentElement;
                    string sResult = GetInnerText(root, "/xmlio2/medicalv3res7/Api_Result");
                    if (sResult != "000")
                    {
                        // Cleared before the retries, so an attempt that throws keeps the loop
                        // going instead of reusing the first reply's code.
                        sResult = "";
                        sRet = GetInnerText(root, "/xmlio2/medicalv3res7/Orca_Uid");
                        sXml = GetRequest_HaitaKaijoLoop(sDeleteUid, sRet, "Ok");
                        // The returned Orca_Uid does not depend on any retry reaching "000"; after
                        // five failures the caller still receives it and sends the Ok answer once
                        // more in HaitaKaijoOrcaUid.
                        for (int i = 0; i < 5; i++)
                        {
                            try
                            {
                                sRetData = GetWebResponse(sURL, sXml);
                                XmlDocument doc2 = new XmlDocument();
                                doc2.Load(new StringReader(sRetData));
                                XmlNode root2 = doc2.DocumentElement;
                                sResult = GetInnerText(root2, "/xmlio2/medicalv3res7/Api_Result");
                            }
                            catch (Exception ex)
                            {
                                ErrorLog.Write(ex.Message);
                            }
                            if (sResult == "000")
                            {
                                break;
                            }
                            System.Threading.Thread.Sleep(500);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.Write(ex.Message);
                    sRet = "";
                }
            }
            return sRet;
        }
        /// <summary>
        /// 指定UIDの排他解除処理
        /// </summary>
        /// <param name="sDeleteUid"></param>
        /// <param name="sOrcaUid"></param>
        public void HaitaKaijoOrcaUid(string sDeleteUid, string sOrcaUid)
        {
            // Sends request 01 for sDeleteUid once, with the given Orca_Uid and the answer Ok. A
            // non-"000" reply logs its message, and every exception is logged, so nothing reaches
            // the caller.
            using (new WriteTrace("排他解除UID指定","HaitaKaijoOrcaUid"))
            {
                try
                {
                    string sURL = GetURL_HaitaKaijo();
                    string sXml = GetRequest_HaitaKaijoLoop(sDeleteUid, sOrcaUid, "Ok");
                    string sRetData = GetWebResponse(sURL, sXml);
                    XmlDocument doc = new XmlDocument();
                    doc.Load(new StringReader(sRetData));
                    XmlNode root = doc.DocumentElement;
                    // A missing Api_Result_Message throws here, and the catch logs the exception
                    // text in place of the message.
                    if (GetInnerText(root, "/xmlio2/medicalv3res7/Api_Result") != "000")
                    {
                        ErrorLog.Write(root.SelectSingleNode("/xmlio2/medicalv3res7/Api_Result_Message").InnerText);
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.Write(ex.Message);
                }
            }
        }
        #endregion
        #region 計算用
        /// <summary>
        ///     患者のデータを設定する
        /// </summary>
        /// <param name="root"></param>
        /// <param name="sNode"></param>
        /// <param name="sValue"></param>
        private void SetPatientData(ref XmlNode root, string sNode, string sValue)
        {
            // Writes sValue into the element named sNode directly under /data/patientmodreq of a
            // request document. A missing element is ignored, and XPath errors are logged. root is
            // passed by ref but only read.
            try
            {
                XmlNode nd = root.SelectSingleNode(@"/data/patientmodreq/" + sNode);
                if (nd != null)
                {
                    nd.InnerText = sValue;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write(ex.Message);
            }
        }
        /// <summary>
        ///     保険者情報を設定する
        /// </summary>
        /// <param name="root"></param>
        /// <param name="sNode"></param>
        /// <param name="sValue"></param>
        private void SetHokenData(ref XmlNode root, string sNode, string sValue)
        {
            // Works like SetPatientData one level deeper, under HealthInsurance_Information, with
            // the same handling of missing elements and errors.
            try
            {
                XmlNode nd = root.SelectSingleNode(@"/data/patientmodreq/HealthInsurance_Information/" + sNode);
                if (nd != null)
                {
                    nd.InnerText = sValue;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write(ex.Message);
            }
        }
        /// <summary>
        ///     公費情報を設定する
        /// </summary>
        /// <param name="root"></param>
        /// <param name="sNode"></param>
        /// <param name="sValue"></param>
        private void SetKouhiData(ref XmlNode root,string sNode,string sValue)
        {
            // Sets only the first matching element in document order, because SelectSingleNode
            // stops at the first match; later public-insurance children are reached through the
            // indexed overload.
            try
            {
                XmlNode nd = root.SelectSingleNode(@"/data/patientmodreq/HealthInsurance_Information/PublicInsurance_Information/PublicInsurance_Information_child/" + sNode);
                if(nd!=null){
                    nd.InnerText = sValue;
                }
            }
            catch(Exception ex){
                ErrorLog.Write(ex.Message);
            }
        }
        /// <summary>
        ///     公費情報を設定する
        /// </summary>
        /// <param name="root"></param>
        /// <param name="iIndex"></param>
        /// <param name="sNode"></param>
        /// <param name="sValue"></param>
        private void SetKouhiData(ref XmlNode root, int iIndex, string sNode, string sValue)
        {
            // Picks the match at position iIndex, counting from 0, across all
            // PublicInsurance_Information_child entries; with three entries that each hold sNode,
            // index 2 writes into the third. Unlike the other setters, any failure is swallowed
            // without logging.
            try
            {
                XmlNodeList nodes = root.SelectNodes(@"/data/patientmodreq/HealthInsurance_Information/PublicInsurance_Information/PublicInsurance_Information_child/" + sNode);
                XmlNode nd = nodes[iIndex];
                if (nd != null)
                {
                    nd.InnerText = sValue;
                }
            }
            catch 
            {
             }
        }
        #endregion

        #region ORCA XML作成・読込
        /// <summary>
        /// サーバーURLの取得処理
        /// </summary>
        private string GetServerURL()
        {
            // Builds the base URL from sd.appSettings in three steps. It takes the host with one
            // trailing slash removed, adds ":port" when a port is set, then adds "/api" when
            // UseWebORCA is on; host "srv/", port "8000" and UseWebORCA true give "srv:8000/api".
            // A settings error is logged and yields "", so every endpoint URL then starts with its
            // path alone.
            string sRet = "";
            try
            {
                sRet = sd.appSettings.Host;
                // The length check lets an empty host through unchanged instead of throwing on the
                // index; only one trailing slash is removed, so "srv//" becomes "srv/".
                if (sRet.Length > 0 && sRet[sRet.Length - 1] == '/')
                {
                    sRet = sRet.Substring(0, sRet.Length - 1);
                }
                if (sd.appSettings.Port != "")
                {
                    sRet = sRet + ":" + sd.appSettings.Port;
                }
                if (sd.appSettings.UseWebORCA)
                {
                    sRet += @"/api";
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write(ex.Message);
                sRet = "";
            }
            return sRet;
        }
        /// <summary>
        /// サーバーURLの取得処理
        /// </summary>
        private string GetURL_Check(string sHost,string sPort,bool bWebORCA)
        {
            // Builds the connection-test URL from explicit arguments, using the same host, port
            // and /api rules as GetServerURL, and ends it in patientgetv2?id= with no ID. Without
            // GetServerURL's length check, an empty sHost throws on the index, which is logged,
            // and the method returns "".
            string sRet = "";
            try
            {
                sRet = sHost;
                if (sRet[sRet.Length - 1] == '/')
                {
                    sRet = sRet.Substring(0, sRet.Length - 1);
                }
                if (sPort != "")
                {
                    sRet = sRet + ":" + sPort;
                }
                if (bWebORCA)
                {
                    sRet += @"/api";
                }
                sRet += @"/api01rv2/patientgetv2?id=";
            }
            catch (Exception ex)
            {
                ErrorLog.Write(ex.Message);
                sRet = "";
            }
            return sRet;
        }
        /// <summary>
        /// Builds the patientgetv2 URL for one patient, with sPtID as the id query value.
        /// </summary>
        private string GetURL_ORCAData(string sPtID)
        {
            return string.Format(@"{0}/api01rv2/patientgetv2?id={1}",
                GetServerURL(),sPtID);
        }
        /// <summary>
        /// Fixed class 01 form; the overload taking sClass builds the same path with any class
        /// value.
        /// </summary>
        private string GetURL_AddPatient()
        {
            return string.Format(@"{0}/orca12/patientmodv2?class=01", GetServerURL());
        }
        /// <summary>
        /// Every URL builder calls GetServerURL afresh, so settings changed on sd take effect on
        /// the next request.
        /// </summary>
        private string GetURL_PatientIns()
        {
            return string.Format(@"{0}/api01rv2/patientlst2v2?class=01",GetServerURL());
        }
        private string GetURL_PatientName()
        {
            return string.Format(@"{0}/api01rv2/patientlst3v2?class=01", GetServerURL());
        }
        /// <summary>
        /// Produces exactly the same URL as GetURL_PatientName; the name search and the birth-date
        /// searches share patientlst3v2.
        /// </summary>
        private string GetURL_PatientIns2()
        {
            return string.Format(@"{0}/api01rv2/patientlst3v2?class=01",GetServerURL());
        }
        /// <summary>
        /// Takes no class parameter; the base date goes in the body built by
        /// GetRequest_HokenSyubetsu.
        /// </summary>
        private string GetURL_HokenSyubetsu()
        {
            return string.Format(@"{0}/api01rv2/insuranceinf1v2", GetServerURL());
        }
        /// <summary>
        /// 新規登録・修正処理URL作成処理
        /// </summary>
        /// <param name="sClass"></param>
        /// <returns></returns>
        private string GetURL_AddPatient(string sClass)
        {
            return string.Format(@"{0}/orca12/patientmodv2?class={1}", GetServerURL(), sClass);
        }
        /// <summary>
        /// One endpoint serves public-insurance requests 01, 02 and 03; the Request_Number in the
        /// body tells them apart.
        /// </summary>
        private string GetURL_UpdateKouhi()
        {
            return string.Format(@"{0}/orca12/patientmodv32", GetServerURL());
        }
        /// <summary>
        /// One endpoint serves every lock request; request 00 lists entries and request 01 names
        /// one entry to delete.
        /// </summary>
        private string GetURL_HaitaKaijo()
        {
            return string.Format(@"{0}/api21/medicalmodv37", GetServerURL());
        }
        private string GetURL_YoyakuList()
        {
            return string.Format(@"{0}/api01rv2/appointlstv2?class=01",GetServerURL());
        }
        /// <summary>
        /// 保険種別要求取得処理
        /// </summary>
        /// <param name="sDateYMD"></param>
        /// <returns></returns>
        private string GetRequest_HokenSyubetsu(string sDateYMD)
        {
            // Request 01 with Base_Date; GetHokenSyubetsu passes today's date formatted
            // yyyy-MM-dd.
            string sRet = "";
            sRet += @"<data>" + "\r\n";
            sRet += @"   <insuranceinfreq type=""record"">" + "\r\n";
            sRet += @"       <Request_Number type=""string"">01</Request_Number>" + "\r\n";
            sRet += @"       <Base_Date type=""string"">"+sDateYMD+"</Base_Date>" + "\r\n";
            sRet += @"   </insuranceinfreq>" + "\r\n";
            sRet += @"</data>";
            return sRet;
        }
        /// <summary>
        /// 公費情報処理要求作成処理
        /// </summary>
        /// <param name="sMode"></param>
        /// <param name="sPatient"></param>
        /// <param name="bCancel"></param>
        /// <returns></returns>
        private string GetRequest_KouhiData(string sMode, string sPatient, bool bCancel = false)
        {
            // Builds a patientmodv32 body for request sMode, copying Program.KarteUid and
            // Program.OrcaUid at call time. GetPatientKouhi uses 01, and PatientHaitaKaijo uses 03
            // with bCancel, which adds Select_Answer No.
            string sRet = "";
            sRet += @"<data>" + "\r\n";
            sRet += @"  <patientmodv3req2 type=""record"">" + "\r\n";
            sRet += @"    <Request_Number type=""string"">" + sMode + "</Request_Number>" + "\r\n";
            sRet += @"    <Karte_Uid type=""string"">" + Program.KarteUid + "</Karte_Uid>" + "\r\n";
            sRet += @"    <Orca_Uid type=""string"">" + Program.OrcaUid + "</Orca_Uid>" + "\r\n";
            sRet += @"    <Patient_Information type=""record"">" + "\r\n";
            sRet += @"      <Patient_ID type=""string"">" + sPatient + "</Patient_ID>" + "\r\n";
            sRet += @"    </Patient_Information>" + "\r\n";
            if (bCancel)
            {
                sRet += @"    <Select_Answer type=""string"">No</Select_Answer>" + "\r\n";
            }
            sRet += @"  </patientmodv3req2>" + "\r\n";
            sRet += @"</data>" + "\r\n";
            return sRet;
        }
        /// <summary>
        /// 公費情報処理要求作成処理
        /// </summary>
        /// <param name="sPatient"></param>
        /// <param name="KouhiList"></param>
        /// <returns></returns>
        private string GetRequest_KouhiTourokuData(string sPatient,List<Kouhi> KouhiList)
        {
            // Builds request 02 with one PublicInsurance_Info_child per entry whose Flg is
            // non-empty. Flg UPDATE sends mode Modify with the entry's ID, REGIST sends mode New
            // with an empty ID, and any other non-empty Flg sends a child with neither element. An
            // empty list, or one where every Flg is empty, yields an empty array.
            string sRet = "";
            sRet += @"<data>" + "\r\n";
            sRet += @"  <patientmodv3req2 type=""record"">" + "\r\n";
            sRet += @"    <Request_Number type=""string"">02</Request_Number>" + "\r\n";
            sRet += @"    <Karte_Uid type=""string"">" + Program.KarteUid + "</Karte_Uid>" + "\r\n";
            sRet += @"    <Orca_Uid type=""string"">" + Program.OrcaUid + "</Orca_Uid>" + "\r\n";
            sRet += @"    <Patient_Information type=""record"">" + "\r\n";
            sRet += @"      <Patient_ID type=""string"">" + sPatient + "</Patient_ID>" + "\r\n";
            sRet += @"    </Patient_Information>" + "\r\n";
            sRet += @"    <PublicInsurance_Information type=""record"">" + "\r\n";
            sRet += @"      <PublicInsurance_Info type=""array"">" + "\r\n";
            foreach (Kouhi kouhi in KouhiList)
            {
                if (StrUty.NotEmpty(kouhi.Flg))
                {
                    sRet += @"        <PublicInsurance_Info_child type=""record"">" + "\r\n";
                    if (kouhi.Flg == "UPDATE")
                    {
                        sRet += @"          <PublicInsurance_Mode type=""string"">Modify</PublicInsurance_Mode>" + "\r\n";
                        sRet += @"          <PublicInsurance_Id type=""string"">" + kouhi.ID + "</PublicInsurance_Id>" + "\r\n";
                    }
                    else if (kouhi.Flg == "REGIST")
                    {
                        sRet += @"          <PublicInsurance_Mode type=""string"">New</PublicInsurance_Mode>" + "\r\n";
                        sRet += @"          <PublicInsurance_Id type=""string""></PublicInsurance_Id>" + "\r\n";
                    }
                    sRet += @"          <PublicInsurance_Name type=""string"">" + kouhi.Name + "</PublicInsurance_Name>" + "\r\n";
                    sRet += @"          <PublicInsurance_Class type=""string"">" + kouhi.Class + "</PublicInsurance_Class>" + "\r\n";
                    sRet += @"          <PublicInsurer_Number type=""string"">" + kouhi.FutanNo + "</PublicInsurer_Number>" + "\r\n";
                    sRet += @"          <PublicInsuredPerson_Number type=""string"">" + kouhi.JyukyushaNo + "</PublicInsuredPerson_Number>" + "\r\n";
                    sRet += @"          <Certificate_IssuedDate type=""string"">" + StrUty.GetSeireki(kouhi.StartDate,"yyyy-MM-dd") + "</Certificate_IssuedDate>" + "\r\n";
                    sRet += @"          <Certificate_ExpiredDate type=""string"">" + StrUty.GetSeireki(kouhi.EndDate,"yyyy-MM-dd") + "</Certificate_ExpiredDate>" + "\r\n";
                    // Today is formatted yyyy/MM/dd and then passed through GetSeireki with
                    // yyyy-MM-dd, the same conversion the stored start and end dates get.
                    sRet += @"          <Certificate_CheckDate type=""string"">" + StrUty.GetSeireki((DateTime.Now).ToString("yyyy/MM/dd"),"yyyy-MM-dd") + "</Certificate_CheckDate>" + "\r\n";
                    sRet += @"        </PublicInsurance_Info_child>" + "\r\n";
                }
            }
            sRet += @"      </PublicInsurance_Info>" + "\r\n";
            sRet += @"    </PublicInsurance_Information>" + "\r\n";
            sRet += @"  </patientmodv3req2>" + "\r\n";
            sRet += @"</data>" + "\r\n";
            return sRet;
        }

        /// <summary>
        /// Request 01 with Delete_Class All and the answer Ok, carrying only Program.KarteUid and
        /// an empty Orca_Uid.
        /// </summary>
        private string GetRequest_HaitaKaijoAll()
        {
            string sRet = "";
            sRet += @"<data>" + "\r\n";
            sRet += @"  <medicalv3req7 type=""record"">" + "\r\n";
            sRet += @"    <Request_Number type=""string"">01</Request_Number>" + "\r\n";
            sRet += @"    <Karte_Uid type=""string"">" + Program.KarteUid + "</Karte_Uid>" + "\r\n";
            sRet += @"    <Orca_Uid type=""string""></Orca_Uid>" + "\r\n";
            sRet += @"    <Delete_Information type=""record"">" + "\r\n";
            sRet += @"      <Delete_Class type=""string"">All</Delete_Class>" + "\r\n";
            sRet += @"    </Delete_Information>" + "\r\n";
            sRet += @"    <Select_Answer type=""string"">Ok</Select_Answer>" + "\r\n";
            sRet += @"  </medicalv3req7>" + "\r\n";
            sRet += @"</data>" + "\r\n";
            return sRet;
        }
        /// <summary>
        /// Request 00 with the answer Ok; GetHaitaList sends it to read the current lock entries.
        /// </summary>
        private string GetRequest_HaitaKaijoStart()
        {
            string sRet = "";
            sRet += @"<data>" + "\r\n";
            sRet += @"  <medicalv3req7 type=""record"">" + "\r\n";
            sRet += @"    <Request_Number type=""string"">00</Request_Number>" + "\r\n";
            sRet += @"    <Karte_Uid type=""string"">" + Program.KarteUid + "</Karte_Uid>" + "\r\n";
            sRet += @"    <Orca_Uid type=""string"">" + Program.OrcaUid + "</Orca_Uid>" + "\r\n";
            sRet += @"    <Delete_Information type=""record"">" + "\r\n";
            sRet += @"      <Delete_Karte_Uid type=""string"">" + Program.KarteUid + "</Delete_Karte_Uid>" + "\r\n";
            sRet += @"      <Delete_Orca_Uid type=""string"">" + Program.OrcaUid + "</Delete_Orca_Uid>" + "\r\n";
            sRet += @"    </Delete_Information>" + "\r\n";
            sRet += @"    <Select_Answer type=""string"">Ok</Select_Answer>" + "\r\n";
            sRet += @"  </medicalv3req7>" + "\r\n";
            sRet += @"</data>" + "\r\n";
            return sRet;
        }
        /// <summary>
        /// Request 01 for one entry named by sDelUid. The defaults give GetHaitaOrcaUid's first
        /// request, with no answer, while passing an Orca_Uid and "Ok" gives the answering request.
        /// </summary>
        private string GetRequest_HaitaKaijoLoop(string sDelUid, string sOrcaUid = "", string sAnswer = "")
        {
            string sRet = "";
            sRet += @"<data>" + "\r\n";
            sRet += @"  <medicalv3req7 type=""record"">" + "\r\n";
            sRet += @"    <Request_Number type=""string"">01</Request_Number>" + "\r\n";
            sRet += @"    <Karte_Uid type=""string"">" + Program.KarteUid + "</Karte_Uid>" + "\r\n";
            sRet += @"    <Orca_Uid type=""string"">" + sOrcaUid + "</Orca_Uid>" + "\r\n";
            sRet += @"    <Delete_Information type=""record"">" + "\r\n";
            sRet += @"      <Delete_Karte_Uid type=""string"">" + Program.KarteUid + "</Delete_Karte_Uid>" + "\r\n";
            sRet += @"      <Delete_Orca_Uid type=""string"">" + sDelUid + "</Delete_Orca_Uid>" + "\r\n";
            sRet += @"    </Delete_Information>" + "\r\n";
            sRet += @"    <Select_Answer type=""string"">" + sAnswer + "</Select_Answer>" + "\r\n";
            sRet += @"  </medicalv3req7>" + "\r\n";
            sRet += @"</data>" + "\r\n";
            return sRet;
        }
        #endregion

        #region WEB通信処理
        /// <summary>
        ///     WEB通信処理
        /// </summary>
        /// <param name="URL"></param>
        /// <param name="sUser"></param>
        /// <param name="sPass"></param>
        /// <param name="bSSL"></param>
        /// <param name="sSSLFile"></param>
        /// <param name="sSSLPass"></param>
        /// <param name="bTLS13"></param>
        /// <returns></returns>
        private string GetWebResponse(string URL, string sUser, string sPass, bool bSSL, string sSSLFile, string sSSLPass,bool bTLS13)
        {
            // Performs a GET with Basic credentials from sUser and sPass and returns the whole
            // body as text. When bSSL is set, it also attaches a client certificate loaded from
            // sSSLFile with sSSLPass. ConnectCheck is its only caller, so it ignores
            // sd.appSettings apart from the ChkTrace switch.
            string sRetData = "";
            try
            {
                // The validation callback is added only when none is registered in the process.
                // Once set it stays for every later request, and a callback registered elsewhere
                // first is left in place.
                if (ServicePointManager.ServerCertificateValidationCallback == null)
                {
                    ServicePointManager.ServerCertificateValidationCallback +=
                        new RemoteCertificateValidationCallback(OnRemoteCertificateValidationCallback);
                }

                // SecurityProtocol is a process-wide ServicePointManager setting, so the choice
                // made here also applies to later requests until another call changes it.
                if (bSSL)
                {
                    if (bTLS13)
                    {
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
                    }
                    else
                    {
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    }
                }

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(URL);
                req.Method = "GET";
                // user:pass is encoded as ASCII before Base64, so any non-ASCII character in
                // either value becomes a '?' byte.
                string sCred = System.Convert.ToBase64String(Encoding.ASCII.GetBytes(sUser + ":" + sPass));
                req.Headers.Add("Authorization", "Basic " + sCred);

                if(bSSL){
                    // The certificate file is read on every call; a load failure is not a
                    // WebException and propagates past the catch below.
                    X509Certificate2 cert2 = new X509Certificate2(sSSLFile, sSSLPass);
                    req.ClientCertificates.Add(cert2);
                }

                // 呼出しログ更新
                if (sd.appSettings.ChkTrace)
                {
                    TraceLog.Write(string.Format("ORCA API呼出：{0}", URL));
                }
                // 待ち時間
                System.Threading.Thread.Sleep(WAIT_TIME);
                // GetResponse throws WebException for non-success HTTP statuses, so no
                // error-status body is ever returned; the catch passes the exception on to the
                // caller.
                using (HttpWebResponse res = (HttpWebResponse)(req.GetResponse()))
                {
                    if (res != null)
                    {
                        using (Stream st = res.GetResponseStream())
                        {
                            using (StreamReader sr = new StreamReader(st))
                            {
                                sRetData = sr.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch (System.Net.WebException ex)
            {
                throw ex;
            }
            // 結果格納ログ更新
            if (sd.appSettings.ChkTrace)
            {
                // ChkTrace logs the full body here, whereas the POST overload removes patient and
                // insurance elements before logging.
                TraceLog.Write(string.Format("ORCA API結果\r\n{0}", sRetData));
            }
            return sRetData;
        }
        /// <summary>
        ///     WEB通信処理
        /// </summary>
        /// <param name="URL"></param>
        /// <param name="BODY"></param>
        /// <returns></returns>
        private string GetWebResponse(string URL,string BODY)
        {
            // Posts BODY as UTF-8 XML and returns the reply body. The Basic credentials and, when
            // UseSSL is set, the client certificate all come from sd.appSettings. Every list,
            // registration, public-insurance and lock method goes through this overload.
            // Exceptions are rethrown to the caller, so an empty string comes back only when the
            // server sends an empty body.
            string sRetData = "";
            try
            {
                if (ServicePointManager.ServerCertificateValidationCallback == null)
                {
                    ServicePointManager.ServerCertificateValidationCallback +=
                        new RemoteCertificateValidationCallback(OnRemoteCertificateValidationCallback);
                }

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

                // ContentLength is the UTF-8 byte count, not BODY.Length; a body containing one
                // kana character counts three bytes for it.
                byte[] btData = System.Text.Encoding.UTF8.GetBytes(BODY);
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(URL);
                req.Method = "POST";
                req.ContentType = CONTENT_TYPE;
                req.ContentLength = btData.Length;
                // Credentials are re-read from settings on every request, so a change on sd
                // applies to the next call.
                string sCred = System.Convert.ToBase64String(Encoding.ASCII.GetBytes(sd.appSettings.User + ":" + sd.appSettings.Pass));
                req.Headers.Add("Authorization", "Basic " + sCred);

                if (sd.appSettings.UseSSL)
                {
                    // The certificate file is loaded from disk on every POST, and a load failure
                    // throws before anything is sent.
                    X509Certificate2 cert2 = new X509Certificate2(sd.appSettings.SSLFile,sd.appSettings.SSLPass);
                    req.ClientCertificates.Add(cert2);
                }
                // 送信
                using (Stream stream = req.GetRequestStream())
                {
                    stream.Write(btData, 0, btData.Length);
                }
                // 呼出しログ更新
                if (sd.appSettings.ChkTrace)
                {
                    // The trace is written after the body has been sent and includes the full
                    // request body.
                    TraceLog.Write(string.Format("ORCA API呼出：{0}\r\n{1}", URL,BODY));
                }
                // 待ち時間
                System.Threading.Thread.Sleep(WAIT_TIME);
                // Reading the response is the step that waits for the server; the 100 ms sleep
                // above always comes first.
                using (HttpWebResponse res = (HttpWebResponse)(req.GetResponse()))
                {
                    if (res != null)
                    {
                        using (Stream st = res.GetResponseStream())
                        {
                            using (StreamReader sr = new StreamReader(st))
                            {
                                // StreamReader without an encoding argument reads UTF-8 and
                                // honours a byte order mark if present.
                                sRetData = sr.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // 結果格納ログ更新
            if (sd.appSettings.ChkTrace)
            {
                // 保健医療番号部分は記録しない
                string sWork = sRetData;
                // The trace copy is parsed into its own document, so the removals below never
                // touch sRetData, which is returned unchanged.
                XmlDocument doc = new XmlDocument();
                // A body that is not well-formed XML is returned as it is, untraced.
                try { doc.Load(new StringReader(sWork)); } catch (XmlException) { return sRetData; }
                // Each // search finds the first element of that name anywhere in the reply, and
                // removing it also drops its whole subtree from the traced copy.
                XmlNode ndPatient = doc.SelectSingleNode("//Patient_Information");
                if (ndPatient != null)
                {
                    ndPatient.ParentNode.RemoveChild(ndPatient);
                }
                XmlNode ndHealthIns = doc.SelectSingleNode("//HealthInsurance_Information");
                if (ndHealthIns != null)
                {
                    ndHealthIns.ParentNode.RemoveChild(ndHealthIns);
                }
                XmlNode ndPublicIns = doc.SelectSingleNode("//PublicInsurance_Information");
                if (ndPublicIns != null)
                {
                    ndPublicIns.ParentNode.RemoveChild(ndPublicIns);
                }
                StringBuilder sb = new StringBuilder();
                // Indented output with an XML declaration; because it is written to a
                // StringBuilder, the declaration names UTF-16.
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.NewLineOnAttributes = false;
                settings.OmitXmlDeclaration = false;
                using (XmlWriter xmlWriter = XmlWriter.Create(sb, settings))
                {
                    doc.WriteTo(xmlWriter);
                }
                sWork = sb.ToString();
                TraceLog.Write(string.Format("ORCA API結果\r\n{0}", sWork));
            }
            return sRetData;
        }
        /// <summary>
        /// Accepts a server certificate only when there are no policy errors. Otherwise it logs one
        /// line per error flag present (chain, name mismatch, missing certificate) and rejects the
        /// certificate, so the request fails with a WebException.
        /// </summary>
        private bool OnRemoteCertificateValidationCallback( object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }
            if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) == SslPolicyErrors.RemoteCertificateChainErrors)
            {
                // 事前信頼されていない認証局からの証明には対応しない
                ErrorLog.Write("ChainStatusが、空でない配列を返しました");
            }
            if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) == SslPolicyErrors.RemoteCertificateNameMismatch)
            {
                // common nameが一致しない場合には対応しない
                ErrorLog.Write("証明書名が不一致です");
            }
            if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNotAvailable) == SslPolicyErrors.RemoteCertificateNotAvailable)
            {
                // 証明書が利用できない場合には対応しない
                ErrorLog.Write("証明書が利用できません");
            }
            return false;
        }
        #endregion

        #region XMLアクセス
        /// <summary>
        ///     XmlNode下のXmlNode情報で文字列取得
        /// </summary>
        /// <param name="nRoot"></param>
        /// <param name="sNodeName"></param>
        /// <returns></returns>
        private string GetInnerText(XmlNode nRoot, string sNodeName)
        {
            // Returns the inner text of the first node sNodeName selects from nRoot. It returns ""
            // when nothing matches or the XPath throws. Relative names search below nRoot, and
            // absolute paths search from the document root. Callers that use
            // SelectSingleNode(...).InnerText directly get an exception on a missing node instead
            // of "".
            string sRet = "";
            try
            {
                XmlNode nd = nRoot.SelectSingleNode(sNodeName);
                if (nd != null)
                {
                    sRet = nd.InnerText;
                }
            }
            catch
            {
            }
            return sRet;
        }
        /// <summary>
        /// XmlNode下のXmlNode情報で数値取得
        /// </summary>
        /// <param name="nRoot">ルートノード</param>
        /// <param name="sNodeName">読み取りノード</param>
        /// <returns>ノードの数値</returns>
        private int GetInnerValue(XmlNode nRoot, string sNodeName)
        {
            // Returns the node's text as an int, or 0 when the node is missing, the text is not an
            // integer, or it overflows Int32. For example "12" gives 12, " 5 " gives 5, "1.5"
            // gives 0 and "3000000000" gives 0. TryParse already sets nRet, and the following
            // Parse repeats the same conversion.
            int nRet = 0;
            try
            {
                XmlNode nd = nRoot.SelectSingleNode(sNodeName);
                if (nd != null)
                {
                    string sValue = nd.InnerText;
                    if (int.TryParse(sValue,out nRet))
                    {
                        nRet = Int32.Parse(sValue);
                    }
                }
            }
            catch
            {
                nRet = 0;
            }
            return nRet;
        }

        #endregion

        /// <summary>
        /// One SetDoc is created with each instance. GetServerURL and the POST overload read host,
        /// port, credentials, certificate, TLS and trace switches from its appSettings on every
        /// call.
        /// </summary>
        private SetDoc sd = new SetDoc();
    }
}
