/*
 * Keeps an ordered list of callbacks for each key and calls them with a value when that key, or
 * every key, is notified. The listeners live in a Hashtable that maps each key to a LinkedList. A
 * key stays in the table only while its list has listeners, because unregist drops the key when
 * its last listener goes. Callbacks run synchronously inside notify and notifyAll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Quaretra.Network
{
    public class ClientObserver<K, V>
    {
        /// <summary>
        /// The table is untyped, so every read casts the value back to
        /// LinkedList&lt;Action&lt;V&gt;&gt;. A null key makes Hashtable's ContainsKey throw
        /// ArgumentNullException.
        /// </summary>
        private Hashtable table = new Hashtable();

        public ClientObserver()
        {
        }

        /// <summary>
        /// Appends without checking for duplicates, so the same delegate registered twice runs
        /// twice on each notify.
        /// </summary>
        public void regist(K key, Action<V> listener)
        {
            if (!table.ContainsKey(key))
            {
                table.Add(key, new LinkedList<Action<V>>());
            }

            LinkedList<Action<V>> list = (LinkedList<Action<V>>)table[key];

            list.AddLast(listener);
        }

        public bool unregist(K key, Action<V> listener)
        {
            if (!table.ContainsKey(key))
            {
                return false;
            }

            LinkedList<Action<V>> list = (LinkedList<Action<V>>)table[key];

            // Delegate equality compares method and target, and only the first matching node is
            // removed, so a second registration of the same delegate stays.
            for (LinkedListNode<Action<V>> node = list.First; node != null; node = node.Next)
            {
                if (node.Value == listener)
                {
                    list.Remove(node);

                    if (list.Count == 0)
                    {
                        table.Remove(key);
                    }

                    return true;
                }
            }

            return false;
        }

        public bool unregistAllByKey(K key)
        {
            if (!table.ContainsKey(key))
            {
                return false;
            }

            table.Remove(key);

            return true;
        }

        public void unregistAll()
        {
            table.Clear();
        }

        public void notify(K key, V value)
        {
            if (table.ContainsKey(key))
            {
                var list = (LinkedList<Action<V>>)table[key];

                // A listener that registers or unregisters under this key while the loop runs
                // changes the list being enumerated, and the enumerator then throws.
                foreach (Action<V> listener in list)
                {
                    listener(value);
                }
            }
        }

        public void notifyAll(V value)
        {
            // Keys are visited in Hashtable order, not in registration order.
            var tables = table.Values;

            foreach (object item in tables)
            {
                LinkedList<Action<V>> list = (LinkedList<Action<V>>)item;

                foreach (Action<V> listener in list)
                {
                    listener(value);
                }
            }
        }
    }
}
