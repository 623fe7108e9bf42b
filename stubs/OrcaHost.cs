// Stand-in for the ORCA API (日レセ) that OrcaConnect calls: patient lists (patientlst2v2,
// patientlst3v2), appointments (appointlstv2), the connection check (patientgetv2), new patients
// (patientmodv2 class=01), public insurance read and edit under a lock (patientmodv32 01/02/03),
// lock listing and release (medicalmodv37 00/01) and the insurance kinds (insuranceinf1v2).
// Answers are xmlio2 documents computed from the request and stubs/data/orca.xml; Basic auth is
// checked against the user in that file. Changes are kept in memory while it runs, never written
// back. It listens on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace StubHosts
{
    public class OrcaHost : IDisposable
    {
        private class Lock
        {
            public string OrcaUid, KarteUid, PatientId;
            public bool Updated;    // a "02" was applied, so "03" may end the session
        }

        private const string OpenEnd = "9999-12-31";
        private readonly HttpListener listener = new HttpListener();
        private readonly object sync = new object();
        private readonly XElement data;
        private readonly string credential;
        private readonly List<Lock> locks = new List<Lock>();
        // medicalmodv37 confirmation uid -> Orca_Uid of the lock it deletes
        private readonly Dictionary<string, string> confirms = new Dictionary<string, string>();

        public OrcaHost(int port, string dataFile)
        {
            data = XElement.Load(dataFile);
            XElement auth = data.Element("Auth");
            credential = (string)auth.Attribute("User") + ":" + (string)auth.Attribute("Password");
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            try
            {
                HttpListenerRequest req = ctx.Request;
                if (!Authorized(req.Headers["Authorization"]))
                {
                    ctx.Response.AddHeader("WWW-Authenticate", "Basic realm=\"orca\"");
                    Reply(ctx, 401, "text/plain", "unauthorized");
                    return;
                }
                XElement body = null;
                if (req.HttpMethod == "POST")
                {
                    using (var sr = new StreamReader(req.InputStream, Encoding.UTF8))
                    {
                        body = XElement.Parse(sr.ReadToEnd());
                    }
                }
                string cls = req.QueryString["class"];
                XElement res;
                lock (sync)
                {
                    switch (req.Url.AbsolutePath)
                    {
                        case "/api01rv2/patientgetv2": res = PatientGet(req.QueryString["id"] ?? ""); break;
                        case "/api01rv2/patientlst2v2": res = PatientList2(cls, Req(body, "patientlst2req")); break;
                        case "/api01rv2/patientlst3v2": res = PatientList3(cls, Req(body, "patientlst3req")); break;
                        case "/api01rv2/appointlstv2": res = AppointList(cls, Req(body, "appointlstreq")); break;
                        case "/api01rv2/insuranceinf1v2": res = InsuranceInfo(Req(body, "insuranceinfreq")); break;
                        case "/orca12/patientmodv2": res = PatientMod(cls, Req(body, "patientmodreq")); break;
                        case "/orca12/patientmodv32": res = PublicInsuranceEdit(Req(body, "patientmodv3req2")); break;
                        case "/api21/medicalmodv37": res = LockEdit(Req(body, "medicalv3req7")); break;
                        default: Reply(ctx, 404, "text/plain", "not found"); return;
                    }
                }
                Reply(ctx, 200, "application/xml", new XDocument(new XElement("xmlio2", res)).ToString());
            }
            catch (Exception ex)
            {
                try { Reply(ctx, 400, "text/plain", ex.Message); } catch (Exception) { }
            }
        }

        private bool Authorized(string header)
        {
            if (header == null || !header.StartsWith("Basic ")) return false;
            try { return Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())) == credential; }
            catch (FormatException) { return false; }
        }

        private static void Reply(HttpListenerContext ctx, int status, string type, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type + "; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        private static XElement Req(XElement body, string name)
        {
            XElement req = body?.Element(name);
            if (req == null) throw new FormatException("request body must be <data><" + name + ">");
            return req;
        }

        #region endpoints
        private XElement PatientGet(string id)
        {
            const string name = "patientinfores";
            if (id.Trim() == "") return Result(name, "01", "患者番号が未設定です");
            XElement p = FindPatient(id);
            if (p == null) return Result(name, "10", "該当患者は存在しません");
            return Result(name, "00", "処理終了", PatientInfo("Patient_Information", p, true));
        }

        private XElement PatientList2(string cls, XElement req)
        {
            const string name = "patientlst2res";
            if (cls != "01") return Result(name, "91", "処理区分未設定");
            var found = req.Elements("Patient_ID_Information").Elements("Patient_ID_Information_child")
                .Select(c => FindPatient(Text(c, "Patient_ID"))).Where(p => p != null).Distinct().ToList();
            return PatientListResult(name, found);
        }

        private XElement PatientList3(string cls, XElement req)
        {
            // OrcaConnect reads this answer under the patientlst2res element, so it is named so.
            const string name = "patientlst2res";
            if (cls != "01") return Result(name, "91", "処理区分未設定");
            string from = Text(req, "Birth_StartDate"), to = Text(req, "Birth_EndDate");
            string sex = Text(req, "Sex");
            if ((from != "" && ParseDate(from) == null) || (to != "" && ParseDate(to) == null))
                return Result(name, "02", "生年月日の指定に誤りがあります");
            if (sex != "" && sex != "1" && sex != "2") return Result(name, "03", "性別の指定に誤りがあります");
            string key = NoSpace(Text(req, "WholeName").TrimEnd('*'));
            var found = Patients().Where(p =>
                (key == "" || NoSpace(Attr(p, "Name")).StartsWith(key) || NoSpace(Attr(p, "Kana")).StartsWith(key)) &&
                (from == "" || string.CompareOrdinal(Attr(p, "Birth"), ParseDate(from)) >= 0) &&
                (to == "" || string.CompareOrdinal(Attr(p, "Birth"), ParseDate(to)) <= 0) &&
                (sex == "" || Attr(p, "Sex") == sex)).ToList();
            return PatientListResult(name, found);
        }

        private XElement PatientListResult(string name, List<XElement> found)
        {
            if (found.Count == 0) return Result(name, "01", "該当患者は存在しません", S("Target_Patient_Count", "0"));
            return Result(name, "00", "処理終了", S("Target_Patient_Count", found.Count),
                A("Patient_Information", found.Select(p => PatientInfo("Patient_Information_child", p, true))));
        }

        private XElement AppointList(string cls, XElement req)
        {
            const string name = "appointlstres";
            if (cls != "01") return Result(name, "91", "処理区分未設定");
            string date = ParseDate(Text(req, "Appointment_Date"));
            if (date == null) return Result(name, "02", "予約日の指定に誤りがあります");
            // A day without appointments is a normal answer with an empty list.
            var items = data.Elements("Appointments").Elements("Appointment")
                .Where(a => Attr(a, "Date") == date).OrderBy(a => Attr(a, "Time"))
                .Select(a => new { a, p = FindPatient(Attr(a, "Patient")) }).Where(x => x.p != null)
                .Select(x => R("Appointlst_Information_child",
                    S("Appointment_Time", Attr(x.a, "Time")),
                    PatientInfo("Patient_Information", x.p, false)));
            return Result(name, "00", "処理終了", S("Appointment_Date", date), A("Appointlst_Information", items));
        }

        private XElement InsuranceInfo(XElement req)
        {
            const string name = "insuranceinfres";
            if (Text(req, "Request_Number") != "01") return Result(name, "91", "リクエスト番号の指定に誤りがあります");
            string date = Text(req, "Base_Date");
            if (date != "" && ParseDate(date) == null) return Result(name, "02", "基準日の指定に誤りがあります");
            return Result(name, "00", "処理終了", S("Base_Date", date),
                R("Insurance_Information",
                    A("HealthInsurance_Information", data.Elements("HealthInsuranceKinds").Elements("Kind").Select(k =>
                        R("HealthInsurance_Information_child",
                            S("InsuranceProvider_Class", Attr(k, "Class")), S("InsuranceProvider_WholeName", Attr(k, "Name"))))),
                    A("PublicInsurance_Information", data.Elements("PublicInsuranceKinds").Elements("Kind").Select(k =>
                        R("PublicInsurance_Information_child",
                            S("PublicInsurance_Class", Attr(k, "Class")), S("PublicInsurance_Name", Attr(k, "Name")))))));
        }

        private XElement PatientMod(string cls, XElement req)
        {
            const string name = "patientmodres";
            if (cls != "01") return Result(name, "91", "処理区分未設定");
            string id = Text(req, "Patient_ID"), whole = Text(req, "WholeName"), kana = Text(req, "WholeName_inKana");
            string birth = ParseDate(Text(req, "BirthDate")), sex = Text(req, "Sex");
            if (whole == "") return Result(name, "02", "患者氏名が未設定です");
            if (birth == null || string.CompareOrdinal(birth, DateTime.Today.ToString("yyyy-MM-dd")) > 0)
                return Result(name, "03", "生年月日の指定に誤りがあります");
            if (sex != "1" && sex != "2") return Result(name, "04", "性別の指定に誤りがあります");
            var patients = data.Element("Patients");
            if (id == "*")
            {
                int next = Patients().Select(p => int.TryParse(Attr(p, "Id"), out int n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
                id = next.ToString().PadLeft(Patients().Select(p => Attr(p, "Id").Length).DefaultIfEmpty(5).Max(), '0');
            }
            else if (!id.All(char.IsDigit) || id == "") return Result(name, "05", "患者番号の指定に誤りがあります");
            else if (FindPatient(id) != null) return Result(name, "06", "患者番号は既に登録されています");
            bool same = Patients().Any(p => NoSpace(Attr(p, "Name")) == NoSpace(whole) && Attr(p, "Birth") == birth && Attr(p, "Sex") == sex);
            var patient = new XElement("Patient", new XAttribute("Id", id), new XAttribute("Name", whole),
                new XAttribute("Kana", kana), new XAttribute("Birth", birth), new XAttribute("Sex", sex));
            patients.Add(patient);
            // A patient with the same name, birth date and sex is registered, with a warning.
            if (same)
                return Result(name, "K0", "警告あり", S("Api_Warning_Message1", "同一氏名・生年月日・性別の患者が登録されています"),
                    PatientInfo("Patient_Information", patient, false));
            return Result(name, "00", "登録終了", PatientInfo("Patient_Information", patient, false));
        }

        // patientmodv32: "01" reads the public insurance and takes the patient's lock (new Orca_Uid),
        // "02" applies New/Modify entries under that lock, "03" ends the session and releases it.
        private XElement PublicInsuranceEdit(XElement req)
        {
            const string name = "patientmodv3res2";
            string mode = Text(req, "Request_Number"), karte = Text(req, "Karte_Uid"), orca = Text(req, "Orca_Uid");
            string id = Text(req.Element("Patient_Information"), "Patient_ID");
            XElement head = S("Request_Number", mode), kh = S("Karte_Uid", karte);
            if (karte == "") return Result(name, "E01", "カルテUIDが未設定です", head, kh);
            XElement p = FindPatient(id);
            if (p == null) return Result(name, "E02", "患者番号に該当する患者が存在しません", head, kh);
            if (mode == "01")
            {
                if (locks.Any(l => l.PatientId == Attr(p, "Id")))
                    return Result(name, "E90", "他端末で使用中です", head, kh);
                var lk = new Lock { OrcaUid = Guid.NewGuid().ToString(), KarteUid = karte, PatientId = Attr(p, "Id") };
                locks.Add(lk);
                return Result(name, "000", "処理終了", head, kh, S("Orca_Uid", lk.OrcaUid),
                    PatientInfo("Patient_Information", p, false), PublicInsuranceInfo(p));
            }
            if (mode != "02" && mode != "03") return Result(name, "E03", "リクエスト番号の指定に誤りがあります", head, kh);
            Lock own = locks.FirstOrDefault(l => l.OrcaUid == orca && l.KarteUid == karte && l.PatientId == Attr(p, "Id"));
            if (own == null) return Result(name, "E04", "排他制御の対象がありません", head, kh, S("Orca_Uid", orca));
            if (mode == "03")
            {
                if (!own.Updated) return Result(name, "E05", "更新処理が行われていません", head, kh, S("Orca_Uid", orca));
                locks.Remove(own);
                return Result(name, "000", "処理終了", head, kh, S("Orca_Uid", orca));
            }
            var entries = req.Elements("PublicInsurance_Information").Elements("PublicInsurance_Info")
                .Elements("PublicInsurance_Info_child").ToList();
            string error = entries.Select(e => CheckPublicInsurance(p, e)).FirstOrDefault(m => m != null);
            if (error != null) return Result(name, "E10", error, head, kh, S("Orca_Uid", orca));
            foreach (XElement e in entries) ApplyPublicInsurance(p, e);
            own.Updated = true;
            return Result(name, "000", "登録終了", head, kh, S("Orca_Uid", orca),
                PatientInfo("Patient_Information", p, false), PublicInsuranceInfo(p));
        }

        private string CheckPublicInsurance(XElement p, XElement e)
        {
            string mode = Text(e, "PublicInsurance_Mode"), cls = Text(e, "PublicInsurance_Class");
            string insurer = Text(e, "PublicInsurer_Number"), recipient = Text(e, "PublicInsuredPerson_Number");
            string start = ParseDate(Text(e, "Certificate_IssuedDate")), end = EndDate(Text(e, "Certificate_ExpiredDate"));
            if (mode != "New" && mode != "Modify") return "公費の処理区分に誤りがあります";
            if (mode == "Modify" && PublicById(p, Text(e, "PublicInsurance_Id")) == null) return "変更する公費が存在しません";
            if (KindName("PublicInsuranceKinds", cls) == null) return "公費種別[" + cls + "]は存在しません";
            if (insurer.Length != 8 || !insurer.All(char.IsDigit)) return "負担者番号に誤りがあります";
            if (!recipient.All(char.IsDigit) || recipient.Length > 7) return "受給者番号に誤りがあります";
            if (start == null) return "適用開始日に誤りがあります";
            if (end == null || string.CompareOrdinal(start, end) > 0) return "適用終了日に誤りがあります";
            if (mode == "New" && p.Elements("Public").Any(x => Attr(x, "Class") == cls && Attr(x, "Insurer") == insurer &&
                Attr(x, "Recipient") == recipient && Attr(x, "Start") == start))
                return "同じ公費が既に登録されています";
            return null;
        }

        private void ApplyPublicInsurance(XElement p, XElement e)
        {
            XElement pub;
            if (Text(e, "PublicInsurance_Mode") == "New")
            {
                int next = p.Elements("Public").Select(x => int.Parse(Attr(x, "Id"))).DefaultIfEmpty(0).Max() + 1;
                pub = new XElement("Public", new XAttribute("Id", next));
                p.Add(pub);
            }
            else
            {
                pub = PublicById(p, Text(e, "PublicInsurance_Id"));
            }
            pub.SetAttributeValue("Class", Text(e, "PublicInsurance_Class"));
            pub.SetAttributeValue("Insurer", Text(e, "PublicInsurer_Number"));
            pub.SetAttributeValue("Recipient", Text(e, "PublicInsuredPerson_Number"));
            pub.SetAttributeValue("Start", ParseDate(Text(e, "Certificate_IssuedDate")));
            pub.SetAttributeValue("End", EndDate(Text(e, "Certificate_ExpiredDate")));
            pub.SetAttributeValue("Checked", ParseDate(Text(e, "Certificate_CheckDate")) ?? "");
        }

        // medicalmodv37: "00" lists the locks; "01" without an answer asks for confirmation and
        // hands out an Orca_Uid for it, "01" with that Orca_Uid and "Ok" deletes the lock.
        private XElement LockEdit(XElement req)
        {
            const string name = "medicalv3res7";
            string mode = Text(req, "Request_Number"), karte = Text(req, "Karte_Uid"), orca = Text(req, "Orca_Uid");
            XElement del = req.Element("Delete_Information");
            string delUid = Text(del, "Delete_Orca_Uid"), delKarte = Text(del, "Delete_Karte_Uid");
            XElement head = S("Request_Number", mode), kh = S("Karte_Uid", karte);
            if (karte == "") return Result(name, "E01", "カルテUIDが未設定です", head, kh);
            if (mode == "00")
            {
                return Result(name, "000", "処理終了", head, kh, A("Lock_Information", locks.Select(l =>
                    R("Lock_Information_child", S("Lock_Karte_Uid", l.KarteUid), S("Lock_Orca_Uid", l.OrcaUid),
                        S("Lock_Patient_ID", l.PatientId)))));
            }
            if (mode != "01") return Result(name, "E02", "リクエスト番号の指定に誤りがあります", head, kh);
            if (Text(req, "Select_Answer") == "Ok" && confirms.TryGetValue(orca, out string target) && target == delUid)
            {
                // Answering again after the lock is gone is still a success.
                locks.RemoveAll(l => l.OrcaUid == target);
                return Result(name, "000", "排他制御を削除しました", head, kh, S("Orca_Uid", orca));
            }
            Lock lk = locks.FirstOrDefault(l => l.OrcaUid == delUid && (delKarte == "" || l.KarteUid == delKarte));
            if (lk == null) return Result(name, "E10", "削除対象の排他制御が存在しません", head, kh);
            string confirm = Guid.NewGuid().ToString();
            confirms[confirm] = lk.OrcaUid;
            return Result(name, "W01", "排他制御を削除します。よろしいですか？", head, kh, S("Orca_Uid", confirm));
        }
        #endregion

        #region data and xmlio2 helpers
        private IEnumerable<XElement> Patients()
        {
            return data.Elements("Patients").Elements("Patient");
        }

        // Patient numbers match as numbers when both are digits ("1" finds "00001").
        private XElement FindPatient(string id)
        {
            id = id.Trim();
            if (id == "") return null;
            bool digits = id.All(char.IsDigit);
            return Patients().FirstOrDefault(p => Attr(p, "Id") == id ||
                (digits && Attr(p, "Id").All(char.IsDigit) && Attr(p, "Id").TrimStart('0') == id.TrimStart('0')));
        }

        private static XElement PublicById(XElement p, string id)
        {
            return p.Elements("Public").FirstOrDefault(x => Attr(x, "Id") == id.Trim());
        }

        private string KindName(string list, string cls)
        {
            return data.Elements(list).Elements("Kind").Where(k => Attr(k, "Class") == cls).Select(k => Attr(k, "Name")).FirstOrDefault();
        }

        private XElement PatientInfo(string name, XElement p, bool insurance)
        {
            var info = R(name, S("Patient_ID", Attr(p, "Id")), S("WholeName", Attr(p, "Name")),
                S("WholeName_inKana", Attr(p, "Kana")), S("BirthDate", Attr(p, "Birth")), S("Sex", Attr(p, "Sex")),
                R("Home_Address_Information", S("Address_ZipCode", Attr(p, "Zip")), S("WholeAddress1", Attr(p, "Address"))));
            if (insurance)
            {
                info.Add(A("HealthInsurance_Information", p.Elements("Health").Select(h => R("HealthInsurance_Information_child",
                    S("InsuranceProvider_Class", Attr(h, "Class")), S("InsuranceProvider_Number", Attr(h, "Insurer")),
                    S("InsuranceProvider_WholeName", KindName("HealthInsuranceKinds", Attr(h, "Class"))),
                    S("HealthInsuredPerson_Symbol", Attr(h, "Symbol")), S("HealthInsuredPerson_Number", Attr(h, "Number")),
                    S("HealthInsuredPerson_Branch_Number", Attr(h, "Branch")), S("RelationToInsuredPerson", Attr(h, "Relation")),
                    S("Certificate_StartDate", Attr(h, "Start")), S("Certificate_ExpiredDate", Attr(h, "End"))))));
                info.Add(A("PublicInsurance_Information", p.Elements("Public").Select(x => R("PublicInsurance_Information_child",
                    S("PublicInsurance_Class", Attr(x, "Class")), S("PublicInsurance_Name", KindName("PublicInsuranceKinds", Attr(x, "Class"))),
                    S("PublicInsurer_Number", Attr(x, "Insurer")), S("PublicInsuredPerson_Number", Attr(x, "Recipient")),
                    S("Certificate_IssuedDate", Attr(x, "Start")), S("Certificate_ExpiredDate", Attr(x, "End"))))));
            }
            return info;
        }

        private XElement PublicInsuranceInfo(XElement p)
        {
            return R("PublicInsurance_Information", A("PublicInsurance_Info", p.Elements("Public").Select(x =>
                R("PublicInsurance_Info_child", S("PublicInsurance_Id", Attr(x, "Id")),
                    S("PublicInsurance_Class", Attr(x, "Class")), S("PublicInsurance_Name", KindName("PublicInsuranceKinds", Attr(x, "Class"))),
                    S("PublicInsurer_Number", Attr(x, "Insurer")), S("PublicInsuredPerson_Number", Attr(x, "Recipient")),
                    S("Certificate_IssuedDate", Attr(x, "Start")), S("Certificate_ExpiredDate", Attr(x, "End")),
                    S("Certificate_CheckDate", Attr(x, "Checked"))))));
        }

        private static XElement Result(string name, string code, string message, params object[] content)
        {
            return R(name, S("Information_Date", DateTime.Now.ToString("yyyy-MM-dd")),
                S("Information_Time", DateTime.Now.ToString("HH:mm:ss")),
                S("Api_Result", code), S("Api_Result_Message", message), content);
        }

        private static XElement S(string name, object value)
        {
            return new XElement(name, new XAttribute("type", "string"), value ?? "");
        }

        private static XElement R(string name, params object[] content)
        {
            return new XElement(name, new XAttribute("type", "record"), content);
        }

        private static XElement A(string name, IEnumerable<XElement> children)
        {
            return new XElement(name, new XAttribute("type", "array"), children);
        }

        private static string Text(XElement e, string child)
        {
            return ((string)e?.Element(child) ?? "").Trim();
        }

        private static string Attr(XElement e, string name)
        {
            return (string)e.Attribute(name) ?? "";
        }

        private static string NoSpace(string s)
        {
            return s.Replace(" ", "").Replace("　", "");
        }

        // xmlio2 dates are yyyy-MM-dd; null when not a date.
        private static string ParseDate(string s)
        {
            return DateTime.TryParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d)
                ? d.ToString("yyyy-MM-dd") : null;
        }

        // An empty or all-nines expiry date means no end.
        private static string EndDate(string s)
        {
            return s == "" || s == "99999999" || s == "99991231" ? OpenEnd : ParseDate(s);
        }
        #endregion
    }
}
