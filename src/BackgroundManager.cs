/*
 * Shows a full-screen background sprite and cross-fades to a new one when the chosen background
 * index changes. Start scales the object to cover the screen, takes two child sprite renderers
 * (current and next) and sends itself a build-completed message so that a first background is
 * picked. HandleMessage reads the index from GameOption and passes it to SetNextBackground. That
 * method either sets the current sprite at once (first time) or loads the next sprite and starts a
 * 1.5-second timer. GameUpdate, driven from outside, then fades current out and next in, and at
 * the end moves the next sprite into the current renderer.
 */
using UnityEngine;

public class BackgroundManager : MonoBehaviour, IUpdateAble, IMsgAble
{
    private SpriteRenderer m_compCurrentBG;
    private SpriteRenderer m_compNextBG;

    private int m_nCurrentIndex;
    private int m_nNextIndex;
    private const float AnimationTime = 1.5f;
    private float m_fRemainChangeTime;

    // MonoBehaviour Functions
    void Start()
    {
        // Use this for initialization
        float fScaleX = ScreenInfo.GetInstance().screenWidth / 512.0f;
        float fScaleY = ScreenInfo.GetInstance().screenHeight / 1024.0f;
        // Taking the larger ratio makes a 512x1024 source cover the whole screen and crop the
        // other axis. For example, a 1080x1920 screen gives 2.11 and 1.875, so the scale is 2.11.
        float fScale = Mathf.Max(fScaleX, fScaleY);

        transform.localScale = new Vector3(fScale, fScale, fScale);

        // -1 means no background. SetNextBackground treats a current index of -1 as first-time
        // setup with no fade.
        m_nCurrentIndex = -1;
        m_nNextIndex = -1;
        m_fRemainChangeTime = 0;

        // Child order matters: child 0 must hold the current renderer and child 1 the next one.
        m_compCurrentBG = gameObject.transform.GetChild(0).GetComponent<SpriteRenderer>();
        m_compNextBG = gameObject.transform.GetChild(1).GetComponent<SpriteRenderer>();

        // Selects the first background at startup: the configured index, or the random one when
        // the option is 0.
        HandleMessage(GameMsg.Create(MsgID.GameMsg_GameBuildCompleted));
    }

    // Update is called once per frame
    public void GameUpdate(float fDTime)
    {
        // The fade runs only while a target is pending and time remains.
        if (m_nNextIndex != -1 && m_fRemainChangeTime > 0)
        {
            m_fRemainChangeTime -= fDTime;
            if (m_fRemainChangeTime <= 0)
            {
                m_nCurrentIndex = m_nNextIndex;
                m_nNextIndex = -1;
                m_fRemainChangeTime = 0;

                // Going through SetSprite releases the old current sprite and unloads assets that
                // are no longer referenced.
                SetSprite(m_compCurrentBG, m_compNextBG.sprite);
                m_compNextBG.sprite = null;

                m_compCurrentBG.color = Vector4.one;
                m_compNextBG.color = Vector4.zero;
            }
            else
            {
                // fRate rises from 0 to 1 over AnimationTime. With 0.5 s of 1.5 s left it is
                // 0.667, so current alpha is 0.333 and next alpha is 0.667.
                float fRate = 1.0f - (m_fRemainChangeTime / AnimationTime);
                m_compCurrentBG.color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f - fRate);
                m_compNextBG.color = new Vector4(1.0f, 1.0f, 1.0f, fRate);
            }
        }
        else if (m_nNextIndex == -1)
        {
            // When idle, an alpha left below 1 (for example after a cancelled fade) climbs back at
            // 1 per second and is capped at 1.
            if (m_compCurrentBG.color.a < 1.0f)
            {
                float fAlpha = m_compCurrentBG.color.a + fDTime;
                fAlpha = Mathf.Min(1.0f, fAlpha);
                m_compCurrentBG.color = new Vector4(1.0f, 1.0f, 1.0f, fAlpha);
            }
        }
    }

    private Sprite GetSprite(int nIndex)
    {
        // Valid indices are 1 to BackgroundCount. Index 3 loads Resources path
        // Images/Backgrounds/bg3. Index 0 or an out-of-range index returns null, so the renderer
        // shows nothing.
        if (nIndex > 0 && nIndex <= GameOption.BackgroundCount)
        {
            string filePath = "Images/Backgrounds/bg" + nIndex;
            return Resources.Load<Sprite>(filePath);
        }
        return null;
    }

    private void SetSprite(SpriteRenderer spriteRenderer, Sprite sprite)
    {
        if (spriteRenderer.sprite != null)
        {
            spriteRenderer.sprite = null;
        }

        spriteRenderer.sprite = sprite;
        // The old sprite is detached first, so the unload can release its texture once nothing
        // else references it.
        Resources.UnloadUnusedAssets();
    }

    private void SetNextBackground(int nIndex)
    {
        if (m_nCurrentIndex == -1)
        {
            SetSprite(m_compCurrentBG, GetSprite(nIndex));

            m_nCurrentIndex = nIndex;
        }
        else
        {
            // Asking for the background already shown, with nothing pending, changes nothing.
            if (m_nCurrentIndex == nIndex && m_nNextIndex == -1)
            {
                // do Nothing
            }
            else if (m_nCurrentIndex == nIndex && m_nNextIndex != -1)
            {
                // Asking for the current background again during a fade cancels the fade. The
                // partly faded current alpha is then restored by the idle branch of GameUpdate.
                m_nNextIndex = -1;
                m_compNextBG.sprite = null;

                Resources.UnloadUnusedAssets();
            }
            else if ((m_nCurrentIndex != nIndex && m_nNextIndex == -1) ||
                (m_nCurrentIndex != nIndex && m_nNextIndex != nIndex))
            {
                // A different index that is not already pending starts a fade. During a fade to
                // another index, it replaces the next sprite and restarts the timer at full
                // length. Asking for the pending index again does nothing.
                SetSprite(m_compNextBG, GetSprite(nIndex));

                m_nNextIndex = nIndex;
                m_fRemainChangeTime = AnimationTime;
                // Vector4.zero also zeroes RGB. The first fade frame in GameUpdate restores white.
                m_compNextBG.color = Vector4.zero;
            }
        }
    }

    public void HandleMessage(GameMsg msg)
    {
        switch (msg.m_id)
        {
            case MsgID.GameMsg_BackgroundArtChanged:
                // 배경을 셋팅하는 메시지일때
                // 해당 인덱스의 배경을 보여준다.
                if (GameOption.GetInstance().backgroundIndex != 0)
                {
                    SetNextBackground(GameOption.GetInstance().backgroundIndex);
                }
                break;
            // A backgroundIndex of 0 falls back to randomBackgroundIndex.
            case MsgID.GameMsg_GameBuildCompleted:
                // 배경을 셋팅하지 않는 메시지일때
                // 배경을 랜덤으로 하게 설정이 되어 있다면 람다한 인덱스의 배경을,
                // 아니라면 설정된 인덱스의 배경을 보여준다.
                SetNextBackground(GameOption.GetInstance().backgroundIndex == 0 ?
                    GameOption.GetInstance().randomBackgroundIndex : GameOption.GetInstance().backgroundIndex);
                break;
        }
    }
}
