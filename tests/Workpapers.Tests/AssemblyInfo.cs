using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

// The add-in keeps its state in statics and several tests answer WinForms dialogs by finding the open
// form, so test classes run one at a time, the add-in's collections first. Under Mono, Windows Forms
// posts every callback to the thread that first made a control; the item tests are async and leave
// xunit on another thread, so they run last.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Workpapers.Tests.AddinFirstOrderer", "Workpapers.Tests")]

namespace Workpapers.Tests
{
    public class AddinFirstOrderer : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(c => c.DisplayName == "Sources" ? 0 : c.DisplayName == "Addin" ? 1 : c.DisplayName == "Items" ? 3 : 2).ThenBy(c => c.DisplayName);
        }
    }
}
