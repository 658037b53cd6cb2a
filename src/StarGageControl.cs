/*
 * Shows a board's score gauge and three stars. Init binds a GameBoard and sets the fill and stars
 * from its data, and GameUpdate then syncs both each frame. Reset unbinds the board and clears
 * everything, which makes GameUpdate return early. Each earned star carries a twinkle particle
 * parented under its image, and these are hidden while FormManager reports more than one stacked
 * form.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarGageControl : MonoBehaviour, IUpdateAble
{
	GameBoard m_gameBoard;

	public Image m_sliderScore;
	public Sprite[] m_starSprite = new Sprite[2];
	public Image[] m_imgStars = new Image[3];

	ParticleSystem[] m_ptcStarTwinkle = new ParticleSystem[3];

	// Start is called before the first frame update
	void Start()
	{
		float fWidth = m_sliderScore.GetComponent<RectTransform>().rect.width;
		for (int i = 0; i < 3; ++i)
		{
			// Maps a 0 to 1 ratio onto the slider around its centre. With width 400, ratio 0.25
			// gives -100 and ratio 1 gives 200.
			float fPos = BoardData.StarPosInGage[i] * fWidth - (fWidth / 2);
			m_imgStars[i].transform.localPosition = new Vector3(fPos, 19, 0);
		}
	} 

	public void Init(GameBoard gameBoard)
	{
		m_gameBoard = gameBoard;
		m_sliderScore.fillAmount = m_gameBoard.boardData.gageRatio;
		for (int i = 0; i < 3; ++i)
		{
			DetachStarTwinkleParticle(i);
		}
		for (int i = 0; i < 3; ++i)
		{
			if (i < m_gameBoard.boardData.starCount)
			{
				m_imgStars[i].sprite = m_starSprite[1];
				AttachStarTwinkleParticle(i);
			}
			else
			{
				m_imgStars[i].sprite = m_starSprite[0];
			}
		}
	}

	void AttachStarTwinkleParticle(int nStarIndex)
	{
		// Creates at most one particle per star. Repeated calls while the slot is filled do
		// nothing, which lets GameUpdate call this every frame.
		if (m_ptcStarTwinkle[nStarIndex] == null)
		{
			ParticleSystem ptcStarTwinkle = Instantiate(ResourceManager.GetInstance().m_ptcStarGageTwinkle);
			GameUtil.TransformSetParent(m_imgStars[nStarIndex].transform, ptcStarTwinkle.transform);
			ptcStarTwinkle.transform.localPosition = new Vector3(0, 0, 0);
			ptcStarTwinkle.transform.localScale = new Vector3(2, 2, 2);

			m_ptcStarTwinkle[nStarIndex] = ptcStarTwinkle;
		}
	}

	void DetachStarTwinkleParticle(int nStarIndex)
	{
		if (m_imgStars[nStarIndex] != null)
		{
			// Removes every child of the star image, not only the particle, then clears the slot
			// so a later attach creates a new one.
			GameUtil.DestroyAllChildren(m_imgStars[nStarIndex].gameObject);
			m_ptcStarTwinkle[nStarIndex] = null;
		}
	}

	public void DetachAllStarTwinkleParticle()
	{
		for (int i = 0; i < m_ptcStarTwinkle.Length; ++i)
		{
			DetachStarTwinkleParticle(i);
		}
	}

	public void Reset()
	{
		m_gameBoard = null;
		m_sliderScore.fillAmount = 1f;
		for (int i = 0; i < 3; ++i)
		{
			m_imgStars[i].sprite = m_starSprite[0];
			DetachStarTwinkleParticle(i);
		}
	}

	public void GameUpdate(float fDTime)
	{
		if (m_gameBoard == null) return;

		if (FormManager.GetInstance().stackCount > 1)
		{
			for (int i = 0; i < 3; ++i)
			{
				if (m_ptcStarTwinkle[i] != null && m_ptcStarTwinkle[i].gameObject.activeSelf)
				{
					m_ptcStarTwinkle[i].gameObject.SetActive(false);
				}
			}
		}
		else
		{
			for (int i = 0; i < 3; ++i)
			{
				if (m_ptcStarTwinkle[i] != null && !m_ptcStarTwinkle[i].gameObject.activeSelf)
				{
					m_ptcStarTwinkle[i].gameObject.SetActive(true);
				}
			}
		}

		m_sliderScore.fillAmount = m_gameBoard.boardData.gageRatio;
		for (int i = 0; i < 3; ++i)
		{
			if (i < m_gameBoard.boardData.starCount)
			{
				// Comparing sprites makes the swap and the scale-from tween run only on the frame
				// a star is first earned.
				if (m_imgStars[i].sprite != m_starSprite[1])
				{
					m_imgStars[i].sprite = m_starSprite[1];
					iTween.ScaleFrom(m_imgStars[i].gameObject, iTween.Hash("scale", new Vector3(0.8f, 0.8f, 0.8f), "easeType", "easeOutBack", "time", 0.5f));
				}
				AttachStarTwinkleParticle(i);
			}
			else
			{
				if (m_imgStars[i].sprite != m_starSprite[0])
				{
					m_imgStars[i].sprite = m_starSprite[0];
					DetachStarTwinkleParticle(i);
				}
			}
		}
	}
}
