/*
 * Makes a 医療扶助 request for one month through OnShikaku and fetches its result. The fetch must mark
 * the request checked and leave one result file.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BulkConfirm.Tests
{
    /// <summary>
    /// New requests and their results, through OnShikaku against the terminal stand-in.
    /// </summary>
    public class RequestTests
    {
        [Fact]
        public void FujoRequestForAMonthBringsItsRecipients()
        {
            using (new TestEnv().StartHosts())
            using (var osk = new OnShikaku())
            {
                string ukeNo = osk.CreateFujoRequest("202606");
                Assert.False(string.IsNullOrEmpty(ukeNo));

                var br = osk.CreateFujoResultRequest(ukeNo);
                Assert.True(br.Checked);
                Assert.StartsWith("取得済み(", br.Result);
                // Single() fails unless the request's result folder holds exactly one file.
                string xml = Directory.GetFiles(Path.Combine(Application.StartupPath, "result", ukeNo)).Single();
                Assert.Contains("<InsuredCardClassification>A1</InsuredCardClassification>", File.ReadAllText(xml));
            }
        }
    }
}
