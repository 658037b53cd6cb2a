/*
 * Shows a transient notification: the text pops in with a 0.3 s fade and scale-up, holds for just
 * over 1.2 s, fades and shrinks back out, then destroys its GameObject. Init sets the text and
 * starts the single animation state. iTween drives the tweens and, as each completes, calls
 * HandleMessage on this object with a GameMsg whose first parameter marks the phase. Unity's
 * Update steps the machine.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NotifyText : MonoBehaviour, IMsgAble
{
    Fsm<NotifyText> m_fsm;
    public TextMeshProUGUI m_txtNotify;

    NotifyText()
    {
        m_fsm = new Fsm<NotifyText>(this);
    }

    IFsmState<NotifyText> m_stateAnimation = new StateAnimation();

    public class StateAnimation : IFsmState<NotifyText>
    {
        float m_fBaseAnimationTime;
        /// <summary>
        /// 0 while appearing, 1 while holding, 2 while disappearing.
        /// </summary>
        int m_nStep;
        float m_fDelayTime;

        public override void Enter(GameMsg msg)
        {
            m_nStep = 0;
            m_fBaseAnimationTime = 0.3f;
            m_fDelayTime = 0.0f;
            iTween.FadeFrom(m_owner.gameObject, iTween.Hash("alpha", 0, "time", m_fBaseAnimationTime));
            // The tween's completion posts phase 0, which starts the hold timer.
            iTween.ScaleFrom(m_owner.gameObject, iTween.Hash("scale", new Vector3(0.6f, 0.6f, 0.6f)
                , "easeType", "easeOutBack", "time", m_fBaseAnimationTime, "islocal", true
                , "oncompletetarget", m_owner.gameObject, "oncomplete", "HandleMessage", "oncompleteparams"
                , GameMsg.Create(MsgID.GameMsg_SceneAnimationCompleted).SetIntParam(0, 0, 0)));
        }
        public override void Update(float fDTime)
        {
            if(m_nStep == 1)
            {
                m_fDelayTime += fDTime;
                // The hold is measured from the end of the appear tween, so the exit starts about
                // 1.5 s after Init.
                if(m_fDelayTime > 1.2f)
                {
                    iTween.FadeTo(m_owner.gameObject, iTween.Hash("alpha", 0, "time", m_fBaseAnimationTime));
                    iTween.ScaleTo(m_owner.gameObject, iTween.Hash("scale", new Vector3(0.6f, 0.6f, 0.6f)
                        , "easeType", "easeInBack", "time", m_fBaseAnimationTime, "islocal", true
                        , "oncompletetarget", m_owner.gameObject, "oncomplete", "HandleMessage", "oncompleteparams"
                        , GameMsg.Create(MsgID.GameMsg_SceneAnimationCompleted).SetIntParam(1, 0, 0)));
                    // Moving to step 2 ends the hold branch, so the exit tween is started only
                    // once.
                    m_nStep++;
                }
            }
        }
        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.GameMsg_SceneAnimationCompleted:
                {
                    if(msg.m_nParam[0] == 0)
                    {
                        m_nStep = 1;
                    }
                    else if(msg.m_nParam[0] == 1)
                    {
                        // Phase 1 marks the end of the exit tween, so the notification removes
                        // itself.
                        Object.Destroy(m_owner.gameObject);
                    }
                }
                    break;
            }
        }
    }

    void Start ()
    {	
	}

    void Update()
    {
        m_fsm.Update(Time.deltaTime);
    }

    public void HandleMessage(GameMsg msg)
    {
        m_fsm.HandleMessage(msg);
    }

    public void Init(string notifyText)
    {
        // Only the first Init takes effect; later calls leave the text and animation unchanged.
        if (m_fsm.topState == null)
        {
            m_txtNotify.text = notifyText;
            m_fsm.PushState(m_stateAnimation);
        }
    }
}
