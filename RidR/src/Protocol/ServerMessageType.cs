using System.Linq;

namespace RidR.Protocol
{
    /// <summary>
    /// Represents types of messages that are sent from the server to a client.
    /// </summary>
    public enum ServerMessageType
    {
        /// <summary>
        /// Indicates that the previous message sent to the server was acknowledged.
        /// 
        /// Format: ACK
        /// </summary>
        Ack,

        /// <summary>
        /// Indicates that the previous message sent to the server was not read due to a non-fatal error.
        /// 
        /// Format: NAK
        /// </summary>
        Nak,

        /// <summary>
        /// Teams have been assigned to the Players.
        /// 
        /// Format: TEAM(Red,Blue)
        /// </summary>
        Team,

        /// <summary>
        /// Game settings and dimensions.
        /// 
        /// Format: INFO(NumberOfTeams,MaxX,MaxY,RoundTimeLimit)
        /// </summary>
        Info,

        /// <summary>
        /// The Map Layout
        /// 
        /// Format MAP(RX,CX){RX...}
        /// </summary>
        Map,

        /// <summary>
        /// Received robots initial position.
        /// 
        /// Format: STARTPOS
        /// </summary>
        StartPos,

        /// <summary>
        /// Indicates that a previous message has been actively refused.
        /// 
        /// Format: FALSE
        /// </summary>
        False,

        /// <summary>
        /// Indicates that a client has tried to connect to the server using a username that already exists.
        /// 
        /// Format: DISQUALIFIED
        /// </summary>
        Disqualified,

        /// <summary>
        /// Indicates that player has completed setup and the game is ready to become underway.
        /// 
        /// Format: START
        /// </summary>
        Start,

        /// <summary>
        /// Indicates the next game state. 
        /// 
        /// Format: GAMESTATE(R1,t,r,c,o,x){R1..}{R2..}{laser..}{win}{score..}
        /// </summary>
        GameState,

        /// <summary>
        /// Indicates if a robot has been shot this round.
        /// 
        /// Format:[ROBOT(Team,Robot,Destroyed, Direction)]
        /// </summary>
        Robot,

        /// <summary>
        /// Indicates if a laser has been fired during this round.
        /// 
        /// Format: [LASER(Team,Robot,Direction,RowStart,ColStart,RowEnd,ColEnd)]
        /// </summary>
        Laser,

        /// <summary>
        /// Indicates if a crystal has been collected this round.
        /// 
        /// Format: CRYSTAL(Team,Player,Crystals)
        /// </summary>
        Crystal,

        /// <summary>
        /// Indicates if a robot has been struck.
        /// 
        /// Format [HIT(Team,Robots,x,y)]
        /// </summary>
        Hit,

        /// <summary>
        /// Indicates which team has won.
        /// 
        /// Format: WIN/WIN(Team) 
        /// </summary>
        Win,

        /// <summary>
        /// Indicates the score of both teams
        /// 
        /// Format: SCORE(T1Score,T2Score)
        /// </summary>
        Score,

        /// <summary>
        /// Indicates the time until the round will end.
        /// 
        /// Format: GAMETIME(t)
        /// </summary>
        GameTime,

        /// <summary>
        /// Indicates the team who scored first in this round. 
        /// Format: FIRSTTOSCORE(Team)
        /// </summary>
        FirstToScore,

        /// <summary>
        /// Indicates the robots cumulative stats.
        /// 
        /// Format: ROBOTSTAT(Team,Robot,Destroyed,Hit,Misses,Field,Turns,Moves)
        /// </summary>
        RobotStats,

        /// <summary>
        /// Indicates the server receiving an unknown message. <b>Not part of official protocol</b>
        /// </summary>
        Unknown
    }
}
