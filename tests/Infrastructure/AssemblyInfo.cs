using Xunit;

// The configuration builder and the CORS policies keep process-wide state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
