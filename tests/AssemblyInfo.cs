using Xunit;

// LadderServices hands out one shared visitor service, which runs one walk at a time, as the IDE's
// single UI thread uses it; so do the tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
