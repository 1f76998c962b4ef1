global using Xunit;

// One request at a time: Mono's ASP.NET now and then fails a request that races another one in its encoding
// tables ("No data is available for encoding 65001"), which says nothing of the code under test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
