/*
 * Five named photo kinds; Normal is the default value, zero.
 */
namespace AldeFen
{
    public enum PhotoType
    {
        Normal,
        Average,
        AverageManaged,
        AverageManaged2,
        HighlightShadowsAuto
    }
}
