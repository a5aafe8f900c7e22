// Stand-in for the storage driver's managed API (SSI_Managed): the observable maps that hold the
// storage objects. NewItems and OldItems carry boxed KeyValuePair<TKey, TValue> entries.
using System.Collections;
using System.Collections.Specialized;

namespace SSI_Managed;

public sealed class ObservableDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>, INotifyCollectionChanged
{
    private readonly Dictionary<TKey, TValue> items = [];

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    public IEnumerable<TValue> Values => items.Values;

    public IEnumerable<TKey> Keys => items.Keys;

    /// <summary>Setting a key that is present raises Replace; a new key raises Add.</summary>
    public TValue this[TKey key]
    {
        get => items[key];
        set
        {
            var newItem = new KeyValuePair<TKey, TValue>(key, value);
            bool replaced = items.TryGetValue(key, out TValue old);
            items[key] = value;
            CollectionChanged?.Invoke(this, replaced
                ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, newItem, new KeyValuePair<TKey, TValue>(key, old))
                : new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newItem));
        }
    }

    public bool TryGetValue(TKey key, out TValue value) => items.TryGetValue(key, out value);

    public bool Remove(TKey key)
    {
        if (!items.Remove(key, out TValue old))
        {
            return false;
        }

        CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new KeyValuePair<TKey, TValue>(key, old)));
        return true;
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
