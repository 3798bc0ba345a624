/*
 * Loads and saves a server settings file of eight lines in a fixed order, and loads a map file
 * that holds a tile grid and per-team start positions. ReadSettingsFile and WriteSettingsFile use
 * the same line order, so values written by one are read in the same order by the other. The map
 * file uses the same body as the MAP and STARTPOS protocol commands, without their keywords. Parse
 * errors come out as the raw .NET exceptions, not as ProtocolException.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace RidR
{
    public static class Utility
    {
        public static void ReadSettingsFile(string settingsPath, out int portNumber,
            out int roundTime, out int sightRadius, out int chargeTime,
            out int laserStun, out int laserPersist, out string mapPath,
            out int gameThreads)
        {
            // The using declaration disposes the reader, and with it the stream, when the method
            // returns, even on a parse exception.
            FileStream fs = new FileStream(settingsPath, FileMode.Open, FileAccess.Read);
            using StreamReader sr = new StreamReader(fs);

            // Each line must be a lone integer except the seventh, which is taken verbatim as the
            // map path; a missing line hands null to Int32.Parse, which throws
            // ArgumentNullException.
            portNumber = Int32.Parse(sr.ReadLine());
            roundTime = Int32.Parse(sr.ReadLine());
            sightRadius = Int32.Parse(sr.ReadLine());
            chargeTime = Int32.Parse(sr.ReadLine());
            laserStun = Int32.Parse(sr.ReadLine());
            laserPersist = Int32.Parse(sr.ReadLine());
            mapPath = sr.ReadLine();
            gameThreads = Int32.Parse(sr.ReadLine());

            sr.Close();
        }

        public static void WriteSettingsFile(string settingsPath, int portNumber,
            int roundTime, int sightRadius, int chargeTime,
            int laserStun, int laserPersist, string mapPath, int gameThreads)
        {
            // FileMode.Create overwrites any existing file at settingsPath.
            FileStream fs = new FileStream(settingsPath, FileMode.Create, FileAccess.Write);
            StreamWriter sw = new StreamWriter(fs);

            sw.WriteLine(portNumber);
            sw.WriteLine(roundTime);
            sw.WriteLine(sightRadius);
            sw.WriteLine(chargeTime);
            sw.WriteLine(laserStun);
            sw.WriteLine(laserPersist);
            sw.WriteLine(mapPath);
            sw.WriteLine(gameThreads);
            sw.Flush();
            sw.Close();
        }

        public static void ReadMapFile(string mapPath, out TileType[,] map, out IList<StartPositionSet> startPositions)
        {
            FileStream fs = new FileStream(mapPath, FileMode.Open, FileAccess.Read);
            using StreamReader sr = new StreamReader(fs);

            // The first line is "<width> <height> <changeCount>" with no MAP keyword, followed by
            // changeCount tile lines of "<letter> <x> <y>".
            var sizes = sr.ReadLine().Split();

            int w = Int32.Parse(sizes[0]);
            int h = Int32.Parse(sizes[1]);
            int changeCount = Int32.Parse(sizes[2]);

            map = new TileType[w, h];

            for (int i = 0; i < changeCount; ++i)
            {
                var changeParts = sr.ReadLine().Split();

                // Unrecognised letters leave the tile as Floor.
                var tile = TileType.Floor;

                switch (changeParts[0])
                {
                    case "R":
                        tile = TileType.Rift;
                        break;
                    case "W":
                        tile = TileType.Wall;
                        break;
                    case "C":
                        tile = TileType.Crystal;
                        break;
                }

                var x = Int32.Parse(changeParts[1]);
                var y = Int32.Parse(changeParts[2]);

                // Coordinates outside the grid throw IndexOutOfRangeException.
                map[x, y] = tile;
            }

            // After the tiles come a team count line and then three "<id> <x> <y>" lines per team,
            // placed into P1, P2 and P3 of the set at index id - 1, as in the client's STARTPOS
            // reader.
            var teamCount = Int32.Parse(sr.ReadLine());

            startPositions = new StartPositionSet[teamCount];

            for (int i = 0; i < teamCount * 3; ++i)
            {
                string[] cmdParts = sr.ReadLine().Split();

                var ID = Int32.Parse(cmdParts[0]) - 1;

                var pos = new Position(Int32.Parse(cmdParts[1]), Int32.Parse(cmdParts[2]));

                // The element is a struct read through IList, so it is copied out, edited, and
                // stored back below.
                var tmpSPS = startPositions[ID];

                tmpSPS.PositionID = ID + 1;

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

                startPositions[ID] = tmpSPS;
            }

            sr.Close();
        }
    }
}
