using Xunit;

// The add-in keeps its state in statics (the catalogue path, SimpleIoc, the external event), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
