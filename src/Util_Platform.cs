/*
 * IsMusicPlaying always returns false, so BGM is never muted.
 */
using UnityEngine;

public class Util_Platform : MonoBehaviour
{
	public static bool IsMusicPlaying()
	{
		return false;
	}
}
