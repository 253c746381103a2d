using Xunit;

// The stand-ins, the runner and the program keep process-wide state, as one Unity player does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
