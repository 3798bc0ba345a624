/*
 * Value types shared by the protocol helpers and file readers to carry robots, lasers, crystal
 * scores, hits and per-team start positions. Because they are structs, reading one from a list or
 * array gives a copy, so edits must be stored back.
 */
using System;

namespace RidR
{

    public struct RobotInfo
    {
        public Orientation Orientation { get; set; }
        public Position Position { get; set; }
        public TeamRole TeamRole { get; set; }
        public int Team { get; set; }

        /// <summary>
        /// Gets the bots code. used by spectator/viewer
        /// </summary>
        /// <value>The bot code.</value>
        public string BotCode
        {
            get
            {
                // The team number followed by the role integer, e.g. team 3 with role 1 gives
                // "31"; the string constructor below reads this back.
                return Team + "" + (int)TeamRole;
            }
        }

        /// <summary>
        /// Chaining to this() assigns all backing fields first, so the property setters may be used
        /// in a struct constructor.
        /// </summary>
        public RobotInfo(int teamID, TeamRole role, Position p, Orientation o) : this()
        {
            this.Team = teamID;
            this.TeamRole = role;
            this.Position = p;
            this.Orientation = o;
        }

        internal RobotInfo(string botCode, Position p, Orientation o) : this()
        {
            this.Orientation = o;
            this.Position = p;
            // Reads only the first two characters, so a code round-trips only when team and role
            // are each one digit; a code shorter than two characters throws.
            this.Team = Int32.Parse("" + botCode[0]);
            this.TeamRole = (TeamRole)Int32.Parse("" + botCode[1]);
        }
    }

    public struct LaserRange
    {
        public int TeamId { get; set; }
        public Position StartPoint { get; set; }
        public Position EndPoint { get; set; }
        public int ActiveTime { get; set; }

        public override string ToString()
        {
            // Both X coordinates come before both Y coordinates, the order the client's GAMESTATE
            // LASER reader expects.
            return TeamId + " " + StartPoint.X + " " + EndPoint.X + " " +
                             StartPoint.Y + " " + EndPoint.Y + " " + ActiveTime;
        }
    }

    public struct ScoreEvent
    {
        public Position Position { get; set; }
        public int TeamId { get; set; }

        public override string ToString()
        {
            return TeamId + " " + this.Position.ToString();
        }
    }

    public struct HitEvent
    {
        public int BotCode { get; set; }

        public int HitTime { get; set; }

        public int RemainingStun { get; set; }
    }

    public struct StartPositionSet
    {
        public int PositionID { get; set; }
        public Position P1 { get; set; }
        public Position P2 { get; set; }
        public Position P3 { get; set; }
    }
}
