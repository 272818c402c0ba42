// File access of the game: data files bundled with the game are read by name through Resources
// (as TextAsset bytes), and written under a path on disk.
using System.IO;
using UnityEngine;

public static class sysFile
{
	public static byte[] fread (string name)
	{
		TextAsset ta = Resources.Load(name, typeof(TextAsset)) as TextAsset;
		return ta == null ? null : ta.bytes;
	}
	public static byte[] fread_buff (string name, out int size)
	{
		byte[] data = fread(name);
		size = data == null ? 0 : data.Length;
		return data;
	}
	public static void fwrite (string path, byte[] data, int size)
	{
		string dir = Path.GetDirectoryName(path);
		if (dir != "") Directory.CreateDirectory(dir);
		using (FileStream fs = new FileStream(path, FileMode.Create)) fs.Write(data, 0, size);
	}
}
