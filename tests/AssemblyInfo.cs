// The tests share one pendant window thread and the screens' one view model: they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
