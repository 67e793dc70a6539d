using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using Xunit;

namespace IxtaLia.Tests
{
    public class KaseyaAPIFunctionsTests
    {
        static readonly string[] OrgNames = { "Atlantis Dental Group", "Brisa Logistics", "Cobalt Legal" };
        const int AgentCount = 150;
        const string NeverCheckedIn = "agent-077";
        const string UnknownOrg = "agent-100";

        // starts the Kaseya stand-in on a free loopback port with 150 agents over three organisations
        static (Process Stub, string Url, ConcurrentQueue<string> Output) StartStub()
        {
            var agents = new JsonArray();
            for (int i = 0; i < AgentCount; i++)
            {
                var agent = new JsonObject { ["AgentId"] = $"agent-{i:000}", ["AgentName"] = $"pc-{i:000}", ["OrgId"] = $"org-{i % 3}", ["MachineGroup"] = $"root.group{i % 7}" };
                if (agent["AgentId"].ToString() != NeverCheckedIn) agent["FirstCheckIn"] = "2026-01-05T08:00:00";
                if (agent["AgentId"].ToString() == UnknownOrg) agent["OrgId"] = "org-gone";
                agents.Add(agent);
            }
            var orgs = new JsonArray(OrgNames.Select((name, i) => (JsonNode)new JsonObject { ["OrgId"] = $"org-{i}", ["OrgName"] = name, ["OrgRef"] = $"ref{i}" }).ToArray());
            string dataFile = Path.Combine(ProgramRun.AppDir, "kaseya-test-data.json");
            File.WriteAllText(dataFile, new JsonObject { ["User"] = "kadmin", ["Password"] = "Renvitec-2026", ["Orgs"] = orgs, ["Agents"] = agents }.ToJsonString());

            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            string url = $"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}";
            port.Stop();

            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            foreach (var a in new[] { Path.Combine(ProgramRun.AppDir, "KaseyaStub.dll"), dataFile, url + "/" }) start.ArgumentList.Add(a);
            var stub = Process.Start(start)!;
            var output = new ConcurrentQueue<string>();
            var listening = new System.Threading.ManualResetEventSlim();
            stub.OutputDataReceived += (_, e) => { if (e.Data == null) return; output.Enqueue(e.Data); if (e.Data.Contains("listening")) listening.Set(); };
            stub.BeginOutputReadLine();
            Assert.True(listening.Wait(60000), "the stand-in did not start");
            return (stub, url, output);
        }

        static string[] StopStub(Process stub, ConcurrentQueue<string> output)
        {
            stub.Kill();
            stub.WaitForExit();
            return output.Where(line => line.StartsWith("agent ")).ToArray();
        }

        [Fact]
        public void EveryCheckedInAgentGetsItsOrganisationName()
        {
            ProgramRun.Clean();
            var (stub, url, output) = StartStub();
            ProgramRun.Run("-user", "kadmin", "-password", "Renvitec-2026", "-url", url);
            var written = StopStub(stub, output);
            string log = File.ReadAllText(ProgramRun.LogFile);

            Assert.Equal(AgentCount - 2, written.Length);
            for (int i = 0; i < AgentCount; i++)
            {
                string id = $"agent-{i:000}";
                if (id == NeverCheckedIn || id == UnknownOrg)
                    Assert.DoesNotContain(written, line => line.StartsWith($"agent {id}:"));
                else
                    Assert.Contains($"agent {id}: xPVAL Org Name = {OrgNames[i % 3]}", written);
            }
            Assert.Contains("inside API pagination loop. iteration: 1", log);
            Assert.Contains("inside API pagination loop. iteration: 2", log);
            Assert.DoesNotContain("iteration: 3", log);
            Assert.Contains("[ERROR] orgId API request status not OK", log);
        }

        // a wrong password is answered 400, a URL with a wrong path 401
        [Theory]
        [InlineData("not-the-password", "", "400 BadRequest")]
        [InlineData("Renvitec-2026", "/vsa", "401 Unauthorized")]
        public void FailedSignInHaltsBeforeAnyWrite(string password, string path, string status)
        {
            ProgramRun.Clean();
            var (stub, stubUrl, output) = StartStub();
            string url = stubUrl + path;
            var (exitCode, _) = ProgramRun.Run("-user", "kadmin", "-password", password, "-url", url);
            var written = StopStub(stub, output);
            string log = File.ReadAllText(ProgramRun.LogFile);

            Assert.Equal(0, exitCode);
            Assert.Contains("StatusCode : " + status, log);
            Assert.Contains($"[ERROR] bad authent request to {url} halting process", log);
            Assert.DoesNotContain("getting agents", log);
            Assert.Empty(written);
        }
    }
}
