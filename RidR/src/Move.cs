/*
 * Defines five movement choices, pinned to fixed integers zero through four.
 */
namespace RidR
{
    public enum Move
    {
        FORWARD = 0,
        BACK = 1,
        LEFT = 2,
        RIGHT = 3,
        HOLD = 4
    }
}
