/*
 * Screen sizes in canvas units. The canvas is 720 units wide whatever the device, and its height
 * follows the screen's aspect ratio. The game area is the room the board may fill: the whole width
 * less a small margin, and the height between the top menus (game menu, control menu, time) and
 * the bottom controls (highlight toggle, star gauge, pair count). The board is centred on the
 * screen, so the same band is kept at the top and at the bottom.
 */
using UnityEngine;

public class ScreenInfo
{
    private const float CanvasWidth = 720.0f;
    private const float MenuAreaHeight = 110.0f;    // height of the top menus and of the bottom controls
    private const float SideMargin = 10.0f;

    private float m_fScreenWidth;
    private float m_fScreenHeight;

    private static ScreenInfo m_instance = null;
    private ScreenInfo()
    {
        MakeScreenInfo();
    }
    public static ScreenInfo GetInstance()
    {
        if (m_instance == null)
            m_instance = new ScreenInfo();
        return m_instance;
    }

    public void MakeScreenInfo()
    {
        m_fScreenWidth = CanvasWidth;
        m_fScreenHeight = CanvasWidth * Screen.height / Screen.width;
    }

    public float screenWidth
    {
        get { return m_fScreenWidth; }
    }

    public float screenHeight
    {
        get { return m_fScreenHeight; }
    }

    public float screenHalfWidth
    {
        get { return m_fScreenWidth / 2.0f; }
    }

    public float screenHalfHeight
    {
        get { return m_fScreenHeight / 2.0f; }
    }

    public float gameAreaWidth
    {
        get { return m_fScreenWidth - SideMargin * 2.0f; }
    }

    public float gameAreaHeight
    {
        get { return m_fScreenHeight - MenuAreaHeight * 2.0f; }
    }
}
