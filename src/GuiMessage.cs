/*
 * Holds one message's text, colour, delay and frame count, with no behaviour.
 */
using UnityEngine;

public struct GuiMessage
{
    public string message;
    public float delay;
    public Color color;
    public int frames;
}
