// Stand-in for the online qualification-check terminal (オンライン資格確認端末) that OnShikaku talks to
// through two shared folders: it polls ReqDir for "<prefix>req_<session>.xml", computes the answer
// from the request and data/oqs.xml (insured persons, medical-assistance records, consents) and
// puts "<prefix>res_<session>.<ext>" into ResDir. Answers are written in the work folder first and
// moved in (keep the work folder on the same file system as ResDir). Receptions (their requests)
// and the reception counter are kept in the work folder, so downloads work after a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace StubHosts
{
    public sealed class Terminal : IDisposable
    {
        private class Person
        {
            public XElement X;
            public string Birth => A(X, "Birthdate");
            public string Sex => A(X, "Sex");
            public List<Card> Cards = new List<Card>();
        }

        private class Card
        {
            public XElement X;
            public Person Owner;
            public bool A1 => A(X, "Classification") == "A1";
            public string From => A(X, "ValidDate");
            public string To => A(X, "ExpirationDate");
            public bool ValidOn(string d) => string.CompareOrdinal(From, d) <= 0 && (To == "" || string.CompareOrdinal(To, d) >= 0);
        }

        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        // Reception request prefix for each download prefix.
        private static readonly Dictionary<string, string[]> Downloads = new Dictionary<string, string[]>
        {
            ["OQSmutic02"] = new[] { "OQSmutic01" },
            ["OQSmuhvq02"] = new[] { "OQSmuhvq01", "OQSmuonq01" },
            ["OQSmuquc02"] = new[] { "OQSmuquc01" },
            ["OQSmuhvq04"] = new[] { "OQSmuhvq03" },
        };

        private readonly string reqDir, resDir, workDir, dataFile;
        private readonly ManualResetEvent stop = new ManualResetEvent(false);
        private List<Person> persons;
        private Thread thread;

        public Terminal(string reqDir, string resDir, string workDir, string dataFile)
        {
            this.reqDir = reqDir;
            this.resDir = resDir;
            this.workDir = workDir;
            this.dataFile = dataFile;
        }

        public void Start()
        {
            persons = XDocument.Load(dataFile).Root.Elements("Person").Select(x =>
            {
                var p = new Person { X = x };
                p.Cards = x.Elements("Card").Select(c => new Card { X = c, Owner = p }).ToList();
                return p;
            }).ToList();
            foreach (var d in new[] { reqDir, resDir, Path.Combine(workDir, "receptions"), Path.Combine(workDir, "out") })
                Directory.CreateDirectory(d);
            thread = new Thread(Run) { IsBackground = true, Name = "Terminal" };
            thread.Start();
        }

        public void Dispose()
        {
            stop.Set();
            if (thread != null && thread.IsAlive)
                thread.Join(5000);
            thread = null;
        }

        private void Run()
        {
            while (!stop.WaitOne(250))
            {
                try
                {
                    foreach (var file in Directory.GetFiles(reqDir, "*req_*.xml").OrderBy(f => f, StringComparer.Ordinal))
                        Handle(file);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Terminal: " + ex.Message);
                }
            }
        }

        private void Handle(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            int i = name.IndexOf("req_", StringComparison.Ordinal);
            string prefix = name.Substring(0, i);
            string resBase = prefix + "res_" + name.Substring(i + 4);

            XDocument req;
            try
            {
                req = XDocument.Load(file);
            }
            catch (Exception ex)
            {
                // Gone, or the client may still be writing it: give it a moment before calling it unreadable.
                if (!File.Exists(file) || DateTime.UtcNow - File.GetLastWriteTimeUtc(file) < TimeSpan.FromSeconds(2))
                    return;
                Answer(file, resBase + ".err", Utf8.GetBytes("要求ファイルを読み込めません: " + OneLine(ex.Message)));
                return;
            }

            string ext = ".xml";
            byte[] body;
            try
            {
                if (Val(req.Root?.Element("MessageHeader"), "MedicalInstitutionCode") == "")
                    throw new InvalidDataException("医療機関コードが設定されていません");
                switch (prefix)
                {
                    case "OQSmutic01":
                    case "OQSmuhvq01":
                    case "OQSmuonq01":
                    case "OQSmuquc01":
                    case "OQSmuhvq03":
                        body = Xml(Reception(prefix, req));
                        break;
                    case "OQSmutic02":
                    case "OQSmuhvq02":
                    case "OQSmuquc02":
                    case "OQSmuhvq04":
                        ext = ".zip";
                        body = Download(prefix, req);
                        break;
                    case "OQSsiinq01":
                        body = Xml(Msg(Header(req, "1", "", false, ""), new XElement("MessageBody")));
                        break;
                    case "YZKsiquc01":
                    case "TKKsiquc01":
                        body = InfoPdf(prefix, req, out ext);
                        break;
                    case "OQSsiems01":
                        ext = ".zip";
                        body = Emergency(resBase, req);
                        break;
                    default:
                        throw new InvalidDataException("未対応の要求です: " + prefix);
                }
            }
            catch (Exception ex)
            {
                ext = ".err";
                body = Utf8.GetBytes(OneLine(ex.Message));
            }
            Answer(file, resBase + ext, body);
        }

        // Writes the answer in the work folder, moves it into ResDir and removes the request.
        private void Answer(string reqFile, string resName, byte[] body)
        {
            string tmp = Path.Combine(workDir, "out", resName);
            File.WriteAllBytes(tmp, body);
            string dest = Path.Combine(resDir, resName);
            if (File.Exists(dest))
                File.Delete(dest);
            File.Move(tmp, dest);
            File.Delete(reqFile);
        }

        // ---- receptions ----

        private XDocument Reception(string prefix, XDocument req)
        {
            XElement q = req.Root.Element("MessageBody");
            string err = "";
            var info = q?.Element("QualificationConfirmSearchInfo");
            if (prefix == "OQSmutic01")
            {
                if (!IsDate(Val(info, "MedicalTreatmentMonth") + "01"))
                    err = "診療年月が正しくありません";
            }
            else if (prefix == "OQSmuhvq01" || prefix == "OQSmuonq01")
            {
                string cf = Val(info, "ConsentDateFrom"), ct = Val(info, "ConsentDateTo");
                string ef = Val(info, "ExaminationDateFrom"), et = Val(info, "ExaminationDateTo");
                bool okC = IsDate(cf) && IsDate(ct) && string.CompareOrdinal(cf, ct) <= 0;
                bool okE = IsDate(ef) && IsDate(et) && string.CompareOrdinal(ef, et) <= 0;
                if (prefix == "OQSmuhvq01" ? !okC : !((okC || cf + ct == "") && (okE || ef + et == "") && (okC || okE)))
                    err = "同意取得日・診療日の範囲が正しくありません";
            }
            else if (q == null || !q.Elements("QualificationConfirmSearchInfo").Any())
            {
                err = "照会対象が指定されていません";
            }

            // Validity requests carry the date they are judged on; the others are judged on the reception day.
            string date = Val(req.Root.Element("MessageHeader"), "QualificationConfirmationDate");
            if (date == "")
                date = DateTime.Now.ToString("yyyyMMdd");
            bool withDate = prefix != "OQSmutic01";
            if (err != "")
                return Msg(Header(req, "2", err, withDate, date), new XElement("MessageBody"));

            string no = NextReceptionNumber();
            new XDocument(new XElement("Reception", new XAttribute("Number", no), new XAttribute("Prefix", prefix),
                new XAttribute("Date", date), req.Root)).Save(ReceptionPath(no));
            return Msg(Header(req, "1", "", withDate, date), new XElement("MessageBody", new XElement("ReceptionNumber", no)));
        }

        private string NextReceptionNumber()
        {
            string counterFile = Path.Combine(workDir, "counter.txt");
            long n = File.Exists(counterFile) ? long.Parse(File.ReadAllText(counterFile).Trim()) + 1 : 1;
            File.WriteAllText(counterFile, n.ToString());
            return DateTime.Now.ToString("yyyyMMdd") + n.ToString("D6");
        }

        private string ReceptionPath(string no) => Path.Combine(workDir, "receptions", no + ".xml");

        // ---- downloads ----

        private byte[] Download(string prefix, XDocument req)
        {
            string no = Val(req.Root.Element("MessageBody"), "ReceptionNumber");
            XElement rec = null;
            if (no != "" && no.All(char.IsDigit) && File.Exists(ReceptionPath(no)))
                rec = XDocument.Load(ReceptionPath(no)).Root;
            XDocument doc;
            if (rec == null || !Downloads[prefix].Contains(A(rec, "Prefix")))
            {
                doc = Msg(Header(req, "2", "指定された受付番号の受付がありません: " + no, false, ""),
                    new XElement("MessageBody", new XElement("ReceptionNumber", no)));
            }
            else
            {
                string date = A(rec, "Date");
                XElement orig = rec.Element("XmlMsg");
                XElement info = orig.Element("MessageBody");
                switch (A(rec, "Prefix"))
                {
                    case "OQSmutic01":
                        doc = Msg(Header(req, "1", "", false, ""), FujoBody(no, Val(info, "MedicalTreatmentMonth")));
                        break;
                    case "OQSmuquc01":
                    case "OQSmuhvq03":
                        doc = Msg(Header(req, "1", "", true, date), ValidityBody(no, info, date));
                        break;
                    default:
                        string flag = Val(info, "MedicalTreatmentFlag");
                        var h = Header(req, "1", "", true, date);
                        h.Element("SegmentOfResult").AddBeforeSelf(new XElement("ReferenceClassification", flag));
                        doc = Msg(h, ConsentBody(no, info.Element("QualificationConfirmSearchInfo"), flag, date));
                        break;
                }
            }
            return Zip(new Dictionary<string, byte[]> { [prefix + "res_" + no + ".xml"] = Xml(doc) });
        }

        // (A) recipients whose medical-assistance record covers the month (the latest one per person).
        private XElement FujoBody(string no, string month)
        {
            string first = month + "01";
            string last = month + DateTime.DaysInMonth(int.Parse(month.Substring(0, 4)), int.Parse(month.Substring(4, 2))).ToString("00");
            var cards = persons.Select(p => p.Cards
                    .Where(c => c.A1 && string.CompareOrdinal(c.From, last) <= 0 && (c.To == "" || string.CompareOrdinal(c.To, first) >= 0))
                    .OrderByDescending(c => c.From, StringComparer.Ordinal).FirstOrDefault())
                .Where(c => c != null).ToList();
            var body = new XElement("MessageBody", new XElement("ReceptionNumber", no), new XElement("MedicalTreatmentMonth", month));
            if (cards.Count == 0)
                body.Add(new XElement("ProcessingResultStatus", "2"), new XElement("ProcessingResultMessage", "指定された診療年月の医療扶助の受給者が存在しません"));
            else
                body.Add(new XElement("ProcessingResultStatus", "1"));
            body.Add(new XElement("NumberOfProcessingResult", cards.Count), new XElement("ResultList", cards.Select(c => CardXml(c, null))));
            return body;
        }

        // (B) persons with a consent of the kind given in the range (the latest one per person).
        private XElement ConsentBody(string no, XElement q, string kind, string date)
        {
            string cf = Val(q, "ConsentDateFrom"), ct = Val(q, "ConsentDateTo");
            string ef = Val(q, "ExaminationDateFrom"), et = Val(q, "ExaminationDateTo");
            var units = new List<XElement>();
            foreach (var p in persons)
            {
                var c = p.X.Elements("Consent")
                    .Where(x => A(x, "Kind") == kind && InRange(A(x, "From"), cf, ct)
                        && (kind != "3" || ef + et == "" || InRange(A(x, "ExaminationDate"), ef, et)))
                    .OrderByDescending(x => A(x, "From"), StringComparer.Ordinal).FirstOrDefault();
                if (c == null)
                    continue;
                var cards = p.Cards.Where(k => k.ValidOn(date)).ToList();
                if (cards.Count == 0)
                    cards = p.Cards.OrderByDescending(k => k.From, StringComparer.Ordinal).Take(1).ToList();
                units.Add(new XElement("BulkConfirmUnit",
                    new XElement("ReferenceNumber", A(p.X, "ReferenceNumber")),
                    new XElement("PrescriptionIssueSelect", A(c, "PrescriptionIssueSelect")),
                    new XElement("ProcessingResultStatus", "1"),
                    new XElement("QualificationValidity", cards.Any(k => k.ValidOn(date)) ? "1" : "2"),
                    new XElement("ConsentDateFrom", A(c, "From")),
                    new XElement("ConsentDateTo", A(c, "To")),
                    new XElement("OperationInfoConsent", A(c, "Operation")),
                    new XElement("MedicalTreatmentInfoConsent", A(c, "Treatment")),
                    new XElement("MedicationInfoConsent", A(c, "Medication")),
                    new XElement("SpecificHealthCheckupInfoConsent", A(c, "Checkup")),
                    new XElement("LimitApplicationCertificateConsent", A(c, "Limit")),
                    new XElement("SpecificDiseasesCertificateConsent", A(c, "Disease")),
                    new XElement("ResultList", cards.Select(k => CardXml(k, null)))));
            }
            return new XElement("MessageBody",
                new XElement("ReceptionNumber", no),
                new XElement("ProcessingResultStatus", "1"),
                new XElement("NumberOfProcessingResult", units.Count),
                new XElement("NumberOfNormalProcessing", units.Count),
                units);
        }

        // (C) one unit per search entry, judged on the reception's QualificationConfirmationDate.
        private XElement ValidityBody(string no, XElement q, string date)
        {
            var units = new List<XElement>();
            foreach (var s in q.Elements("QualificationConfirmSearchInfo"))
            {
                var unit = new XElement("BulkConfirmUnit");
                var matched = FindCards(Val(s, "InsurerNumber"), Val(s, "InsuredCardSymbol"), Val(s, "InsuredIdentificationNumber"), Val(s, "InsuredBranchNumber"));
                string birth = Val(s, "Birthdate");
                var hits = matched.Where(c => birth == "" || c.Owner.Birth == birth).ToList();
                var owners = hits.Select(c => c.Owner).Distinct().ToList();
                if (matched.Count == 0)
                {
                    unit.Add(new XElement("ProcessingResultStatus", "1"), new XElement("QualificationValidity", "4"), new XElement(s));
                }
                else if (owners.Count == 0)
                {
                    unit.Add(new XElement("ProcessingResultStatus", "2"), new XElement("ProcessingResultMessage", "生年月日が一致しません"),
                        new XElement("QualificationValidity", ""), new XElement(s));
                }
                else if (owners.Count > 1)
                {
                    unit.Add(new XElement("ProcessingResultStatus", "1"), new XElement("QualificationValidity", "5"), new XElement(s));
                }
                else
                {
                    var card = hits.OrderByDescending(c => c.ValidOn(date)).ThenByDescending(c => c.From, StringComparer.Ordinal).First();
                    string validity = card.ValidOn(date) ? "1"
                        : owners[0].Cards.Any(c => c != card && c.A1 == card.A1 && string.CompareOrdinal(c.From, card.From) > 0 && c.ValidOn(date)) ? "3" : "2";
                    unit.Add(new XElement("ProcessingResultStatus", "1"), new XElement("QualificationValidity", validity), new XElement(s), CardXml(card, s));
                }
                units.Add(unit);
            }
            int errors = units.Count(u => Val(u, "ProcessingResultStatus") == "2");
            return new XElement("MessageBody",
                new XElement("ReceptionNumber", no),
                new XElement("NumberOfProcessingResult", units.Count),
                new XElement("NumberOfNormalProcessing", units.Count - errors),
                new XElement("NumberOfError", errors),
                units);
        }

        // Cards whose numbers match; an empty branch number matches any branch.
        private List<Card> FindCards(string insurer, string symbol, string number, string branch)
        {
            insurer = Norm(insurer);
            symbol = Norm(symbol);
            number = Norm(number);
            branch = Norm(branch);
            return persons.SelectMany(p => p.Cards).Where(c => Norm(A(c.X, "InsurerNumber")) == insurer
                && Norm(A(c.X, "Number")) == number
                && (c.A1 || Norm(A(c.X, "Symbol")) == symbol)
                && (branch == "" || c.A1 || Norm(A(c.X, "Branch")).PadLeft(2, '0') == branch.PadLeft(2, '0'))).ToList();
        }

        // ResultOfQualificationConfirmation; the certificate classifications when the search asks for them.
        private static XElement CardXml(Card c, XElement search)
        {
            XElement p = c.Owner.X, x = c.X;
            var e = new XElement("ResultOfQualificationConfirmation",
                new XElement("InsuredCardClassification", A(x, "Classification")),
                new XElement("InsurerNumber", A(x, "InsurerNumber")));
            if (!c.A1)
                e.Add(new XElement("InsuredCardSymbol", A(x, "Symbol")));
            e.Add(new XElement("InsuredIdentificationNumber", A(x, "Number")));
            if (!c.A1)
                e.Add(new XElement("InsuredBranchNumber", A(x, "Branch")), new XElement("PersonalFamilyClassification", A(x, "Family")));
            e.Add(new XElement("Name", A(p, "Name")),
                new XElement("NameKana", A(p, "NameKana")),
                new XElement("Sex1", A(p, "Sex")),
                new XElement("Birthdate", A(p, "Birthdate")),
                new XElement("PostNumber", A(p, "PostNumber")),
                new XElement("Address", A(p, "Address")));
            string pre = c.A1 ? "MedicalTicket" : "InsuredCard";
            e.Add(new XElement(pre + "ValidDate", c.From), new XElement(pre + "ExpirationDate", c.To));
            if (Val(search, "LimitApplicationCertificateRelatedDisplayFlg") == "1")
                e.Add(new XElement("LimitApplicationCertificateClassification", A(x, "Limit")));
            if (Val(search, "SpecificDiseasesCertificateListDisplayFlg") == "1")
                e.Add(new XElement("SpecificDiseasesCertificateClassification", A(x, "Disease")));
            return e;
        }

        // ---- drug / health-check PDFs ----

        private byte[] InfoPdf(string prefix, XDocument req, out string ext)
        {
            bool drug = prefix == "YZKsiquc01";
            XElement h = req.Root.Element("MessageHeader"), b = req.Root.Element("MessageBody");
            string today = DateTime.Now.ToString("yyyyMMdd");
            string kind = Val(b, "MedicalTreatmentFlag");
            var owner = FindCards(Val(h, "InsurerNumber"), Val(h, "InsuranceCardSymbol"), Val(h, "InsuredPersonIdentificationNumber"), Val(h, "BranchNumber"))
                .Select(c => c.Owner).Distinct().ToList();
            bool consent = owner.Count == 1 && owner[0].X.Elements("Consent").Any(c => A(c, "Kind") == kind
                && A(c, drug ? "Medication" : "Checkup") == "1" && InRange(today, A(c, "From"), A(c, "To")));
            string from = Val(b, "StartDate"), to = Val(b, "EndDate");
            var records = !consent ? new List<XElement>() : owner[0].X.Elements(drug ? "Medication" : "Checkup")
                .Where(m => !drug || InRange(A(m, "Date").Substring(0, 6), from, to)).ToList();
            string id = drug ? "YZKO100" : "TKKO100";
            if (!consent || records.Count == 0)
            {
                ext = ".xml";
                string text = !consent ? "閲覧同意情報が存在しません" : drug ? "薬剤情報等のデータが存在しません" : "特定健診情報が存在しません";
                return Xml(Msg(Header(req, "2", text, false, ""), new XElement("MessageBody",
                    new XElement("ResultCode", "9"), new XElement("MessageId", id + (consent ? "1E" : "2E")), new XElement("MessageContents", text))));
            }
            ext = ".pdf";
            var lines = new List<string> { drug ? "Drug and treatment information" : "Specific health checkup information" };
            lines.AddRange(PersonLines(owner[0]));
            if (drug)
                lines.Add("Period: " + from + " - " + to);
            lines.AddRange(records.Select(m => A(m, "Date") + "  " + A(m, "Text")));
            return Pdf(lines);
        }

        // ---- emergency information ----

        private byte[] Emergency(string resBase, XDocument req)
        {
            XElement b = req.Root.Element("MessageBody"), s = b?.Element("QualificationConfirmSearchInfo");
            var matched = FindCards(Val(s, "InsurerNumber"), Val(s, "InsuredCardSymbol"), Val(s, "InsuredIdentificationNumber"), Val(s, "InsuredBranchNumber"));
            var owners = matched.Select(c => c.Owner).Where(p => p.Birth == Val(s, "Birthdate") && p.Sex == Val(s, "Sex")).Distinct().ToList();
            string type = Val(s?.Element("MedicalInformationRequest"), "MedicalInformationType");
            string msg = matched.Count == 0 ? "該当する資格情報が存在しません"
                : owners.Count == 0 ? "生年月日・性別が一致しません"
                : owners.Count > 1 ? "複数の資格情報が該当します"
                : type != "1" && type != "2" ? "医療情報種別が正しくありません: " + type : "";
            var files = new Dictionary<string, byte[]>();
            if (msg == "")
            {
                // 1: the emergency summary; 2: the summary and one PDF per kind of information held.
                var p = owners[0];
                var sum = new List<string> { "Emergency medical information summary" };
                sum.AddRange(PersonLines(p));
                sum.Add("Medication records: " + p.X.Elements("Medication").Count() + "  Health checkups: " + p.X.Elements("Checkup").Count());
                files["EmergencySummary.pdf"] = Pdf(sum);
                foreach (var k in type == "2" ? new[] { "Medication", "Checkup" } : new string[0])
                {
                    var recs = p.X.Elements(k).ToList();
                    if (recs.Count == 0)
                        continue;
                    var lines = new List<string> { k == "Medication" ? "Emergency: drug information" : "Emergency: health checkup information" };
                    lines.AddRange(PersonLines(p));
                    lines.AddRange(recs.Select(m => A(m, "Date") + "  " + A(m, "Text")));
                    files["Emergency" + k + ".pdf"] = Pdf(lines);
                }
            }
            files[resBase + ".xml"] = Xml(Msg(Header(req, "1", "", false, ""), new XElement("MessageBody",
                new XElement("ProcessingResultStatus", msg == "" ? "1" : "2"),
                new XElement("ProcessingResultMessage", msg))));
            return Zip(files);
        }

        private static IEnumerable<string> PersonLines(Person p)
        {
            var c = p.Cards.OrderByDescending(k => k.ValidOn(DateTime.Now.ToString("yyyyMMdd"))).ThenByDescending(k => k.From, StringComparer.Ordinal).First();
            yield return "Reference number: " + A(p.X, "ReferenceNumber");
            yield return "Card: insurer " + A(c.X, "InsurerNumber") + "  number " + A(c.X, "Number") + "  branch " + A(c.X, "Branch");
            yield return "Birth date: " + p.Birth + "  Sex: " + (p.Sex == "1" ? "male" : "female");
            yield return "Created: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        // ---- building blocks ----

        private static XElement Header(XDocument req, string segment, string error, bool withDate, string date)
        {
            XElement h = req.Root.Element("MessageHeader");
            var e = new XElement("MessageHeader", new XElement("ProcessExecutionTime", DateTime.Now.ToString("yyyyMMddHHmmss")));
            if (withDate)
                e.Add(new XElement("QualificationConfirmationDate", date));
            e.Add(new XElement("MedicalInstitutionCode", Val(h, "MedicalInstitutionCode")),
                new XElement("ArbitraryFileIdentifier", Val(h, "ArbitraryFileIdentifier")),
                new XElement("SegmentOfResult", segment));
            if (segment != "1")
                e.Add(new XElement("ErrorMessage", error));
            e.Add(new XElement("CharacterCodeIdentifier", "0"));
            return e;
        }

        private static XDocument Msg(XElement header, XElement body) =>
            new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement("XmlMsg", header, body));

        private static byte[] Xml(XDocument doc)
        {
            using (var ms = new MemoryStream())
            {
                using (var w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = Utf8, Indent = true }))
                    doc.Save(w);
                return ms.ToArray();
            }
        }

        private static byte[] Zip(Dictionary<string, byte[]> files)
        {
            using (var ms = new MemoryStream())
            {
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create))
                {
                    foreach (var f in files)
                    {
                        using (var s = zip.CreateEntry(f.Key).Open())
                            s.Write(f.Value, 0, f.Value.Length);
                    }
                }
                return ms.ToArray();
            }
        }

        // A one-page PDF 1.4 with the lines in Helvetica (ASCII only).
        private static byte[] Pdf(IEnumerable<string> lines)
        {
            var text = new StringBuilder("BT /F1 11 Tf 50 790 Td 16 TL\n");
            foreach (var l in lines)
            {
                string ascii = new string(l.Select(ch => ch < 32 || ch > 126 ? '?' : ch).ToArray());
                text.Append('(').Append(ascii.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
            }
            text.Append("ET");
            var objs = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objs.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objs[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objs.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int o in offsets)
                pdf.Append(o.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objs.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        private static string OneLine(string s) => s.Replace("\r", " ").Replace("\n", " ");

        private static string A(XElement e, string name) => e?.Attribute(name)?.Value.Trim() ?? "";

        private static string Val(XElement parent, string name) =>
            parent?.Descendants(name).FirstOrDefault()?.Value.Trim() ?? "";

        // Full-width digits and letters compare equal to their ASCII forms; spaces are ignored.
        private static string Norm(string s) => (s ?? "").Normalize(NormalizationForm.FormKC).Trim();

        private static bool InRange(string d, string from, string to) =>
            d != "" && (from == "" || string.CompareOrdinal(d, from) >= 0) && (to == "" || string.CompareOrdinal(d, to) <= 0);

        private static bool IsDate(string s) =>
            DateTime.TryParseExact(s, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _);
    }
}
