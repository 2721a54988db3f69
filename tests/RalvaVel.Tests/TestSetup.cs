using Xunit;

// MonoGame runs one Game a process, and the system-link tests share loopback ports: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
