using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Runs before any save is read: every XML file in the save folder that does not parse is listed in
/// corruptList and moved aside to "name.corrupt", so the loaders start that file afresh.
/// mainFileCorrupted tells whether the profile list was one of them.
/// </summary>
public class CorruptDataChecker
{
	public bool mainFileCorrupted;
	public List<string> corruptList = new List<string>();

	public void CheckFiles()
	{
		mainFileCorrupted = false;
		corruptList.Clear();
		foreach (string path in Directory.GetFiles(Utils.GetSaveFolder(), "*.xml"))
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(path);
			}
			catch (XmlException)
			{
				string fileName = Path.GetFileName(path);
				Debug.LogWarning("Corrupt save file: " + fileName);
				corruptList.Add(fileName);
				File.Copy(path, path + ".corrupt", true);
				File.Delete(path);
				if (fileName == PlayerDataManager.MAIN_FILE)
				{
					mainFileCorrupted = true;
				}
			}
		}
	}
}
