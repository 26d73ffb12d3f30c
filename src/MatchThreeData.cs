/*
 * Fills one town's match-three settings from Data/matchThreeData. Load scans the Town elements for
 * the one whose townID attribute matches, then uses reflection to set each public field from the
 * attribute with the same name. gridItemList is read from a comma list, enum fields are parsed by
 * name, and other fields are converted using the invariant culture. When no Town matches, Load
 * logs an error and leaves the fields unchanged.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Settings of one town's match-three level, read by Load from the town's element in
/// Data/matchThreeData: every field below is an attribute of the same name.
/// </summary>
public class MatchThreeData
{
	public int townID;
	public MatchThreeEndType goal;
	public MatchThreeWagonType vehicleType;
	public MatchThreeManiacType maniacType;
	public MatchThreeTrackType trackType;
	public MatchThreeDistanceType distanceType;
	public List<MatchThreeObjType> gridItemList;

	// Track
	public float distance;
	public float screenDistance;
	public float startingSpeed;
	public float acceleration;
	public float maxSpeed;
	public float speedLossOnHit;

	// Heroes
	public int heroHealth;
	public int maxProjectilesActive;
	public int level1Damage;
	public int level2Damage;
	public int level3Damage;

	// Maniac
	public int maniacHealth;
	public int maniacDamage;
	public float maniacSpeed;
	public float maniacStartingDistance;
	public float maniacMaxDistance;
	public float maniacAttackKnockBack;
	public float maniacAttackPause;
	public float maniacDamagedKnockBack;
	public float maniacDamagedPause;
	public bool maniacUseDodgeStates;
	public bool maniacRecoverDodgeState;
	public bool maniacGradualDodgeRecovery;
	public float maniacStateRecoveryTime;
	public float maniacNormalLightDodge;
	public float maniacNormalHeavyDodge;
	public float maniacHighLightDodge;
	public float maniacHighHeavyDodge;
	public float maniacLowLightDodge;
	public float maniacLowHeavyDodge;

	// Mini zombies (LOCA mode)
	public int miniZombieMaxCount;
	public int miniZombieDamage;
	public float miniZombieSpawnTime;
	public float miniZombieAttackTime;
	public float miniZombieDamageTime;
	public float miniZombieSpeedLost;
	public float miniZombieKnockbackBlock;

	public void Load(int town)
	{
		XmlNodeList nodes = XMLReaderUtils.GetMainNodes("Data/matchThreeData", "Town");
		for (int i = 0; i < nodes.Count; i++)
		{
			XmlNode node = nodes[i];
			// townID is itself one of the reflected fields, so it is parsed again below from the
			// same attribute.
			if (int.Parse(node.Attributes.GetNamedItem("townID").Value) != town)
			{
				continue;
			}

			// Every public field is an attribute of the same name; a missing one throws.
			foreach (System.Reflection.FieldInfo field in GetType().GetFields())
			{
				string value = node.Attributes.GetNamedItem(field.Name).Value;
				// This field is filled directly, not through SetValue. For example, "BOMB, CHAIR"
				// splits into two pieces, and Trim removes the space before CHAIR.
				if (field.FieldType == typeof(List<MatchThreeObjType>))
				{
					gridItemList = new List<MatchThreeObjType>();
					foreach (string item in value.Split(','))
					{
						gridItemList.Add((MatchThreeObjType)Enum.Parse(typeof(MatchThreeObjType), item.Trim()));
					}
				}
				else if (field.FieldType.IsEnum)
				{
					field.SetValue(this, Enum.Parse(field.FieldType, value));
				}
				else
				{
					// With the invariant culture, "1.5" reads as 1.5 on any machine. Bool fields
					// accept "True" or "false".
					field.SetValue(this, Convert.ChangeType(value, field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
				}
			}
			// Only the first matching Town is read; a later duplicate townID is never reached.
			return;
		}
		Debug.LogError("No match three data for town " + town);
	}
}
