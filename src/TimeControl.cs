/*
 * Shows a game time value in m_txtTime, truncated to whole seconds; anything under one second,
 * such as 0.9, shows 00:00.
 */
using UnityEngine;
using TMPro;

public class TimeControl : MonoBehaviour
{
	public TextMeshProUGUI m_txtTime;

	// Start is called before the first frame update
	void Start()
	{
		
	}

	public void Reset()
	{
		m_txtTime.text = "00:00";
	}
	 
	public void ModifyTime(float fGameTime)
	{
		int nGameTimeSec = (int)fGameTime;
		if (nGameTimeSec <= 0)
		{
			m_txtTime.text = "00:00";
		}
		else
		{
			m_txtTime.text = GameUtil.TimeToString(nGameTimeSec);
		}
	}
}
