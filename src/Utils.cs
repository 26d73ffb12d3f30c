using UnityEngine;

/// <summary>
/// Small shared helpers: the random seed and the folder that save data is kept in.
/// </summary>
public class Utils
{
	public static void SeedRandomizer()
	{
		Random.seed = System.Environment.TickCount;
	}

	/// <summary>
	/// The save folder: GlobalVariables.AppDataLocation under the engine's persistent data path. It
	/// is created when missing.
	/// </summary>
	public static string GetSaveFolder()
	{
		string folder = Application.persistentDataPath + GlobalVariables.AppDataLocation;
		System.IO.Directory.CreateDirectory(folder);
		return folder;
	}
}
