namespace RidR.Protocol
{
    /// <summary>
    /// The protocol defines all messages to be passed between the clients and the server. This class allows the server
    /// and client protocols to access the different messages with their representation.
    /// </summary>
    static class CommonProtocol
    {
        internal const string ACK = "ACK";
        internal const string NAK = "NAK";
        internal const string SPECTATE = "SPECTATE";

        internal const string PLAY = "PLAY";
        internal const string STARTPOS = "STARTPOS";

        internal const string FALSE = "FALSE";
        internal const string DISQUALIFIED = "DISQUALIFIED";
        internal const string START = "START";
        internal const string TEAM = "TEAM";
        internal const string MAP = "MAP";
        internal const string INFO = "INFO";
        internal const string MOVE = "MOVE";
        internal const string SHOOT = "SHOOT";        
        internal const string GAMESTATE = "GAMESTATE";
        internal const string ROBOT = "ROBOT";
        internal const string LASER = "LASER";
        internal const string HIT = "HIT";
        internal const string CRYSTAL = "CRYSTAL";
        internal const string WIN = "WIN";
        internal const string SCORE = "SCORE";
        internal const string GAMETIME = "GAMETIME";
        internal const string FIRSTTOSCORE = "FIRSTTOSCORE";
        internal const string ROBOTSTAT = "ROBOTSTAT";
    };   
        
}
