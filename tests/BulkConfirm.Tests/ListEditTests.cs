using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace BulkConfirm.Tests
{
    using static Reflect;

    /// <summary>
    /// Building the patient and user lists (FormEditPatientList, FormKanjaSentaku, FormPatientList)
    /// against the ORCA and WebQKAN stand-ins, and FormRequest's checks. Only paths that open no
    /// modal dialog are driven; リスト保存 is followed up to the save it runs before its message.
    /// </summary>
    public class ListEditTests
    {
        private static void Search(FormEditPatientList f, int how, string text)
        {
            // In these tests index 0 is used with a number or code and index 1 with a name.
            Get<ComboBox>(f, "comboBox1").SelectedIndex = how;
            Get<TextBox>(f, "txSearch").Text = text;
            // A carriage-return KeyPress runs the search, as pressing Enter in the box does.
            Call(f, "textBox1_KeyPress", null, new KeyPressEventArgs('\r'));
        }

        // Saves the edited list as リスト保存 does, reads it back, and shows it in FormPatientList.
        private static void SavedAndShown(FormEditPatientList f, int kind, string[] ids, string numberHeader)
        {
            // ptt is the editor's list table. Reading a new PTListTable for the same kind proves
            // the file holds exactly these ids in order.
            Get<PTListTable>(f, "ptt").Save();
            Assert.Equal(ids, new PTListTable(kind).ArrayPTList.Select(x => x.ID));
            using (var pl = new FormPatientList { iKbn = kind })
            {
                On(pl, "FormPatientList_Load");
                var grid = Get<DataGridView>(pl, "dgvPtList");
                // FormPatientList's first column must equal the editor's second column, the number
                // or code shown for each row.
                Assert.Equal(Column(Get<DataGridView>(f, "dgvPtList"), 1), Column(grid, 0));
                // The header tells the kinds apart: 患者番号 for kind 0, 利用者コード for kind 1.
                Assert.Equal(numberHeader, grid.Columns[0].HeaderText);
            }
        }

        [Fact]
        public void OrcaListByNumberNameAndAppointmentsIsSaved()
        {
            using (new TestEnv().StartHosts())
            using (var f = new FormEditPatientList { pKbn = 0 })
            {
                On(f, "FormEditPatientList_Load");
                Search(f, 0, "00001");
                Search(f, 1, "佐藤");
                // The appointments are looked up for this day.
                Get<DateTimePicker>(f, "dateTimePicker1").Value = new DateTime(2026, 12, 14);
                On(f, "button2_Click");   // 00001, 00003, 00006 that day; 00001 is already listed
                var grid = Get<DataGridView>(f, "dgvPtList");
                var ids = new[] { "00001", "00002", "00003", "00006" };
                // Column 5 holds the ids: four rows, not five, since the appointment list's 00001
                // was not added twice.
                Assert.Equal(ids, Column(grid, 5));
                Assert.Equal(new object[] { "佐藤　花子(サトウ　ハナコ)", "女" }, new[] { grid.Rows[1].Cells[2].Value, grid.Rows[1].Cells[3].Value });

                // another kind, and No to discarding the unsaved list: the list and its kind stay
                var kind = Get<ComboBox>(f, "cbKbn");
                // Changing the kind asks once whether to drop the unsaved list; answered No, the
                // combo returns to 0 and the grid keeps its rows.
                Assert.Single(Answering(DialogResult.No, () => kind.SelectedIndex = 2));
                Assert.Equal(0, kind.SelectedIndex);
                Assert.Equal(ids, Column(grid, 5));

                On(f, "btnAll_Click");
                // btnAll ticks every row, so each check cell reads "True".
                Assert.All(Column(grid, 0), v => Assert.Equal("True", v));
                SavedAndShown(f, 0, ids, "患者番号");
            }
        }

        [Fact]
        public void QkanListByCodeAndNameIsSavedAsItsKind()
        {
            using (var env = new TestEnv().StartHosts())
            {
                // WebQKAN's address takes QkanPort whatever ORCA's Port holds
                env.Settings.appSettings.Port = "";
                env.Settings.Save();
                using (var f = new FormEditPatientList { pKbn = 3 })   // 訪問看護利用者 = list kind 1
                {
                    On(f, "FormEditPatientList_Load");
                    Search(f, 0, "0002");
                    Search(f, 1, "高橋");
                    var grid = Get<DataGridView>(f, "dgvPtList");
                    // Code 0002 and the name 高橋 (code 0010) give two rows, both shown as 女.
                    Assert.Equal(new[] { "0002", "0010" }, Column(grid, 1));
                    Assert.Equal(new[] { "女", "女" }, Column(grid, 3));
                    // The saved ids 2 and 4 differ from the codes 0002 and 0010 shown in column 1,
                    // and the list view shows the codes again.
                    SavedAndShown(f, 1, new[] { "2", "4" }, "利用者コード");
                }
            }
        }

        [Fact]
        public void PickerLeavesOutThoseAlreadyListed()
        {
            using (new TestEnv().StartHosts())
            using (var oc = new OrcaConnect())
            using (var k = new FormKanjaSentaku())
            {
                k.pKanjaList = oc.GetPtListName("");   // an empty name lists every patient
                // 00003 is the patient already listed.
                k.pKizonList = oc.GetPtList("00003");
                On(k, "FormKanjaSentaku_Load");
                for (var i = 0; i < k.pKanjaList.Count; i++)
                {
                    // Every row of the full list is clicked in column 1, to select every patient.
                    Call(k, "dgvKanja_CellClick", null, new DataGridViewCellEventArgs(1, i));
                }

                On(k, "btnOK_Click");
                Assert.Equal(DialogResult.OK, k.DialogResult);
                // Of the eight rows clicked, index 2 alone is missing: the position of 00003,
                // which is already listed.
                Assert.Equal(new[] { 0, 1, 3, 4, 5, 6, 7 }, k.pSelIndex);
            }
        }

        [Fact]
        public void RequestRefusesReversedRangesAndAnOnlineRequestWithout()
        {
            using (var f = new FormRequest())
            {
                // Sets the kind, the two range boxes and the four dates as days of December 2026,
                // and returns GetInput's message.
                string Input(int kbn, bool doui, bool sinryo, int d1, int d2, int d3, int d4)
                {
                    Get<ComboBox>(f, "cbKbn").SelectedIndex = kbn;
                    Get<CheckBox>(f, "chkDoui").Checked = doui;
                    Get<CheckBox>(f, "chkSinryo").Checked = sinryo;
                    var dt = new[] { "dtDoui1", "dtDoui2", "dtSinryo1", "dtSinryo2" };
                    var d = new[] { d1, d2, d3, d4 };
                    for (var i = 0; i < 4; i++) Get<DateTimePicker>(f, dt[i]).Value = new DateTime(2026, 12, d[i]);
                    return (string)Call(f, "GetInput");
                }

                // With kind 3, the consent range 15 to 14 is refused even though its box is
                // unticked.
                Assert.StartsWith("同意取得期間の開始日", Input(3, false, false, 15, 14, 1, 2));
                // With kind 2 and neither range ticked, the message asks for the consent or
                // examination dates.
                Assert.StartsWith("同意取得期間・診療年月日", Input(2, false, false, 1, 2, 1, 2));
                // With kind 2 and both ranges ticked, the consent range passes and examination 3
                // to 2 is refused.
                Assert.StartsWith("診療年月日の開始日", Input(2, true, true, 1, 2, 3, 2));

                // an online request with the examination range only: the consent dates are not looked at
                Input(2, false, true, 15, 14, 1, 2);
                On(f, "btnOK_Click");
                Assert.Equal(DialogResult.OK, f.DialogResult);
                Assert.True(!f.bDoui && f.bSinryo);
                // pDate3 and pDate4 carry the examination range, 1 and 2 December.
                Assert.Equal(new[] { new DateTime(2026, 12, 1), new DateTime(2026, 12, 2) }, new[] { f.pDate3, f.pDate4 });
            }
        }
    }
}
