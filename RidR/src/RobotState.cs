/*
 * Defines four compass orientations numbered clockwise from North, plus three team roles.
 */
namespace RidR
{
    public enum Orientation
    {
        North = 0,
        East = 1,
        South = 2,
        West = 3
    }

    public enum TeamRole
    {
        Leader = 0,
        Guard1 = 1,
        Guard2 = 2
    }
    
}
