/*
 * Checks that fetched 訪問看護 consent results are registered into WebQKAN from FormResult3.
 * NewConsentResult makes and fetches a request and lists it in Program.brTable as unregistered.
 * Regist opens the form on that request and calls its private RegistQkan. The tests then read each
 * row's outcome and the users WebQKAN holds. A second run must update entries rather than add
 * them, and a failed user-list read must change nothing.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace BulkConfirm.Tests
{
    /// <summary>
    /// 訪問看護 consent results registered into the WebQKAN stand-in from FormResult3.
    /// </summary>
    public class QkanRegistTests
    {
        // Opens FormResult3 on the request's result as ShowDialog would, registers it, and
        // returns whether all succeeded and each row's outcome.
        private static (bool, string[]) Regist(string ukeNo)
        {
            using (var f = new FormResult3 { pUkeNo = ukeNo })
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
                // Form.OnLoad is protected, so it is reached by reflection. The call dispatches to
                // any override and raises Load, which fills dgvResult before RegistQkan reads it.
                typeof(Form).GetMethod("OnLoad", flags).Invoke(f, new object[] { EventArgs.Empty });
                var bOK = (bool)typeof(FormResult3).GetMethod("RegistQkan", flags).Invoke(f, null);
                var grid = (DataGridView)f.Controls.Find("dgvResult", true)[0];
                // Each row's 登録結果 cell gives that person's outcome, in grid order.
                return (bOK, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["登録結果"].Value).ToArray());
            }
        }

        private static string NewConsentResult()
        {
            using (var osk = new OnShikaku())
            {
                // 山田 太郎 (WebQKAN user 1, card), 木村 和子 (unknown, medical assistance),
                // 山本 恵子 (unknown, 国保 card)
                var ukeNo = osk.CreateHomonRequest("20260901", "20261130");
                Assert.True(osk.CreateHomonResultRequest(ukeNo).Checked);
                // The request is listed with 未, so a full success can be seen turning it to 登録済.
                Program.brTable.BulkReqList.Add(new BulkReq("2026/12/01 10:00:00", "訪問看護", "", "", "", "未", ukeNo));
                return ukeNo;
            }
        }

        [Fact]
        public void RegistersKnownAndNewUsersAndTheirCardsAndASecondRunOnlyUpdates()
        {
            using (new TestEnv().StartHosts())
            using (var qc = new QkanConnect())
            {
                var ukeNo = NewConsentResult();
                var (bOK, rows) = Regist(ukeNo);
                Assert.True(bOK);
                // Outcomes follow the result's order: an existing user is updated, then two new
                // users are added, one with a 公費 entry and one with an insurance entry.
                Assert.Equal(new[] { "利用者更新・保険更新", "利用者登録・公費登録", "利用者登録・保険登録" }, rows);
                Assert.Equal("登録済", Program.brTable.BulkReqList.Single().Regist);

                var yamada = qc.GetPatientData("1");
                var h = Assert.Single(yamada.HokenList);
                Assert.Equal(new[] { "39131014", "12345678", "5", "1", "2025-08-01", "", "10" }, new[] { h.H_bango, h.Bango, h.Kbn, h.HonKzkKbn, h.StartDate, h.EndDate, h.Rate });
                // The existing insurance entry is rewritten in place: there is still one entry,
                // and it has a new update key.
                Assert.NotEqual("H0001-0001", h.Updatekey);

                // The four users already in WebQKAN leave codes 5 and 6 for the two new users.
                var kimura = qc.GetPatientData("5");
                Assert.Equal(new[] { "木村", "和子", "女", "1940-07-18", "114", "0001", "北区", "東十条2-8-5" }, new[] { kimura.Family_Name, kimura.First_Name, kimura.Sex, kimura.Birthday, kimura.Zip_First, kimura.Zip_Second, kimura.Address_Second, kimura.Address_Third });
                var k = Assert.Single(kimura.KouhiList);
                Assert.Equal(new[] { "1202", "12136012", "2345671", "2026-01-01", "2026-12-31" }, new[] { k.Type, k.FutanNo, k.JyukyushaNo, k.StartDate, k.EndDate });
                Assert.Empty(kimura.HokenList);

                var yamamoto = qc.GetPatientData("6");
                Assert.Equal("山本", yamamoto.Family_Name);
                h = Assert.Single(yamamoto.HokenList);
                Assert.Equal(new[] { "138040", "新01", "56789", "00", "2", "1", "2018-04-01", "" }, new[] { h.H_bango, h.Kigo, h.Bango, h.EdaBan, h.Kbn, h.HonKzkKbn, h.StartDate, h.EndDate });

                // the same result again: every user and entry is found and updated, none added
                Program.brTable.BulkReqList.Single().Regist = "未";
                (bOK, rows) = Regist(ukeNo);
                Assert.True(bOK);
                Assert.Equal(new[] { "利用者更新・保険更新", "利用者更新・公費更新", "利用者更新・保険更新" }, rows);
                // Regist was reset to 未 so the same result registers again. Six users means the 4
                // shipped plus the 2 added by the first run, and each of the three still has
                // exactly one entry.
                Assert.Equal(6, qc.GetPatientList().QkanUserList.Count);
                Assert.Equal(new[] { 1, 1, 1 }, new[] { "1", "5", "6" }.Select(id => qc.GetPatientData(id)).Select(u => u.HokenList.Count + u.KouhiList.Count));
                Assert.Equal("登録済", Program.brTable.BulkReqList.Single().Regist);
            }
        }

        [Fact]
        public void NothingIsAddedAndTheRequestStaysUnregisteredWhenTheUserListCannotBeRead()
        {
            using (var env = new TestEnv().StartHosts())
            {
                var ukeNo = NewConsentResult();
                // The wrong password is saved before Regist, so reading the WebQKAN user list
                // fails during registration.
                env.Settings.appSettings.QkanPass = "wrong";
                env.Settings.Save();
                var (bOK, rows) = Regist(ukeNo);
                Assert.False(bOK);
                Assert.All(rows, r => Assert.Equal("WebQKAN：利用者情報が取得できませんでした", r));
                Assert.Equal("未", Program.brTable.BulkReqList.Single().Regist);

                // With the right password restored, a count of four users shows the failed run
                // added nothing.
                env.Settings.appSettings.QkanPass = "qkanpass";
                env.Settings.Save();
                using (var qc = new QkanConnect())
                    Assert.Equal(4, qc.GetPatientList().QkanUserList.Count);
            }
        }
    }
}
