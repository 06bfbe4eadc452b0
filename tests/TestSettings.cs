using Xunit;

// JCodeRtObject and ZRtObject keep their state in static fields, as the servers do: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
