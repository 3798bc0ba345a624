using System.Linq;

namespace RidR.Protocol
{
    /// <summary>
    /// Represents types of messages that are sent from a client to the server.
    /// </summary>
    public enum ClientMessageType
    {
        /// <summary>
        /// Indicates readiness for playing.
        /// 
        /// Format: PLAY(Name,TeamNr)
        /// </summary>
        Play,

        /// <summary>
        /// Indicates information about a specific robot's initial position.
        /// 
        /// Format: STARTPOSITION(Team,Row,Col,Orientation,Role)
        /// </summary>
        StartPosition,

        /// <summary>
        /// Indicates the following move has been sent to the server by a player.
        /// 
        /// Format: MOVE(Team,Direction,Role)
        /// </summary>
        Move,

        /// <summary>
        /// Indicates the server expects a player to either shoot or move immediately.
        /// </summary>
        Shoot,

        /// <summary>
        /// Message from a spectator instead of a participating player.
        /// 
        /// Format: SPECTATE
        /// </summary>
        Spectate,

        /// <summary>
        /// Indicates the server received a command from the client that it did not understand.
        /// </summary>
        UnknownCommand
    };
}
