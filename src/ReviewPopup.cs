/*
 * Asks the player for a review through a small Fsm: fade in, wait for a choice, fade out. Start
 * moves every child up and pushes StateOpen. When the iTween fade ends, iTween sends
 * SceneAnimationCompleted back through HandleMessage, which moves the Fsm to StateNormal. The Yes,
 * No, Later and back-key messages each go to StateClose. Yes first calls SocialManager to open the
 * review page, and No calls it to record that the review was ignored. StateClose fades out and
 * then removes the form with MsgID.None.
 */
using UnityEngine;

public class ReviewPopup : MonoBehaviour, IBaseForm
{
    public class StateOpen : IFsmState<ReviewPopup>
    {
        public override void Enter(GameMsg msg)
        {
            // The fade's completion is sent back as SceneAnimationCompleted, so the popup accepts
            // no choice until it is fully visible.
            iTween.FadeFrom(m_owner.gameObject,
                iTween.Hash("alpha", 0,
                "time", 0.5f,
                "easeType", "easeOutQuad",
                "oncompletetarget", m_owner.gameObject,
                "oncomplete", "HandleMessage",
                "oncompleteparams", GameMsg.Create(MsgID.GameMsg_SceneAnimationCompleted)));
        }
        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.GameMsg_SceneAnimationCompleted:
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateNormal);
                    break;
                default:
                    break;
            }
        }
    }

    public class StateNormal : IFsmState<ReviewPopup>
    {
        public override void Enter(GameMsg msg)
        {
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch(msg.m_id )
            {
                case MsgID.GameMsg_ReviewYes:
                    SocialManager.GetInstance().OpenReviewPage();
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateClose);
                    break;

                case MsgID.GameMsg_ReviewNo:
                    // Like Yes, this calls SocialManager before closing; Later and the back key
                    // close without calling it.
                    SocialManager.GetInstance().UserIgnoreReview();
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateClose);
                    break;

                case MsgID.GameMsg_ReviewLater:
                case MsgID.System_OnKeyBack:
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateClose);
                    break;

                default:
                    break;
            }
        }
    }

    public class StateClose: IFsmState<ReviewPopup>
    {
        public override void Enter(GameMsg msg)
        {
            iTween.FadeTo(m_owner.gameObject,
                iTween.Hash("alpha", 0,
                "time", 0.5f,
                "easeType", "easeOutQuad",
                "oncompletetarget", m_owner.gameObject,
                "oncomplete", "HandleMessage",
                "oncompleteparams", GameMsg.Create(MsgID.GameMsg_SceneAnimationCompleted)));
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch(msg.m_id)
            {
                case MsgID.GameMsg_SceneAnimationCompleted:
                    // Nothing is returned to the form underneath.
                    FormManager.GetInstance().PopFormByObject(m_owner, MsgID.None);
                    break;
                default:
                    break;
            }
        }
    }


    private Fsm<ReviewPopup> m_fsm;
    private IFsmState<ReviewPopup> m_stateOpen = new StateOpen();
    private IFsmState<ReviewPopup> m_stateNormal = new StateNormal();
    private IFsmState<ReviewPopup> m_stateClose = new StateClose();

    private ReviewPopup()
    {
        m_fsm = new Fsm<ReviewPopup>(this);
    }


    private void Start()
    {
        // Every direct child is moved up 34 local units before the entrance fade starts.
        for(int i=0; i<transform.childCount; i++)
        {
            Vector3 position = transform.GetChild(i).transform.localPosition;
            position.y += 34;
            transform.GetChild(i).transform.localPosition = position;
        }

        m_fsm.PushState(m_stateOpen);
    }

    public void GameUpdate(float fDTime)
    {
        m_fsm.Update(fDTime);
    }

    public void HandleMessage(GameMsg msg)
    {
        m_fsm.HandleMessage(msg);
    }

    public void ClearResources()
    {
    }

    public void OnClickYes()
    {
        SoundManager.GetInstance().PlaySound(SoundIndex.Button);
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_ReviewYes));
    }

    public void OnClickNo()
    {
        SoundManager.GetInstance().PlaySound(SoundIndex.Button);
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_ReviewNo));
    }

    public void OnClickLater()
    {
        SoundManager.GetInstance().PlaySound(SoundIndex.Button);
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_ReviewLater));
    }
}
