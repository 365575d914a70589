using Xunit;

// The stand-in engine keeps global state (time, objects), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
