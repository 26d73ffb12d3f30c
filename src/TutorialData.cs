/// <summary>
/// One tutorial of Data/tutorialData: how many text nodes it has, what opens it and where, and
/// which screen (control) runs it.
/// </summary>
public class TutorialData
{
	/// <summary>
	/// Values of _tutorialcontrol: the funeral home, a graveyard game or the world map.
	/// </summary>
	public const int CONTROL_INTERIOR = 0;
	public const int CONTROL_GRAVEYARD = 1;
	public const int CONTROL_MAP = 2;
	
	public int _ID;
	public int _nodeCount = 1;
	public int _tutorialcontrol = CONTROL_INTERIOR;
	public int _tutorialtrigger;
	
	public int _zombieIdx = -1;
	public int _townID = 1;
	public int _levelIndex;
	
	public int _x;
	public int _y;
	
	public int _stationID = -1;
	
	public int _completed;
	
	public bool IsMapTutorial()
	{
		return _tutorialcontrol == CONTROL_MAP;
	}
	
	public bool IsGraveyardTutorial()
	{
		return _tutorialcontrol == CONTROL_GRAVEYARD;
	}
}
