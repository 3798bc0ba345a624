/*
 * Parses lines sent by clients and builds the lines the server sends back. GetMessageType splits
 * an incoming line into a command kind, its argument words and an argument-count check, and the
 * Read methods turn those words into typed values, raising ProtocolException on any failure. The
 * Format methods build single reply lines; the multi-line replies MAP, STARTPOS and GAMESTATE come
 * back as string arrays whose first element is a header announcing how many lines follow, the
 * layout the client's readers take in line by line.
 */
using System;
using System.Collections.Generic;
using RidR.Extensions;

namespace RidR.Protocol
{
    /// <summary>
    /// Helper class for read/write commands to/from ints/strings/messages
    /// </summary>
    public static class ServerProtocolHelper
    {                
        /// <summary>
        /// Uses the same splitting rules as the client: blank input or an unknown word gives
        /// UnknownCommand with the raw line as the only arg, and SPECTATE is valid with any
        /// argument count.
        /// </summary>
        public static ClientMessageType GetMessageType(string message, out string[] args, out bool valid)
        {
            if (!String.IsNullOrWhiteSpace(message))
            {
                string[] parts = message.Split();

                args = parts.RemoveAt(0);

                switch (parts[0])
                {
                    case "PLAY":
                        valid = args.Length == 2;
                        return ClientMessageType.Play;
                    case "STARTPOS":
                        valid = args.Length == 4;
                        return ClientMessageType.StartPosition;
                    case "MOVE":
                        valid = args.Length == 2;
                        return ClientMessageType.Move;
                    case "SHOOT":
                        valid = args.Length == 2;
                        return ClientMessageType.Shoot;
                    case "SPECTATE":
                        valid = true;
                        return ClientMessageType.Spectate;
                }
            }

            args = new string[] { message };
            valid = false;
            return ClientMessageType.UnknownCommand;
        }


        public static void ReadPlayCommand(string[] args, out string teamName, out TeamRole role)
        {
            try
            {
                teamName = args[0];
                // The role arrives as an integer and the cast accepts any value, named or not; the
                // team name is one word, because the arguments were split on whitespace.
                role = (TeamRole)int.Parse(args[1]);
            }
            catch
            {
                throw new Exceptions.ProtocolException();
            }
        }

        public static void ReadStartPosCommand(string[] args, out int PositionID, out Position position, out Orientation orientation)
        {
            try
            {

                // Four positional arguments: position ID, x, y and orientation as an integer.
                PositionID = int.Parse(args[0]);
                int x = int.Parse(args[1]);
                int y = int.Parse(args[2]);

                position = new Position(x, y);
                orientation = (Orientation)int.Parse(args[3]);
            }
            catch
            {
                throw new Exceptions.ProtocolException();
            }
        }

        public static void ReadMoveCommand(string[] args, out Move move, out int moveCode)
        {
            try
            {
                move = (Move)int.Parse(args[0]);
                moveCode = int.Parse(args[1]);
            }
            catch
            {
                throw new Exceptions.ProtocolException();
            }
        }

        public static void ReadShootCommand(string[] args, out int range, out int moveCode)
        {
            try
            {
                range = int.Parse(args[0]);
                moveCode = int.Parse(args[1]);
            }
            catch
            {
                throw new Exceptions.ProtocolException();
            }
        }

        public static string FormatAcknowledgeCommand()
        {
            return "ACK";
        }

        public static string FormatNotAcknowledgedCommand()
        {
            return "NAK";
        }

        public static string FormatTeamCommand(int TeamCount, int TeamNumber)
        {
            return "TEAM " + TeamCount + " " + TeamNumber;
        }

        public static string FormatTeamCommand(string TeamName, int TeamNumber)
        {
            return "TEAM " + TeamName + " " + TeamNumber;
        }

        public static string FormatInfoCommand(int roundTime, int sightRadius, int chargeTime, int shootTime, int stunTime)
        {
            return "INFO " + roundTime + " " + sightRadius + " " + chargeTime + " " + shootTime + " " + stunTime;
        }

        public static string[] FormatMapCommandList(TileType[,] map)
        {
            List<string> changes = new List<string>();

            int w = map.GetLength(0);
            int h = map.GetLength(1);

            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                {
                    // Only non-Floor cells are listed, so the client leaves every other cell at
                    // its default; toChar throws ArgumentException for any value it has no letter
                    // for.
                    if (map[x, y] != TileType.Floor)
                    {
                        changes.Add(map[x, y].toChar() + " " + x + " " + y);
                    }
                }
            }

            int changeCount = changes.Count;
            // One extra slot holds the header line; e.g. a 3x2 map with one wall at (1,0) gives
            // {"MAP 3 2 1", "W 1 0"}.
            var commands = new string[changeCount + 1];

            commands[0] = "MAP " + w + " " + h + " " + changeCount;

            for (int i = 0; i < changeCount; ++i)
            {
                commands[i + 1] = changes[i];
            }

            return commands;
        }

        public static string[] FormatStartPositionCommandList(IList<StartPositionSet> startList)
        {
            int teamCount = startList.Count;

            // Three position lines per team plus the header, so two teams give seven lines.
            var commands = new string[teamCount * 3 + 1];

            commands[0] = "STARTPOS " + teamCount;

            int i = 1;

            foreach (var sps in startList)
            {
                // Each line is "<PositionID> <position>", which the client's STARTPOS reader
                // parses as id, x and y.
                commands[i++] = sps.PositionID + " " + sps.P1.ToString();
                commands[i++] = sps.PositionID + " " + sps.P2.ToString();
                commands[i++] = sps.PositionID + " " + sps.P3.ToString();
            }

            return commands;
        }


        public static string FormatFalseCommand()
        {
            return "FALSE";
        }

        public static string FormatDisqualifiedCommand()
        {
            return "DISQUALIFIED";
        }

        public static string FormatDisqualifiedCommand(int robotCode)
        {
            return "DISQUALIFIED " + robotCode;
        }

        public static string FormatStartCommand(int moveCode)
        {
            return "START " + moveCode;
        }

        public static string[] FormatGameStateCommandList(int moveCode, IList<RobotInfo> visableRobots, IList<LaserRange> visableLasers,
            IList<ScoreEvent> scores, IList<HitEvent> hits, bool forSpectator = false)
        {
            // The header count covers every sub-line, hits included, so the client reads exactly
            // this many; e.g. 2 robots, 1 laser, 0 crystals and 1 hit give "GAMESTATE 4
            // <moveCode>" and a 5-element array.
            int count = visableRobots.Count + visableLasers.Count + scores.Count + hits.Count;
            var commands = new string[count + 1];

            commands[0] = "GAMESTATE " + count + " " + moveCode;

            int i = 1;

            //Robot commands
            for (int j = 0; j < visableRobots.Count; j++)
            {
                // Bot code, position and orientation integer, matching the client's "ROBOT
                // <botCode> <x> <y> <orientation>" layout.
                commands[i++] = "ROBOT " + visableRobots[j].BotCode + " " + visableRobots[j].Position.ToString() + " " + (int)visableRobots[j].Orientation;
            }

            //Laser commands
            for (int j = 0; j < visableLasers.Count; j++)
            {
                commands[i++] = "LASER " + visableLasers[j].ToString();
            }

            //Score commands
            for (int j = 0; j < scores.Count; j++)
            {
                commands[i++] = "CRYSTAL " + scores[j].ToString();
            }

            //Hit commands
            for (int j = 0; j < hits.Count; j++)
            {
                // Players get their remaining stun time; spectators get the hit bot's code in the
                // same slot.
                if (!forSpectator)
                {
                    commands[i++] = "HIT " + hits[j].RemainingStun;
                }
                else
                {
                    commands[i++] = "HIT " + hits[j].BotCode;
                }
            }

            return commands;
        }

        public static string FormatWinCommand(int winningTeamId)
        {
            return "WIN " + winningTeamId;
        }

        public static string FormatScoreCommand(int scoreTeam1, int scoreTeam2, int scoreTeam3, int scoreTeam4)
        {
            return "SCORE " + scoreTeam1 + " " + scoreTeam2 + " " + scoreTeam3 + " " + scoreTeam4;
        }

        public static string FormatGameTimeCommand(int gameTime)
        {
            return "GAMETIME " + gameTime;
        }

        public static string FormatFirstToScoreCommand(int teamID, int gameTime)
        {
            return "FIRSTTOSCORE " + teamID + " " + gameTime;
        }

        public static string FormatRobotStatCommand(int robotCode, float msgPerMin,
            int distanceTraveled, int lasersFired, int botsHit, int beenHit)
        {
            // msgPerMin is formatted with float's default ToString, so its text follows the
            // current culture.
            return "ROBOTSTAT " + robotCode + " " + msgPerMin + " " +
                distanceTraveled + " " + lasersFired + " " + botsHit + " " + beenHit;
        }
    }
}
