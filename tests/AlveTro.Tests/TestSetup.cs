using Xunit;

// The tests share machine-wide state (settings files, the registry, local ports), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
