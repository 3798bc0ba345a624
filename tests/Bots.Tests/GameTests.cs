/*
 * Tests the bots in two ways. Whole programs run under mono from the test directory, their output
 * gathered into StringBuilders that the tests poll: a game of two teams on RidRServer.exe, and one
 * bot against a socket that plays the server by hand. Single decisions are tested by building a
 * Guard or Leader with GetUninitializedObject, setting its fields by reflection and calling a
 * private method, with a loopback socket pair standing in for the server connection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RidR;
using RidR.Protocol;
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
            // Output and error share one builder; the handlers run on other threads, hence the
            // lock, which Read also takes.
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
            // Every WaitFor measures against the one clock the test started, so the 60 seconds
            // bound the whole test, not each wait.
            while (!Read(output).Contains(text) && clock.Elapsed < TimeSpan.FromSeconds(60))
                Thread.Sleep(100);
            // On timeout the failure message carries all output gathered so far.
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
                    // Team 0 uses 15301 to 15303 and team 1 15311 to 15313; each process gets its
                    // own number first, so a is Guard2, b Guard1 and c, the largest, the leader,
                    // and the two team names differ by that largest number.
                    int a = 15301 + team * 10, b = a + 1, c = a + 2;
                    var pair = new[] { new StringBuilder(), new StringBuilder() };
                    processes.Add(Start("Bots.exe", $"{a} {b} {c} 127.0.0.1:4444", pair[0]));
                    processes.Add(Start("Bots.exe", $"{b} {a} {c} 127.0.0.1:4444", pair[1]));
                    // The leader is started only after both guards print that they listen.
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
                    // WaitForExit without a timeout also waits for the redirected output to reach
                    // its end, so the logs are complete before they are checked.
                    process.WaitForExit();
                }
            }

            foreach (var output in guards.Concat(leaders).Select(Read))
            {
                // Every bot, guard or leader, must log each stage from joining to the final
                // results.
                foreach (var line in new[] { "Botcode: ", "Info gelezen.", "Map gelezen.", "Startposities ontvangen.", "Positie gekozen!", "Target: ",
                    "heeft gewonnen!", "De scores zijn:", "Spel duurde", "scoorde het eerste" })
                    Assert.Contains(line, output);
                // One stats line per robot: two teams of three.
                Assert.Equal(6, output.Split('\n').Count(l => l.StartsWith("Robot: ")));
            }
            Assert.All(guards, o => Assert.Contains("MESSAGE FROM LEADER: ", Read(o)));
            Assert.Contains(leaders, o => Read(o).Contains("Captured crystal at: "));
            Assert.All(leaders, o => Assert.Contains("NEW TARGET: ", Read(o)));
        }

        // A bot's Client and the socket at the other end of its connection.
        static (Client, TcpClient) Connect()
        {
            // Port 0 lets the system pick a free port; the listener is stopped after its one
            // accept, which leaves both connected sockets open.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var own = new TcpClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            var peer = listener.AcceptTcpClient();
            listener.Stop();
            return (new Client(own), peer);
        }

        // One game step of Guard1 of team 0, standing at (5, 5) on its target; returns the line it sends.
        static string GuardStep(bool command, Orientation facing, params RobotInfo[] others)
        {
            // GetUninitializedObject runs no constructor, so no connection or thread is made; only
            // the fields named below are set, and a name that no field has makes GetField return
            // null and SetValue throw.
            var guard = (Guard)FormatterServices.GetUninitializedObject(typeof(Guard));
            var (client, peer) = Connect();
            var self = new RobotInfo(0, TeamRole.Guard1, new Position(5, 5), facing);
            var values = new Dictionary<string, object> { { "setup", new Setup() }, { "client", client }, { "command", command },
                { "target", self.Position }, { "robotCode", self.BotCode }, { "afgelopenPosities", new List<Position>() } };
            foreach (var value in values)
                typeof(Guard).GetField(value.Key, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(guard, value.Value);
            // Move code 7 must come back in the line sent, as the expected commands show.
            var state = new GameState { MoveCode = 7, Robots = new[] { self }.Concat(others).ToList(), Lasers = new List<LaserRange>() };
            typeof(Guard).GetMethod("gameStep", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(guard, new object[] { state });
            // Only the first line sent is returned; disposing peer closes that end.
            using (peer)
                return new StreamReader(peer.GetStream()).ReadLine();
        }

        [Fact]
        public void GuardFiresAtAnEnemyInItsLineButNotThroughAFriend()
        {
            var enemy = new RobotInfo(1, TeamRole.Leader, new Position(5, 1), Orientation.South);
            var friend = new RobotInfo(0, TeamRole.Leader, new Position(5, 3), Orientation.East);
            // The enemy at (5, 1) is 4 cells north of the guard facing North, so it shoots with
            // range 4; with the friend at (5, 3) in between it steps forward instead.
            Assert.Equal(ClientProtocolHelper.FormatShootCommand(4, 7), GuardStep(true, Orientation.North, enemy));
            Assert.Equal(ClientProtocolHelper.FormatMoveCommand(Move.FORWARD, 7), GuardStep(true, Orientation.North, friend, enemy));
        }

        [Fact]
        public void SentryAtItsPostTurnsToTheRobotOnItsAxis()
        {
            var north = new RobotInfo(1, TeamRole.Leader, new Position(5, 2), Orientation.South);
            var offAxis = new RobotInfo(1, TeamRole.Guard2, new Position(8, 9), Orientation.West);
            // The robot at (5, 2) shares the guard's column north of it, and from East a LEFT turn
            // faces North; the one at (8, 9) shares neither row nor column.
            Assert.Equal(ClientProtocolHelper.FormatMoveCommand(Move.LEFT, 7), GuardStep(false, Orientation.East, north, offAxis));
        }

        [Fact]
        public void SendFailsOnceTheOtherSideHasClosedTheConnection()
        {
            var (client, peer) = Connect();
            // A zero linger time makes Close reset the connection instead of closing it gently, so
            // writes after the reset fail.
            peer.Client.LingerState = new LingerOption(true, 0);
            peer.Close();
            var sending = Task.Run(() => { for (int i = 0; i < 100; i++) { client.Send("MOVE 4 7"); Thread.Sleep(10); } });
            // ContinueWith lets Wait return without throwing when the task faults; false means
            // Send still runs after 10 seconds, and the fault must be an IOException.
            Assert.True(sending.ContinueWith(t => { }).Wait(TimeSpan.FromSeconds(10)), "Send is still retrying");
            Assert.IsType<IOException>(sending.Exception?.InnerException);
        }

        [Fact]
        public void ABotToldItsStartPositionIsWrongProposesTheNextSet()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var output = new StringBuilder();
            // 15403 is above both others, so this bot is a Leader; the port is the one the system
            // gave the listener.
            var bot = Start("Bots.exe", "15403 15401 15402 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port, output);
            try
            {
                var accept = listener.AcceptTcpClientAsync();
                Assert.True(accept.Wait(TimeSpan.FromSeconds(60)), Read(output));
                using var server = accept.Result;
                server.ReceiveTimeout = 60000;
                var reader = new StreamReader(server.GetStream());
                var writer = new StreamWriter(server.GetStream()) { AutoFlush = true };
                int Proposed()
                {
                    ServerProtocolHelper.GetMessageType(reader.ReadLine(), out var args, out _);
                    ServerProtocolHelper.ReadStartPosCommand(args, out int id, out _, out _);
                    return id;
                }

                reader.ReadLine(); // PLAY
                // Two start sets, ids 1 and 2, each in the row y = id.
                var sets = new[] { 1, 2 }.Select(id => new StartPositionSet { PositionID = id, P1 = new Position(0, id), P2 = new Position(1, id), P3 = new Position(2, id) }).ToList();
                // Acknowledge, team, info, a 4 by 4 map of default tiles and the two sets, in that
                // order, before the bot proposes a start set.
                foreach (var line in new[] { ServerProtocolHelper.FormatAcknowledgeCommand(), ServerProtocolHelper.FormatTeamCommand(1, 0), ServerProtocolHelper.FormatInfoCommand(20000, 5, 3, 2, 1000) }
                    .Concat(ServerProtocolHelper.FormatMapCommandList(new TileType[4, 4])).Concat(ServerProtocolHelper.FormatStartPositionCommandList(sets)))
                    writer.WriteLine(line);
                Assert.Equal(1, Proposed());
                writer.WriteLine(ServerProtocolHelper.FormatFalseCommand());
                // After FALSE for set 1 the bot must propose set 2.
                Assert.Equal(2, Proposed());
            }
            finally
            {
                bot.Kill();
                bot.WaitForExit();
                listener.Stop();
            }
        }

        [Fact]
        public void KiesMoveTurnsTowardsTheTargetAndStepsWhenFacingIt()
        {
            // kiesMove is found on Bot; a Leader built without a constructor only serves as the
            // instance.
            var bot = (Bot)FormatterServices.GetUninitializedObject(typeof(Leader));
            var kiesMove = typeof(Bot).GetMethod("kiesMove", BindingFlags.NonPublic | BindingFlags.Instance);
            // Target at (5 + dx, 5 + dy), own position (5, 5); y grows southwards, so dy = -1 is
            // north.
            Move Choose(int dx, int dy, Orientation o) => (Move)kiesMove.Invoke(bot, new object[] { new Position(5 + dx, 5 + dy), new Position(5, 5), o });

            // rows: target north, east, south, west; columns: facing North, East, South, West
            var expected = new[,]
            {
                { Move.FORWARD, Move.LEFT, Move.BACK, Move.RIGHT },
                { Move.RIGHT, Move.FORWARD, Move.LEFT, Move.BACK },
                { Move.BACK, Move.RIGHT, Move.FORWARD, Move.LEFT },
                { Move.LEFT, Move.BACK, Move.RIGHT, Move.FORWARD },
            };
            // A target east while facing North gives RIGHT, and while facing West gives BACK,
            // stepping backwards instead of turning.
            int[] dx = { 0, 1, 0, -1 }, dy = { -1, 0, 1, 0 };
            for (int target = 0; target < 4; target++)
                for (int facing = 0; facing < 4; facing++)
                    Assert.Equal(expected[target, facing], Choose(dx[target], dy[target], (Orientation)facing));
            // A target on the robot's own cell gives HOLD.
            Assert.Equal(Move.HOLD, Choose(0, 0, Orientation.East));
        }
    }
}
