using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using RidR;
using Xunit;

namespace Bots.Tests
{
    public class GameTests
    {
        static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

        static Process Start(string exe, string args, StringBuilder output)
        {
            var process = new Process
            {
                StartInfo = new ProcessStartInfo("mono", exe + " " + args)
                {
                    WorkingDirectory = Dir,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                }
            };
            DataReceivedEventHandler add = (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.OutputDataReceived += add;
            process.ErrorDataReceived += add;
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        static string Read(StringBuilder output)
        {
            lock (output)
                return output.ToString();
        }

        static void WaitFor(StringBuilder output, string text, Stopwatch clock)
        {
            while (!Read(output).Contains(text) && clock.Elapsed < TimeSpan.FromSeconds(60))
                Thread.Sleep(100);
            Assert.True(Read(output).Contains(text), text + " not seen in:\n" + Read(output));
        }

        [Fact]
        public void TwoTeamsOfBotsPlayAWholeGameOnTheStandInServer()
        {
            var clock = Stopwatch.StartNew();
            var processes = new List<Process>();
            var serverOutput = new StringBuilder();
            var guards = new List<StringBuilder>();
            var leaders = new List<StringBuilder>();
            try
            {
                processes.Add(Start("RidRServer.exe", "game.settings", serverOutput));
                WaitFor(serverOutput, "waiting for 2 teams", clock);
                for (int team = 0; team < 2; team++)
                {
                    int a = 15301 + team * 10, b = a + 1, c = a + 2;
                    var pair = new[] { new StringBuilder(), new StringBuilder() };
                    processes.Add(Start("Bots.exe", $"{a} {b} {c} 127.0.0.1:4444", pair[0]));
                    processes.Add(Start("Bots.exe", $"{b} {a} {c} 127.0.0.1:4444", pair[1]));
                    Assert.All(pair, o => WaitFor(o, "Started Listening!", clock));
                    guards.AddRange(pair);
                    leaders.Add(new StringBuilder());
                    processes.Add(Start("Bots.exe", $"{c} {a} {b} 127.0.0.1:4444", leaders[team]));
                }
                foreach (var output in guards.Concat(leaders))
                    WaitFor(output, "Het is afgelopen!", clock);
            }
            finally
            {
                foreach (var process in processes)
                {
                    try
                    {
                        process.Kill();
                    }
                    catch (Exception)
                    {
                        // it ended by itself
                    }
                    process.WaitForExit();
                }
            }

            foreach (var output in guards.Concat(leaders).Select(Read))
            {
                foreach (var line in new[] { "Botcode: ", "Info gelezen.", "Map gelezen.", "Startposities ontvangen.", "Positie gekozen!", "Target: ",
                    "heeft gewonnen!", "De scores zijn:", "Spel duurde", "scoorde het eerste" })
                    Assert.Contains(line, output);
                Assert.Equal(6, output.Split('\n').Count(l => l.StartsWith("Robot: ")));
            }
            Assert.All(guards, o => Assert.Contains("MESSAGE FROM LEADER: ", Read(o)));
            Assert.Contains(leaders, o => Read(o).Contains("Captured crystal at: "));
            Assert.All(leaders, o => Assert.Contains("NEW TARGET: ", Read(o)));
        }

        [Fact]
        public void KiesMoveTurnsTowardsTheTargetAndStepsWhenFacingIt()
        {
            var bot = (Bot)FormatterServices.GetUninitializedObject(typeof(Leader));
            var kiesMove = typeof(Bot).GetMethod("kiesMove", BindingFlags.NonPublic | BindingFlags.Instance);
            Move Choose(int dx, int dy, Orientation o) => (Move)kiesMove.Invoke(bot, new object[] { new Position(5 + dx, 5 + dy), new Position(5, 5), o });

            // rows: target north, east, south, west; columns: facing North, East, South, West
            var expected = new[,]
            {
                { Move.FORWARD, Move.LEFT, Move.BACK, Move.RIGHT },
                { Move.RIGHT, Move.FORWARD, Move.LEFT, Move.BACK },
                { Move.BACK, Move.RIGHT, Move.FORWARD, Move.LEFT },
                { Move.LEFT, Move.BACK, Move.RIGHT, Move.FORWARD },
            };
            int[] dx = { 0, 1, 0, -1 }, dy = { -1, 0, 1, 0 };
            for (int target = 0; target < 4; target++)
                for (int facing = 0; facing < 4; facing++)
                    Assert.Equal(expected[target, facing], Choose(dx[target], dy[target], (Orientation)facing));
            Assert.Equal(Move.HOLD, Choose(0, 0, Orientation.East));
        }
    }
}
