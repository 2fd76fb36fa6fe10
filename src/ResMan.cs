/*
 * Caches images returned by a ResourceManager in a static dictionary shared by all instances, so
 * repeated lookups of a name return the same Image object. Both GetObject overloads check the
 * cache under a lock, then fall back to the base lookup, and store the result only when it is an
 * Image.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace ZvitClientInterface
{
    public class ResMan : ResourceManager
    {
        public ResMan(string baseName, Assembly assembly) : base(baseName, assembly) {}

        /// <summary>
        /// Keys are resource names alone, and entries are never removed.
        /// </summary>
        public static Dictionary<string, System.Drawing.Image> _ImageCache = new Dictionary<string, System.Drawing.Image>();

        public override object GetObject(string name)
        {
            System.Drawing.Image img;
            lock (_ImageCache)
            {
                // The lock is released before the base lookup, so two threads may both load the
                // same name; the later write replaces the earlier one.
                if (_ImageCache.TryGetValue(name, out img)) return img;
            }
            var res = base.GetObject(name);
            if (res is System.Drawing.Image)
            {
                lock (_ImageCache)
                {
                    _ImageCache[name] = res as System.Drawing.Image;
                }
            }
            return res;
        }

        public override object GetObject(string name, CultureInfo culture)
        {
            System.Drawing.Image img;
            lock (_ImageCache)
            {
                // The culture is not part of the key, so this returns whatever image was first
                // cached under the name, whichever culture is asked for.
                if (_ImageCache.TryGetValue(name, out img)) return img;
            }
            var res = base.GetObject(name, culture);
            if (res is System.Drawing.Image)
            {
                lock (_ImageCache)
                {
                    _ImageCache[name] = res as System.Drawing.Image;
                }
            }
            return res;
        }
    }
}
