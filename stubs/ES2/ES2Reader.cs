// Stand-in for Easy Save 2's ES2Reader: reads the values of an ES2 text file in order, one per line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using ES2Library;
using UnityEngine;

public class ES2Reader
{
    private readonly string[] lines;
    private readonly string source;
    private int next;

    internal ES2Reader(string[] lines, string source)
    {
        this.lines = lines;
        this.source = source;
    }

    public T Read<T>() => (T)ReadValue(typeof(T));

    public T[] ReadArray<T>() => (T[])ReadValue(typeof(T[]));

    public List<T> ReadList<T>() => (List<T>)ReadValue(typeof(List<T>));

    public Dictionary<TKey, TValue> ReadDictionary<TKey, TValue>() => (Dictionary<TKey, TValue>)ReadValue(typeof(Dictionary<TKey, TValue>));

    private string Line()
    {
        if (next >= lines.Length)
        {
            throw new EndOfStreamException("ES2: '" + source + "' has no more values (read " + next + ")");
        }
        return lines[next++];
    }

    private float Float() => float.Parse(Line().Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);

    private int Count() => int.Parse(Line().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);

    private object ReadValue(Type t)
    {
        if (t == typeof(string))
        {
            return Unescape(Line());
        }
        if (t == typeof(bool))
        {
            return bool.Parse(Line().Trim());
        }
        if (t.IsEnum)
        {
            return Enum.Parse(t, Line().Trim());
        }
        if (t.IsPrimitive || t == typeof(decimal))
        {
            string s = Line().Trim();
            try
            {
                return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                throw new FormatException("ES2: '" + source + "' line " + next + ": '" + s + "' is not a " + t.Name);
            }
        }
        if (t == typeof(Vector2))
        {
            return new Vector2(Float(), Float());
        }
        if (t == typeof(Vector3))
        {
            return new Vector3(Float(), Float(), Float());
        }
        if (t == typeof(Rect))
        {
            return new Rect(Float(), Float(), Float(), Float());
        }
        if (t.IsArray)
        {
            Array array = Array.CreateInstance(t.GetElementType(), Count());
            for (int i = 0; i < array.Length; i++)
            {
                array.SetValue(ReadValue(t.GetElementType()), i);
            }
            return array;
        }
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
        {
            var list = (IList)Activator.CreateInstance(t);
            for (int i = Count(); i > 0; i--)
            {
                list.Add(ReadValue(t.GetGenericArguments()[0]));
            }
            return list;
        }
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
        {
            Type[] kv = t.GetGenericArguments();
            var dict = (IDictionary)Activator.CreateInstance(t);
            for (int i = Count(); i > 0; i--)
            {
                object key = ReadValue(kv[0]);
                dict[key] = ReadValue(kv[1]);
            }
            return dict;
        }
        if (ES2TypeManager.GetES2Type(t) is ES2Type es2Type)
        {
            return es2Type.Read(this);
        }
        // Any other Unity object comes back as a new instance holding only its saved name; Easy
        // Save 2 itself saves and loads the data of the asset types it supports, such as a
        // Texture2D's pixels, not just a name.
        if (typeof(UnityEngine.Object).IsAssignableFrom(t) && !t.IsAbstract)
        {
            var asset = (UnityEngine.Object)Activator.CreateInstance(t);
            asset.name = Unescape(Line());
            return asset;
        }
        throw new NotSupportedException("ES2: no ES2Type for " + t.FullName);
    }

    private static string Unescape(string s)
    {
        if (s.IndexOf('\\') < 0)
        {
            return s;
        }
        var sb = new StringBuilder(s.Length);
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (c == '\\' && i + 1 < s.Length && (s[i + 1] == 'n' || s[i + 1] == 'r' || s[i + 1] == '\\'))
            {
                i++;
                sb.Append(s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : '\\');
            }
            else
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }
}
