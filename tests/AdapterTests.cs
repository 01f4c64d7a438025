/*
 * Drives the COM adapter against a server process started with "-s", and checks that the adapter's
 * answers match what the server's own remote interface reports. Every adapter answer is JSON text,
 * so each one is parsed before it is compared.
 */
using System.IO;
using DilatometerCOMAdapter;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dilatometer.Tests
{
    /// <summary>
    /// The COM adapter, created as the instrument host's sequences create it, against the server
    /// process on this machine.
    /// </summary>
    public class AdapterTests
    {
        [Fact]
        public void ForwardsCallsAnswersAndErrorsToTheServer()
        {
            using (var server = new ServerTests.Server("-s"))
            {
                ICOMRemotingAdapter adapter = new COM_RemotingAdapter();
                Assert.Equal("closed", (string)JObject.Parse(adapter.GetChamberStatus())["Chamber"]);

                string project = Path.Combine(server.Root, "Project");
                adapter.CreateNewProject(project);
                Assert.Equal(project, adapter.GetCurrentProjectPath());

                adapter.SetCellCalibration(ServerTests.C1(2));
                adapter.SetSampleCellProperties("", ServerTests.Sample("Sample", 3));
                Assert.Equal(server.Remote.GetCurrentSampleCellPath(), adapter.GetCurrentSampleCellPath());
                // The sample cell set here is stored apart from the cell calibration set just
                // before it, so the two paths differ.
                Assert.NotEqual(server.Remote.GetCurrentCellCalibrationPath(), adapter.GetCurrentSampleCellPath());
                Assert.Equal("C1/versions/calibration_current.cfg", (string)JArray.Parse(adapter.GetListOfCellCalibrations("null"))[0]["File Path"]);

                // A bad argument does not throw through the adapter; it comes back as a JSON
                // object whose Message starts with the failed call's name.
                Assert.StartsWith("GetListOfCellCalibrations failed", (string)JObject.Parse(adapter.GetListOfCellCalibrations("no list"))["Message"]);
            }
        }
    }
}
