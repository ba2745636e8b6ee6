/*
 * Tests the request jobs end to end. Each test starts a new program under mono, writes one JSON
 * line to its input and reads the reply line. The class fixture keeps a POS process running for
 * station 31, so the program's start finds it and waits for nothing. A delay in the environment
 * slows the COM interface so that a request can time out.
 */
using System;
using System.Text.Json;
using Xunit;

namespace PixelPointInterface.Tests
{
    /// <summary>
    /// The request jobs, one program per test with the station's POS application running,
    /// answered by the COM interface stand-in.
    /// </summary>
    public class RequestTests : IClassFixture<PosRunning>
    {
        private static ProgramRun start(string delayMs = null)
        {
            // A null delay leaves the delay variable unset, so the interface answers at once;
            // station 31 matches the fixture's running POS process.
            return new ProgramRun(delayMs, ProgramRun.PosPath, PosRunning.StationId);
        }

        /// <summary>
        /// Sends one request to a new program and returns its reply.
        /// </summary>
        private static JsonElement ask(string request)
        {
            // Disposing the run kills the program after its reply is read, so every ask gets a
            // fresh process.
            using (var run = start())
            {
                run.Send(request);
                return run.Read();
            }
        }

        [Fact]
        public void OrderAnswersTheInterfacesReplyToTheXmlSent()
        {
            var reply = ask("{\"sequenceId\":\"1\",\"type\":\"order\",\"data\":\"<Request><RequestType>77</RequestType></Request>\"}");
            Assert.Equal("1", reply.GetProperty("sequenceId").GetString());
            Assert.True(reply.GetProperty("success").GetBoolean());
            // The interface echoes the request's RequestType, so 77 in the data shows the XML
            // reached ProcessRequest unchanged.
            Assert.Contains("<RequestType>77</RequestType>", reply.GetProperty("data").GetString());
        }

        [Fact]
        public void OrderThatIsNotXmlFailsWithTheErrorText()
        {
            var reply = ask("{\"sequenceId\":\"5\",\"type\":\"order\",\"data\":\"no xml\"}");
            Assert.False(reply.GetProperty("success").GetBoolean());
            // LoadXml throws on "no xml", and the failed reply carries that exception's text.
            Assert.Contains("XmlException", reply.GetProperty("data").GetString());
        }

        [Fact]
        public void InfoAnswersTheSystemInfo()
        {
            var reply = ask("{\"sequenceId\":\"2\",\"type\":\"info\"}");
            Assert.True(reply.GetProperty("success").GetBoolean());
            Assert.Contains(Environment.MachineName, reply.GetProperty("data").GetString());
        }

        [Fact]
        public void TestSendsTheFixedRequest()
        {
            var reply = ask("{\"sequenceId\":\"3\",\"type\":\"test\",\"data\":\"<Request><RequestType>1</RequestType></Request>\"}");
            Assert.True(reply.GetProperty("success").GetBoolean());
            // The sent RequestType was 1 but the echo holds 33554432, so the test type sends a
            // fixed request of its own instead of data.
            Assert.Contains("<RequestType>33554432</RequestType>", reply.GetProperty("data").GetString());
        }

        [Theory]
        [InlineData("{\"type\":\"exit\"}")]
        [InlineData("{\"sequenceId\":\"4\",\"type\":\"unknown\"}")]
        public void ExitAndUnknownTypesEndTheProcess(string request)
        {
            using (var run = start())
            {
                run.Send(request);
                // Under Mono, an exit just as its timer thread starts can take about 40 s.
                Assert.True(run.Process.WaitForExit(60000));
                Assert.Equal(0, run.Process.ExitCode);
            }
        }

        [Fact]
        public void TimeoutAnswersNoResponseAndEndsTheProcess()
        {
            // "5000" makes ProcessRequest sleep 5 s, well past the request's 500 ms timeout.
            using (var run = start("5000"))
            {
                run.Send("{\"sequenceId\":\"6\",\"type\":\"test\",\"timeout\":500}");
                var reply = run.Read();
                Assert.Equal("6", reply.GetProperty("sequenceId").GetString());
                Assert.False(reply.GetProperty("success").GetBoolean());
                Assert.Equal("No response from PixelPoint.", reply.GetProperty("data").GetString());
                Assert.True(run.Process.WaitForExit(3000));
            }
        }

        [Fact]
        public void BadLineAnswersAnErrorAndReadingGoesOn()
        {
            using (var run = start())
            {
                run.Send("not json");
                // The prefix picks out the error line for input that is not JSON, skipping any
                // other output.
                Assert.Contains("JsonReaderException", run.Read("{\"error\":\"Newtonsoft").GetProperty("error").GetString());
                run.Send("{\"sequenceId\":\"7\",\"type\":\"info\"}");
                // A reply to the next request shows the bad line did not stop reading.
                Assert.Equal("7", run.Read().GetProperty("sequenceId").GetString());
            }
        }
    }
}
