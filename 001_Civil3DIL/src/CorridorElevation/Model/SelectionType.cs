/*
 * Named options for frequency along curves, spirals, tangents or profile curves, or NONE.
 */
namespace Civil3DIL.CorridorElevation.Model
{
    public enum SelectionType
    {
        FrequencyAlongCurves,
        FrequencyAlongSpirals,
        FrequencyAlongTangents,
        FrequencyAlongProfileCurves,
        NONE
    }
}
