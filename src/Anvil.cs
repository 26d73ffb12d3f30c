using UnityEngine;

/// <summary>
/// The anvil prop of an interior level, kept under the zombie manager's root and destroyed with it.
/// </summary>
public class Anvil : MonoBehaviour
{
}
