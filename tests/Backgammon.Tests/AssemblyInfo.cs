using Xunit;

// The engine stand-in keeps one world, as Unity does: tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
