using Xunit;

// The tests share the working folder, LZSS's singleton buffers and one display.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
