using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OpenObserveLogger;
using Xunit;

public class OpenObserveClientTests
{
    [Fact]
    public async Task LogEntryReachesOpenObserveUnderItsStreamFromTheBasicUser()
    {
        using (var server = new OpenObserveServer(LoopbackServer.FreePort()))
        {
            var client = new OpenObserveClient(server.Url, "posorg", "dejavoo_manual", "logger@pos.example", "secret");

            await client.SendLogAsync("INFO", "Manual Sale Finished True", "cashier@pos.example");

            // Polls every 100 ms for up to about 10 seconds, so the entry may arrive after
            // SendLogAsync returns; Single then fails if none or more than one arrived.
            for (var waited = 0; waited < 10000 && server.Entries("posorg", "dejavoo_manual").Count == 0; waited += 100)
                Thread.Sleep(100);
            var log = server.Entries("posorg", "dejavoo_manual").Single();
            Assert.Equal("logger@pos.example", log.User);
            Assert.Equal("INFO", (string)log.Entry["Level"]);
            Assert.Equal("Manual Sale Finished True", (string)log.Entry["Message"]);
            Assert.Equal("cashier@pos.example", (string)log.Entry["LicenseEmail"]);
        }
    }
}
