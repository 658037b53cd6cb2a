/*
 * Runs the title screen: a slowly panning background, a staggered fade-in of the title and menu,
 * menu actions, a level-select popup and the hand-off to the game form. Start measures the screen,
 * builds the BackgroundAnimator and enters StateOpen; GameUpdate then advances the animator and
 * the Fsm each frame. Button handlers and iTween completion callbacks all arrive as GameMsgs
 * through HandleMessage, and the current state decides what they mean. As a result, the same
 * GameMsg_SceneAnimationCompleted can end a hide, a show or the closing fade.
 */
using System.Collections.Generic;
using System.Diagnostics;
using TMPro;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class TitleForm : MonoBehaviour, IBaseForm, IMsgAble, IUpdateAble
{
	public Renderer m_renderParticle;
	/// <summary>
	/// The tint is read from the particle material in Start. StateClose fades its alpha and writes
	/// the saved tint back once the fade ends.
	/// </summary>
	private Color m_originParticleColor;
	private const float ImgTitleHideDistance = -750.0f;
	private const float GroupButtonHideDistance = 350.0f;

	/// <summary>
	/// Pans the background sprite horizontally between two limits around its starting x, one eased
	/// 30-second sweep per direction. For example, a 2048×1024 sprite on a 1280×720 screen is
	/// scaled by 720/1024 = 0.703 to 1440 wide. Then (1440 − 1280) × 0.9 = 144, so it moves between
	/// base x − 72 and base x + 72.
	/// </summary>
	public class BackgroundAnimator
	{
		private const float AnimationTime = 30.0f;

		private TitleForm m_titleForm;
		/// <summary>
		/// This is the travel distance. Zero means the sprite is not wider than the screen, and the
		/// animator stays idle.
		/// </summary>
		private float m_fMovingSize;
		private int m_nDirection;
		private float m_fMinPos;
		private float m_fMaxPos;
		private float m_fDTime;
		private Vector3 m_vBasePosition;

		public BackgroundAnimator(TitleForm titleForm)
		{
			m_titleForm = titleForm;
			m_nDirection = 1;
			m_fDTime = 0.0f;
			m_vBasePosition = m_titleForm.m_sprBackground.transform.localPosition;

			// This scale makes the sprite exactly screen-high. The 0.9 factor limits the pan to
			// 90% of the overhang.
			float fScale = ScreenInfo.GetInstance().screenHeight / m_titleForm.m_sprBackground.sprite.rect.height;
			m_fMovingSize = (m_titleForm.m_sprBackground.sprite.rect.width * fScale - ScreenInfo.GetInstance().screenWidth) * 0.9f;
			// A sprite narrower than the screen at that scale is instead scaled to screen width
			// and does not move.
			if (m_fMovingSize < 0.0f)
			{
				fScale = ScreenInfo.GetInstance().screenWidth / m_titleForm.m_sprBackground.sprite.rect.width;
				m_fMovingSize = 0.0f;
			}

			m_fMinPos = m_vBasePosition.x - m_fMovingSize / 2.0f;
			m_fMaxPos = m_vBasePosition.x + m_fMovingSize / 2.0f;

			m_titleForm.m_sprBackground.transform.localScale = new Vector3(fScale, fScale, fScale);
			m_titleForm.m_sprBackground.transform.localPosition = new Vector3(m_fMaxPos, m_vBasePosition.y, m_vBasePosition.z);
			// Starting the clock at AnimationTime makes the first Update end a sweep at once. It
			// snaps to m_fMaxPos, flips the direction to −1, and the first real sweep then runs
			// from max to min.
			m_fDTime = AnimationTime;
		}

		public void Update(float fDTime)
		{
			if (m_fMovingSize <= 0.0f)
			{
				return;
			}

			m_fDTime += fDTime;
			if (m_fDTime >= AnimationTime)
			{
				float fPos = 0.0f;
				if (m_nDirection > 0)
				{
					fPos = m_fMaxPos;
				}
				else
				{
					fPos = m_fMinPos;
				}
				m_titleForm.m_sprBackground.transform.localPosition = new Vector3(fPos, m_vBasePosition.y, m_vBasePosition.z);
				m_nDirection *= -1;
				m_fDTime = 0.0f;
			}
			else
			{
				float fRatio = m_fDTime / AnimationTime;
				float fPos = 0.0f;
				fRatio = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseInOutQuad, fRatio, 0.0f, 1.0f, 1.0f, 0.5f, 0.5f);
				if (m_nDirection > 0)
				{
					fPos = m_fMinPos + (m_fMaxPos - m_fMinPos) * fRatio;
				}
				else
				{
					fPos = m_fMaxPos + (m_fMinPos - m_fMaxPos) * fRatio;
				}
				m_titleForm.m_sprBackground.transform.localPosition = new Vector3(fPos, m_vBasePosition.y, m_vBasePosition.z);
			}
		}
	}

	public SpriteRenderer m_sprBackground;
	public ParticleSystem m_ptcSunshine;
	public Text m_postMaskText;

	public GameObject m_groupTitle;
	public GameObject m_groupMainButton;
	public List<Button> m_lstButton;
	/// <summary>
	/// OpenControl indexes buttons 0–3 and link images 0–2, so the inspector lists must hold at
	/// least that many.
	/// </summary>
	public Image[] m_imgButtonLink = new Image[3];
	private List<TextMeshProUGUI> m_lstButtonText = new List<TextMeshProUGUI>();
	public GameObject m_groupRateMore;
	public List<Button> m_lstButtonRateMore;	//< More Games, Rate Out!
	/// <summary>
	/// This is the resting local y of m_groupRateMore, read in Start before any tween moves it. The
	/// hide and show tweens use it as their reference.
	/// </summary>
	private float m_fBtnRateMoreYPosition;

	private TitleForm()
	{
		m_fsm = new Fsm<TitleForm>(this);
	}

	private Fsm<TitleForm> m_fsm;
	private IFsmState<TitleForm> m_stateOpen = new StateOpen();
	private IFsmState<TitleForm> m_stateNormal = new StateNormal();
	private IFsmState<TitleForm> m_stateShowPopup = new StateShowPopup();
	private IFsmState<TitleForm> m_statePopup = new StatePopup();
	private IFsmState<TitleForm> m_stateHidePopup = new StateHidePopup();
	private IFsmState<TitleForm> m_stateClose = new StateClose();

	private BackgroundAnimator m_backgroundAnimator;

	public void ClearResources()
	{

	}

	// Use this for initialization
	void Start () 
	{
		// The tint is read before anything changes it, so StateClose can restore it.
		m_originParticleColor = m_renderParticle.material.GetColor("_TintColor");
		ScreenInfo.GetInstance().MakeScreenInfo();
		m_fBtnRateMoreYPosition = m_groupRateMore.transform.localPosition.y;

		SoundManager.GetInstance().StopBgmSound(SoundIndex.GameMusic);
		if( SoundManager.GetInstance().PlaySound(SoundIndex.BackgroundMusic) == null)
		{
		}

		//< Set post-mask rect size equal to screen size
		m_postMaskText.GetComponent<RectTransform>().sizeDelta = new Vector2(ScreenInfo.GetInstance().screenWidth, ScreenInfo.GetInstance().screenHeight);

		m_backgroundAnimator = new BackgroundAnimator(this);

		m_fsm.PushState(m_stateOpen);
        // not support multi touch screen
		Input.multiTouchEnabled = false;
	}

	public void GameUpdate(float fDTime)
	{
		if (m_backgroundAnimator != null)
		{
			m_backgroundAnimator.Update(fDTime);
		}
		m_fsm.Update (fDTime);
	}

	public void HandleMessage(GameMsg msg)
	{
		m_fsm.HandleMessage (msg);
	}

	//< UI 액션들.
	public void OnClickContinue()
	{
		SoundManager.GetInstance().PlaySound(SoundIndex.Button);
		m_fsm.HandleMessage (GameMsg.None.SetMsgID(MsgID.GameMsg_TitleContinueGame));
	}

	public void OnClickQuickStart()
	{
		SoundManager.GetInstance().PlaySound(SoundIndex.Button);
		m_fsm.HandleMessage (GameMsg.None.SetMsgID(MsgID.GameMsg_TitleQuickStartGame));
	}

	public void OnClickSelectLevel()
	{
		SoundManager.GetInstance().PlaySound(SoundIndex.Button);
		m_fsm.HandleMessage( GameMsg.None.SetMsgID(MsgID.GameMsg_TitleSelectLevel));
	}

	public void OnClickMoreGame()
	{
		SoundManager.GetInstance().PlaySound(SoundIndex.Button);
		m_fsm.HandleMessage(GameMsg.None.SetMsgID(MsgID.GameMsg_BtnMoreGame));
	}

	public void OnClickRateGame()
	{
		SoundManager.GetInstance().PlaySound(SoundIndex.Button);
		m_fsm.HandleMessage(GameMsg.None.SetMsgID(MsgID.GameMsg_ReviewYes));
	}

	public void OnClickExit()
	{
		SoundManager.GetInstance().PlaySound(SoundIndex.Button);
		m_fsm.HandleMessage (GameMsg.None.SetMsgID(MsgID.GameMsg_TitleExit));
	}
	//******************************************* UI 상태 제어 메소드들.
	private void GoAwayControl(float fDelay = 0.0f)
	{
		// Hides the menu while the level popup is shown. The title and main buttons fade to 0 and
		// the rate/more group drops 100 local units, all over 1 s. Only the move tween reports
		// completion, which StateShowPopup waits for.
		float fTime = 1.0f;
		iTween.FadeTo (m_groupTitle, iTween.Hash ("a", 0, "time", fTime, "easeType", "easeOutQuint"));
		iTween.FadeTo (m_groupMainButton, iTween.Hash ("a", 0, "time", fTime, "easeType", "easeOutQuint"));
		iTween.MoveTo (m_groupRateMore, iTween.Hash ("y", (m_fBtnRateMoreYPosition - 100.0f), "time", fTime, "easeType", "easeOutQuint", "islocal", true, "oncompletetarget",gameObject,"oncomplete","HandleMessage","oncompleteparams",GameMsg.Create(MsgID.GameMsg_SceneAnimationCompleted)));
	}

	private void ComeInControl(float fDelay = 0.0f)
	{
		// Reverses GoAwayControl: it fades back to full alpha and returns the group to its saved
		// y. The move's completion message lets StateHidePopup pop itself.
		float fTime = 1.0f;
		iTween.FadeTo (m_groupTitle, iTween.Hash ("a", 1, "time", fTime));
		iTween.FadeTo (m_groupMainButton, iTween.Hash ("a", 1, "time", fTime));
		iTween.MoveTo (m_groupRateMore, iTween.Hash ("y", m_fBtnRateMoreYPosition, "time", fTime, "islocal", true,"oncompletetarget",gameObject,"oncomplete","HandleMessage","oncompleteparams",GameMsg.Create(MsgID.GameMsg_SceneAnimationCompleted)));
	}

	private void OpenControl()
	{
		// Staggered fade-in with these delays: title and rate group at 1 s; button 0 at 1.0;
		// button 1 and link 0 at 1.25; button 2 and link 1 at 1.45. With button 3 shown, button 3
		// and link 2 follow at 1.53. Labels then fade in over 0.1 s starting 0.5 s after the last
		// delay, at 2.03 s or 1.95 s.
		float fTime = 1.0f;
		iTween.FadeFrom(m_groupTitle, iTween.Hash("a", 0.0f, "time", fTime, "delay",1f));
		iTween.FadeFrom(m_groupRateMore, iTween.Hash("a", 0.0f, "time", fTime, "delay", 1f));

		float fTimeItem = 0.5f;
		float fDelayItemCome = 1.0f;
		float fDelayItemCurrent = 0.25f;
		TextMeshProUGUI lblItemText = m_lstButton[0].gameObject.GetComponentInChildren<TextMeshProUGUI>();
		// Each label is switched off while its button's fade is set up. The loop below switches it
		// back on with its own later fade.
		lblItemText.gameObject.SetActive(false);
		m_lstButtonText.Add(lblItemText);
		iTween.FadeFrom(m_lstButton[0].gameObject,iTween.Hash("a", 0.0f, "time",fTimeItem, "delay", fDelayItemCome)); //< 1.0f

		fDelayItemCome += fDelayItemCurrent;

		lblItemText = m_lstButton[1].gameObject.GetComponentInChildren<TextMeshProUGUI>();
		lblItemText.gameObject.SetActive(false);
		m_lstButtonText.Add(lblItemText);
		iTween.FadeFrom(m_lstButton[1].gameObject,iTween.Hash("a", 0.0f, "time",fTimeItem, "delay", fDelayItemCome));
		iTween.FadeFrom(m_imgButtonLink[0].gameObject,iTween.Hash("a", 0.0f, "time",fTimeItem, "delay", fDelayItemCome));

		// The gap between items shrinks by 20% each step: 0.25, then 0.2, then 0.16.
		fDelayItemCurrent *= 0.8f;
		fDelayItemCome += fDelayItemCurrent;

		lblItemText = m_lstButton[2].gameObject.GetComponentInChildren<TextMeshProUGUI>();
		lblItemText.gameObject.SetActive(false);
		m_lstButtonText.Add(lblItemText);
		iTween.FadeFrom(m_lstButton[2].gameObject, iTween.Hash ("a", 0.0f, "time",fTimeItem, "delay", fDelayItemCome));

		fDelayItemCurrent *= 0.8f;

		if( m_lstButton[3].gameObject.activeSelf)
		{
			iTween.FadeFrom(m_imgButtonLink[1].gameObject,iTween.Hash("a", 0.0f, "time",fTimeItem, "delay", fDelayItemCome));

			// Button 3 follows link 1 by half the current gap, 0.08 s.
			fDelayItemCome += fDelayItemCurrent/2.0f;

			lblItemText = m_lstButton[3].gameObject.GetComponentInChildren<TextMeshProUGUI>();
			lblItemText.gameObject.SetActive(false);
			m_lstButtonText.Add(lblItemText);
			iTween.FadeFrom(m_lstButton[ 3].gameObject, iTween.Hash ("a", 0.0f, "time",fTimeItem, "delay", fDelayItemCome));

			// This fade ends at 1.53 + 0.5 = 2.03 s and sends GameMsg_JalretecButtonCompleted, so
			// StateOpen switches to StateNormal before the last label's fade ends at 2.13 s. That
			// later message falls into StateNormal's default case.
			iTween.FadeFrom(m_imgButtonLink[2].gameObject,iTween.Hash("a", 0.0f, "time",fTimeItem, "delay", fDelayItemCome, "oncompletetarget", gameObject, "oncomplete", "HandleMessage", "oncompleteparams", GameMsg.Create(MsgID.GameMsg_JalretecButtonCompleted).SetObject(lblItemText)));
		}
		else
		{
			iTween.FadeFrom(m_imgButtonLink[1].gameObject,iTween.Hash("a", 0.0f, "time",fTimeItem, "delay", fDelayItemCome));
		}
		
		for (int i = 0; i < m_lstButtonText.Count; i++)
		{
			m_lstButtonText[i].gameObject.SetActive(true);
			// Only the last label's fade reports completion. Without button 3, this is the message
			// that ends StateOpen.
			if (i == (m_lstButtonText.Count - 1))
			{
				iTween.FadeFrom (m_lstButtonText[i].gameObject,iTween.Hash ("a", 0.0f, "time",0.1f,"easeType", "easeOutQuad", "delay", fTimeItem + fDelayItemCome,"oncompletetarget",gameObject,"oncomplete","HandleMessage","oncompleteparams",GameMsg.Create(MsgID.GameMsg_JalretecButtonCompleted)));
			}
			else
			{
				iTween.FadeFrom (m_lstButtonText[i].gameObject,iTween.Hash ("a", 0.0f, "time", 0.1f, "easeType", "easeOutQuad", "delay", fTimeItem + fDelayItemCome));
			}
		}
	}
	
	//******************************************* FSM의 상태 정의들.
	public class StateOpen : IFsmState<TitleForm>
	{
		public override void Enter(GameMsg msg)
		{
			// Without a save file, button 3 and its link image are hidden before OpenControl runs,
			// and OpenControl then takes its shorter branch.
			if( !GameMediator.SaveFileExist())
			{
				m_owner.m_lstButton[3].gameObject.SetActive(false);
				m_owner.m_imgButtonLink[2].gameObject.SetActive(false);
			}
            
			iTween.FadeFrom(m_owner.m_sprBackground.gameObject, iTween.Hash("alpha",0,"easeType","easeOutQuad", "time",0.8f));
			m_owner.OpenControl();
		}

		public override void HandleMessage(GameMsg msg)
		{
			switch (msg.m_id)
			{
				case MsgID.GameMsg_JalretecButtonCompleted:
					{
						m_owner.m_fsm.PopAndPushState (m_owner.m_stateNormal);
					}
					break;
				default:
					{
					}
					break;
			}
		}
	}

	public class StateNormal : IFsmState<TitleForm>
	{
		public override void Enter(GameMsg msg)
		{
			// The post-mask text is off while StateNormal is current, and Exit turns it back on
			// when the form leaves this state.
			m_owner.m_postMaskText.gameObject.SetActive(false);
		}

		public override void HandleMessage(GameMsg msg)
		{
			switch (msg.m_id)
			{
				case MsgID.GameMsg_TitleContinueGame:
					{
						m_owner.m_fsm.PopAndPushState (m_owner.m_stateClose);
					}
					break;
				case MsgID.GameMsg_ReviewYes:
					{
						SocialManager.GetInstance().OpenReviewPage();
					}
					break;
				case MsgID.GameMsg_BtnMoreGame:
					{
						SocialManager.GetInstance().OpenMoreGame();
					}
					break;
				case MsgID.GameMsg_TitleQuickStartGame:
					{
						// Quick start discards the save file and picks a level before the closing
						// sequence loads the game form.
						GameMediator.RemoveSaveFile ();
						GameDB.GetInstance().SetPlayingLevelWithMinimumUnPlayedGame();
						m_owner.m_fsm.PopAndPushState (m_owner.m_stateClose);
					}
					break;
				case MsgID.GameMsg_TitleSelectLevel:
					{
						// The stage list is pushed as a new form, and StatePopup then hides this
						// menu while it is shown.
						FormManager.GetInstance().PushFormBack(GameObject.Instantiate(ResourceManager.GetInstance().m_stageListPopup));
						m_owner.m_fsm.PopAndPushState(m_owner.m_statePopup);
					}
					break;
				case MsgID.GameMsg_TitleExit:
				case MsgID.System_OnKeyBack:
					{
						Process.GetCurrentProcess().Kill();             //< 프로세스 강제 끝냄.
					}
					break;
				default:
					{
					}
					break;
			}
		}

		public override void Exit()
		{
			m_owner.m_postMaskText.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// A transient state pushed on top of StatePopup. It plays GoAwayControl and pops itself on the
	/// move's completion; StatePopup's Resume acts only when StateHidePopup is popped.
	/// </summary>
	public class StateShowPopup : IFsmState<TitleForm>
	{
		public override void Enter(GameMsg msg)
		{
			m_owner.GoAwayControl (0.1f);
		}

		public override void HandleMessage (GameMsg msg)
		{
			switch (msg.m_id)
			{
				case MsgID.GameMsg_SceneAnimationCompleted:
					{
						m_owner.m_fsm.PopState ();
					}
					break;
				default:
					{
					}
					break;
			}
		}
	}

	public class StatePopup : IFsmState<TitleForm>
	{
		public override void Enter(GameMsg msg)
		{
			m_owner.m_fsm.PushState (m_owner.m_stateShowPopup);
		}

		public override void HandleMessage (GameMsg msg)
		{
			switch (msg.m_id)
			{
				case MsgID.GameMsg_FormEnterForeground:
					{
						m_owner.m_fsm.PushState (m_owner.m_stateHidePopup);
						break;
					}
				// GameMsg_StartNewGame discards the save file and goes to StateClose without first
				// showing the menu again.
				case MsgID.GameMsg_StartNewGame:
					{
						GameMediator.RemoveSaveFile ();
						m_owner.m_fsm.PopAndPushState (m_owner.m_stateClose);
					}
					break;
				default:
					{
						break;
					}
			}
		}

		public override void Resume (IFsmState<TitleForm> poppedState)
		{
			// Once StateHidePopup has replayed the menu and popped itself, StatePopup is replaced
			// by StateNormal. This completes the cycle Normal → Popup with ShowPopup → Popup with
			// HidePopup → Normal.
			if (poppedState == m_owner.m_stateHidePopup)
				m_owner.m_fsm.PopAndPushState (m_owner.m_stateNormal);
		}
	}

	public class StateHidePopup : IFsmState<TitleForm>
	{
		public override void Enter(GameMsg msg)
		{
			m_owner.ComeInControl (0.1f);
		}

		public override void HandleMessage (GameMsg msg)
		{
			switch (msg.m_id)
			{
				case MsgID.GameMsg_SceneAnimationCompleted:
					{
						m_owner.m_fsm.PopState ();
					}
					break;
				default:
					{
					}
					break;
			}
		}
	}

	public class StateClose : IFsmState<TitleForm>
	{
		/// <summary>
		/// This is 0 until the game form has been pushed, then 1, so the push and the fade-out
		/// start just once.
		/// </summary>
		private int m_nStep;
		private float m_fAnimationTime;

		private const float ParticleFadeOutTime = 0.5f;
		private float m_fDTimeParticle;
		private bool m_bParticleFadeOutCompleted;

		public override void Enter(GameMsg msg)
		{
			m_nStep = 0;
			m_fAnimationTime = 0.0f;
			
			m_fDTimeParticle = 0.0f;
			m_bParticleFadeOutCompleted = false;
		}

		public override void Update (float fDTime)
		{
			// Two timelines share this Update. The particle tint fades out over 0.5 s, and after
			// 0.15 s the game form is pushed and this form starts a 1 s fade.
			if (!m_bParticleFadeOutCompleted)
			{
				m_fDTimeParticle += fDTime;
				if (m_fDTimeParticle >= ParticleFadeOutTime)
				{
					// When the fade is done, the particle object is disabled and the saved tint is
					// written back, so the material has its original alpha again.
					m_bParticleFadeOutCompleted = true;
					m_owner.m_ptcSunshine.gameObject.SetActive (false);
					m_owner.m_renderParticle.material.SetColor("_TintColor", m_owner.m_originParticleColor);
				}
				else
				{
					float fRatio = m_fDTimeParticle / ParticleFadeOutTime;
					fRatio = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseInCubic, fRatio, 0.0f, 1.0f, 1.0f, 0.5f, 0.5f);

					m_owner.m_renderParticle.material.SetColor("_TintColor", new Color(m_owner.m_originParticleColor.r, m_owner.m_originParticleColor.g, m_owner.m_originParticleColor.b, m_owner.m_originParticleColor.a * (1.0f - fRatio)));
				}
			}

			if (m_nStep == 0)
			{
				m_fAnimationTime += fDTime;
				if (m_fAnimationTime > 0.15f)
				{
					m_fAnimationTime = 0.0f;
					m_nStep++;

					FormManager.GetInstance ().PushFormBack(GameObject.Instantiate(ResourceManager.GetInstance().m_gameForm));
					// The form is marked not message-acceptable in FormManager while the game form
					// takes over. iTween's oncomplete still calls this object's HandleMessage
					// directly, so the fade's completion arrives.
					FormManager.GetInstance().SetFormMessageAcceptable(m_owner, false);
					iTween.FadeTo(m_owner.gameObject, iTween.Hash("alpha", 0, "time", 1, "oncompletetarget", m_owner.gameObject, "oncomplete", "HandleMessage", "oncompleteparams", GameMsg.Create(MsgID.GameMsg_SceneAnimationCompleted)));
				}
			}
		}

		public override void HandleMessage (GameMsg msg)
		{
			switch (msg.m_id)
			{
				case MsgID.GameMsg_SceneAnimationCompleted:
					{
						// Once faded out, the title form is removed and the title music is swapped
						// for the game music.
						FormManager.GetInstance().PopFormByObject(m_owner, MsgID.None);
						SoundManager.GetInstance().StopBgmSound(SoundIndex.BackgroundMusic);
						SoundManager.GetInstance().PlaySound(SoundIndex.GameMusic);
					}
					break;
				default:
					{
					}
					break;
			}
		}
	}
}
