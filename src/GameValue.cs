/*
 * Tuning number with separate values for one to four players and for the accessibility mode,
 * resolved when it is converted. Both implicit operators read LoopManager's accessibility flag and
 * MultiplayerManager's player count at every conversion. As a result, the same field can yield
 * different numbers as players join or leave.
 */
using System;
using UnityEngine;
using OneLine;

[Serializable]
public struct GameValue
{
    [Highlight(0, 0, 1f, 0.6f)]
    public bool independentFromNumberOfPlayers;

    [Highlight(0, 0, 1f, 0.6f), Separator, Space]
    public float value;

    [Highlight(0.5f, 1, 0.5f, 0.6f)]
    public float _1P;

    [Highlight(0.3f, 1, 0.3f, 0.6f)]
    public float _2P;

    [Highlight(0.15f, 1, 0.15f, 0.6f)]
    public float _3P;

    [Highlight(0, 1, 0, 0.6f)]
    public float _4P;

    [Space, Separator]
    [Highlight(0, 0, 1f, 0.6f)]
    public float EZValue;

    [Highlight(0.5f, 1, 0.5f, 0.6f)]
    public float EZ1;

    [Highlight(0.3f, 1, 0.3f, 0.6f)]
    public float EZ2;

    [Highlight(0.15f, 1, 0.15f, 0.6f)]
    public float EZ3;

    [Highlight(0, 1, 0, 0.6f)]
    public float EZ4;

    public static implicit operator float(GameValue value)
    {
        bool ezMode = LoopManager.Instance.accessibilityMode;

        // With this flag set, the player count is ignored and only value or EZValue is used.
        if (value.independentFromNumberOfPlayers)
            return ezMode ? value.EZValue : value.value;

        switch (MultiplayerManager.instance.playerCount)
        {
            // Zero players reads the single-player fields.
            case 0:
                return ezMode ? value.EZ1 : value._1P;
            case 1:
                return ezMode ? value.EZ1 : value._1P;
            case 2:
                return ezMode ? value.EZ2 : value._2P;
            case 3:
                return ezMode ? value.EZ3 : value._3P;
            case 4:
                return ezMode ? value.EZ4 : value._4P;
            default:
                // Player counts above four give -1 here.
                return -1;
        }
    }

    /// <summary>
    /// This makes the same choice as the float conversion, but the cast truncates toward zero: 2.9
    /// becomes 2 and -1.5 becomes -1.
    /// </summary>
    public static implicit operator int(GameValue value)
    {
        bool ezMode = LoopManager.Instance.accessibilityMode;

        if (value.independentFromNumberOfPlayers)
            return (int)(ezMode ? value.EZValue : value.value);

        switch (MultiplayerManager.instance.playerCount)
        {
            case 0:
                return (int)(ezMode ? value.EZ1 : value._1P);
            case 1:
                return (int)(ezMode ? value.EZ1 : value._1P);
            case 2:
                return (int)(ezMode ? value.EZ2 : value._2P);
            case 3:
                return (int)(ezMode ? value.EZ3 : value._3P);
            case 4:
                return (int)(ezMode ? value.EZ4 : value._4P);
            default:
                // Outside zero to four this returns the single-player value without checking the
                // accessibility mode.
                return (int)value._1P;
        }
    }
}
