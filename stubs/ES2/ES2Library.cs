// Stand-in for Easy Save 2's ES2Library namespace: path resolution and the registry of ES2Type classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ES2Library
{
    public static class ES2Path
    {
        // "key" -> persistentDataPath/key; "path?savelocation=resources" -> dataPath/Resources/path (as given, .bytes, .txt);
        // an absolute path as is. Other options after '?' (encryption, tags) are ignored.
        public static string Resolve(string identifier)
        {
            int q = identifier.IndexOf('?');
            string path = q < 0 ? identifier : identifier.Substring(0, q);
            string[] options = q < 0 ? new string[0] : identifier.Substring(q + 1).Split('&', '?');
            if (options.Any(o => o.Trim().Equals("savelocation=resources", StringComparison.OrdinalIgnoreCase)))
            {
                // Resources data is read as a file under Application.dataPath, so it is found only
                // where that folder sits on disk, as in the editor, unlike Easy Save 2, which
                // loads it through Unity's Resources.
                string root = Path.Combine(Application.dataPath, "Resources", path);
                foreach (string candidate in new[] { root, root + ".bytes", root + ".txt" })
                {
                    if (File.Exists(candidate))
                    {
                        return candidate;
                    }
                }
                return root;
            }
            return Path.IsPathRooted(path) ? path : Path.Combine(Application.persistentDataPath, path);
        }
    }

    public static class ES2TypeManager
    {
        private static readonly Dictionary<Type, ES2Type> types = new Dictionary<Type, ES2Type>();
        private static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();

        public static ES2Type GetES2Type(Type type)
        {
            lock (types)
            {
                if (!types.TryGetValue(type, out ES2Type found))
                {
                    Scan();
                    types.TryGetValue(type, out found);
                }
                return found;
            }
        }

        private static void Scan()
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().Where(a => scanned.Add(a)))
            {
                Type[] all;
                try
                {
                    all = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    all = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type t in all.Where(t => t.IsSubclassOf(typeof(ES2Type)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
                {
                    var es2Type = (ES2Type)Activator.CreateInstance(t);
                    types[es2Type.type] = es2Type;
                }
            }
        }
    }
}
