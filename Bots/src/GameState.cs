/*
 * Holds one parsed game-state message: move code, visible robots, lasers, scores and hit timeout.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Bots
{
    struct GameState
    {
        public int MoveCode;
        public IList<RidR.RobotInfo> Robots;
        public IList<RidR.LaserRange> Lasers;
        public IList<RidR.ScoreEvent> Scores;
        public int TimeOut;
    }
}
