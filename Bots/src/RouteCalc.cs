using RidR;
using System.Collections.Generic;

namespace Bots
{
    //This class calculates the positions for the given crystal
    class RouteCalc
    {
        Position crystal;
        Position max;

        /// <summary>
        /// Create a new instance for calculating a route for a certain crystal.
        /// </summary>
        /// <param name="crystal">The position of this crystal</param>
        /// <param name="max">The maximum position of the map</param>
        public RouteCalc(Position crystal, Position max)
        {
            this.max = max;
            this.crystal = crystal;
        }

        /// <summary>
        /// Calculate the map for the routes.
        /// </summary>
        public void calculateRoutes()
        {
            int[,] temp = new int[max.X, max.Y];
            List<Position> oldStops = new List<Position>();
            oldStops.Add(this.crystal);
            List<Position> newStops = new List<Position>();
            int distance = 1;
            for (; oldStops.Count > 0; distance++)
            {
                newStops.Clear();
                foreach (Position p in oldStops)
                {
                    Position[] neighbors = CalculateMaps.getNeighbors(p);
                    foreach (Position pos2 in neighbors)
                    {
                        if (CalculateMaps.updateMap(temp, pos2, max, distance))
                        {
                            newStops.Add(pos2);
                        }
                    }
                }
                oldStops = new List<Position>(newStops);
            }
            temp[crystal.X, crystal.Y] = 0;
            lock (CalculateMaps.maps)
                CalculateMaps.maps[crystal] = temp;
        }
    }
}
