/*
 * Stand-in for the ad service, not the real thing: it shows no ads. The banner and interstitial
 * calls do nothing, and bannerHeight is the height the popups keep free at the bottom for the
 * banner (they move their contents up by half of it).
 */
public class AdManager
{
    private static AdManager m_instance = null;
    private AdManager() { }
    public static AdManager GetInstance()
    {
        if (m_instance == null)
            m_instance = new AdManager();
        return m_instance;
    }

    public void ShowBarAD()
    {
    }

    public void HideBarAD()
    {
    }

    public void ShowInterstitialAD()
    {
    }

    public float bannerHeight
    {
        get { return 68.0f; }
    }
}
