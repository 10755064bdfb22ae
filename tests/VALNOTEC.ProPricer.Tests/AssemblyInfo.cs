using Xunit;

// Mono loads methods of the large ProPricer assembly unreliably when test classes start at once
// ("Method has zero rva"), so the classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
