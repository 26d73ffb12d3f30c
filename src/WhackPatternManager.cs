using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Rules of the whack pattern level: a pattern of zombieCount zombie kinds, drawn from the level's
/// zombies, is shown on the HUD's slot machine; a zombie put back in a grave counts only when it is
/// the next kind of the pattern. Finishing the pattern scores and the HUD spins a new one.
/// </summary>
public class WhackPatternManager
{
	private const int _PATTERN_SCORE = 100;

	public WhackPatternHud patternHud;
	public int zombieCount = 3;
	public int[] whackZombiePattern;

	private int _nextIndex;

	private static WhackPatternManager SINGLE_INSTANCE = null;

	public static WhackPatternManager GetInstance()
	{
		if (SINGLE_INSTANCE == null)
		{
			SINGLE_INSTANCE = new WhackPatternManager();
		}
		return SINGLE_INSTANCE;
	}

	/// <summary>
	/// Picks each slot at random from the kinds of zombie the level holds and starts the pattern
	/// over.
	/// </summary>
	public void GeneratePattern()
	{
		List<int> kinds = new List<int>();
		List<Zombie> zombies = ZombieManager.GetInstance()._zombieList;
		for (int i = 0; i < zombies.Count; i++)
		{
			if (!kinds.Contains(zombies[i].GetId()))
			{
				kinds.Add(zombies[i].GetId());
			}
		}

		whackZombiePattern = new int[zombieCount];
		for (int i = 0; i < zombieCount; i++)
		{
			whackZombiePattern[i] = kinds[Random.Range(0, kinds.Count)];
		}
		_nextIndex = 0;
	}

	/// <summary>
	/// A zombie put back in a grave: the next kind of the pattern is ticked on the HUD, any other
	/// kind does not count. Returns whether it counted.
	/// </summary>
	public bool ZombieOnGrave(Zombie zombie)
	{
		if (zombie.GetId() != whackZombiePattern[_nextIndex])
		{
			return false;
		}

		int index = _nextIndex;
		_nextIndex++;
		if (index == zombieCount - 1)
		{
			LevelManager.GetInstance().AddScore(_PATTERN_SCORE, true);
		}
		// On the last kind the HUD draws the next pattern, which starts the count over.
		patternHud.ShowCorrectIcon(index);
		return true;
	}

	public void Destroy()
	{
		patternHud = null;
		SINGLE_INSTANCE = null;
	}
}
