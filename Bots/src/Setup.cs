/*
 * Holds the game settings read from the server during the handshake, the chosen start position and
 * two end flags. Disqualified logs a message whenever it is set to true.
 */
using System;
using System.Collections.Generic;
using RidR;
using RidR.Protocol;

namespace Bots
{
    internal struct Setup
    {
        public Boolean Disqualified
        {
            get { return disqualified; }
            set 
            {
                disqualified = value;
                if (disqualified)
                    Console.WriteLine("Disqualified!");
            }
        }
        private Boolean disqualified;


        public Int32 NumberOfTeams;
        public Int32 TeamNumber;
        public Int32 TimeLimit;
        public Int32 SightRadius;
        public Int32 LaserReload;
        public Int32 LaserActive;
        public Int32 StunRecovery;

        public TileType[,] Map;

        public IList<StartPositionSet> Starts;

        public Position startpositie;

        /// <summary>
        /// Set by Bot's receive loop on a win or an unreadable message; Guard's leader loop stops
        /// on it.
        /// </summary>
        public Boolean setWin;

            

        }  
    
}
