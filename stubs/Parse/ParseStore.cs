// Stand-in for the Parse backend: a local JSON file (persistentDataPath/parse_store.json) holding users and objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Parse
{
    internal static class ParseStore
    {
        private static readonly object gate = new object();

        private static string FilePath => Path.Combine(Application.persistentDataPath, "parse_store.json");

        // Runs f on the store's root {"currentUser": id, "classes": {class: {objectId: {field: value}}}} and writes it back.
        internal static T Use<T>(Func<JsonObject, T> f)
        {
            // Every call, reads included, loads the whole file and writes it back; in the Parse
            // SDK these operations go to a Parse server.
            lock (gate)
            {
                JsonObject root = File.Exists(FilePath) ? JsonNode.Parse(File.ReadAllText(FilePath)) as JsonObject : null;
                root ??= new JsonObject { ["classes"] = new JsonObject() };
                T result = f(root);
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
                return result;
            }
        }

        internal static JsonObject Class(JsonObject root, string className)
        {
            var classes = (JsonObject)root["classes"];
            if (classes[className] is not JsonObject c)
            {
                classes[className] = c = new JsonObject();
            }
            return c;
        }

        internal static string NewId()
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            return new string(Enumerable.Range(0, 10).Select(_ => chars[System.Random.Shared.Next(chars.Length)]).ToArray());
        }

        internal static JsonNode ToNode(object value) => value == null ? null : JsonSerializer.SerializeToNode(value, value.GetType());

        // As the Parse SDK hands values back: integers as long, other numbers as double, arrays as List<object>.
        internal static object FromNode(JsonNode node)
        {
            if (node == null)
            {
                return null;
            }
            JsonElement e = JsonSerializer.SerializeToElement(node);
            return FromElement(e);
        }

        private static object FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return e.GetBoolean();
                case JsonValueKind.Number:
                    return e.TryGetInt64(out long l) ? l : e.GetDouble();
                case JsonValueKind.Array:
                    return e.EnumerateArray().Select(FromElement).ToList();
                case JsonValueKind.Object:
                    return e.EnumerateObject().ToDictionary(p => p.Name, p => FromElement(p.Value));
                default:
                    return null;
            }
        }
    }
}
