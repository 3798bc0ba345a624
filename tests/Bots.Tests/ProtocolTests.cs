/*
 * Checks the text protocol between client and server from both sides. ServerMessageType and
 * ClientMessageType parsing must name the command even when the argument count is wrong and flag
 * that with isValid. Each Format method on one side must produce lines that the other side's
 * GetMessageType and Read method turn back into the same values. Multi-line commands are tested by
 * parsing the header line from the returned list and passing the remaining lines as a stream to
 * the matching Read method, the way a body would follow its header. Bad numbers or missing
 * arguments must raise ProtocolException.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using RidR;
using RidR.Exceptions;
using RidR.Protocol;
using Xunit;

namespace Bots.Tests
{
    public class ProtocolTests
    {
        /// <summary>
        /// The lines are joined with newlines plus a trailing one, so the last line is terminated
        /// like every other, and are wrapped as UTF-8 bytes in a StreamReader.
        /// </summary>
        static StreamReader Lines(IEnumerable<string> lines)
        {
            return new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(string.Join("\n", lines) + "\n")));
        }

        /// <summary>
        /// The client parses server lines: a known keyword with the wrong argument count keeps its
        /// type but is invalid, for example "TEAM 2" is Team and invalid while "TEAM 2 1" is valid;
        /// unknown keywords, empty input and null all give Unknown without throwing.
        /// </summary>
        [Theory]
        [InlineData("ACK", ServerMessageType.Ack, true)]
        [InlineData("TEAM 2 1", ServerMessageType.Team, true)]
        [InlineData("TEAM 2", ServerMessageType.Team, false)]
        [InlineData("INFO 1 2 3 4", ServerMessageType.Info, false)]
        [InlineData("GAMESTATE 3 77", ServerMessageType.GameState, true)]
        [InlineData("ROBOTSTAT 1 2 3 4 5", ServerMessageType.RobotStats, false)]
        [InlineData("HELLO 1", ServerMessageType.Unknown, false)]
        [InlineData("", ServerMessageType.Unknown, false)]
        [InlineData(null, ServerMessageType.Unknown, false)]
        public void ClientGetMessageTypeChecksArgumentCount(string line, ServerMessageType type, bool valid)
        {
            // The parsed arguments are discarded here; only the type and the validity flag are
            // checked.
            Assert.Equal(type, ClientProtocolHelper.GetMessageType(line, out _, out bool isValid));
            Assert.Equal(valid, isValid);
        }

        /// <summary>
        /// The server parses client lines with the same rule; a lone space has no keyword and gives
        /// UnknownCommand.
        /// </summary>
        [Theory]
        [InlineData("PLAY team 0", ClientMessageType.Play, true)]
        [InlineData("STARTPOS 1 2 3", ClientMessageType.StartPosition, false)]
        [InlineData("MOVE 4 12", ClientMessageType.Move, true)]
        [InlineData("SHOOT 3", ClientMessageType.Shoot, false)]
        [InlineData("SPECTATE", ClientMessageType.Spectate, true)]
        [InlineData("JUMP 1 2", ClientMessageType.UnknownCommand, false)]
        [InlineData(" ", ClientMessageType.UnknownCommand, false)]
        public void ServerGetMessageTypeChecksArgumentCount(string line, ClientMessageType type, bool valid)
        {
            Assert.Equal(type, ServerProtocolHelper.GetMessageType(line, out _, out bool isValid));
            Assert.Equal(valid, isValid);
        }

        [Fact]
        public void ClientCommandsAreReadBackByTheServer()
        {
            // Each round trip formats a command on the client side, splits it with the server's
            // parser and reads the fields back, so both sides must agree on field order.
            ServerProtocolHelper.GetMessageType(ClientProtocolHelper.FormatPlayCommand("team7", TeamRole.Guard2), out var args, out _);
            ServerProtocolHelper.ReadPlayCommand(args, out string name, out TeamRole role);
            Assert.Equal(("team7", TeamRole.Guard2), (name, role));

            // StartPos is also checked for validity because it carries the most fields: id, two
            // coordinates and an orientation.
            ServerProtocolHelper.GetMessageType(ClientProtocolHelper.FormatStartPosCommand(2, new Position(4, 5), Orientation.West), out args, out bool valid);
            ServerProtocolHelper.ReadStartPosCommand(args, out int id, out Position pos, out Orientation o);
            Assert.True(valid);
            Assert.Equal((2, new Position(4, 5), Orientation.West), (id, pos, o));

            ServerProtocolHelper.GetMessageType(ClientProtocolHelper.FormatMoveCommand(Move.LEFT, 99), out args, out _);
            ServerProtocolHelper.ReadMoveCommand(args, out Move move, out int code);
            Assert.Equal((Move.LEFT, 99), (move, code));

            ServerProtocolHelper.GetMessageType(ClientProtocolHelper.FormatShootCommand(6, 98), out args, out _);
            // code is reused from the Move read and overwritten here by the Shoot read.
            ServerProtocolHelper.ReadShootCommand(args, out int range, out code);
            Assert.Equal((6, 98), (range, code));
        }

        [Fact]
        public void ServerLinesAreReadBackByTheClient()
        {
            // The local helper asserts that each formatted line is valid, with the line itself as
            // the failure message, before returning its arguments.
            string[] Args(string line)
            {
                ClientProtocolHelper.GetMessageType(line, out var a, out bool valid);
                Assert.True(valid, line);
                return a;
            }
            ClientProtocolHelper.ReadTeamCommand(Args(ServerProtocolHelper.FormatTeamCommand(2, 1)), out int count, out int number);
            Assert.Equal((2, 1), (count, number));
            ClientProtocolHelper.ReadInfoCommand(Args(ServerProtocolHelper.FormatInfoCommand(60000, 5, 3, 2, 1000)), out int round, out int sight, out int charge, out int shoot, out int stun);
            Assert.Equal((60000, 5, 3, 2, 1000), (round, sight, charge, shoot, stun));
            ClientProtocolHelper.ReadStartCommand(Args(ServerProtocolHelper.FormatStartCommand(42)), out int moveCode);
            Assert.Equal(42, moveCode);
            ClientProtocolHelper.ReadWinCommand(Args(ServerProtocolHelper.FormatWinCommand(1)), out int winner);
            Assert.Equal(1, winner);
            ClientProtocolHelper.ReadFinalScoreCommand(Args(ServerProtocolHelper.FormatScoreCommand(3, 4, 0, 0)), out int s1, out int s2, out int s3, out int s4);
            Assert.Equal((3, 4, 0, 0), (s1, s2, s3, s4));
            ClientProtocolHelper.ReadGameTimeCommand(Args(ServerProtocolHelper.FormatGameTimeCommand(12345)), out int time);
            Assert.Equal(12345, time);
            ClientProtocolHelper.ReadFirstToScoreCommand(Args(ServerProtocolHelper.FormatFirstToScoreCommand(1, 800)), out int team, out time);
            Assert.Equal((1, 800), (team, time));
            // The per-minute field is read back as a float, so the expected tuple uses 30f.
            ClientProtocolHelper.ReadRobotStatCommand(Args(ServerProtocolHelper.FormatRobotStatCommand(12, 30, 7, 2, 1, 0)), out int bot, out float perMinute, out int walked, out int fired, out int hit, out int beenHit);
            Assert.Equal((12, 30f, 7, 2, 1, 0), (bot, perMinute, walked, fired, hit, beenHit));
        }

        [Fact]
        public void MapAndStartPositionBodiesAreReadFromTheStream()
        {
            // The map is indexed [x, y], 4 wide and 3 high; cells left unset keep the enum's
            // default value.
            var map = new TileType[4, 3];
            map[1, 0] = TileType.Wall;
            map[2, 2] = TileType.Rift;
            map[3, 1] = TileType.Crystal;
            // The first returned line is the header and the rest are the body that the reader
            // takes from the stream.
            var mapLines = ServerProtocolHelper.FormatMapCommandList(map);
            ClientProtocolHelper.GetMessageType(mapLines[0], out var args, out bool valid);
            Assert.True(valid);
            ClientProtocolHelper.ReadMapCommand(args, Lines(mapLines.Skip(1)), out TileType[,] read);
            // Assert.Equal compares the two-dimensional arrays element by element.
            Assert.Equal(map, read);

            var sets = new List<StartPositionSet>
            {
                new StartPositionSet { PositionID = 1, P1 = new Position(0, 0), P2 = new Position(0, 1), P3 = new Position(0, 2) },
                new StartPositionSet { PositionID = 2, P1 = new Position(3, 0), P2 = new Position(3, 2), P3 = new Position(2, 1) },
            };
            // Two sets with three positions each are sent so the reader must split the body into
            // sets correctly.
            var startLines = ServerProtocolHelper.FormatStartPositionCommandList(sets);
            ClientProtocolHelper.GetMessageType(startLines[0], out args, out valid);
            Assert.True(valid);
            ClientProtocolHelper.ReadStartPosCommand(args, Lines(startLines.Skip(1)), out var readSets);
            // The reader builds new objects, so this passes only if StartPositionSet compares by
            // value.
            Assert.Equal(sets, readSets);
        }

        [Fact]
        public void GameStateBodyHoldsRobotsLasersCrystalsAndTheLongestHit()
        {
            var robots = new List<RobotInfo> { new RobotInfo(1, TeamRole.Guard1, new Position(2, 3), Orientation.South) };
            var lasers = new List<LaserRange> { new LaserRange { TeamId = 0, StartPoint = new Position(1, 1), EndPoint = new Position(1, 4), ActiveTime = 500 } };
            var scores = new List<ScoreEvent> { new ScoreEvent { TeamId = 1, Position = new Position(5, 6) } };
            // Hit events are not read back as a list; only their largest RemainingStun comes back
            // as the timeout, 700 here and not 300.
            var hits = new List<HitEvent> { new HitEvent { RemainingStun = 300 }, new HitEvent { RemainingStun = 700 } };
            var lines = ServerProtocolHelper.FormatGameStateCommandList(17, robots, lasers, scores, hits);

            ClientProtocolHelper.GetMessageType(lines[0], out var args, out bool valid);
            Assert.True(valid);
            ClientProtocolHelper.ReadGameStateCommand(args, Lines(lines.Skip(1)), out int moveCode, out var readRobots, out var readLasers, out var readScores, out int timeout);

            Assert.Equal(17, moveCode);
            Assert.Equal(robots, readRobots);
            // BotCode is a string worked out from the robot's data; for this robot it must read
            // "11".
            Assert.Equal("11", readRobots[0].BotCode);
            Assert.Equal(lasers, readLasers);
            Assert.Equal(scores, readScores);
            Assert.Equal(700, timeout);
        }

        [Fact]
        public void MalformedArgumentsThrowProtocolException()
        {
            // A non-numeric count, a non-numeric field in a game-state body line and a Move with
            // only one argument must each end in ProtocolException.
            Assert.Throws<ProtocolException>(() => ClientProtocolHelper.ReadTeamCommand(new[] { "two", "1" }, out _, out _));
            Assert.Throws<ProtocolException>(() => ClientProtocolHelper.ReadGameStateCommand(new[] { "1", "5" }, Lines(new[] { "ROBOT 01 x 2 0" }), out _, out _, out _, out _, out _));
            Assert.Throws<ProtocolException>(() => ServerProtocolHelper.ReadMoveCommand(new[] { "4" }, out _, out _));
        }
    }
}
