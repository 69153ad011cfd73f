using Xunit;

// Several tests set process-wide state (Caliburn's IoC, the Bluetooth simulation, environment folders),
// so the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
