// The engine stand-in keeps one scene per process: tests run one after the other.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
