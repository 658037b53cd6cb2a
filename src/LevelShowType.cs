/*
 * Names the filters for which levels a list shows.
 */
using UnityEngine;

public enum LevelShowType
{
    Show_All = 0,
    Show_Played = 1,
    Show_UnPlayed,
    /// <summary>
    /// This follows Show_UnPlayed (2), so it equals 3, the number of filters.
    /// </summary>
    ShowType_Count,
}
