// Stands in for WPF's CollectionViewSource (PresentationFramework), which Mono lacks: its view
// lists the items of the source that the Filter handlers accept, worked out again on Refresh.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace System.Windows.Data
{
    public delegate void FilterEventHandler(object sender, FilterEventArgs e);

    public class FilterEventArgs : EventArgs
    {
        internal FilterEventArgs(object item)
        {
            Item = item;
            Accepted = true;
        }

        public object Item { get; }

        public bool Accepted { get; set; }
    }

    public class CollectionViewSource
    {
        private readonly SourceView _view;

        public CollectionViewSource()
        {
            _view = new SourceView(this);
        }

        public event FilterEventHandler Filter;

        public object Source { get; set; }

        public ICollectionView View => _view;

        private bool Accepts(object item)
        {
            var args = new FilterEventArgs(item);
            Filter?.Invoke(this, args);
            return args.Accepted;
        }

        private sealed class SourceView : ICollectionView
        {
            private readonly CollectionViewSource _owner;
            /// <summary>
            /// Stays empty until Refresh is called: setting Source does not fill it, and later
            /// changes to the source show only after another Refresh. WPF builds the view from
            /// Source at once and follows a source that raises CollectionChanged.
            /// </summary>
            private List<object> _items = new List<object>();

            public SourceView(CollectionViewSource owner)
            {
                _owner = owner;
            }

            public event NotifyCollectionChangedEventHandler CollectionChanged;

            public event CurrentChangingEventHandler CurrentChanging { add { } remove { } }

            public event EventHandler CurrentChanged { add { } remove { } }

            public IEnumerable SourceCollection => _owner.Source as IEnumerable;

            public bool IsEmpty => _items.Count == 0;

            public void Refresh()
            {
                _items = (SourceCollection ?? new object[0]).Cast<object>().Where(_owner.Accepts).ToList();
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

            public IEnumerator GetEnumerator() => _items.GetEnumerator();

            public bool Contains(object item) => _items.Contains(item);

            public CultureInfo Culture { get; set; }

            public Predicate<object> Filter { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

            public bool CanFilter => false;

            public SortDescriptionCollection SortDescriptions => throw new NotSupportedException();

            public bool CanSort => false;

            public bool CanGroup => false;

            public ObservableCollection<GroupDescription> GroupDescriptions => throw new NotSupportedException();

            public ReadOnlyObservableCollection<object> Groups => null;

            public IDisposable DeferRefresh() => throw new NotSupportedException();

            /// <summary>
            /// No current item is kept here, whereas WPF's view makes its first item current.
            /// </summary>
            public object CurrentItem => null;

            public int CurrentPosition => -1;

            public bool IsCurrentAfterLast => false;

            public bool IsCurrentBeforeFirst => true;

            public bool MoveCurrentToFirst() => throw new NotSupportedException();

            public bool MoveCurrentToLast() => throw new NotSupportedException();

            public bool MoveCurrentToNext() => throw new NotSupportedException();

            public bool MoveCurrentToPrevious() => throw new NotSupportedException();

            public bool MoveCurrentTo(object item) => throw new NotSupportedException();

            public bool MoveCurrentToPosition(int position) => throw new NotSupportedException();
        }
    }
}
