/*
 * Numbers the sounds from zero, with None at -1 outside that range.
 */
using UnityEngine;

public enum SoundIndex
{
    None = -1,
    Button = 0,
    TileMatch = 1,
    TilePick = 2,
    TileUnMatch = 3,
    TileMatchSimple = 4,
    BackgroundMusic = 5,
    GameMusic = 6,

    SoundIndex_Count,
}
