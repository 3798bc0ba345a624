/*
 * Keeps, per crystal position, a grid of step distances over walkable tiles and uses it to steer a
 * bot one tile at a time. GetMaps starts one thread per crystal. Each RouteCalc fills a grid and
 * stores it in the shared maps dictionary under a lock on that dictionary, after which GetMaps
 * sets Done and signals mapsCalculated. GetPath reads the grid for a target and picks the
 * neighbour with the smallest stored distance, building the grid on the spot if reading fails.
 * setup must be assigned before any method runs, since each one reads setup.Map.
 */
using RidR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Bots
{
    internal static class CalculateMaps
    {
        /// <summary>
        /// Maps each crystal position to a grid indexed [x, y] whose values are step counts to that
        /// crystal; RouteCalc and Leader both lock on this dictionary itself before changing it.
        /// </summary>
        public static Dictionary<Position, int[,]> maps = new Dictionary<Position, int[,]>();
        public static Setup setup;
        /// <summary>
        /// Set at the end of GetMaps, so it must already be created before GetMaps runs.
        /// </summary>
        public static AutoResetEvent mapsCalculated;
        public static bool Done = false;

        /// <summary>
        /// Calculates the closest Crystal Position to the given position.
        /// If there are no more Crystals, it will return the position (-1, -1).
        /// </summary>
        /// <param name="pos">Position to get the closest Crystal position of</param>
        /// <returns>Closest Crystal position</returns>
        public static Position GetFirstCrystal(Position pos)
        {
            //Literally just get the closest crystal
            Position closestPosition = new Position(-1, -1);
            // The strict less-than below keeps the first crystal found in x-then-y scan order on
            // ties; from (2,2), crystals at (0,2) and (2,4) are both 2 away, so (0,2) wins.
            int distance = int.MaxValue;

            var map = CalculateMaps.setup.Map;
            int mapx = map.GetLength(0);
            int mapy = map.GetLength(1);

            for(int x=0; x < mapx; x++)
            {
                for (int y = 0; y < mapy; y++)
                {
                    if(map[x, y] == TileType.Crystal)
                    {
                        int crystalDistance = Position.ManhattenDistance(new Position(x,y), pos);
                        if(crystalDistance < distance)
                        {
                            distance = crystalDistance;
                            closestPosition = new Position(x, y);
                        }
                    }
                }
            }

            return closestPosition;
        }
 
        public static void GetMaps()
        {
            //Count the crystals
            var map = CalculateMaps.setup.Map;
            int mapx = map.GetLength(0);
            int mapy = map.GetLength(1);

            int count = 1;
            for (int x = 0; x < mapx; x++)
                for (int y = 0; y < mapy; y++)
                    if (map[x, y] == TileType.Crystal)
                        count += 1;

            // Prepare the threads
            Thread[] threadArray = new Thread[count];

            // j counts only the threads actually started, so the join loop below covers exactly
            // those slots.
            int j = 0;
            for (int x = 0; x < mapx; x++)
                for (int y = 0; y < mapy; y++)
                    if (map[x, y] == TileType.Crystal)
                    {
                        // Each crystal gets its own RouteCalc bounded by the map size; the threads
                        // run concurrently and meet only at the lock on maps.
                        var routeCalc = new RouteCalc(new Position(x, y), new Position(mapx, mapy));
                        threadArray[j] = new Thread(new ThreadStart(routeCalc.calculateRoutes));
                        threadArray[j].Start();
                        j++;
                    }

            //Wait for all the threads to stop
            for (int i = 0; i < j; i++)
                threadArray[i].Join();

            // Done is set before signalling, so it is already true when the waiting thread
            // resumes.
            Done = true;
            mapsCalculated.Set(); //Triggers the thread that is waiting
        }

        public static Position GetPath(RobotInfo self, Position target)
        {
            try
            {
                // Throws when no grid exists yet for target, which sends control into the catch
                // block.
                var map = maps[target];
                var max = new Position(setup.Map.GetLength(0), setup.Map.GetLength(1));

                Position[] neighbors = getNeighbors(self.Position);
                var list = new List<Position>();
                // Only the four orthogonal neighbours are kept, and only if they are in bounds and
                // are Floor or Crystal.
                for (int i = 0; i < 4; i++)
                    if (isValidPos(neighbors[i], max))
                        list.Add(neighbors[i]);

                // Picks the neighbour with the smallest distance value; for values 4, 2 and 3 it
                // returns the one holding 2. OrderBy is stable, so ties go to the earliest in
                // getNeighbors order.
                return list.OrderBy(p => map[p.X, p.Y]).First();
            }
            catch
            {
                // Any exception lands here: the grid for target is built synchronously on this
                // thread, stored into maps by calculateRoutes, and the call is retried.
                RouteCalc routeCalc = new RouteCalc(new Position(target.X, target.Y), new Position(setup.Map.GetLength(0), setup.Map.GetLength(1)));
                routeCalc.calculateRoutes();
                Console.WriteLine("Recalculating");
                return GetPath(self, target);
            }
        }

        public static Position[] getNeighbors(Position p)
        {
            // The order x-1, y-1, x+1, y+1 decides ties in GetPath.
            return new Position[] { new Position(p.X - 1, p.Y),
                                 new Position(p.X, p.Y - 1),
                                 new Position(p.X + 1, p.Y),
                                 new Position(p.X, p.Y + 1)};
        }

        /// <summary>
        /// A cell still holding 0 counts as unvisited, so the breadth-first fill writes each
        /// walkable cell once with its first, smallest distance; true tells the caller to expand
        /// that cell in the next ring.
        /// </summary>
        public static bool updateMap(int[,] map, Position p, Position max, int distance)
        {
            //Update they map with the distance to the position
            if (isValidPos(p, max) && map[p.X, p.Y] == 0)
            {
                map[p.X, p.Y] = distance;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// max is exclusive: a map 10 wide accepts X from 0 to 9. Only Floor and Crystal tiles
        /// count as walkable.
        /// </summary>
        public static bool isValidPos(Position p, Position max)
        {
            //Checks whether the position can be traversed by the bots
            if (p.X >= 0 && p.Y >= 0 && p.X < max.X && p.Y < max.Y)
            {
                TileType t = setup.Map[p.X, p.Y];
                if (t == TileType.Floor || t == TileType.Crystal)
                {
                    return true;
                }
            }
            return false;
        }

    }
}
