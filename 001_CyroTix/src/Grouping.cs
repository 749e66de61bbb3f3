/*
 * An ObservableCollection tagged with a group Key. Its items are copied into the underlying Items
 * list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class Grouping<K, T> : ObservableCollection<T>
{
    public K Key { get; private set; }

    public Grouping(K key, IEnumerable<T> items)
    {
        Key = key;
        foreach (var item in items)
            this.Items.Add(item);	}
}
