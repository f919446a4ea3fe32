using Xunit;

// The engine stand-in is static, as the engine is: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
