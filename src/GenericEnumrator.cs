/*
 * Provides non-generic IEnumerator implementations over a private array, one yielding elements of
 * T and one yielding key-value pairs, each exposing a strongly typed Current. Lists and
 * dictionaries are copied into an array at construction, so later changes to the source are not
 * seen. The position starts at -1; MoveNext advances it and reports whether it is still in range,
 * and Reset returns it to the start.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 型変換のいらないata用列挙子
/// </summary>
/// <typeparam name="T"></typeparam>
public class GenericEnumrator<T> : IEnumerator
{
    private T[] m_array;
    private int m_position;

    public GenericEnumrator(T[] array)
    {
        m_array = array;
        m_position = -1;
    }

    public GenericEnumrator(List<T> list)
    {
        m_array = list.ToArray();
        m_position = -1;
    }

    object IEnumerator.Current
    {
        get
        {
            return Current;
        }
    }

    public T Current
    {
        get
        {
            try
            {
                // Before the first MoveNext or past the end, the index is out of range. That error
                // is rethrown as InvalidOperationException, the usual enumerator signal.
                return m_array[m_position];
            }
            catch (IndexOutOfRangeException)
            {
                throw new InvalidOperationException();
            }
        }
    }

    public bool MoveNext()
    {
        // Keeps incrementing on repeated calls after the end, and each such call returns false.
        m_position++;
        return (m_position < m_array.Length);
    }

    public void Reset()
    {
        m_position = -1;
    }
}

/// <summary>
/// 型変換のいらないadictionary列挙子
/// </summary>
/// <typeparam name="TKey"></typeparam>
/// <typeparam name="TValue"></typeparam>
public class GenericEnumrator<TKey, TValue> : IEnumerator
{
    private KeyValuePair<TKey, TValue>[] m_array = null;
    private int m_position;

    public GenericEnumrator(KeyValuePair<TKey, TValue>[] array)
    {
        m_array = array;
        m_position = -1;
    }

    public GenericEnumrator(List<KeyValuePair<TKey, TValue>> list)
    {
        m_array = list.ToArray();
        m_position = -1;
    }

    public GenericEnumrator(Dictionary<TKey, TValue> dictionaly)
    {
        // Pairs are copied in the dictionary's own enumeration order.
        List<KeyValuePair<TKey, TValue>> list = new List<KeyValuePair<TKey, TValue>>();
        foreach (KeyValuePair<TKey, TValue> pair in dictionaly)
        {
            list.Add(pair);
        }
        m_array = list.ToArray();
        m_position = -1;
    }


    object IEnumerator.Current
    {
        get
        {
            return Current;
        }
    }

    public KeyValuePair<TKey, TValue> Current
    {
        get
        {
            try
            {
                return m_array[m_position];
            }
            catch (IndexOutOfRangeException)
            {
                throw new InvalidOperationException();
            }
        }
    }

    public bool MoveNext()
    {
        m_position++;
        return (m_position < m_array.Length);
    }

    public void Reset()
    {
        m_position = -1;
    }
}
