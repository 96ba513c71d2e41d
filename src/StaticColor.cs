/*
 * Holds shared RGBA colours in mutable static fields, so an assignment anywhere changes the colour
 * for every later reader. CustomEmpty is fully transparent black.
 */
using UnityEngine;

public class StaticColor
{
    public static Color CustomEmpty = new Color(0f, 0f, 0f, 0f);
    public static Color CustomGray = new Color(0.63f, 0.62f, 0.62f, 1f);
    public static Color CustomYellow = new Color(0.8f, 0.78f, 0.62f, 1f);
    public static Color CustomRed = new Color(0.57f, 0.125f, 0.137f, 1f);
    public static Color CustomGreen = new Color(0.2f, 0.39f, 0.117f, 1f);
    public static Color CustomAlphaHalf = new Color(1, 1, 1, 0.5f);
    public static Color CustomOrange = new Color(0.93f, 0.49f, 0.14f, 1f);
    public static Color CustomYellow2 = new Color(0.83f, 0.65f, 0.05f, 1f);
}
