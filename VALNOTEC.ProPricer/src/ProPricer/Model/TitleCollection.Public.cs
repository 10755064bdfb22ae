namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class TitleCollection
    {
    }
}
