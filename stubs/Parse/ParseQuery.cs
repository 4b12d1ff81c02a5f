// Stand-in for the Parse SDK's ParseQuery<T>: equality constraints matched against the local Parse store.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseQuery<T> where T : ParseObject
    {
        private readonly string className;
        private readonly List<KeyValuePair<string, object>> equals;

        internal ParseQuery(string className, List<KeyValuePair<string, object>> equals)
        {
            this.className = className;
            this.equals = equals ?? new List<KeyValuePair<string, object>>();
        }

        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            var more = new List<KeyValuePair<string, object>>(equals) { new KeyValuePair<string, object>(key, value) };
            return new ParseQuery<T>(className, more);
        }

        /// <summary>
        /// Returns all matches in store order with no limit; a Parse server query returns at most
        /// 100 results unless a limit is set.
        /// </summary>
        public Task<IEnumerable<T>> FindAsync()
        {
            try
            {
                List<T> found = ParseStore.Use(root =>
                {
                    var list = new List<T>();
                    foreach (KeyValuePair<string, JsonNode> r in ParseStore.Class(root, className))
                    {
                        var record = (JsonObject)r.Value;
                        if (equals.All(c => JsonNode.DeepEquals(record[c.Key], ParseStore.ToNode(c.Value))))
                        {
                            ParseObject o = className == ParseUser.UserClass ? new ParseUser() : new ParseObject(className);
                            o.Fill(r.Key, record);
                            list.Add((T)o);
                        }
                    }
                    return list;
                });
                return Task.FromResult<IEnumerable<T>>(found);
            }
            catch (Exception e)
            {
                return Task.FromException<IEnumerable<T>>(e);
            }
        }
    }
}
