// Stands in for UnityEngine.Resources and TextAsset: Load reads the Resources folder next to the
// running program. Text (.json, .txt, .csv) loads as a TextAsset; the art is missing, so a .mat loads
// as a blank Material and an image (.png, .jpg) as a blank Texture2D of the image's size.
using System;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private string _text;

		internal TextAsset(string name, string text)
		{
			_name = name;
			_text = text;
		}

		public string text
		{
			get { return _text; }
		}
	}

	public static class Resources
	{
		private static readonly string[] TEXT_EXTENSIONS = { ".json", ".txt", ".csv" };
		private static readonly string[] IMAGE_EXTENSIONS = { ".png", ".jpg" };

		// null when nothing of that name is there.
		public static Object Load(string path)
		{
			string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string name = Path.GetFileName(path);
			for (int i = 0; i < TEXT_EXTENSIONS.Length; i++)
			{
				if (File.Exists(basePath + TEXT_EXTENSIONS[i]))
				{
					return new TextAsset(name, File.ReadAllText(basePath + TEXT_EXTENSIONS[i]));
				}
			}
			Object loaded = null;
			if (File.Exists(basePath + ".mat"))
			{
				loaded = new Material((Shader)null);
			}
			for (int i = 0; i < IMAGE_EXTENSIONS.Length && loaded == null; i++)
			{
				if (File.Exists(basePath + IMAGE_EXTENSIONS[i]))
				{
					int width;
					int height;
					ImageSize(File.ReadAllBytes(basePath + IMAGE_EXTENSIONS[i]), out width, out height);
					loaded = new Texture2D(width, height);
				}
			}
			if (loaded != null)
			{
				loaded._name = name;
			}
			return loaded;
		}

		// From a PNG's header chunk or a JPEG's start-of-frame segment (0 x 0 if neither is found).
		private static void ImageSize(byte[] data, out int width, out int height)
		{
			width = 0;
			height = 0;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P')
			{
				width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return;
			}
			int at = 2;
			while (at + 9 < data.Length && data[at] == 0xFF)
			{
				int marker = data[at + 1];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					height = (data[at + 5] << 8) | data[at + 6];
					width = (data[at + 7] << 8) | data[at + 8];
					return;
				}
				at += 2 + ((data[at + 2] << 8) | data[at + 3]);
			}
		}
	}
}
