using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// The player's options, kept in options.xml in the save folder. The temporary volumes are what the
/// options window previews; BGMVolume and SFXVolume are the committed values that get saved.
/// </summary>
public class OptionsData
{
	public const string FILE_NAME = "options.xml";

	public bool FullScreen;
	public bool UseVFX;
	public bool UseCustomCursor;
	public float BGMVolume;
	public float SFXVolume;
	public float TempBGMVolume;
	public float TempSFXVolume;

	public OptionsData()
	{
		FullScreen = false;
		UseVFX = true;
		UseCustomCursor = true;
		BGMVolume = 0.7f;
		SFXVolume = 1f;
		TempBGMVolume = BGMVolume;
		TempSFXVolume = SFXVolume;
	}

	public static string GetFilePath()
	{
		return Utils.GetSaveFolder() + "/" + FILE_NAME;
	}

	/// <summary>
	/// Reads the saved options, or writes the current ones when there is no file yet. Full screen
	/// stays off when the screen layout does not allow changing the resolution.
	/// </summary>
	public void LoadData(bool allowResolution)
	{
		string path = GetFilePath();
		if (!File.Exists(path))
		{
			SaveData();
		}
		else
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			XmlElement node = doc.DocumentElement;
			FullScreen = bool.Parse(node.GetAttribute("fullscreen"));
			UseVFX = bool.Parse(node.GetAttribute("vfx"));
			UseCustomCursor = bool.Parse(node.GetAttribute("customcursor"));
			BGMVolume = float.Parse(node.GetAttribute("bgm"), CultureInfo.InvariantCulture);
			SFXVolume = float.Parse(node.GetAttribute("sfx"), CultureInfo.InvariantCulture);
		}
		FullScreen = FullScreen && allowResolution;
		TempBGMVolume = BGMVolume;
		TempSFXVolume = SFXVolume;
	}

	public void SaveData()
	{
		XmlWriterSettings settings = new XmlWriterSettings();
		settings.Indent = true;
		XmlWriter writer = XmlWriter.Create(GetFilePath(), settings);
		try
		{
			writer.WriteStartDocument();
			writer.WriteStartElement("Options");
			WriterUtils.WriteAttribute(writer, "fullscreen", FullScreen.ToString());
			WriterUtils.WriteAttribute(writer, "vfx", UseVFX.ToString());
			WriterUtils.WriteAttribute(writer, "customcursor", UseCustomCursor.ToString());
			WriterUtils.WriteAttribute(writer, "bgm", BGMVolume.ToString(CultureInfo.InvariantCulture));
			WriterUtils.WriteAttribute(writer, "sfx", SFXVolume.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();
			writer.WriteEndDocument();
		}
		finally
		{
			writer.Close();
		}
		Debug.Log("Options saved to " + GetFilePath());
	}
}
