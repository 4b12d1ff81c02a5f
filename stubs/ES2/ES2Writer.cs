// Stand-in for Easy Save 2's ES2Writer: writes values as text, one per line (invariant numbers, true/false, enum names).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ES2Library;
using UnityEngine;

public class ES2Writer
{
    private readonly StringBuilder text = new StringBuilder();

    internal ES2Writer()
    {
    }

    internal string ToText() => text.ToString();

    public void Write<T>(T data)
    {
        bool vague = typeof(T) == typeof(object) || typeof(T).IsInterface || typeof(T).IsAbstract;
        WriteValue(data, vague && data != null ? data.GetType() : typeof(T));
    }

    public void Write<T>(T[] data) => WriteValue(data, typeof(T[]));

    public void Write<T>(List<T> data) => WriteValue(data, typeof(List<T>));

    public void Write<TKey, TValue>(Dictionary<TKey, TValue> data) => WriteValue(data, typeof(Dictionary<TKey, TValue>));

    private void Line(string s) => text.Append(s).Append('\n');

    private void WriteValue(object v, Type t)
    {
        if (t == typeof(string))
        {
            Line(((string)v ?? "").Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n"));
        }
        else if (t == typeof(bool))
        {
            Line((bool)v ? "true" : "false");
        }
        else if (t.IsEnum)
        {
            Line(v.ToString());
        }
        else if (t.IsPrimitive || t == typeof(decimal))
        {
            Line(Convert.ToString(v, CultureInfo.InvariantCulture));
        }
        else if (t == typeof(Vector2))
        {
            var p = (Vector2)v;
            WriteFloats(p.x, p.y);
        }
        else if (t == typeof(Vector3))
        {
            var p = (Vector3)v;
            WriteFloats(p.x, p.y, p.z);
        }
        else if (t == typeof(Rect))
        {
            var r = (Rect)v;
            WriteFloats(r.x, r.y, r.width, r.height);
        }
        else if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
        {
            Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
            var list = (IList)v;
            Line((list?.Count ?? 0).ToString(CultureInfo.InvariantCulture));
            for (int i = 0; list != null && i < list.Count; i++)
            {
                WriteValue(list[i], item);
            }
        }
        else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
        {
            Type[] kv = t.GetGenericArguments();
            var dict = (IDictionary)v;
            Line((dict?.Count ?? 0).ToString(CultureInfo.InvariantCulture));
            if (dict != null)
            {
                foreach (DictionaryEntry e in dict)
                {
                    WriteValue(e.Key, kv[0]);
                    WriteValue(e.Value, kv[1]);
                }
            }
        }
        else if (ES2TypeManager.GetES2Type(t) is ES2Type es2Type)
        {
            if (v == null)
            {
                throw new ArgumentNullException(nameof(v), "ES2: cannot write a null " + t.FullName);
            }
            es2Type.Write(v, this);
        }
        else if (typeof(UnityEngine.Object).IsAssignableFrom(t))
        {
            WriteValue(((UnityEngine.Object)v)?.name, typeof(string));
        }
        else
        {
            throw new NotSupportedException("ES2: no ES2Type for " + t.FullName);
        }
    }

    private void WriteFloats(params float[] values)
    {
        foreach (float f in values)
        {
            Line(f.ToString(CultureInfo.InvariantCulture));
        }
    }
}
