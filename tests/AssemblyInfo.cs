using Xunit;

// The game keeps static singletons: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
