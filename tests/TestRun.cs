// Windows Forms under Mono keeps one message loop for all threads: test classes that open forms
// must not run side by side, so the whole run is sequential (it takes seconds).
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
