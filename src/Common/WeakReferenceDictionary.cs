/*
 * Maps keys to values held through WeakReference inside a Hashtable, so the dictionary does not
 * keep its values alive. Reading a missing key returns null. Reading a key whose target has been
 * collected also returns null, and that entry is removed. Add uses Hashtable.Add, so it throws on
 * a duplicate key, while the indexer setter overwrites any existing entry.
 */
using System;
using System.Collections;

namespace VALRELIO.Runtime.Common
{
    public class WeakReferenceDictionary
    {
        private Hashtable _table;

        public object SyncObject
        {
            get { return this; }
        }

        public WeakReferenceDictionary()
        {
            _table = new Hashtable();
        }

        public void Add(object key, object value)
        {
            _table.Add(key, new WeakReference(value));
        }

        public object this[object key]
        {
            get 
            {
                // The cast yields null when the key is absent, because Hashtable returns null for
                // unknown keys.
                WeakReference wo = (WeakReference)_table[key];
                if (wo != null)
                {
                    if (wo.Target != null)
                    {
                        return wo.Target;
                    }
                    else
                    {
                        // The lock is taken on this instance, which is the same object exposed as
                        // SyncObject.
                        lock (SyncObject)
                        {
                            _table.Remove(key);
                        }
                        return null;
                    }
                }
                return null; 
            }

            set
            {
                 _table[key] = new WeakReference(value);
            }
        }
    }
}
