using Xunit;

// The add-in keeps its state in statics and several tests answer WinForms dialogs by finding the open
// form, so test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
