namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Services.Lock
{
    /// <summary>
    /// One related aggregate found for a root (the container it belongs to).
    /// </summary>
    public sealed class RelatedAggregateEntry<TRoot, TRelated>
    {
        public RelatedAggregateEntry(TRoot root, TRelated related)
        {
            Root = root;
            Related = related;
        }

        public TRoot Root { get; }

        public TRelated Related { get; }
    }
}
