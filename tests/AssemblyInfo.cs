using Xunit;

// The engine stand-in is one process-wide world (one frame loop, one scene set): tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
