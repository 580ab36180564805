using UnityEngine;

/// <summary>
/// Marks a blocker that a match next to it also hits.
/// </summary>
public class BrickHelper : MonoBehaviour
{
}
