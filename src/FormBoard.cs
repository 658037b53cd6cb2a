/*
 * Declares the styles a board can enter, leave and shuffle with, and each list starts with a
 * random choice at zero.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public enum BoardInAnimationType
{
    AnimationRandom = 0,
    AnimationSideIn,
    AnimationDropDown,
    /// <summary>
    /// AnimationCount equals the number of entries before it, so it is 3 here and in the exit list,
    /// and 4 for shuffles.
    /// </summary>
    AnimationCount
}

public enum BoardOutAnimationType
{
    AnimationRandom = 0,
    AnimationDropDown,
    AnimationScatter,
    AnimationCount
}

public enum BoardShuffleAnimationType
{
    AnimationRandom = 0,
    AnimationShrink,
    AnimationSpreadCircle,
    AnimationExchange,
    AnimationCount,
}
