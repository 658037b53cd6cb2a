/*
 * Fits the game board's tiles into the game area by scaling and moving the board's own transform,
 * so the board acts as the camera. SetTargetTransform derives a target scale and position from the
 * tiles' bounds, then either snaps to them or leaves GameUpdate to ease toward them each frame.
 * The two paths share the target fields.
 */
using UnityEngine;

public class GameCamera : IUpdateAble, IMsgAble
{
    public GameBoard m_gameBoard;
    float m_fTargetScale;
    Vector3 m_vTargetPosition = new Vector3();
    Transform m_targetTransform;
    public GameCamera(GameBoard gameBoard)
    {
        m_gameBoard = gameBoard;
        m_targetTransform = gameBoard.transform;
    }
    public void GameUpdate(float fDTime)
    {
        float fDScale = m_fTargetScale - m_targetTransform.localScale.x;
        Vector3 vDP = m_vTargetPosition - m_targetTransform.localPosition;
        // Zooming out closes the remaining gap faster than zooming in; with fDTime 0.02 the rates
        // are 0.04 and 0.005 of the gap per frame.
        float fRate = (m_fTargetScale < m_targetTransform.localScale.x) ? (fDTime / 0.5f) : (fDTime / 4f);
        float fNewScale = m_targetTransform.localScale.x + fDScale * fRate;
        m_targetTransform.localScale = new Vector3(fNewScale, fNewScale, fNewScale);
        m_targetTransform.localPosition = m_targetTransform.localPosition + vDP * fRate;
    }
    void CalcTargetTransform(bool bForce)
    {
        // With no tiles, both targets keep their previous values.
        if (m_gameBoard.m_lstTiles.Count > 0)
        {
            // Unless forced, boards with two or fewer tiles, or with auto zoom-in off, keep the
            // old target.
            if (!bForce && m_gameBoard.m_lstTiles.Count <= 2) return;
            if (!bForce && !GameOption.GetInstance().useAutoZoomIn) return;

            float fL = 0, fR = 0;
            float fT = 0, fB = 0;

            float fMinX = 0, fMaxX = 0;
            float fMaxY = 0, fMinY = 0;

            for (int i = 0; i < m_gameBoard.m_lstTiles.Count; ++i)
            {
                Vector2 vPos = GameBoard.GetTileBasePosition(m_gameBoard.m_lstTiles[i]);
                // Each tile's box spans 42 left to 52 right of its base x, and 66 below to 56
                // above its base y.
                fL = vPos.x - 42;
                fB = vPos.y + 56;
                fR = fL + 84 + 10;
                fT = fB - 122;
                if (i == 0)
                {
                    fMinX = fL;
                    fMaxX = fR;

                    fMaxY = fB;
                    fMinY = fT;
                }
                else
                {
                    fMinX = Mathf.Min(fMinX, fL);
                    fMaxX = Mathf.Max(fMaxX, fR);

                    fMaxY = Mathf.Max(fMaxY, fB);
                    fMinY = Mathf.Min(fMinY, fT);
                }
            }
            float fW = fMaxX - fMinX;
            float fH = fMaxY - fMinY;

            float fScaleX = ScreenInfo.GetInstance().gameAreaWidth / fW;
            float fScaleY = ScreenInfo.GetInstance().gameAreaHeight / fH;
            float fTargetScale = Mathf.Min(fScaleX, fScaleY);
            // Capping at 1 means the board is never enlarged past its natural size.
            fTargetScale = Mathf.Min(fTargetScale, 1);

            Vector2 vCenter = new Vector2((fMinX + fMaxX)/2,(fMaxY + fMinY)/2);

            // Unless forced, a scale change of 0.02 or less keeps the old target scale.
            if (bForce || Mathf.Abs(m_fTargetScale - fTargetScale) > 0.02f)
            {
                m_fTargetScale = fTargetScale;
            }
            // Negating the scaled center puts the tiles' center at the origin.
            m_vTargetPosition.Set(-vCenter.x * m_fTargetScale, -vCenter.y * m_fTargetScale, m_gameBoard.transform.localPosition.z);
        }
    }
    public void SetTargetTransform(bool bLerp, bool bForce = false)
    {
        CalcTargetTransform(bForce);
        if (!bLerp)
        {
            m_targetTransform.localScale = new Vector3(m_fTargetScale, m_fTargetScale, m_fTargetScale);
            m_targetTransform.localPosition = m_vTargetPosition;
        }
    }
    public void HandleMessage(GameMsg msg)
    {

    }
    public Vector3 cameraScale
    {
        get { return m_gameBoard.transform.localScale; }
    }
    public Vector3 cameraCenter
    {
        // This undoes the centering step, giving the board point now at the origin.
        get { return new Vector3(-m_targetTransform.localPosition.x / m_targetTransform.localScale.x, -m_targetTransform.localPosition.y / m_targetTransform.localScale.y, m_targetTransform.localPosition.z); }
    }
}
