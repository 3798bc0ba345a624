// Stand-in for the RidR game server, which is not part of this project: a plain game host that lets
// the bots play a whole game on this machine. Every line it sends or reads goes through
// RidR.Protocol.ServerProtocolHelper. Start: mono RidRServer.exe game.settings
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RidR;
using RidR.Protocol;

namespace RidRServer
{
    class Robot
    {
        public StreamReader In;
        public StreamWriter Out;
        public string Name;
        public TeamRole Role;
        public int Team;
        public Position Position;
        public Orientation Orientation;
        public bool Placed;
        public long StunnedUntil;
        public string Answer;
        public int Messages, Walked, Fired, Hits, BeenHit;

        public int Code { get { return Team * 10 + (int)Role; } }

        public RobotInfo Info { get { return new RobotInfo(Team, Role, Position, Orientation); } }

        public void Send(params string[] lines)
        {
            try
            {
                foreach (var line in lines)
                    Out.WriteLine(line);
            }
            catch (IOException)
            {
                // A robot that left the game misses the rest of it.
            }
        }
    }

    static class Program
    {
        static readonly ConcurrentQueue<Tuple<Robot, string>> inbox = new ConcurrentQueue<Tuple<Robot, string>>();
        static readonly AutoResetEvent received = new AutoResetEvent(false);

        static void Main(string[] args)
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Utility.ReadSettingsFile(args[0], out int port, out int roundTime, out int sightRadius, out int chargeTime,
                out int laserStun, out int laserPersist, out string mapPath, out int gameThreads);
            Utility.ReadMapFile(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(args[0])), mapPath), out TileType[,] map, out var sets);

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("RidR stand-in server on 127.0.0.1:" + port + ", waiting for " + sets.Count + " teams.");

            // Joining: robots with the same name are one team, numbered in the order the teams join.
            var robots = new List<Robot>();
            var teams = new List<string>();
            while (teams.Count(t => robots.Count(r => r.Name == t) == 3) < sets.Count)
            {
                var stream = listener.AcceptTcpClient().GetStream();
                var robot = new Robot { In = new StreamReader(stream), Out = new StreamWriter(stream) { AutoFlush = true } };
                var type = ServerProtocolHelper.GetMessageType(robot.In.ReadLine(), out var playArgs, out bool valid);
                if (type != ClientMessageType.Play || !valid)
                    continue;
                ServerProtocolHelper.ReadPlayCommand(playArgs, out robot.Name, out robot.Role);
                if (robots.Any(r => r.Name == robot.Name && r.Role == robot.Role) || !Enum.IsDefined(typeof(TeamRole), robot.Role))
                {
                    robot.Send(ServerProtocolHelper.FormatDisqualifiedCommand());
                    continue;
                }
                if (!teams.Contains(robot.Name))
                    teams.Add(robot.Name);
                robot.Team = teams.IndexOf(robot.Name);
                robots.Add(robot);
                robot.Send(ServerProtocolHelper.FormatAcknowledgeCommand());
                Console.WriteLine("Joined: " + robot.Name + " " + robot.Role + " (team " + robot.Team + ")");
            }
            listener.Stop();
            robots = robots.Where(r => robots.Count(o => o.Team == r.Team) == 3).ToList();
            var open = new CountdownEvent(robots.Count);

            foreach (var robot in robots)
            {
                robot.Send(ServerProtocolHelper.FormatTeamCommand(teams.Count, robot.Team));
                robot.Send(ServerProtocolHelper.FormatInfoCommand(roundTime, sightRadius, chargeTime, laserPersist, laserStun));
                robot.Send(ServerProtocolHelper.FormatMapCommandList(map));
                robot.Send(ServerProtocolHelper.FormatStartPositionCommandList(sets));
                var r = robot;
                new Thread(() => { string line; while ((line = ReadLine(r)) != null) { inbox.Enqueue(Tuple.Create(r, line)); received.Set(); } open.Signal(); }) { IsBackground = true }.Start();
            }

            // Placing: a team holds the first start set it is placed in.
            var holder = new Dictionary<int, int>();
            while (robots.Any(r => !r.Placed))
            {
                var message = Take(Timeout.Infinite);
                var robot = message.Item1;
                if (ServerProtocolHelper.GetMessageType(message.Item2, out var posArgs, out bool valid) != ClientMessageType.StartPosition || !valid || robot.Placed)
                    continue;
                ServerProtocolHelper.ReadStartPosCommand(posArgs, out int id, out Position pos, out Orientation orientation);
                var set = sets.FirstOrDefault(s => s.PositionID == id);
                if (holder.TryGetValue(id, out int team) && team != robot.Team)
                    robot.Send(ServerProtocolHelper.FormatNotAcknowledgedCommand());
                else if (set.PositionID != id || !new[] { set.P1, set.P2, set.P3 }.Contains(pos) || robots.Any(r => r.Placed && r.Position == pos))
                    robot.Send(ServerProtocolHelper.FormatFalseCommand());
                else
                {
                    holder[id] = robot.Team;
                    robot.Position = pos;
                    robot.Orientation = orientation;
                    robot.Placed = true;
                    robot.Send(ServerProtocolHelper.FormatAcknowledgeCommand());
                }
            }

            var random = new Random();
            var clock = Stopwatch.StartNew();
            int moveCode = random.Next(1000, 100000);
            foreach (var robot in robots)
                robot.Send(ServerProtocolHelper.FormatStartCommand(moveCode));

            var scores = new int[4];
            int firstTeam = -1, firstTime = 0;
            var lasers = new List<LaserRange>();
            while (clock.ElapsedMilliseconds < roundTime && map.Cast<TileType>().Contains(TileType.Crystal))
            {
                // Wait for one answer with this round's move code from each robot, a second at most.
                foreach (var robot in robots)
                    robot.Answer = null;
                var deadline = clock.ElapsedMilliseconds + 1000;
                while (robots.Any(r => r.Answer == null) && clock.ElapsedMilliseconds < deadline)
                {
                    var message = Take((int)(deadline - clock.ElapsedMilliseconds));
                    if (message == null)
                        break;
                    var type = ServerProtocolHelper.GetMessageType(message.Item2, out var moveArgs, out bool valid);
                    if (valid && (type == ClientMessageType.Move || type == ClientMessageType.Shoot) && moveArgs[1] == moveCode.ToString() && message.Item1.Answer == null)
                    {
                        message.Item1.Answer = message.Item2;
                        message.Item1.Messages++;
                    }
                }

                var crystals = new List<ScoreEvent>();
                lasers = lasers.Select(l => { l.ActiveTime--; return l; }).Where(l => l.ActiveTime > 0).ToList();
                foreach (var robot in robots.Where(r => r.Answer != null && r.StunnedUntil <= clock.ElapsedMilliseconds))
                {
                    var type = ServerProtocolHelper.GetMessageType(robot.Answer, out var moveArgs, out _);
                    if (type == ClientMessageType.Shoot)
                    {
                        ServerProtocolHelper.ReadShootCommand(moveArgs, out int range, out _);
                        robot.Fired++;
                        Shoot(robot, range, map, robots, lasers, laserPersist, clock.ElapsedMilliseconds + laserStun);
                        continue;
                    }
                    ServerProtocolHelper.ReadMoveCommand(moveArgs, out Move move, out _);
                    if (move == Move.LEFT || move == Move.RIGHT)
                        robot.Orientation = (Orientation)(((int)robot.Orientation + (move == Move.LEFT ? 3 : 1)) % 4);
                    else if (move == Move.FORWARD || move == Move.BACK)
                    {
                        var next = Step(robot.Position, robot.Orientation, move == Move.FORWARD ? 1 : -1);
                        if (!Free(next, map, robots))
                            continue;
                        robot.Position = next;
                        robot.Walked++;
                        if (map[next.X, next.Y] == TileType.Crystal)
                        {
                            map[next.X, next.Y] = TileType.Floor;
                            scores[robot.Team]++;
                            crystals.Add(new ScoreEvent { TeamId = robot.Team, Position = next });
                            if (firstTeam < 0)
                            {
                                firstTeam = robot.Team;
                                firstTime = (int)clock.ElapsedMilliseconds;
                            }
                        }
                    }
                }

                moveCode = random.Next(1000, 100000);
                foreach (var robot in robots)
                {
                    var seen = robots.Where(r => Position.ManhattenDistance(r.Position, robot.Position) <= sightRadius).Select(r => r.Info).ToList();
                    var hits = new List<HitEvent>();
                    long stun = robot.StunnedUntil - clock.ElapsedMilliseconds;
                    if (stun > 0)
                        hits.Add(new HitEvent { BotCode = robot.Code, RemainingStun = (int)stun });
                    robot.Send(ServerProtocolHelper.FormatGameStateCommandList(moveCode, seen, lasers, crystals, hits));
                }
            }

            int elapsed = Math.Max(1, (int)clock.ElapsedMilliseconds);
            int winner = Array.IndexOf(scores, scores.Max());
            foreach (var robot in robots)
            {
                robot.Send(ServerProtocolHelper.FormatWinCommand(winner),
                    ServerProtocolHelper.FormatScoreCommand(scores[0], scores[1], scores[2], scores[3]),
                    ServerProtocolHelper.FormatGameTimeCommand(elapsed),
                    ServerProtocolHelper.FormatFirstToScoreCommand(firstTeam, firstTime));
                foreach (var r in robots)
                    robot.Send(ServerProtocolHelper.FormatRobotStatCommand(r.Code, (float)Math.Round(r.Messages * 60000.0 / elapsed, 1), r.Walked, r.Fired, r.Hits, r.BeenHit));
            }
            Console.WriteLine("Game over. Winner: team " + winner + ", scores " + string.Join(" ", scores));

            // A robot that is still behind reads its results only after its last answers: keep reading
            // every connection until its robot has closed it, so that none ends with a reset.
            open.Wait();
        }

        static string ReadLine(Robot robot)
        {
            try
            {
                return robot.In.ReadLine();
            }
            catch (IOException)
            {
                return null;
            }
        }

        static Tuple<Robot, string> Take(int timeout)
        {
            Tuple<Robot, string> message;
            while (!inbox.TryDequeue(out message))
                if (!received.WaitOne(timeout))
                    return null;
            return message;
        }

        static Position Step(Position from, Orientation orientation, int sign)
        {
            int[] dx = { 0, 1, 0, -1 }, dy = { -1, 0, 1, 0 };
            return new Position(from.X + sign * dx[(int)orientation], from.Y + sign * dy[(int)orientation]);
        }

        static bool Free(Position p, TileType[,] map, List<Robot> robots)
        {
            return p.X >= 0 && p.Y >= 0 && p.X < map.GetLength(0) && p.Y < map.GetLength(1)
                && map[p.X, p.Y] != TileType.Wall && map[p.X, p.Y] != TileType.Rift && !robots.Any(r => r.Position == p);
        }

        // The laser runs along the shooter's orientation until its range, a wall or the map's edge,
        // and stuns the first robot it meets.
        static void Shoot(Robot shooter, int range, TileType[,] map, List<Robot> robots, List<LaserRange> lasers, int persist, long stunnedUntil)
        {
            var start = Step(shooter.Position, shooter.Orientation, 1);
            var end = shooter.Position;
            for (var p = start; range-- > 0; p = Step(p, shooter.Orientation, 1))
            {
                if (p.X < 0 || p.Y < 0 || p.X >= map.GetLength(0) || p.Y >= map.GetLength(1) || map[p.X, p.Y] == TileType.Wall)
                    break;
                end = p;
                var target = robots.FirstOrDefault(r => r.Position == p);
                if (target != null)
                {
                    target.StunnedUntil = stunnedUntil;
                    target.BeenHit++;
                    shooter.Hits++;
                    break;
                }
            }
            if (end != shooter.Position)
                lasers.Add(new LaserRange { TeamId = shooter.Team, StartPoint = start, EndPoint = end, ActiveTime = persist });
        }
    }
}
