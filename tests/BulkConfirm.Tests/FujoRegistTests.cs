/*
 * Runs FormResult's 日レセ registration for 医療扶助 recipients of 202610 and checks both the grid
 * outcomes and the public insurance ORCA returns afterwards. Register creates the request and its
 * result, adds it to Program.brTable, loads the form through reflection and runs RegistOrca. Kouhi
 * flattens a patient's entries into one string that can be compared. The second test holds a lock
 * under another KarteUid before registering, so the order in which KarteUid is set, used and
 * restored matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace BulkConfirm.Tests
{
    using static Reflect;

    /// <summary>
    /// 日レセ登録 of FormResult: 医療扶助 recipients of 202610 into the ORCA stand-in's public insurance.
    /// </summary>
    public class FujoRegistTests
    {
        // Opens FormResult on the month's result as the main list would, registers, and returns
        // name -> outcome column and the request's Regist.
        private static (Dictionary<string, string> rows, string regist, bool ok) Register(OnShikaku osk)
        {
            var ukeNo = osk.CreateFujoRequest("202610");
            // The result request must come back Checked before FormResult can load any outcomes
            // for this UkeNo.
            Assert.True(osk.CreateFujoResultRequest(ukeNo).Checked);
            var br = new BulkReq { UkeNo = ukeNo, Kbn = "医療扶助" };
            // RegistOrca marks the request it finds in Program.brTable, which is why br.Regist can
            // be read afterwards.
            Program.brTable.BulkReqList.Add(br);
            using (var f = new FormResult { pUkeNo = ukeNo })
            {
                // OnLoad fills dgvResult, and it has to run before RegistOrca has any rows to work
                // on.
                Call(f, "OnLoad", EventArgs.Empty);
                var ok = (bool)Call(f, "RegistOrca");
                var dgv = (DataGridView)typeof(FormResultBase).GetField("dgvResult", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                // Rows are keyed by the text of column 2 before its first '(', and mapped to the
                // outcome in column 7. A name that appears twice makes ToDictionary throw.
                var rows = dgv.Rows.Cast<DataGridViewRow>().ToDictionary(r => r.Cells[2].Value.ToString().Split('(')[0], r => r.Cells[7].Value?.ToString());
                return (rows, br.Regist, ok);
            }
        }

        // The patient's public insurance read back from ORCA, as ID:class:insurer:recipient:start:end.
        private static string Kouhi(OrcaConnect oc, string ptId)
        {
            var list = new List<Kouhi>();
            Assert.Equal("OK", oc.GetORCAKouhi(ptId, ref list));
            return string.Join("|", list.Select(k => $"{k.ID}:{k.Class}:{k.FutanNo}:{k.JyukyushaNo}:{k.StartDate}:{k.EndDate}"));
        }

        [Fact]
        public void RegistrationLeavesAddsOrModifiesEachRecipientsSeihoAndMarksTheRequest()
        {
            using (new TestEnv().StartHosts())
            using (var osk = new OnShikaku())
            using (var oc = new OrcaConnect())
            {
                var (rows, regist, ok) = Register(osk);
                Assert.Equal("既存", rows["山田　太郎"]);
                Assert.Equal("登録済", rows["鈴木　陽子"]);
                Assert.Equal("更新", rows["渡辺　健"]);
                Assert.Equal("患者なし", rows["林　勇"]);
                Assert.True(ok);
                Assert.Equal("登録済", regist);
                // A fresh BulkReqTable shows that Regist was saved, not only changed in memory.
                // Single also requires exactly one request.
                Assert.Equal("登録済", new BulkReqTable().BulkReqList.Single().Regist);

                Assert.Equal("1:012:12131017:1234567:2025-04-01:9999-12-31", Kouhi(oc, "00001"));
                Assert.Equal("1:021:21136014:7654321:2026-04-01:2027-03-31|2:012:12131017:4567891:2026-10-01:9999-12-31", Kouhi(oc, "00004"));
                // the entry that ended on 2026-09-30 now runs on
                Assert.Equal("1:012:12131017:3456789:2026-01-01:9999-12-31", Kouhi(oc, "00008"));
                // No patient stays locked once registration has finished.
                Assert.Empty(oc.GetHaitaList().Cast<System.Xml.XmlNode>());

                // a release refused at first (nothing updated under the lock) and done on its retry
                Call(oc, "GetPatientKouhi", "00001", new List<Kouhi>(), true);
                Assert.Equal("OK", Call(oc, "PatientHaitaKaijo", "00001"));
                Assert.Empty(oc.GetHaitaList().Cast<System.Xml.XmlNode>());
            }
        }

        [Fact]
        public void PatientLockedElsewhereShowsOrcasMessageAndLeavesTheRequestUnregistered()
        {
            using (new TestEnv().StartHosts())
            using (var osk = new OnShikaku())
            using (var oc = new OrcaConnect())
            {
                // another workstation opens 鈴木 陽子's public insurance and keeps it
                var own = Program.KarteUid;
                // The lock is recorded under this id, and the id is switched back before Register
                // so the form acts as this workstation.
                Program.KarteUid = "other-workstation";
                Call(oc, "GetPatientKouhi", "00004", new List<Kouhi>(), true);
                Program.KarteUid = own;

                var (rows, regist, ok) = Register(osk);
                Assert.Equal("他端末で使用中です", rows["鈴木　陽子"]);
                Assert.Equal("更新", rows["渡辺　健"]);
                // One locked patient makes RegistOrca return false and leaves Regist empty, while
                // 渡辺 健 is still updated.
                Assert.False(ok);
                Assert.Equal("", regist);
                // The other workstation's lock is neither taken over nor released.
                Assert.Equal("other-workstation", oc.GetHaitaList().Cast<System.Xml.XmlNode>().Single()["Lock_Karte_Uid"].InnerText);
            }
        }
    }
}
