/*
 * A list in which each item gets a stable integer ID, kept in a parallel ID list that every add
 * and remove changes at the same index. IDs are reused, and a new ID is the smallest one not in
 * use.
 */
using System.Collections;
using System.Collections.Generic;

public class ReferencedList<T> : IEnumerable {

    private List<T> _list = new List<T>();
    private List<int> _ids = new List<int>();

    public ReferencedList()
    {

    }

    public IEnumerator GetEnumerator()
    {
        return _list.GetEnumerator();
    }

    public T this[int i] {
        get { return _list[i];}
        set {_list[i] = value;}
    }

    public int Add(T item)
    {
        int id = GetNewID();
        _list.Add(item);
        _ids.Add(id);

        return id;
    }

    /// <summary>
    /// Removes the first matching item together with its ID.
    /// </summary>
    public void Remove(T item)
    {
        _ids.RemoveAt(_list.IndexOf(item));
        _list.Remove(item);
    }

    public void RemoveAt(int index)
    {
        _ids.RemoveAt(index);
        _list.RemoveAt(index);
    }

    public void RemoveByID(int id)
    {
        _list.RemoveAt(_ids.IndexOf(id));
        _ids.Remove(id);
    }

    public T GetByID(int id)
    {
        return _list[_ids.IndexOf(id)];
    }

    public int GetIDOf(T item)
    {
        return _ids[_list.IndexOf(item)];
    }

    /// <summary>
    /// With IDs 0, 1 and 3 in use, the next ID is 2; the scan grows with the count.
    /// </summary>
    private int GetNewID()
    {
        int id = 0;
        while (_ids.Contains(id))
        {
            id++;
        }

        return id;
    }
}
