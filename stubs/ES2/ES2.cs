// Stand-in for Easy Save 2's ES2 static API: plain text files, one value per line (see DESIGN.md, "Data files").
using System.Collections.Generic;
using System.IO;
using ES2Library;

public static class ES2
{
    /// <summary>
    /// Checks only the file: a tag after '?' is ignored, unlike Easy Save 2, which also checks that
    /// the tag exists.
    /// </summary>
    public static bool Exists(string identifier)
    {
        return File.Exists(ES2Path.Resolve(identifier));
    }

    public static void Save<T>(T data, string identifier)
    {
        var writer = new ES2Writer();
        writer.Write(data);
        string path = ES2Path.Resolve(identifier);
        string dir = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(dir))
        {
            Directory.CreateDirectory(dir);
        }
        File.WriteAllText(path, writer.ToText());
    }

    public static T Load<T>(string identifier)
    {
        return Open(identifier).Read<T>();
    }

    public static string Load(string identifier)
    {
        return Open(identifier).Read<string>();
    }

    public static T[] LoadArray<T>(string identifier)
    {
        return Open(identifier).ReadArray<T>();
    }

    public static Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string identifier)
    {
        return Open(identifier).ReadDictionary<TKey, TValue>();
    }

    private static ES2Reader Open(string identifier)
    {
        string path = ES2Path.Resolve(identifier);
        if (!File.Exists(path))
        {
            throw new FileNotFoundException("ES2: no data saved at '" + identifier + "'", path);
        }
        return new ES2Reader(File.ReadAllLines(path), identifier);
    }
}
