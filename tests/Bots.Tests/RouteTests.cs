/*
 * Checks CalculateMaps on a 5 by 3 map: choosing the nearest crystal, and following the paths that
 * RouteCalc computes toward a crystal around walls and rifts. Each test assigns the static setup
 * before calling CalculateMaps, so the order inside a test matters.
 */
using System.Collections.Generic;
using RidR;
using Xunit;

namespace Bots.Tests
{
    // CalculateMaps is static, so everything that sets it lives in this one class.
    public class RouteTests
    {
        // y0: . . . . .
        // y1: S W R . C
        // y2: . R . . .
        static TileType[,] Map()
        {
            // The array is indexed [x, y], so map[1, 2] is the rift on row y2 in the drawing
            // above.
            var map = new TileType[5, 3];
            map[1, 1] = TileType.Wall;
            map[2, 1] = TileType.Rift;
            map[1, 2] = TileType.Rift;
            map[4, 1] = TileType.Crystal;
            map[0, 0] = TileType.Crystal;
            return map;
        }

        [Fact]
        public void NearestCrystalOrMinusOneWhenNoneIsLeft()
        {
            CalculateMaps.setup = new Setup { Map = Map() };
            // From (0,1) the crystal at (0,0) is one step away against four to (4,1); from (3,2)
            // it is two steps to (4,1) against five to (0,0).
            Assert.Equal(new Position(0, 0), CalculateMaps.GetFirstCrystal(new Position(0, 1)));
            Assert.Equal(new Position(4, 1), CalculateMaps.GetFirstCrystal(new Position(3, 2)));

            CalculateMaps.setup = new Setup { Map = new TileType[3, 3] };
            // A map with no crystal gives (-1,-1).
            Assert.Equal(new Position(-1, -1), CalculateMaps.GetFirstCrystal(new Position(1, 1)));
        }

        [Fact]
        public void PathGoesRoundWallsAndRiftsToTheCrystal()
        {
            var map = Map();
            CalculateMaps.setup = new Setup { Map = map };
            var crystal = new Position(4, 1);
            // The routes to this crystal must be computed for the whole 5 by 3 map before GetPath
            // is called.
            new RouteCalc(crystal, new Position(5, 3)).calculateRoutes();

            var self = new RobotInfo(0, TeamRole.Leader, new Position(0, 1), Orientation.North);
            var steps = new List<Position>();
            // The 20-step limit stops the loop if the path never reaches the crystal.
            while (self.Position != crystal && steps.Count < 20)
            {
                self.Position = CalculateMaps.GetPath(self, crystal);
                // Each step must move exactly one tile from the previous position, starting from
                // (0,1).
                Assert.Equal(1, Position.ManhattenDistance(self.Position, steps.Count == 0 ? new Position(0, 1) : steps[steps.Count - 1]));
                Assert.True(map[self.Position.X, self.Position.Y] != TileType.Wall && map[self.Position.X, self.Position.Y] != TileType.Rift);
                steps.Add(self.Position);
            }
            // The wall at (1,1) blocks the direct way, so the shortest route is (0,0), (1,0),
            // (2,0), (3,0), then down and across to (4,1): six steps against a straight-line
            // distance of four.
            Assert.Equal(6, steps.Count);
        }
    }
}
