/*
 * Tests the persisted data behind the app: the request list, the settings, per-kind patient lists,
 * merged WebQKAN user files and the reading of 扶助 answer files. Each test works inside a TestEnv,
 * writes through one object and reads back through a freshly built one (BulkReqTable, SetDoc,
 * PTListTable), so each assertion shows what reached the file. The delete test drives the static
 * Program.brTable and Program.brIndex. No hosts are started.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;

namespace BulkConfirm.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void RequestListIsSavedAndReadBack()
        {
            using (new TestEnv())
            {
                // The seven strings fill ReqDate, Kbn, Scope, Scope2, Result, Regist and UkeNo, in
                // the order asserted below.
                Program.brTable.BulkReqList.Insert(0, new BulkReq("2026/12/01 10:00:00", "医療扶助", "2026年12月", "", "", "未", "100"));
                Program.brTable.BulkReqList[0].Checked = true;
                // Save reports success as true. The new table read next must also carry the
                // Checked flag, so that flag is persisted too.
                Assert.True(Program.brTable.Save());

                var read = new BulkReqTable();
                var br = Assert.Single(read.BulkReqList);
                Assert.Equal(new[] { "2026/12/01 10:00:00", "医療扶助", "2026年12月", "", "", "未", "100" },
                    new[] { br.ReqDate, br.Kbn, br.Scope, br.Scope2, br.Result, br.Regist, br.UkeNo });
                Assert.True(br.Checked);
            }
        }

        [Fact]
        public void DeleteRulesRemoveTheSelectedTheRegisteredAndTheFetchedOrFailed()
        {
            using (new TestEnv())
            {
                var list = Program.brTable.BulkReqList;
                list.Add(new BulkReq("d", "医療扶助", "", "", "", "未", "1"));                            // pending
                list.Add(new BulkReq("d", "訪問診療", "", "", "取得済み(2件)", "登録済", "2"));            // registered
                list.Add(new BulkReq("d", "訪問看護", "", "", "取得済み(1件)", "未", "3") { Checked = true }); // fetched
                list.Add(new BulkReq("d", "オンライン診療", "", "", "受付番号が見つかりません", "未", "4")); // failed
                list.Add(new BulkReq("d", "日レセ患者資格有効性", "", "", "", "", "5"));                  // pending

                // brIndex is zero-based: 4 selects the fifth row, UkeNo 5, the only one DeleteReq
                // removes.
                Program.brIndex = 4;
                Assert.True(Program.DeleteReq());
                Assert.Equal(new[] { "1", "2", "3", "4" }, list.Select(x => x.UkeNo));

                // Only the 登録済 row, UkeNo 2, goes.
                Assert.True(Program.DeleteRegisteredReqAll());
                Assert.Equal(new[] { "1", "3", "4" }, Program.brTable.BulkReqList.Select(x => x.UkeNo));

                // Both the fetched row 3, though checked, and the failed row 4 go, leaving only
                // pending 1. The result is read through a fresh table, so this delete also saved
                // the file.
                Assert.True(Program.DeleteFetchedReqAll());
                Assert.Equal(new[] { "1" }, new BulkReqTable().BulkReqList.Select(x => x.UkeNo));

                // With one row left, index 5 is out of range: GetCurrentBR gives null and
                // DeleteReq returns false rather than throwing.
                Program.brIndex = 5;
                Assert.Null(Program.GetCurrentBR());
                Assert.False(Program.DeleteReq());
            }
        }

        [Fact]
        public void SettingsSavedByOneSetDocAreReadByANewOne()
        {
            using (var env = new TestEnv())
            {
                // The settings cover a decimal, a bool, a Rectangle and an int array; each must
                // round-trip through Save and a new SetDoc.
                env.Settings.appSettings.IntervalMin = 7;
                env.Settings.appSettings.UseEmg = true;
                env.Settings.appSettings.FrmMainRect = new System.Drawing.Rectangle(1, 2, 300, 400);
                env.Settings.appSettings.MainListCol = new[] { 10, 20 };
                env.Settings.Save();

                var a = new SetDoc().appSettings;
                Assert.Equal(7m, a.IntervalMin);
                Assert.True(a.UseEmg);
                Assert.Equal(new System.Drawing.Rectangle(1, 2, 300, 400), a.FrmMainRect);
                Assert.Equal(new[] { 10, 20 }, a.MainListCol);
                // HospCode is not set in this test, so this is the value the environment starts
                // with.
                Assert.Equal("1312345678", a.HospCode);
            }
        }

        [Fact]
        public void EachKindKeepsItsOwnPatientList()
        {
            using (new TestEnv())
            {
                // Kinds 0 to 3 each save one patient. Reading back exactly one per kind, with that
                // kind's own ids, shows that no kind's save overwrote another's list.
                for (int kind = 0; kind < 4; kind++)
                {
                    var t = new PTListTable(kind);
                    t.ArrayPTList.Add(new PTList("id" + kind, "pt" + kind, "名前", "ナマエ", "19500401", "1"));
                    t.Save();
                }
                for (int kind = 0; kind < 4; kind++)
                {
                    var pt = Assert.Single(new PTListTable(kind).ArrayPTList);
                    Assert.Equal("id" + kind, pt.ID);
                    Assert.Equal("pt" + kind, pt.PtID);
                }
            }
        }

        [Fact]
        public void QkanUserTableMergesASecondFileByPatientId()
        {
            using (var env = new TestEnv())
            {
                string f1 = Path.Combine(env.Root, "a.xml"), f2 = Path.Combine(env.Root, "b.xml");
                File.WriteAllText(f1, UserList(("1", "山田", "1950-04-01", "1"), ("2", "佐藤", "1948-11-23", "2")));
                File.WriteAllText(f2, UserList(("2", "鈴木", "1948-11-23", "2"), ("3", "田中", "1960-01-15", "1")));

                // The second file's table is built with the first as its base, so b.xml is merged
                // over a.xml.
                var t = new QkanUserTable(f2, new QkanUserTable(f1, null));

                // Patient 2 occurs in both files but appears once; the union is 1, 2 and 3.
                Assert.Equal(new[] { "1", "2", "3" }, t.QkanUserList.Select(x => x.Patient_Id).OrderBy(x => x));
                var u2 = t.QkanUserList.Single(x => x.Patient_Id == "2");
                // For the shared id, b.xml's family name 鈴木 replaces a.xml's 佐藤.
                Assert.Equal("鈴木", u2.Family_Name);
                Assert.Equal("1948-11-23", u2.Birthday);
                Assert.Equal("2", u2.Sex);
            }
        }

        /// <summary>
        /// Builds a patientidlst1res answer with one Patient_Information_child per tuple.
        /// Patient_Code is C plus the id, and the first name is always 花子. Format slot 3 (sex) is
        /// written before slot 2 (birthday), matching the element order.
        /// </summary>
        private static string UserList(params (string id, string family, string birth, string sex)[] users)
        {
            var sb = new StringBuilder("<xmlio2><patientidlst1res><Api_Result>0000</Api_Result><Patient_Information>");
            foreach (var u in users)
                sb.AppendFormat("<Patient_Information_child><Patient_Id>{0}</Patient_Id><Patient_Code>C{0}</Patient_Code><Patient_Family_Name>{1}</Patient_Family_Name><Patient_First_Name>花子</Patient_First_Name><Patient_Sex>{3}</Patient_Sex><Patient_Birthday>{2}</Patient_Birthday></Patient_Information_child>",
                    u.id, u.family, u.birth, u.sex);
            return sb.Append("</Patient_Information></patientidlst1res></xmlio2>").ToString();
        }

        [Fact]
        public void AFujoResultFileGivesResultAndChecked()
        {
            using (var env = new TestEnv())
            {
                // This answer carries reception number 555, result segment 1 and a processing
                // count of 2, which the checks below turn into the result text and the result
                // folder.
                string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><XmlMsg><MessageHeader><ProcessExecutionTime>20261201100000</ProcessExecutionTime><SegmentOfResult>1</SegmentOfResult></MessageHeader>" +
                             "<MessageBody><ReceptionNumber>555</ReceptionNumber><ProcessingResultStatus>1</ProcessingResultStatus><NumberOfProcessingResult>2</NumberOfProcessingResult></MessageBody></XmlMsg>";
                string res = env.Settings.appSettings.ResDir;
                // an answer that cannot be read, and another request's answer not yet read
                using (var z = ZipFile.Open(Path.Combine(res, "OQSmutic02res_KEY0.zip"), ZipArchiveMode.Create))
                using (var w = new StreamWriter(z.CreateEntry("broken.xml").Open()))
                    w.Write("<XmlMsg>");
                File.WriteAllText(Path.Combine(res, "OQSmutic01res_OTHER.xml"), xml);
                // KEY0 has only an unreadable zip, and the OTHER file belongs to another key, so
                // the check returns null instead of throwing.
                using (var osk = new OnShikaku())
                    Assert.Null(osk.WatchFujoResultCheck("KEY0"));

                // The UTF8Encoding(false) writer puts no byte order mark before the XML
                // declaration.
                string zip = Path.Combine(res, "OQSmutic02res_KEY1.zip");
                using (var z = ZipFile.Open(zip, ZipArchiveMode.Create))
                using (var w = new StreamWriter(z.CreateEntry("OQSmutic02res_KEY1.xml").Open(), new UTF8Encoding(false)))
                    w.Write(xml);

                using (var osk = new OnShikaku())
                {
                    // The KEY1 zip is found by its key. A segment of 1 and a count of 2 give the
                    // text 取得済み(2件) and set Checked.
                    var br = osk.WatchFujoResultCheck("KEY1");
                    Assert.Equal("取得済み(2件)", br.Result);
                    Assert.True(br.Checked);
                }
                // The answer XML ends up under result/555 beneath the startup path, named after
                // its ReceptionNumber. The zip is gone, and the other request's file is left in
                // ResDir.
                Assert.True(File.Exists(Path.Combine(System.Windows.Forms.Application.StartupPath, "result", "555", "OQSmutic02res_KEY1.xml")));
                Assert.False(File.Exists(zip));
                Assert.True(File.Exists(Path.Combine(res, "OQSmutic01res_OTHER.xml")));

                using (var z = ZipFile.Open(Path.Combine(env.Settings.appSettings.ResDir, "OQSmutic02res_KEY3.zip"), ZipArchiveMode.Create))
                using (var w = new StreamWriter(z.CreateEntry("e.xml").Open(), new UTF8Encoding(false)))
                    w.Write(xml.Replace("<SegmentOfResult>1</SegmentOfResult>", "<SegmentOfResult>2</SegmentOfResult><ErrorMessage>受付番号なし</ErrorMessage>"));
                using (var osk = new OnShikaku())
                {
                    var br = osk.WatchFujoResultCheck("KEY3");
                    Assert.Equal("受付番号なし", br.Result);
                    Assert.False(br.Checked);
                }
            }
        }
    }
}
