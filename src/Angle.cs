using UnityEngine;

/// <summary>
/// An angle in radians.
/// </summary>
public struct Angle
{
    private float m_radians;

    public static implicit operator Angle(float radians) { return new Angle { m_radians = radians }; }
    public static implicit operator float(Angle a) { return a.m_radians; }
    public static Angle FromDeg(float degrees) { return degrees * Mathf.Deg2Rad; }
    public static Angle operator -(Angle a, Angle b) { return a.m_radians - b.m_radians; }

    // Brings the angle into [0, 2π).
    public void Normalize()
    {
        m_radians %= 2f * Mathf.PI;
        if (m_radians < 0f) { m_radians += 2f * Mathf.PI; }
    }
}
