using Xunit;

// The engine stand-in's state (objects, time, PlayerPrefs) is static, as Unity's is: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
