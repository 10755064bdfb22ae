/*
 * Aspect ratio choice: 1:1, 4:3, 16:9 or Custom, numbered 0 to 3.
 */
namespace VALNOTEC.Core.Models
{
    public enum MaterialRatio
    {
        OneToOne = 0,
        FourToThree = 1,
        SixteenToNine = 2,
        Custom = 3
    }
}
