// Stand-in for the Parse SDK's ParseObject: fields by key, saved to and found in the local Parse store; tasks complete at once.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseObject
    {
        internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        public ParseObject(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; }

        public string ObjectId { get; internal set; }

        public object this[string key]
        {
            get => fields[key];
            set => fields[key] = value;
        }

        public T Get<T>(string key)
        {
            object v = fields[key];
            return v is T t ? t : (T)Convert.ChangeType(v, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }

        public bool TryGetValue<T>(string key, out T result)
        {
            if (fields.TryGetValue(key, out object v) && v is T t)
            {
                result = t;
                return true;
            }
            result = default(T);
            return false;
        }

        /// <summary>
        /// Saves at once into the local store file and makes the object id here when there is none;
        /// the Parse SDK sends the object to a Parse server, which assigns the id.
        /// </summary>
        public Task SaveAsync()
        {
            try
            {
                ParseStore.Use(root =>
                {
                    JsonObject c = ParseStore.Class(root, ClassName);
                    ObjectId ??= ParseStore.NewId();
                    var record = c[ObjectId] as JsonObject ?? new JsonObject();
                    foreach (KeyValuePair<string, object> f in fields)
                    {
                        record[f.Key] = ParseStore.ToNode(f.Value);
                    }
                    c[ObjectId] = record;
                    return true;
                });
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        public static ParseQuery<ParseObject> GetQuery(string className)
        {
            return new ParseQuery<ParseObject>(className, null);
        }

        internal void Fill(string objectId, JsonObject record)
        {
            ObjectId = objectId;
            foreach (KeyValuePair<string, JsonNode> f in record)
            {
                if (f.Key == "passwordHash")
                {
                    continue;
                }
                fields[f.Key] = ParseStore.FromNode(f.Value);
            }
        }
    }
}
