// Stand-in for the WebQKAN HTTP API that QkanConnect calls. Each call is a POST of
// <data><NAMEreq>...</NAMEreq></data> to /api/.../NAME and is answered with
// <xmlio2><NAMEres><Api_Result>0000</Api_Result>...</NAMEres></xmlio2>, or another Api_Result and
// an Api_Result_Message when refused. Basic auth is checked against the account in the data file
// (401 otherwise). The users (利用者), their health insurance history and their public aid come
// from the data file; changes are kept in memory while it runs. Every change gives the changed
// record a new Update_Key, and an update that sends any other key is refused with E002.
// Plain HTTP on 127.0.0.1 only, so the client certificate QkanConnect loads is never looked at.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace StubHosts
{
    public class QkanHost : IDisposable
    {
        private const string HokenList = "PatientIryoHistory_Information";
        private const string KohiList = "PatientIryoKohi_Information";

        // Fields patientadd and patientmod set, and those of one insurance or public aid entry.
        private static readonly string[] PatientFields =
        {
            "Patient_Family_Name", "Patient_First_Name", "Patient_Family_Kana", "Patient_First_Kana", "Patient_Sex",
            "Patient_Birthday", "Patient_Zip_First", "Patient_Zip_Second", "Address_Second", "Address_Third"
        };
        private static readonly string[] OtherPatientFields =
        {
            "Patient_Id", "Patient_Code", "Update_Key", "Last_Time", "Patient_Tel_First", "Patient_Tel_Second",
            "Patient_Tel_Third", "Show_Flag", "Delete_Flag", "Address_First"
        };
        private static readonly string[] HokenFields =
        {
            "Insurer_Id", "Insured_Id_Kigou", "Insured_Id_Bangou", "Insured_Id_Edaban", "Insure_Rate",
            "Insure_Type1", "Insure_Type2", "Insure_Valid_Start", "Insure_Valid_End"
        };
        private static readonly string[] KohiFields =
        {
            "Kohi_Type", "Insurer_Id", "Kohi_Recipient_No", "Kohi_Valid_Start", "Kohi_Valid_End", "Self_Pay"
        };

        private readonly HttpListener listener = new HttpListener();
        private readonly XElement data;
        private readonly string account;
        private readonly Dictionary<string, Func<XElement, object>> apis;

        private class ApiError : Exception
        {
            public readonly string Code;
            public ApiError(string code, string message) : base(message) { Code = code; }
        }

        public QkanHost(int port, string dataFile)
        {
            data = XElement.Load(dataFile);
            XElement auth = data.Element("Auth");
            account = (string)auth.Attribute("User") + ":" + (string)auth.Attribute("Password");
            apis = new Dictionary<string, Func<XElement, object>>
            {
                ["/api/mst01/mservicelst"] = req => null,
                ["/api/patient01/patientidlst1"] = PatientList,
                ["/api/iryopatient01/iryopatientinfv2"] = req => FindPatient(Text(req, "Patient_Id")).Elements(),
                ["/api/patient01/patientadd"] = PatientAdd,
                ["/api/patient01/patientmod"] = PatientMod,
                ["/api/iryopatient01/iryohistorymodv2"] = req => EntryMod(req, HokenList, HokenFields, CheckHoken),
                ["/api/iryopatient01/iryokohimod"] = req => EntryMod(req, KohiList, KohiFields, CheckKohi),
            };
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                try
                {
                    Handle(ctx);
                }
                catch (Exception)
                {
                    // The client went away; nothing to answer.
                }
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            int status = 200;
            string text;
            Func<XElement, object> api;
            if (!Authorized(ctx.Request))
            {
                status = 401;
                ctx.Response.AddHeader("WWW-Authenticate", "Basic realm=\"WebQKAN\"");
                text = "unauthorized";
            }
            else if (ctx.Request.HttpMethod != "POST" || !apis.TryGetValue(path, out api))
            {
                status = 404;
                text = "not found";
            }
            else
            {
                string name = path.Substring(path.LastIndexOf('/') + 1);
                XElement res;
                try
                {
                    string body;
                    using (var sr = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    {
                        body = sr.ReadToEnd();
                    }
                    XElement req = XElement.Parse(body).Element(name + "req");
                    if (req == null)
                    {
                        throw new ApiError("E099", name + "req がありません");
                    }
                    res = new XElement(name + "res", Result("0000", "処理終了"), api(req));
                }
                catch (ApiError ex)
                {
                    res = new XElement(name + "res", Result(ex.Code, ex.Message));
                }
                catch (XmlException ex)
                {
                    res = new XElement(name + "res", Result("E099", "リクエストを読めません：" + ex.Message));
                }
                text = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + new XElement("xmlio2", res);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = status == 200 ? "application/xml; charset=utf-8" : "text/plain; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        private bool Authorized(HttpListenerRequest req)
        {
            string header = req.Headers["Authorization"] ?? "";
            try
            {
                return header.StartsWith("Basic ")
                    && Encoding.ASCII.GetString(Convert.FromBase64String(header.Substring(6).Trim())) == account;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private static XElement[] Result(string code, string message)
        {
            return new[] { new XElement("Api_Result", code), new XElement("Api_Result_Message", message) };
        }

        // Users whose last change falls in Base_StartDate..Base_EndDate (days, both included; no
        // end date means up to now), in Patient_Id order, with their scalar fields.
        private object PatientList(XElement req)
        {
            string from = Date("Base_StartDate", Text(req, "Base_StartDate"), true);
            string to = Date("Base_EndDate", Text(req, "Base_EndDate"), false);
            var hits = Patients()
                .Where(p => string.CompareOrdinal(Text(p, "Last_Time").Substring(0, 10), from) >= 0
                    && (to == "" || string.CompareOrdinal(Text(p, "Last_Time").Substring(0, 10), to) <= 0))
                .OrderBy(p => long.Parse(Text(p, "Patient_Id")))
                .ToList();
            return new object[]
            {
                new XElement("Base_StartDate", from),
                new XElement("Base_EndDate", to),
                new XElement("Target_Patient_Count", hits.Count),
                new XElement("Patient_Information", hits.Select(p => new XElement("Patient_Information_child",
                    p.Elements().Where(e => !e.Name.LocalName.EndsWith("_Information"))))),
            };
        }

        private object PatientAdd(XElement req)
        {
            var p = new XElement("Patient", OtherPatientFields.Concat(PatientFields).Select(f => new XElement(f, "")),
                new XElement(HokenList), new XElement(KohiList));
            p.SetElementValue("Patient_Id", Patients().Select(e => long.Parse(Text(e, "Patient_Id"))).DefaultIfEmpty().Max() + 1);
            long code = Patients().Select(e => long.TryParse(Text(e, "Patient_Code"), out long c) ? c : 0).DefaultIfEmpty().Max() + 1;
            p.SetElementValue("Patient_Code", code.ToString("D4"));
            p.SetElementValue("Show_Flag", "1");
            p.SetElementValue("Delete_Flag", "0");
            SetPatient(p, req);
            data.Add(p);
            return new[] { p.Element("Patient_Id"), p.Element("Patient_Code"), p.Element("Update_Key") };
        }

        // Request_Number 02 only. The patient is the one holding the Update_Key sent.
        private object PatientMod(XElement req)
        {
            string number = Text(req, "Request_Number");
            if (number != "02")
            {
                throw new ApiError("E005", "Request_Number が不正です：" + number);
            }
            string key = Text(req, "Update_Key");
            XElement p = Patients().FirstOrDefault(e => key != "" && Text(e, "Update_Key") == key);
            if (p == null)
            {
                throw new ApiError("E002", "更新キーが一致しません（他で更新されたか、存在しない利用者です）");
            }
            var n = new XElement(p);
            SetPatient(n, req);
            p.ReplaceWith(n);
            return new[] { n.Element("Patient_Id"), n.Element("Update_Key") };
        }

        private static void SetPatient(XElement p, XElement req)
        {
            foreach (string f in PatientFields)
            {
                p.SetElementValue(f, Text(req, f));
            }
            if (Text(p, "Patient_Family_Name") == "")
            {
                throw new ApiError("E003", "氏名がありません");
            }
            if (!new[] { "1", "2", "3" }.Contains(Text(p, "Patient_Sex")))
            {
                throw new ApiError("E003", "性別が不正です：" + Text(p, "Patient_Sex"));
            }
            p.SetElementValue("Patient_Birthday", Date("Patient_Birthday", Text(p, "Patient_Birthday"), true));
            string zip = Text(p, "Patient_Zip_First") + "-" + Text(p, "Patient_Zip_Second");
            if (zip != "-" && !Regex.IsMatch(zip, @"^\d{3}-\d{4}$"))
            {
                throw new ApiError("E003", "郵便番号が不正です：" + zip);
            }
            p.SetElementValue("Update_Key", NewKey());
            Stamp(p);
        }

        // iryohistorymodv2 and iryokohimod: Request_Number 01 adds the entries sent, 02 replaces
        // the entries named by their Update_Key. All entries are checked before any is stored.
        private object EntryMod(XElement req, string list, string[] fields, Action<XElement> check)
        {
            XElement p = FindPatient(Text(req, "Patient_Id"));
            string number = Text(req, "Request_Number");
            if (number != "01" && number != "02")
            {
                throw new ApiError("E005", "Request_Number が不正です：" + number);
            }
            var sent = req.Elements(list).Elements(list + "_child").ToList();
            if (sent.Count == 0)
            {
                throw new ApiError("E003", list + " がありません");
            }
            var done = new List<Tuple<XElement, XElement>>();
            foreach (XElement s in sent)
            {
                XElement old = null;
                if (number == "02")
                {
                    string key = Text(s, "Update_Key");
                    old = p.Element(list).Elements().FirstOrDefault(e => key != "" && Text(e, "Update_Key") == key);
                    if (old == null || done.Any(d => d.Item1 == old))
                    {
                        throw new ApiError("E002", "更新キーが一致しません（他で更新されたか、存在しない情報です）：" + key);
                    }
                }
                var n = old != null ? new XElement(old) : new XElement(list + "_child", new XElement("Update_Key"));
                foreach (string f in fields)
                {
                    n.SetElementValue(f, Text(s, f));
                }
                check(n);
                n.SetElementValue("Update_Key", NewKey());
                done.Add(Tuple.Create(old, n));
            }
            foreach (var d in done)
            {
                if (d.Item1 != null)
                {
                    d.Item1.ReplaceWith(d.Item2);
                }
                else
                {
                    p.Element(list).Add(d.Item2);
                }
            }
            Stamp(p);
            return new object[] { p.Element("Patient_Id"), new XElement(list, done.Select(d => d.Item2)) };
        }

        private static void CheckHoken(XElement e)
        {
            string insurer = Text(e, "Insurer_Id");
            if (!Regex.IsMatch(insurer, @"^(\d{6}|\d{8})$"))
            {
                throw new ApiError("E003", "保険者番号が不正です：" + insurer);
            }
            if (Text(e, "Insured_Id_Bangou") == "")
            {
                throw new ApiError("E003", "被保険者番号がありません");
            }
            CheckNumber(e, "Insure_Rate");
            foreach (string f in new[] { "Insure_Type1", "Insure_Type2" })
            {
                if (!new[] { "1", "2", "3", "4", "5" }.Contains(Text(e, f)))
                {
                    throw new ApiError("E003", f + " が不正です：" + Text(e, f));
                }
            }
            CheckPeriod(e, "Insure_Valid_Start", "Insure_Valid_End");
        }

        private static void CheckKohi(XElement e)
        {
            string insurer = Text(e, "Insurer_Id");
            if (!Regex.IsMatch(insurer, @"^\d{8}$"))
            {
                throw new ApiError("E003", "負担者番号が不正です：" + insurer);
            }
            if (!Regex.IsMatch(Text(e, "Kohi_Recipient_No"), @"^\d+$"))
            {
                throw new ApiError("E003", "受給者番号が不正です：" + Text(e, "Kohi_Recipient_No"));
            }
            CheckNumber(e, "Self_Pay");
            CheckPeriod(e, "Kohi_Valid_Start", "Kohi_Valid_End");
        }

        private static void CheckNumber(XElement e, string f)
        {
            if (Text(e, f) != "" && !int.TryParse(Text(e, f), out int _))
            {
                throw new ApiError("E003", f + " が不正です：" + Text(e, f));
            }
        }

        // Start required, end may be empty (open); both stored as yyyy-MM-dd.
        private static void CheckPeriod(XElement e, string start, string end)
        {
            e.SetElementValue(start, Date(start, Text(e, start), true));
            e.SetElementValue(end, Date(end, Text(e, end), false));
            if (Text(e, end) != "" && string.CompareOrdinal(Text(e, start), Text(e, end)) > 0)
            {
                throw new ApiError("E003", "有効期間の開始が終了より後です");
            }
        }

        // Accepts yyyy-MM-dd, yyyyMMdd or yyyy/MM/dd and gives yyyy-MM-dd; "" stays "" unless required.
        private static string Date(string name, string value, bool required)
        {
            if (value == "" && !required)
            {
                return "";
            }
            if (!DateTime.TryParseExact(value, new[] { "yyyy-MM-dd", "yyyyMMdd", "yyyy/MM/dd" },
                CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d))
            {
                throw new ApiError("E003", name + " が不正です：" + value);
            }
            return d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private IEnumerable<XElement> Patients()
        {
            return data.Elements("Patient");
        }

        private XElement FindPatient(string id)
        {
            XElement p = Patients().FirstOrDefault(e => id != "" && Text(e, "Patient_Id") == id);
            if (p == null)
            {
                throw new ApiError("E001", "該当する利用者が存在しません：" + id);
            }
            return p;
        }

        private static void Stamp(XElement p)
        {
            p.SetElementValue("Last_Time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
        }

        private static string NewKey()
        {
            return Guid.NewGuid().ToString("N");
        }

        private static string Text(XElement e, string name)
        {
            return ((string)e.Element(name) ?? "").Trim();
        }

        public void Dispose()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
        }
    }
}
