/*
 * Defines four tile kinds, pinned to fixed integers zero through three.
 */
namespace RidR
{
    public enum TileType
    {
        Floor = 0,
        Rift = 1,
        Wall = 2,
        Crystal = 3
    }
}
