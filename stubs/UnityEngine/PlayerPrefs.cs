// Stands in for UnityEngine.PlayerPrefs: int and string values by key, kept in
// <Engine.DataFolder>/PlayerPrefs.json, written on every Set and read by Engine.Reset.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private const string FILE_NAME = "PlayerPrefs.json";

		private static Dictionary<string, object> _values = new Dictionary<string, object>();

		public static bool HasKey(string key)
		{
			return _values.ContainsKey(key);
		}

		// 0 when the key is absent or holds a string.
		public static int GetInt(string key)
		{
			object value;
			return _values.TryGetValue(key, out value) && value is int ? (int)value : 0;
		}

		public static void SetInt(string key, int value)
		{
			_values[key] = value;
			Save();
		}

		// "" when the key is absent or holds an int.
		public static string GetString(string key)
		{
			object value;
			return _values.TryGetValue(key, out value) && value is string ? (string)value : "";
		}

		public static void SetString(string key, string value)
		{
			_values[key] = value;
			Save();
		}

		internal static void Load()
		{
			_values.Clear();
			string path = FilePath();
			if (path == null || !File.Exists(path))
			{
				return;
			}
			using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
			{
				foreach (JsonProperty property in document.RootElement.EnumerateObject())
				{
					if (property.Value.ValueKind == JsonValueKind.Number)
					{
						_values[property.Name] = property.Value.GetInt32();
					}
					else
					{
						_values[property.Name] = property.Value.GetString();
					}
				}
			}
		}

		private static void Save()
		{
			string path = FilePath();
			// With no data folder nothing is written, and the values last only until Load clears
			// them; Unity keeps its PlayerPrefs across runs.
			if (path == null)
			{
				return;
			}
			using (FileStream stream = File.Create(path))
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
			{
				writer.WriteStartObject();
				foreach (KeyValuePair<string, object> pair in _values)
				{
					if (pair.Value is int)
					{
						writer.WriteNumber(pair.Key, (int)pair.Value);
					}
					else
					{
						writer.WriteString(pair.Key, (string)pair.Value);
					}
				}
				writer.WriteEndObject();
			}
		}

		private static string FilePath()
		{
			return Engine.DataFolder == null ? null : Path.Combine(Engine.DataFolder, FILE_NAME);
		}
	}
}
