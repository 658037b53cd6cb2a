/*
 * Fades every Image, Text and TextMeshProUGUI under this object by scaling each one's alpha
 * against the color it had when captured. Components and their colors are stored in index-aligned
 * pairs of lists at Awake, and Refresh rebuilds them. Components added or recolored after that are
 * only covered after a Refresh. Each call starts from the cached colors, so repeated SetAlphaRatio
 * calls never compound.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class GameObjectAlphaChanger : MonoBehaviour
{
    private List<Image>         m_lstImage          = new List<Image>();
    private List<Color>         m_lstImageColor     = new List<Color>();
    private List<Text>          m_lstText           = new List<Text>();
    private List<Color>         m_lstTextColor      = new List<Color>();

    private List<TextMeshProUGUI> m_lstProText      = new List<TextMeshProUGUI>();
    private List<Color>         m_lstProTextColor   = new List<Color>();

    void Awake()
    {
        MakeComponentsInfo();
    }

    private void MakeComponentsInfo()
    {
        // GetComponentsInChildren includes this object itself and, by default, skips inactive
        // children, so inactive children are not captured.
        Image[] arrImage = base.GetComponentsInChildren<Image>();
        for( int i = 0; i < arrImage.Length; ++i )
        {
            m_lstImage.Add( arrImage[ i ] );
            m_lstImageColor.Add( arrImage[ i ].color );
        }

        Text[] arrText = base.GetComponentsInChildren<Text>();
        for( int i = 0; i < arrText.Length; ++i )
        {
            m_lstText.Add( arrText[i] );
            m_lstTextColor.Add( arrText[ i ].color );
        }

        TextMeshProUGUI[] arrProText = base.GetComponentsInChildren<TextMeshProUGUI>();
        for( int i=0; i<arrProText.Length; ++i )
        {
            m_lstProText.Add( arrProText[i] );
            m_lstProTextColor.Add( arrProText[i].color );
        }
    }

    private void Clear()
    {
        m_lstImage.Clear();
        m_lstImageColor.Clear();
        m_lstText.Clear();
        m_lstTextColor.Clear();
        m_lstProText.Clear();
        m_lstProTextColor.Clear();
    }

    public void Refresh()
    {
        // Clearing first keeps each component list aligned with its color list and avoids
        // duplicate entries.
        Clear();
        MakeComponentsInfo();
    }

    // 0 ~ 1
    public void SetAlphaRatio( float fT )
    {
        GameUtil.FloatGuardRange( ref fT, 0, 1 );

        for( int i = 0; i < m_lstImage.Count; ++i )
        {
            // Only alpha is scaled from the cached value. A stored alpha of 0.8 with fT 0.5 gives
            // 0.4, and fT 1 restores the stored color exactly.
            m_lstImage[ i ].color = new Vector4( m_lstImageColor[i].r, m_lstImageColor[i].g, m_lstImageColor[i].b, m_lstImageColor[i].a * fT );
        }
        for( int i = 0; i < m_lstText.Count; ++i )
        {
            m_lstText[ i ].color = new Vector4( m_lstTextColor[i].r, m_lstTextColor[i].g, m_lstTextColor[i].b, m_lstTextColor[i].a * fT );   
        }
        for( int i=0; i<m_lstProText.Count; ++i )
        {
            m_lstProText[i].color = new Vector4( m_lstProTextColor[i].r, m_lstProTextColor[i].g, m_lstProTextColor[i].b, m_lstProTextColor[i].a * fT );
        }
    }
}
