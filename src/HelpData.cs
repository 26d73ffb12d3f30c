using System.Collections.Generic;

/// <summary>
/// One help panel: its id, the language key of its title and its pages, numbered from 0.
/// </summary>
public class HelpData
{
	public int _ID;
	public string _titleID;
	public int _nodeCount;

	private List<HelpNode> _nodes = new List<HelpNode>();

	public void AddHelpNode(HelpNode node)
	{
		_nodes.Add(node);
		_nodeCount = _nodes.Count;
	}

	/// <summary>
	/// Returns null for a page index out of range.
	/// </summary>
	public HelpNode GetHelpNode(int index)
	{
		if (index < 0 || index >= _nodes.Count)
		{
			return null;
		}
		return _nodes[index];
	}
}
