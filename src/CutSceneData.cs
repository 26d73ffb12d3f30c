/// <summary>
/// One cutscene from Resources "Data/cutsceneData": its prefab, how long each frame shows, the scene
/// that follows it (when it names one) and, for a level's cutscene, the town and level index it
/// belongs to and whether it plays before the level or after it is won.
/// </summary>
public class CutSceneData
{
	public string _name;
	public string _prefab;
	public float[] _frameTimes;
	public string _nextScene;
	public SceneType _nextSceneType;
	public int _townID = -1;
	public int _levelIndex = -1;
	public bool _playAtStart;
}
