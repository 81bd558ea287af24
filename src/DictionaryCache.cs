/*
 * Caches two objects per integer version, one for regions and one for types, in a single
 * process-wide instance. Each version maps to a pair whose Key holds the regions and whose Value
 * holds the types. The Add methods fill one half and keep the other. The Find methods return null
 * for an unknown version or for a half that was never set. Every access locks the same object that
 * guards instance creation.
 */
using System;
using System.Collections.Generic;

namespace Support
{
    internal class DictionaryCache
    {
        private static DictionaryCache _cahce;
        
        private static readonly object LockObject = new Object();

        private readonly SortedList<int, KeyValuePair<object,object> > _data = new SortedList<int, KeyValuePair<object, object>>();

        private DictionaryCache()
        {
            
        }

        public static DictionaryCache GetInstance()
        {
            lock (LockObject)
            {
                if (_cahce == null)
                {
                    _cahce = new DictionaryCache();    
                }
            }
            return _cahce;
        }

        public void AddRegions(int version, Object data)
        {
            lock (LockObject)
            {
                if (_data.Keys.Contains(version))
                {
                    // Replaces the regions and keeps any types. For example, AddTypes(3, t)
                    // followed by AddRegions(3, r) leaves version 3 holding (r, t).
                    _data[version] = new KeyValuePair<object, object>(data, _data[version].Value);
                }else
                {
                    // The first entry for a version leaves the types half null until AddTypes
                    // fills it.
                    _data.Add(version,new KeyValuePair<object, object>(data,null));
                }
            }
        }

        public void AddTypes(int version, Object data)
        {
            lock (LockObject)
            {
                if (_data.Keys.Contains(version))
                {
                    _data[version] = new KeyValuePair<object, object>(_data[version].Key,data);
                }
                else
                {
                    // Mirrors AddRegions: the regions half stays null until AddRegions fills it.
                    _data.Add(version, new KeyValuePair<object, object>(null, data));
                }
            }
        }

        public Object FindRegions(int version)
        {
            lock (LockObject)
            {
                if (_data.Keys.Contains(version))
                {
                    var result = _data[version];
                    return result.Key;
                }
                return null;
            }
        }

        public Object FindTypes(int version)
        {
            lock (LockObject)
            {
                if (_data.Keys.Contains(version))
                {
                    var result = _data[version];
                    return result.Value;
                }
                return null;
            }
        }

    }
}
