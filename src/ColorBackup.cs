/*
 * Records the color of this object's Text or Image at Start and writes it back on RecoverColor,
 * which uses the Text when one is present.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorBackup : MonoBehaviour
{
    private Color m_originColor;
    private Text m_txtTarget;
    private Image m_imgTarget;

    void Start()
    {
        m_txtTarget = base.GetComponent<Text>( );
        if( m_txtTarget != null ) {
            m_originColor = m_txtTarget.color;
        }
        
        m_imgTarget = base.GetComponent<Image>( );
        if( m_imgTarget != null ) {
            m_originColor = m_imgTarget.color;
        }
    }

    /// <summary>
    /// Before Start has run, both references are null and nothing changes.
    /// </summary>
    public void RecoverColor()
    {
        if( m_txtTarget != null )
        {
            m_txtTarget.color = m_originColor;
        }
        else if( m_imgTarget != null )
        {
            m_imgTarget.color = m_originColor;
        }
    }
}
