/*
 * A single-channel form of ClientObserver: notifyAll calls one list of callbacks in registration
 * order, all with the same value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaretra.Network
{
    public class ClientObserverSimple<V>
    {
        private LinkedList<Action<V>> list = new LinkedList<Action<V>>();

        public ClientObserverSimple()
        {

        }

        public void regist(Action<V> listener)
        {
            list.AddLast(listener);
        }

        public bool unregist(Action<V> listener)
        {
            // LinkedList.Remove drops only the first equal delegate and returns false when none
            // matches.
            return list.Remove(listener);
        }

        public void unregistAll()
        {
            list.Clear();
        }

        public void notifyAll(V value)
        {
            foreach (Action<V> listener in list)
            {
                listener(value);
            }
        }
    }
}
