/// <summary>
/// Price of one assistant upgrade level and the task speed the assistant works at from it on.
/// </summary>
public class AssistantUpgradeData
{
	public int _assistantID;
	public int _level;
	public int _cost;
	public float _taskRate;
}
