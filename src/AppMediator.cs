/*
 * Says which store this build is for; SocialManager opens that store's pages. The market place is
 * a field set on the scene object named "AppMediator".
 */
using UnityEngine;

public class AppMediator : MonoBehaviour
{
    public MarketPlace m_marketPlace = MarketPlace.Market_Google;

    private static AppMediator m_instance = null;
    public static AppMediator GetInstance()
    {
        if (m_instance == null)
            m_instance = GameObject.Find("AppMediator").GetComponent<AppMediator>();
        return m_instance;
    }

    public MarketPlace marketPlace
    {
        get { return m_marketPlace; }
    }
}
