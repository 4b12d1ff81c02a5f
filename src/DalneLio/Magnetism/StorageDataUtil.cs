using System;
using DalneLio.Magnetism;
using UnityEngine;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
	public class StorageDataUtil
	{
		public static readonly string ConfigResourceSavePrefix = Application.dataPath + "/Resources/";
	    public const string ConfigResourceLoadSuffix = "?savelocation=resources"; // 加载Resources里面文件专用的后缀
		public const string EditorSaveObfuscationSuffix = "?encrypt=true&encryptiontype=obfuscate&password=YOUR_ES2_PASSWORD";
		/// <summary>
		/// This suffix begins with '&amp;' rather than '?' because load paths can already carry a
		/// query, as in LoadSectionMap.
		/// </summary>
		public const string EditorLoadObfuscationSuffix = "&encrypt=true&encryptiontype=obfuscate&password=YOUR_ES2_PASSWORD";

	    private static readonly IMapConvertable defaultMapConverter = new MapConverter201509140();

	    public static void SaveConfig<T>(T data) where T : IStorable
	    {
	        string path = data.SavePath;

	        if (!Application.isPlaying)
	        {
	            path += EditorSaveObfuscationSuffix;
	        }

	        ES2.Save(data, path);
	    }

	    public static void SaveConfigs<T>(T[] datas) where T : IStorable, new()
	    {
			// The instance exists only to read SavePath, which is why T needs a parameterless
			// constructor.
			var temp = new T();
	        var path = temp.SavePath;
	        if (!Application.isPlaying)
	        {
	            path += EditorSaveObfuscationSuffix;
	        }

	        ES2.Save(datas, path);
	    }

	   

		public static T LoadConfig<T>() where T : IStorable, new()
	    {
			var temp = new T ();
	        var path = temp.LoadPath;
	        // Existence is checked on the bare path before the editor suffix is added. A missing
	        // file returns default(T), which is null for reference types.
	        if (ES2.Exists(path))
	        {
	            if (!Application.isPlaying)
	            {
	                path += EditorLoadObfuscationSuffix;
	            }
	            return ES2.Load<T>(path);
	        }
	        return default(T);
	    }

		public static T[] LoadConfigs<T>() where T : IStorable, new()
	    {
			var temp = new T();
			var path = temp.LoadPath;

	        if (ES2.Exists(path))
	        {
	            if (!Application.isPlaying)
	            {
	                path += EditorLoadObfuscationSuffix;
	            }
	            return ES2.LoadArray<T>(path);
	        }
	        // A missing file yields an empty array, not null.
	        return new T[0];
	    }

	    public static void SaveSectionMap(int sectionId, SectionMapData sectionData, IMapConvertable mapConverter)
	    {
	        var data = mapConverter.GetConfigData(sectionData);

	        // Writes under the project's Resources folder. Section 3 goes to
	        // "<dataPath>/Resources/Maps/SectionMap3.bytes".
	        var path = string.Format("{0}Maps/SectionMap{1}.bytes", ConfigResourceSavePrefix, sectionId);

	        if (!Application.isPlaying)
	        {
	            path += EditorSaveObfuscationSuffix;
	        }

	        ES2.Save(data, path);
	    }

	    public static SectionMapData LoadSectionMap(int sectionId)
	    {
	        // Reads the same file back from Resources. Section 3 becomes
	        // "Maps/SectionMap3.bytes?savelocation=resources", with the editor suffix joined by
	        // '&'.
	        var path = string.Format("Maps/SectionMap{0}.bytes{1}", sectionId, ConfigResourceLoadSuffix);
	        if (!Application.isPlaying)
	        {
	            path += EditorLoadObfuscationSuffix;
	        }

	        var data = ES2.Load<SectionMapConfigData>(path);
	        // Every Version value falls to the default branch, which uses the one fixed converter.
	        switch (data.Version)
	        {
	        default:
	            return defaultMapConverter.GetSectionMapData(data);
	        }
	    }

	}
}
