/*
 * Stand-in for the ad service, not the real thing: it shows no ads. The banner and interstitial
 * calls do nothing, and bannerHeight is 0: OptionPopup and StageListPopup keep the whole of it
 * free for the banner below their main group (its bottom offset), and there is no banner.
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
        get { return 0.0f; }
    }
}
