/*
 * Holds a fan's board cell and two flags; FanSwitch clears Active.
 */
using UnityEngine;

public class Fan : MonoBehaviour
{
    public int column;
    public int row;
    public bool Active;
    public bool Angry;
}
