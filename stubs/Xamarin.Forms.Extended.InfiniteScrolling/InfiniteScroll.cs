// Stand-in for the Xamarin.Forms.Extended.InfiniteScrolling package: a collection that loads more items, and the ListView behavior that asks for them when the last row appears.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms.Extended
{
    public interface IInfiniteScrollLoader
    {
        bool CanLoadMore { get; }
        Task LoadMoreAsync();
    }

    public interface IInfiniteScrollLoading
    {
        bool IsLoadingMore { get; }
    }

    public class InfiniteScrollCollection<T> : ObservableCollection<T>, IInfiniteScrollLoader, IInfiniteScrollLoading
    {
        bool isLoadingMore;

        public Func<Task<IEnumerable<T>>> OnLoadMore { get; set; }
        public Func<bool> OnCanLoadMore { get; set; }

        public bool CanLoadMore => OnCanLoadMore?.Invoke() ?? true;

        public bool IsLoadingMore
        {
            get => isLoadingMore;
            private set
            {
                isLoadingMore = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsLoadingMore)));
            }
        }

        public void AddRange(IEnumerable<T> collection)
        {
            var items = collection.ToList();
            foreach (var item in items)
                Items.Add(item);
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList)items, Count - items.Count));
        }

        public async Task LoadMoreAsync()
        {
            try
            {
                IsLoadingMore = true;
                var result = OnLoadMore == null ? null : await OnLoadMore();
                if (result != null)
                    AddRange(result);
            }
            finally
            {
                IsLoadingMore = false;
            }
        }
    }

    public class InfiniteScrollBehavior : Behavior<ListView>
    {
        public static readonly BindableProperty IsLoadingMoreProperty = BindableProperty.Create(nameof(IsLoadingMore), typeof(bool), typeof(InfiniteScrollBehavior), false, BindingMode.OneWayToSource);

        ListView listView;

        public bool IsLoadingMore
        {
            get => (bool)GetValue(IsLoadingMoreProperty);
            private set => SetValue(IsLoadingMoreProperty, value);
        }

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            listView = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnListViewBindingContextChanged;
            bindable.ItemAppearing += OnItemAppearing;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.BindingContextChanged -= OnListViewBindingContextChanged;
            bindable.ItemAppearing -= OnItemAppearing;
            listView = null;
            base.OnDetachingFrom(bindable);
        }

        void OnListViewBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = listView.BindingContext;
        }

        async void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (IsLoadingMore || !(listView.ItemsSource is IInfiniteScrollLoader loader) || !loader.CanLoadMore)
                return;
            var items = listView.ItemsSource as IList;
            if (items != null && items.Count > 0 && !Equals(items[items.Count - 1], e.Item))
                return;
            IsLoadingMore = true;
            try
            {
                await loader.LoadMoreAsync();
            }
            finally
            {
                IsLoadingMore = false;
            }
        }
    }
}
