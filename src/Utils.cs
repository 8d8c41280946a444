/*
 * Static geometry, random and color helpers; the two random methods share one lazily created
 * System.Random.
 */
using System;
using System.Collections.Generic;
using BigNumbers;
using Newtonsoft.Json;
using UnityEngine;

public class Utils 
{
    private static System.Random s_random;
    public Utils()
    {
    }

    public static void GetStartPositions(int num, float mapWidth, float mapHeight, ref List<Vector2> result)
    {
        result.Clear();
        for (int row = 0; row < num; row++)
        {
            for (int col = 0; col < num; col++)
            {
                // Places points at the cell centres of a num by num grid; e.g. num 2 and width 10
                // give x 2.5 and 7.5.
                result.Add(new Vector2(mapWidth * (col * 2 + 1) / (num * 2), mapHeight * (row * 2 + 1) / (num * 2)));
            }
        }
    }

    public static float Rand_0_1()
    {
        if (s_random == null) {
            s_random = new System.Random();
        }
        return (float)s_random.NextDouble();
    }

    public static int RandomRange(int min, int max)
    {
        if (s_random == null) {
            s_random = new System.Random();
        }
        // max is exclusive, so RandomRange(0, 3) returns 0, 1 or 2.
        return s_random.Next(min, max);
    }

    public static Color GetColorFromType(int type)
    {
        Color color = Color.white;
        // Three sine waves a third of a turn apart (2π/3, 4π/3) give each type its own hue; every
        // channel stays within 0.2–1.0.
        color.r = 0.6f + 0.4f * Mathf.Sin(type);
        color.g = 0.6f + 0.4f * Mathf.Sin(type + 2.0943951f);
        color.b = 0.6f + 0.4f * Mathf.Sin(type + 4.1887902f);
        return color;
    }

    public static Vector2 Rotate(Vector2 aPoint, float aDegree)
    {
        float radians = aDegree * Mathf.Deg2Rad;
        float sinValue = Mathf.Sin(radians);
        float cosValue = Mathf.Cos(radians);
        // Counterclockwise rotation about the origin; e.g. (1,0) turned 90 degrees gives (0,1).
        return new Vector2(aPoint.x * cosValue - aPoint.y * sinValue, aPoint.y * cosValue + aPoint.x * sinValue);
    }

    public static bool IntersectLineCircle(Vector2 location, float radius, Vector2 lineFrom, Vector2 lineTo)
    {
        float a, b, c;

        Vector2 ac = location - lineFrom;
        Vector2 ab = lineTo - lineFrom;

        a = Vector2.Dot(ab, ab);
        b = Vector2.Dot(ac, ab);

        // t places the closest point on the segment (lineFrom itself when the segment has no
        // length). Clamping to 0–1 keeps it between lineFrom and lineTo.
        float t = a > 0f ? b / a : 0f;

        // Set our min/max distance
        if (t < 0.0f) { t = 0.0f; }
        if (t > 1.0f) { t = 1.0f; }

        // pt runs from the circle centre to the nearest point on the segment, and c is its squared
        // length, compared with radius squared so no square root is needed. Example: unit circle
        // at the origin, segment (2,-1) to (2,1): t = 0.5, pt = (2,0), c = 4 > 1, so false.
        Vector2 pt = ab * t + lineFrom - location;

        c = Vector2.Dot(pt, pt);

        return c <= radius * radius;
    }

    public static float BigNumberPercent(BigNumber a, BigNumber b) {
        if (a == 0)
        {
            return 0;
        }
        int i1 = int.Parse(a.Log10().ToIntString());
        int i2 = int.Parse(b.Log10().ToIntString());
        return 0;
    }
}
