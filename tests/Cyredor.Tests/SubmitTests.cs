/*
 * Drives the submit button through PhoneHost and checks the SendPage title and whether
 * AppManager.Instance clears or keeps the job. The success case clears the number and photos, and
 * the refused case keeps all steps done. One test runs the built phone program as a separate
 * dotnet process aimed at a closed port.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Phone;
using Xunit;

namespace Cyredor.Tests
{
    /// <summary>Submitting to the API server stand-in, which the test command starts at API_URL.</summary>
    public class SubmitTests : PhoneTest
    {
        [Fact]
        public void SubmitAcceptedByTheServerShowsSuccessAndResetsTheJob()
        {
            var phone = StartWithAllSteps(200, 300);
            // An earlier attempt whose answer never came back: the job is sent again in full.
            phone.Run(async () => await App.ApiService.PostWorkOrder("Jan", "jan@example.com", "4711"));
            Do(phone, "tap btnSubmit");
            Assert.StartsWith("== SendPage\nTitleLabel: Gelukt!\n", phone.Screen);
            Assert.Equal(AppManager.STEP_NONE, AppManager.Instance.CurrentStep);
            Assert.Null(AppManager.Instance.WorkOrderNumber);
            Assert.Empty(AppManager.Instance.WorkPhotos);
        }

        [Fact]
        public void SubmitRefusedByTheServerShowsFailureAndKeepsTheJob()
        {
            // Unlike the accepted case, the second photo is empty (0 bytes), which the server is
            // expected to refuse.
            var phone = StartWithAllSteps(200, 0);
            Do(phone, "tap btnSubmit");
            Assert.StartsWith("== SendPage\nTitleLabel: Niet gelukt!\n", phone.Screen);
            Assert.True(AppManager.Instance.CompletedAllSteps);
            Assert.Equal(2, AppManager.Instance.WorkPhotos.Count);
        }

        [Fact]
        public void SendPageButtonReturnsToTheSteps()
        {
            var phone = StartWithAllSteps(200);
            // DoneButton on SendPage leads back to StepsPage.
            Do(phone, "tap btnSubmit", "tap DoneButton");
            Assert.StartsWith("== StepsPage\n", phone.Screen);
        }

        [Fact]
        public async Task PostWorkOrderWithoutPhotosReturnsFalse()
        {
            // A new ApiService posting a job with no photos gets false.
            Assert.False(await new ApiService().PostWorkOrder("Jan", "jan@example.com", "4711"));
        }

        /// <summary>The phone program itself, started with API_URL at a port where nothing listens.</summary>
        [Fact]
        public void SubmitWithNoServerShowsFailure()
        {
            StoreSignIn("Jan");
            // Port 0 lets the system choose a free port; stopping the listener right away leaves
            // nothing listening there.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // API_URL is set only in the child's environment, so the test process keeps its own
            // server address.
            var start = new ProcessStartInfo("dotnet", typeof(PhoneHost).Assembly.Location) { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.Environment["API_URL"] = "http://127.0.0.1:" + port;
            using var program = Process.Start(start);
            program.StandardInput.Write(string.Join("\n", AllSteps(100)) + "\ntap btnSubmit\n");
            // Closing standard input ends the command stream, so the program can exit and
            // ReadToEnd returns.
            program.StandardInput.Close();
            var output = program.StandardOutput.ReadToEnd();
            program.WaitForExit();

            // The output echoes each command after "> ", followed by the screen it produced.
            Assert.Contains("> tap btnSubmit\n== SendPage\nTitleLabel: Niet gelukt!\n", output);
        }
    }
}
