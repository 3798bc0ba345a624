/*
 * Parses text lines sent by the server into command kinds and typed values, and builds the text
 * lines the client sends back. A caller first passes a received line to GetMessageType, which
 * splits it on whitespace and returns the command kind, the remaining words and whether their
 * count fits that kind. The caller then passes those words to the matching Read method. MAP,
 * STARTPOS and GAMESTATE headers announce a count of follow-up lines, so their Read methods pull
 * exactly that many more lines from the same StreamReader, which must sit just after the header.
 * Every Read method turns any failure into a ProtocolException.
 */
using System;
using System.Collections.Generic;
using RidR.Extensions;
using System.IO;

namespace RidR.Protocol
{

    /// <summary>
    /// Helper class for read/write commands to/from ints/strings/messages
    /// </summary>
    public static class ClientProtocolHelper
    {
        /// <summary>
        /// returns an enum that specifys the command and if that command has the correct
        /// amount of argumnets. valid is true if the number of args is correct.
        /// </summary>
        /// <returns>the enum value that represents the first word of the message</returns>
        /// <param name="message">the message to be interpreted.</param>
        /// <param name="args">The list of all the args based on spaces.</param>
        /// <param name="valid">A bool to see if this command had the correct number of arguments</param>
        public static ServerMessageType GetMessageType(string message, out string[] args, out bool valid)
        {
            // Null, empty or all-whitespace input skips the switch and ends in the Unknown result
            // below.
            if (!String.IsNullOrWhiteSpace(message))
            {
                // Split() with no arguments breaks on any whitespace character, so doubled spaces
                // leave empty words that still count as arguments; e.g. "TEAM 4  2" gives three
                // args and valid is false.
                string[] parts = message.Split();
                // Everything after the command word becomes args; Split always returns at least
                // one element, so RemoveAt never gets an empty array here.
                args = parts.RemoveAt(0);

                // Command words match case-sensitively; ACK, NAK, FALSE and DISQUALIFIED are valid
                // with any argument count, and every other kind is valid only with the exact count
                // it checks.
                switch (parts[0])
                {
                    case "ACK":
                        valid = true;
                        return ServerMessageType.Ack;
                    case "NAK":
                        valid = true;
                        return ServerMessageType.Nak;
                    case "TEAM":
                        valid = args.Length == 2;
                        return ServerMessageType.Team;
                    case "INFO":
                        valid = args.Length == 5;
                        return ServerMessageType.Info;
                    case "MAP":
                        valid = args.Length == 3;
                        return ServerMessageType.Map;
                    case "STARTPOS":
                        valid = args.Length == 1;
                        return ServerMessageType.StartPos;
                    case "FALSE":
                        valid = true;
                        return ServerMessageType.False;
                    case "DISQUALIFIED":
                        valid = true;
                        return ServerMessageType.Disqualified;
                    case "START":
                        valid = args.Length == 1;
                        return ServerMessageType.Start;
                    case "GAMESTATE":
                        valid = args.Length == 2;
                        return ServerMessageType.GameState;
                    case "ROBOT":
                        valid = args.Length == 4;
                        return ServerMessageType.Robot;
                    case "LASER":
                        valid = args.Length == 6;
                        return ServerMessageType.Laser;
                    case "CRYSTAL":
                        valid = args.Length == 3;
                        return ServerMessageType.Crystal;
                    case "HIT":
                        valid = args.Length == 1;
                        return ServerMessageType.Hit;
                    case "WIN":
                        valid = args.Length == 1;
                        return ServerMessageType.Win;
                    case "SCORE":
                        valid = args.Length == 4;
                        return ServerMessageType.Score;
                    case "GAMETIME":
                        valid = args.Length == 1;
                        return ServerMessageType.GameTime;
                    case "FIRSTTOSCORE":
                        valid = args.Length == 2;
                        return ServerMessageType.FirstToScore;
                    case "ROBOTSTAT":
                        valid = args.Length == 6;
                        return ServerMessageType.RobotStats;
                }
            }

            // Reached for blank input and for unknown command words; args then holds the whole
            // original line as its only element, which is null when message was null.
            args = new string[] { message };
            valid = false;
            return ServerMessageType.Unknown;
        }

        /// <summary>
        /// Reads the team count and team number from the arguments of the Team command.
        /// </summary>
        public static void ReadTeamCommand(string[] args, out int teamCount, out int teamNumber)
        {
            // args must come from GetMessageType; a missing element (IndexOutOfRangeException) or
            // a non-numeric word (FormatException) both come out as ProtocolException, and the
            // original exception is dropped.
            try
            {
                teamCount = int.Parse(args[0]);
                teamNumber = int.Parse(args[1]);
            }
            catch
            {
                throw new Exceptions.ProtocolException();
            }
        }

        /// <summary>
        /// Reads the game settings from the arguments of the Info command.
        /// </summary>
        public static void ReadInfoCommand(string[] args, out int roundTime,
            out int sightRadius, out int chargeTime, out int shootTime, out int stunTime)
        {
            try
            {
                roundTime = int.Parse(args[0]);
                sightRadius = int.Parse(args[1]);
                chargeTime = int.Parse(args[2]);
                shootTime = int.Parse(args[3]);
                stunTime = int.Parse(args[4]);
            }
            catch
            {
                throw new Exceptions.ProtocolException();
            }
        }

        /// <summary>
        /// Reads a MAP header's width, height and change count, then that many lines of the form
        /// "&lt;letter&gt; &lt;x&gt; &lt;y&gt;" from inputReader, each setting one cell.
        /// </summary>
        public static void ReadMapCommand(string[] args, StreamReader inputReader, out TileType[,] map)
        {
            try
            {
                int w = int.Parse(args[0]);
                int h = int.Parse(args[1]);
                int changeCount = int.Parse(args[2]);

                // Cells named by no change line keep the enum's default value; the server's
                // FormatMapCommandList lists only non-Floor tiles.
                map = new TileType[w, h];

                for (int i = 0; i < changeCount; ++i)
                {
                    // ReadLine returns null at end of stream; the Split on it then throws, and the
                    // catch reports that as a ProtocolException.
                    string line = inputReader.ReadLine();

                    string[] changeParts = line.Split();

                    TileType newTile;

                    switch (changeParts[0])
                    {
                        case "R":
                            newTile = TileType.Rift;
                            break;
                        case "W":
                            newTile = TileType.Wall;
                            break;
                        case "C":
                            newTile = TileType.Crystal;
                            break;
                        // Any letter other than R, W or C, including "F", is read as Floor.
                        default:
                            newTile = TileType.Floor;
                            break;
                    }

                    int x = int.Parse(changeParts[1]);
                    int y = int.Parse(changeParts[2]);

                    // Coordinates outside the w by h grid throw and become a ProtocolException;
                    // e.g. "W 5 0" on a 5-wide map fails, because x runs only from 0 to 4.
                    map[x, y] = newTile;
                }
            }
            catch
            {
                throw new Exceptions.ProtocolException();
            }
        }

        /// <summary>
        /// Reads a STARTPOS header's team count, then teamCount * 3 lines of "&lt;id&gt; &lt;x&gt;
        /// &lt;y&gt;", giving three positions for each 1-based position ID.
        /// </summary>
        public static void ReadStartPosCommand(string[] args, StreamReader inputReader, out IList<StartPositionSet> startList)
        {
            try
            {
                int teamCount = int.Parse(args[0]);

                // A fresh array of default structs, so every P1, P2 and P3 starts out as a default
                // Position.
                startList = new StartPositionSet[teamCount];

                // Lines may arrive in any order, because each one is placed by its ID and not by
                // the loop index.
                for (int i = 0; i < teamCount * 3; ++i)
                {
                    var cmdParts = inputReader.ReadLine().Split();

                    // IDs are 1-based on the wire and stored at ID - 1; an ID of 0 or one above
                    // teamCount throws and becomes a ProtocolException.
                    int ID = int.Parse(cmdParts[0]) - 1;
                    var pos = new Position(int.Parse(cmdParts[1]), int.Parse(cmdParts[2]));

                    // StartPositionSet is a struct, so this is a copy; it is edited and then
                    // written back at the end of the loop, or the edits would be lost.
                    StartPositionSet tmpSPS = startList[ID];

                    tmpSPS.PositionID = ID + 1;

                    // Slots fill in the order P1, P2, P3 while each is still reported empty; e.g.
                    // lines "2 5 7", "2 6 7" and "2 7 7" give index 1 P1=(5,7), P2=(6,7), P3=(7,7)
                    // and PositionID 2. A fourth line for the same ID replaces P3.
                    if (tmpSPS.P1.IsEmpty)
                    {
                        tmpSPS.P1 = pos;
                    }
                    else if (tmpSPS.P2.IsEmpty)
                    {
                        tmpSPS.P2 = pos;
                    }
                    else
                    {
                        tmpSPS.P3 = pos;
                    }

                    startList[ID] = tmpSPS;
                }
            }
            catch
            {
                throw new Exceptions.ProtocolException();
            }
        }

        /// <summary>
        /// The single START argument comes back as moveCode, the same kind of value
        /// FormatMoveCommand and FormatShootCommand take last.
        /// </summary>
        public static void ReadStartCommand(string[] args, out int moveCode)
        {
            try
            {
                moveCode = int.Parse(args[0]);
            }
            catch
            {
                throw new Exceptions.ProtocolException();
            }
        }

        /// <summary>
        /// Reads a GAMESTATE header (sub-line count and move code), then that many sub-lines,
        /// sorting each by its first word into robots, lasers, crystal scores or the hit timeout.
        /// </summary>
        public static void ReadGameStateCommand(string[] args, StreamReader inputReader, out int moveCode,
            out IList<RobotInfo> visableRobots, out IList<LaserRange> visableLasers, out IList<ScoreEvent> scores, out int timeout)
        {
            try
            {
                visableRobots = new List<RobotInfo>();
                visableLasers = new List<LaserRange>();
                scores = new List<ScoreEvent>();
                // The outputs are set before parsing, so "GAMESTATE 0 17" yields empty lists,
                // timeout 0 and moveCode 17.
                timeout = 0;

                int commandCount = int.Parse(args[0]);
                moveCode = int.Parse(args[1]);

                // Sub-lines with any other first word are read and skipped, but they still count
                // toward commandCount.
                for (int i = 0; i < commandCount; i++)
                {
                    string[] tmpArgs = inputReader.ReadLine().Split();

                    switch (tmpArgs[0])
                    {
                        case "ROBOT":
                            // ROBOT sub-lines are "ROBOT <botCode> <x> <y> <orientation>"; the bot
                            // code stays a string, and the RobotInfo constructor splits it into
                            // team and role digits.
                            Position p = new Position(int.Parse(tmpArgs[2]), int.Parse(tmpArgs[3]));
                            // The cast to Orientation accepts any integer, whether or not it names
                            // a member.
                            Orientation o = (Orientation)int.Parse(tmpArgs[4]);
                            var rbi = new RobotInfo(tmpArgs[1], p, o);
                            visableRobots.Add(rbi);
                            break;
                        case "LASER":
                            int botCode = int.Parse(tmpArgs[1]);
                            // LASER lists both X values before both Y values (code, x1, x2, y1,
                            // y2, time), matching LaserRange.ToString on the server; e.g. "LASER 2
                            // 1 4 3 3 5" gives start (1,3), end (4,3) and active time 5.
                            Position p1 = new Position(int.Parse(tmpArgs[2]), int.Parse(tmpArgs[4]));
                            Position p2 = new Position(int.Parse(tmpArgs[3]), int.Parse(tmpArgs[5]));
                            var lr = new LaserRange { TeamId = botCode, ActiveTime = int.Parse(tmpArgs[6]), StartPoint = p1, EndPoint = p2 };
                            visableLasers.Add(lr);
                            break;
                        case "CRYSTAL":
                            var se = new ScoreEvent { TeamId = int.Parse(tmpArgs[1]) };
                            // Reuses the p declared in the ROBOT case, since all the case labels
                            // share one switch scope.
                            p = new Position(int.Parse(tmpArgs[2]), int.Parse(tmpArgs[3]));
                            se.Position = p;
                            scores.Add(se);
                            break;
                        case "HIT":
                            // With several HIT lines only the largest value is kept, e.g. 3 and 7
                            // give a timeout of 7.
                            timeout = Math.Max(timeout, int.Parse(tmpArgs[1]));
                            break;
                    }
                }
            }
            catch
            {
                throw new Exceptions.ProtocolException();
            }
        }

        public static void ReadWinCommand(string[] args, out int winningTeamID)
        {
            try
            {
                winningTeamID = int.Parse(args[0]);
            }
            catch
            {
                throw new Exceptions.ProtocolException();
            }
        }

        /// <summary>
        /// Four fixed team slots, read from the SCORE command's four arguments in team order.
        /// </summary>
        public static void ReadFinalScoreCommand(string[] args,
                                out int scoreTeam1, out int scoreTeam2, out int scoreTeam3, out int scoreTeam4)
        {
            try
            {
                scoreTeam1 = int.Parse(args[0]);
                scoreTeam2 = int.Parse(args[1]);
                scoreTeam3 = int.Parse(args[2]);
                scoreTeam4 = int.Parse(args[3]);
            }
            catch
            {
                throw new Exceptions.ProtocolException();
            }
        }

        public static void ReadGameTimeCommand(string[] args, out int gameTime)
        {
            try
            {
                gameTime = int.Parse(args[0]);
            }
            catch
            {
                throw new Exceptions.ProtocolException();
            }
        }

        public static void ReadFirstToScoreCommand(string[] args, out int teamID, out int gameTime)
        {
            try
            {
                teamID = int.Parse(args[0]);
                gameTime = int.Parse(args[1]);
            }
            catch
            {
                throw new Exceptions.ProtocolException();
            }
        }

        /// <summary>
        /// msgPerMin is parsed with float.Parse in the current culture; the server writes it with
        /// float's default ToString, which also follows its own current culture.
        /// </summary>
        public static void ReadRobotStatCommand(string[] args, out int robotCode, out float msgPerMin,
            out int distanceTraveled, out int lasersFired, out int botsHit, out int beenHit)
        {
            try
            {
                robotCode = int.Parse(args[0]);
                msgPerMin = float.Parse(args[1]);
                distanceTraveled = int.Parse(args[2]);
                lasersFired = int.Parse(args[3]);
                botsHit = int.Parse(args[4]);
                beenHit = int.Parse(args[5]);
            }
            catch
            {
                throw new Exceptions.ProtocolException();
            }
        }

        /***** Formats client commands *****/

        /// <summary>
        /// Formats the play command to be sent to the server.
        /// </summary>
        public static string FormatPlayCommand(string TeamName, TeamRole role)
        {
            // The role is sent as its integer value; TeamName must hold no whitespace, since the
            // server splits on it and expects exactly two arguments.
            return "PLAY " + TeamName + " " + (int)role;
        }

        /// <summary>
        /// Formats the start pos command to be sent to the server.
        /// </summary>
        public static string FormatStartPosCommand(int PositionID, Position position, Orientation orientation)
        {
            // The server reads the two words after the ID as x and y, so position.ToString must
            // yield them in that form.
            return "STARTPOS " + PositionID + " " + position.ToString() + " " + (int)orientation;
        }

        /// <summary>
        /// Formats the move command to be sent to the server.
        /// </summary>
        public static string FormatMoveCommand(Move move, int moveCode)
        {
            // The move goes out as its integer value, then the move code, in the order the
            // server's ReadMoveCommand parses them.
            return "MOVE " + (int)move + " " + moveCode;
        }

        /// <summary>
        /// Formats the shoot command to be sent to the server.
        /// </summary>
        public static string FormatShootCommand(int range, int moveCode)
        {
            // The range comes first, then the move code, in the order the server's
            // ReadShootCommand reads them.
            return "SHOOT " + range + " " + moveCode;
        }
    }
}
