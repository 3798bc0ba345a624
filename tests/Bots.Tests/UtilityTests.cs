/*
 * Round-trips Utility's settings and map files through temporary files and checks that every
 * written value, tile and start position reads back unchanged.
 */
using System.IO;
using RidR;
using Xunit;

namespace Bots.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void SettingsAreWrittenAndReadBack()
        {
            // The temp file is deleted before the assertions, so it is removed even when a check
            // fails.
            string path = Path.GetTempFileName();
            Utility.WriteSettingsFile(path, 4444, 60000, 6, 3, 1500, 2, "maps/small.map", 2);
            Utility.ReadSettingsFile(path, out int port, out int round, out int sight, out int charge, out int stun, out int persist, out string map, out int threads);
            File.Delete(path);
            Assert.Equal((4444, 60000, 6, 3, 1500, 2, "maps/small.map", 2), (port, round, sight, charge, stun, persist, map, threads));
        }

        [Fact]
        public void MapFileGivesTilesAndStartSetsIncludingTheOrigin()
        {
            string path = Path.GetTempFileName();
            // Each tile line gives a letter and x y, and each start line gives a set id and one
            // position; the header's first two numbers match the 3 by 2 array that is read back.
            File.WriteAllLines(path, new[] { "3 2 3", "W 1 0", "R 1 1", "C 2 1", "1", "1 0 0", "1 0 1", "1 2 0" });
            Utility.ReadMapFile(path, out TileType[,] map, out var starts);
            File.Delete(path);

            // The expected array is indexed [x, y]: the middle column holds the wall and the rift,
            // and tiles not listed read back as Floor.
            Assert.Equal(new[,] { { TileType.Floor, TileType.Floor }, { TileType.Wall, TileType.Rift }, { TileType.Floor, TileType.Crystal } }, map);
            var set = Assert.Single(starts);
            Assert.Equal(1, set.PositionID);
            // The first position is (0,0), which must be kept as a real start rather than treated
            // as empty.
            Assert.Equal(new[] { new Position(0, 0), new Position(0, 1), new Position(2, 0) }, new[] { set.P1, set.P2, set.P3 });
        }
    }
}
