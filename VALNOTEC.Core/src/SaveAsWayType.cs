/*
 * Save-as modes: All, Quick, Remote and FullMP4, numbered 0 to 3.
 */
namespace VALNOTEC
{
    public enum SaveAsWayType
    {
        All = 0,
        Quick = 1,
        Remote = 2,
        FullMP4 = 3
    }
}
