using System;
using System.Diagnostics;
using Xunit;

namespace PixelPointInterface.Tests
{
    /// <summary>
    /// The start job: the program keeps the station's POS application running. Each test has its
    /// own stations, and the POS stand-ins of all of them are killed after each test.
    /// </summary>
    public class StartTests : IDisposable
    {
        /// <summary>
        /// Starts the program for the station, waits until it answers a request and returns the
        /// ids of the POS stand-ins then running for the station.
        /// </summary>
        private static int[] startProgram(string stationId, string killEoi = "false")
        {
            using (var run = new ProgramRun(null, ProgramRun.PosPath, stationId, killEoi))
            {
                run.Send("{\"sequenceId\":\"1\",\"type\":\"info\"}");
                Assert.True(run.Read().GetProperty("success").GetBoolean());
            }
            return ProgramRun.PosFor(stationId).ToArray();
        }

        [Fact]
        public void StartsThePosApplicationWhenNoneRuns()
        {
            Assert.Single(startProgram("41"));
        }

        [Fact]
        public void StartsNoneWhenOneRuns()
        {
            int running = Process.Start(ProgramRun.PosPath, "42").Id;
            Assert.Equal(new[] { running }, startProgram("42"));
        }

        [Fact]
        public void KillFlagReplacesTheRunningOne()
        {
            int running = Process.Start(ProgramRun.PosPath, "43").Id;
            Assert.NotEqual(running, Assert.Single(startProgram("43", "true")));
        }

        [Fact]
        public void StationIdMustMatchAWholeArgument()
        {
            Process.Start(ProgramRun.PosPath, "440");
            Assert.Single(startProgram("44"));
            Assert.Single(ProgramRun.PosFor("440"));
        }

        public void Dispose()
        {
            foreach (string stationId in new[] { "41", "42", "43", "44", "440" })
            {
                ProgramRun.KillPos(stationId);
            }
        }
    }
}
