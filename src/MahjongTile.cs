/*
 * Drives one board tile through a state machine whose states (normal, picked, hinting, matching,
 * refused, undo, dead) each add the tile to a shared static list on entry and remove it on exit.
 * Callers build the tile with Create or CreateFromFile, and Start then chooses the dead or normal
 * state. After that, outside code ticks GameUpdate and sends messages through HandleMessage, which
 * the top state turns into transitions. Colour flows from a per-state target, through a smoothed
 * copy, into a final colour shaded by layer or open status and multiplied by the board tint. While
 * a tile flies or fades, its sorting order is lifted by a fixed offset so it draws above the rest.
 */
using System.Collections.Generic;
using UnityEngine;

public class MahjongTile : MonoBehaviour, IUpdateAble, IMsgAble
{
	/// <summary>
	/// Offset added to a tile's sorting order while it animates above the board. The spriteOrder
	/// setter treats any order at or above this value as raised and leaves it alone.
	/// </summary>
	public const int m_nDeadTileStartSpriteOrder = 1000;
		
	#region member variables
	private GameBoard		m_gameBoard = null;
	private TileData		m_tileData = null;
	private SpriteRenderer	m_compSpriteRenderer = null;

	private Vector3			m_vBasePosition = Vector3.zero;

	/// <summary>
	/// Only read by UpdateTileColor when the board highlight is on: closed tiles are dimmed to half
	/// brightness there.
	/// </summary>
	private bool			m_bOpen = false;

	/// <summary>
	/// Last order passed to the spriteOrder setter, kept even when the renderer is not updated, so
	/// StateUndo can restore it once its flight ends.
	/// </summary>
	private int				m_nTargetSpriteOrder = 0;

	/// <summary>
	/// Colour chain: each state sets the target, the lerp colour eases toward it, and the final
	/// colour eases toward a shaded form of the lerp colour before it reaches the renderer.
	/// </summary>
	private Vector4			m_vTargetColor = new Vector4();
	private Vector4			m_vLerpColor = new Vector4();
	private Vector4			m_vFinalColor = new Vector4();

	private bool			m_bTestOpen = false;

	#region for animation
	float					m_fDelayTime;
	float					m_fElapsedTime;
	float					m_fAnimationTime;
	bool					m_bAnimationCompleted;
	float					m_fVelocity;

	BoardPos				m_nextBoardPos = new BoardPos();
	
	Vector3					m_vStartPosition = Vector3.zero;
	Vector3					m_vEndPosition = Vector3.zero;
	Vector3					m_vDirection = Vector3.zero;
	#endregion
	#endregion

	#region data class
	[System.Serializable]
	public class TileData
	{
		public		int		m_nTileType;
		public		int		m_nSubTileType;
		public		bool	m_bDead;
		public		BoardPos m_boardPos = new BoardPos();

		public TileData()
		{
			m_nTileType = 0;
			m_nSubTileType = 0;
			m_bDead = false;
		}

		public TileData(
			int posX, 
			int posY, 
			int posH, 
			int nTileType,
			bool bDead
			)
		{
			m_boardPos.Set(posX,posY,posH);
			m_nTileType = nTileType;
			m_nSubTileType = 0;
			m_bDead = bDead;
		}
	}
	#endregion

	#region state machine
	/// <summary>
	/// Each state instance below is owned by this tile alone. State-local fields such as particle
	/// handles therefore belong to this tile and survive between visits to that state.
	/// </summary>
	Fsm<MahjongTile>						m_fsm;
	private IFsmState<MahjongTile>			m_stateNormal				= new StateNormal();
	private IFsmState<MahjongTile>			m_statePicked				= new StatePicked();
	private IFsmState<MahjongTile>			m_stateMatching				= new StateMatching();
	private IFsmState<MahjongTile>			m_stateMatchingSimple		= new StateMatchingSimple();
	private IFsmState<MahjongTile>			m_stateHinting				= new StateHinting();
	private IFsmState<MahjongTile>			m_stateUndo					= new StateUndo();
	private IFsmState<MahjongTile>			m_stateDead					= new StateDead();
	private IFsmState<MahjongTile>			m_stateUnMatching			= new StateUnMatching();
	private IFsmState<MahjongTile>			m_stateSideUnMatching		= new StateSideUnMatching();
	#endregion

	#region static variables
	/// <summary>
	/// Shared across every tile. Each state's Enter adds the owner and its Exit removes it, so a
	/// tile sits in exactly the list of its current top state.
	/// </summary>
	public static List<MahjongTile>			m_lstNormalTile				= new List<MahjongTile>();
	public static List<MahjongTile>			m_lstPickedTile				= new List<MahjongTile>();
	public static List<MahjongTile>			m_lstMatchingTile			= new List<MahjongTile>();
	public static List<MahjongTile>			m_lstUnMatchingTile			= new List<MahjongTile>();
	public static List<MahjongTile>			m_lstSideUnMatchingTile		= new List<MahjongTile>();
	public static List<MahjongTile>			m_lstHintingTile			= new List<MahjongTile>();
	public static List<MahjongTile>			m_lstUndoTile				= new List<MahjongTile>();
	public static List<MahjongTile>			m_lstDeadTile				= new List<MahjongTile>();

	/// <summary>
	/// Cycling counters used by Create for tile types 35 and 36. They hand out sub types 0,1,2,3
	/// and then wrap back to 0.
	/// </summary>
	public static int						m_nSeasonTileSeq			= 0;
	public static int						m_nFlowerTileSeq			= 0;
	#endregion

	#region constructors
	private MahjongTile()
	{
		m_fsm = new Fsm<MahjongTile>(this);
	}
	#endregion

	#region properties
	public bool isMatchingTile
	{
		get
		{
			// Covers both match animations, so colour handling in UpdateTileColor treats them
			// alike.
			return (m_fsm.topState == m_stateMatching || m_fsm.topState == m_stateMatchingSimple);
		}
	}
	
	public bool isNormalTile
	{
		get
		{
			return (m_fsm.topState == m_stateNormal);
		}
	}

	public MahjongTile.TileData tileData
	{
		get
		{
			return m_tileData;
		}
	}

	public BoardPos boardPos
	{
		get
		{
			return m_tileData.m_boardPos;
		}
		set
		{
			m_tileData.m_boardPos.Set(value);
			m_vBasePosition = GameBoard.GetTileBasePosition(this);
		}
	}

	public BoardPos nextBoardPos
	{
		get
		{
			return m_nextBoardPos;
		}
		set
		{
			m_nextBoardPos.Set(value);
		}
	}

	public Vector3 basePosition
	{
		get
		{
			return m_vBasePosition;
		}
	}

	public Vector3 currentPosition
	{
		get
		{
			return this.gameObject.transform.localPosition;
		}
		set
		{
			this.gameObject.transform.localPosition = value;
		}
	}

	public int tileType
	{
		get
		{
			return m_tileData.m_nTileType;
		}
		set
		{
			m_tileData.m_nTileType = value;
		}
	}

	public int subTileType
	{
		get
		{
			return m_tileData.m_nSubTileType;
		}
		set
		{
			m_tileData.m_nSubTileType = value;
		}
	}
	
	public bool isOpen
	{
		get
		{
			return m_bOpen;
		}
		set
		{
			m_bOpen = value;
		}
	}

	public bool isPickEnable
	{
		get
		{
			// Uses non-short-circuit bool OR. The result is true only in Normal, Picked or
			// Hinting, because every animating, refused, undo or dead state blocks picking.
			return !(	  m_fsm.topState == m_stateMatching 
						| m_fsm.topState == m_stateMatchingSimple 
						| m_fsm.topState == m_stateUnMatching 
						| m_fsm.topState == m_stateSideUnMatching 
						| m_fsm.topState == m_stateUndo 
						| m_fsm.topState == m_stateDead);
		}
	}

	public bool isDead
	{
		get
		{
			return m_tileData.m_bDead;
		}
		set
		{
			m_tileData.m_bDead = value;
		}
	}
	
	public SpriteRenderer compSpriteRenderer
	{
		get
		{
			// Fetched lazily because UpdateTileColor may run through this property before Start
			// has cached the renderer.
			if(m_compSpriteRenderer == null)
				m_compSpriteRenderer = GetComponent<SpriteRenderer>();

			return m_compSpriteRenderer;
		}
	}

	public int spriteOrder
	{
		get
		{
			return m_compSpriteRenderer.sortingOrder;
		}
		set
		{
			m_nTargetSpriteOrder = value;

			// A tile lifted by matching or undo (order 1000 or more) keeps its raised order. For
			// example, a tile at 12 that started matching shows 1012. Setting 15 now only records
			// 15 in m_nTargetSpriteOrder.
			if( m_compSpriteRenderer.sortingOrder < m_nDeadTileStartSpriteOrder )
			{
				m_compSpriteRenderer.sortingOrder = value;
			}

		}
	}
	
	public bool testOpen
	{
		get
		{
			return m_bTestOpen;
		}
		set
		{
			m_bTestOpen = value;
		}
	}
	
	#region animation properties
	public float delayTime
	{
		get
		{
			return m_fDelayTime;
		}
		set
		{
			m_fDelayTime = value;
		}
	}

	public float elapsedTime
	{
		get
		{
			return m_fElapsedTime;
		}
		set
		{
			m_fElapsedTime = value;
		}
	}

	public float animationTime
	{
		get
		{
			return m_fAnimationTime;
		}
		set
		{
			m_fAnimationTime = value;
		}
	}

	public bool animationCompleted
	{
		get
		{
			return m_bAnimationCompleted;
		}
		set
		{
			m_bAnimationCompleted = value;
		}
	}

	public Vector3 startPosition
	{
		get
		{
			return m_vStartPosition;
		}
		set
		{
			m_vStartPosition.Set(value.x,value.y,value.z);
		}
	}

	public Vector3 endPosition
	{
		get
		{
			return m_vEndPosition;
		}
		set
		{
			m_vEndPosition.Set(value.x,value.y,value.z);
		}
	}

	public Vector3 direction
	{
		get
		{
			return m_vDirection;
		}
		set
		{
			m_vDirection.Set(value.x,value.y,value.z);
		}
	}

	public float velocity
	{
		get
		{
			return m_fVelocity;
		}
		set
		{
			m_fVelocity = value;
		}
	}

	#endregion

	#endregion
	
	#region unity callback functions
	void Start()
	{
		// The renderer must be cached before SetTileSprite uses it. m_tileData must already be set
		// by Create or CreateFromFile, because it is read here.
		m_compSpriteRenderer = GetComponent<SpriteRenderer>();
		SetTileSprite();

		if( m_tileData.m_bDead )
		{
			m_fsm.PushState(m_stateDead);
		}
		else
		{
			m_fsm.PushState(m_stateNormal);
		}
	}
	#endregion

	#region static methods
	/// <summary>
	/// Clears every state list and resets both sub type counters to 0. Without this, tiles from an
	/// earlier board would stay listed and the counters would continue from where they stopped.
	/// </summary>
	public static void ResetStaticVariable()
	{
		m_lstNormalTile.Clear();
		m_lstPickedTile.Clear();
		m_lstMatchingTile.Clear();
		m_lstUnMatchingTile.Clear();
		m_lstSideUnMatchingTile.Clear();
		m_lstHintingTile.Clear();
		m_lstUndoTile.Clear();
		m_lstDeadTile.Clear();

		m_nSeasonTileSeq = 0;
		m_nFlowerTileSeq = 0;
	}
	#endregion

	#region member methods
	public void Create(GameBoard gameBoard, MahjongTile.TileData tileData)
	{
		InitMember();

		m_gameBoard = gameBoard;
		m_tileData = tileData;

		// Type 35 takes the next value of its own counter as its sub type. Four tiles created in a
		// row get 0,1,2,3, and a fifth gets 0 again. Type 36 follows the same pattern with its own
		// counter.
		if( m_tileData.m_nTileType == (int)MahjongTileType.TYPE_SEASON )
		{
			m_tileData.m_nSubTileType = m_nSeasonTileSeq;
			m_nSeasonTileSeq++;

			if( m_nSeasonTileSeq > 3 )
			{
				m_nSeasonTileSeq = 0;
			}
		}
		else if( m_tileData.m_nTileType == (int)MahjongTileType.TYPE_FLOWER )
		{
			m_tileData.m_nSubTileType = m_nFlowerTileSeq;
			m_nFlowerTileSeq++;

			if( m_nFlowerTileSeq > 3 )
			{
				m_nFlowerTileSeq = 0;
			}
		}

		// The base position depends on board position and so on m_tileData. That is why it is
		// computed only after the data is assigned. The tile is snapped there straight away.
		m_vBasePosition = GameBoard.GetTileBasePosition(this);
		this.transform.localPosition = m_vBasePosition;
	}

	/// <summary>
	/// Unlike Create, this keeps the stored sub type and leaves the shared counters untouched, so
	/// loaded tiles keep their saved pictures.
	/// </summary>
	public void CreateFromFile(GameBoard gameBoard, MahjongTile.TileData tileData)
	{
		InitMember();

		m_gameBoard = gameBoard;
		m_tileData = tileData;
		
		m_vBasePosition = GameBoard.GetTileBasePosition(this);
		this.transform.localPosition = m_vBasePosition;
	}

	/// <summary>
	/// Starts all three colour stages at opaque white, so a new tile shows no fade-in.
	/// </summary>
	private void InitMember()
	{
		m_bOpen = false;

		m_vTargetColor.Set(1.0f,1.0f,1.0f,1.0f);
		m_vLerpColor.Set(1.0f,1.0f,1.0f,1.0f);
		m_vFinalColor.Set(1.0f,1.0f,1.0f,1.0f);
	}

	public void GameUpdate(float fDTime)
	{
		m_fsm.Update(fDTime);
	}

	private void SetTileSprite()
	{
		m_compSpriteRenderer.sprite	= ResourceManager.GetInstance().GetTileSprite(tileType,subTileType);
	}

	/// <summary>
	/// Art changes are handled here whatever the state. Every other message goes to the top state,
	/// which decides on any transition.
	/// </summary>
	public void HandleMessage(GameMsg msg)
	{
		switch( msg.m_id )
		{
		case MsgID.GameMsg_TileArtChanged:
			SetTileSprite();
			break;
		default:
			m_fsm.HandleMessage(msg);
			break;
		}
	}

	public void SetTargetColor(float r, float g, float b, float a)
	{
		m_vTargetColor.Set(r,g,b,a);
	}

	/// <summary>
	/// Each channel moves 10*fDTime of its remaining gap per call and snaps once the gap is below
	/// 0.01. For example, with fDTime 0.02 a gap of 0.5 shrinks by 0.1 to 0.4. The snap is what
	/// lets the matching states test alpha against Mathf.Epsilon and still see an exact zero.
	/// </summary>
	public void UpdateTileColor(float fDTime, bool bOriginColor)
	{
		for(int i=0 ; i<4 ; i++)
		{
			float fDiff = m_vTargetColor[i] - m_vLerpColor[i];

			if( Mathf.Abs(fDiff) < 0.01f )
			{
				m_vLerpColor[i] = m_vTargetColor[i];
			}
			else
			{
				fDiff = (fDiff * fDTime) * 10;
				m_vLerpColor[i] += fDiff;
			}
		}

		// Matching tiles and callers asking for the original colour skip all shading, so they show
		// at full brightness.
		if( isMatchingTile || bOriginColor )
		{
			for(int i=0 ; i<4 ; i++)
			{
				float fDiff = m_vLerpColor[i] - m_vFinalColor[i];

				if( Mathf.Abs(fDiff) < 0.01f )
				{
					m_vFinalColor[i] = m_vLerpColor[i];
				}
				else
				{
					fDiff = (fDiff * fDTime) * 10;
					m_vFinalColor[i] += fDiff;
				}
			}
		}
		else
		{
			// With highlight on, a closed tile's RGB eases toward half of the lerp colour and an
			// open tile's toward the full lerp colour. Alpha is handled after both branches.
			if( m_gameBoard.tileHighlightOn == true )
			{
				float fDarkRatio = 0.5f;
				
				for(int i=0 ; i<3 ; i++)
				{
					if( m_bOpen == false )
					{
						float fDiff = m_vLerpColor[i] * fDarkRatio - m_vFinalColor[i];
						
						if( Mathf.Abs(fDiff) < 0.01f )
						{
							m_vFinalColor[i] = m_vLerpColor[i] * fDarkRatio;
						}
						else
						{
							fDiff = (fDiff * fDTime) * 10;
							m_vFinalColor[i] += fDiff;
						}
					}
					else
					{
						float fDiff = m_vLerpColor[i] - m_vFinalColor[i];
						
						if( Mathf.Abs(fDiff) < 0.01f )
						{
							m_vFinalColor[i] = m_vLerpColor[i];
						}
						else
						{
							fDiff = (fDiff * fDTime) * 10;
							m_vFinalColor[i] += fDiff;
						}
					}
				}
			}
			else
			{
				// Shadow option 0 gives a floor of 0.4 and option 1 gives 0.8. Brightness then
				// rises linearly with layer. For example, with floor 0.4, layer 0 and layoutHeight
				// 5, the result is 0.4+0.6*1/5 = 0.52 of the lerp colour. The top layer (h=4)
				// reaches 1.0.
				float DARKEST_START_COLOR = 0.4f;
				float DARKEST_END_COLOR = 0.8f;
				DARKEST_START_COLOR += ( (DARKEST_END_COLOR - DARKEST_START_COLOR) * GameOption.GetInstance().tileShadowRatio );
				
				for(int i=0 ; i<3 ; i++)
				{
					float fColor = (DARKEST_START_COLOR + (1.0f-DARKEST_START_COLOR) * (float)(boardPos.h+1)/(float)m_gameBoard.layoutHeight) * m_vLerpColor[i];
					
					float fDiff = fColor - m_vFinalColor[i];
					
					if( Mathf.Abs(fDiff) < 0.01f )
					{
						m_vFinalColor[i] = fColor;
					}
					else
					{
						fDiff = (fDiff * fDTime) * 10;
						m_vFinalColor[i] += fDiff;
					}
				}
			}

			{
				// Alpha is never shaded, so it always follows the lerp alpha.
				float fDiff = m_vLerpColor[3] - m_vFinalColor[3];
				
				if( Mathf.Abs(fDiff) < 0.01f )
				{
					m_vFinalColor[3] = m_vLerpColor[3];
				}
				else
				{
					fDiff = (fDiff * fDTime) * 10;
					m_vFinalColor[3] += fDiff;
				}
			}
		}

		// The board's tint multiplies every channel, so a tint alpha of 0 hides tiles even at full
		// final alpha.
		compSpriteRenderer.color = new Vector4(	m_vFinalColor[0]*m_gameBoard.m_vTintColor[0],
												m_vFinalColor[1]*m_gameBoard.m_vTintColor[1],
												m_vFinalColor[2]*m_gameBoard.m_vTintColor[2],
												m_vFinalColor[3]*m_gameBoard.m_vTintColor[3]);

		// A tile hides itself once fully transparent and shows again when alpha returns. Dead and
		// Undo are excluded: Dead must stay hidden, and Undo activates the tile while its final
		// alpha is still 0, which would otherwise hide it again at once.
		if( compSpriteRenderer.color.a <= 0 && this.gameObject.activeSelf == true )
		{
			if( m_fsm.topState != m_stateDead && m_fsm.topState != m_stateUndo )
			{
				this.gameObject.SetActive(false);
			}
		}
		else if( compSpriteRenderer.color.a > 0 && this.gameObject.activeSelf == false )
		{
			if( m_fsm.topState != m_stateDead && m_fsm.topState != m_stateUndo )
			{
				this.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// The game option chooses the flying match animation or the simple shrink-and-fade. Either
	/// way, the message is passed on so the state can read its partner tile and flag.
	/// </summary>
	private void PopAndPushMatchingState(GameMsg msg)
	{
		if( GameOption.GetInstance().useMatchAnimation == true )
		{
			m_fsm.PopAndPushState( m_stateMatching, msg );
		}
		else
		{
			m_fsm.PopAndPushState( m_stateMatchingSimple, msg );
		}
	}

	private void MakePickOneShotParticle()
	{
		ParticleSystem pickOneShot = Object.Instantiate(ResourceManager.GetInstance().m_ptcTilePickOneShot);

		// The particle is parented to the board, not the tile, so it stays where it spawned and
		// survives the tile being deactivated.
		GameUtil.TransformSetParent( m_gameBoard.transform, pickOneShot.transform );
		pickOneShot.transform.localPosition = this.transform.localPosition;
		pickOneShot.transform.localScale = new Vector3(1.1f,1.1f,1.1f);
	}
	#endregion
	
	#region state classes
	/// <summary>
	/// normal
	/// </summary>
	public class StateNormal : IFsmState<MahjongTile>
	{
		public StateNormal()
		{
		}
		
		#region override methods
		public override void Enter(GameMsg msg)
		{
			// Resets the target to white, undoing tints left by picked or refused states.
			m_lstNormalTile.Add(m_owner);
			
			m_owner.SetTargetColor(1.0f,1.0f,1.0f,1.0f);
		}
		
		public override void Update(float fDTime)
		{
		}
		
		public override void HandleMessage(GameMsg msg)
		{
			switch( msg.m_id )
			{
			case MsgID.GameMsg_TilePick:
				m_owner.m_fsm.PopAndPushState( m_owner.m_statePicked );
				break;
			case MsgID.GameMsg_TileMatch:
				// A match can arrive while this tile was never picked. In that case it still gets
				// the pick sound (animated mode only) and the pick burst before matching.
				if( GameOption.GetInstance().useMatchAnimation == true )
				{
					SoundManager.GetInstance().PlaySound( SoundIndex.TilePick );
				}
				m_owner.PopAndPushMatchingState( msg );
				m_owner.MakePickOneShotParticle();
				break;
			case MsgID.GameMsg_InvalidTilePick:
				m_owner.m_fsm.PopAndPushState( m_owner.m_stateUnMatching );
				break;
			case MsgID.GameMsg_InvalidSideTilePick:
				m_owner.m_fsm.PopAndPushState( m_owner.m_stateSideUnMatching );
				break;
			case MsgID.GameMsg_Hinting:
				m_owner.m_fsm.PopAndPushState( m_owner.m_stateHinting );
				break;
			}
		}
		
		public override void Exit()
		{
			m_lstNormalTile.Remove(m_owner);
		}
		#endregion
	}

	/// <summary>
	/// picked
	/// </summary>
	public class StatePicked : IFsmState<MahjongTile>
	{
		ParticleSystem				m_pickParticleLoop = null;

		public StatePicked()
		{
		}

		#region override methods
		public override void Enter(GameMsg msg)
		{
			m_lstPickedTile.Add(m_owner);
			
			// Tints the tile cyan-green. UpdateTileColor eases toward this, so the change is
			// gradual.
			m_owner.SetTargetColor(0.5f,1.0f,0.9f,1.0f);
			m_owner.MakePickOneShotParticle();
			
			m_pickParticleLoop = Object.Instantiate(ResourceManager.GetInstance().m_ptcTilePickLoop);
			GameUtil.TransformSetParent( m_owner.transform,m_pickParticleLoop.transform );
			// The looping effect is a child of the tile, drawn one order above it. Simulating in
			// board space keeps emitted particles in board space.
			m_pickParticleLoop.GetComponent<ParticleSystemRenderer>().sortingOrder = m_owner.spriteOrder + 1;
			ParticleSystem.MainModule pmm = m_pickParticleLoop.main;
			pmm.customSimulationSpace = m_owner.m_gameBoard.transform;
			
			SoundManager.GetInstance().PlaySound( SoundIndex.TilePick );
		}
		
		public override void Update(float fDTime)
		{
			
		}
		
		public override void HandleMessage(GameMsg msg)
		{
			switch( msg.m_id )
			{
			case MsgID.GameMsg_CancelPick:
				m_owner.m_fsm.PopAndPushState( m_owner.m_stateNormal );
				break;
			case MsgID.GameMsg_TileMatch:
				// The loop is destroyed here before the switch, so Exit finds it null and skips
				// its own cleanup.
				Object.Destroy(m_pickParticleLoop.gameObject);	m_pickParticleLoop = null;
				m_owner.PopAndPushMatchingState( msg );
				break;
			case MsgID.GameMsg_Hinting:
				m_owner.m_fsm.PopAndPushState( m_owner.m_stateHinting );
				break;
			}
		}
		
		public override void Exit()
		{
			m_lstPickedTile.Remove(m_owner);
			
			if( m_pickParticleLoop != null )
			{
				// Covers leaving by cancel or hint, so the loop never outlives the picked state.
				m_pickParticleLoop.Stop();	Object.Destroy(m_pickParticleLoop.gameObject);	m_pickParticleLoop = null;
			}
		}

		#endregion
	}
	
	/// <summary>
	/// matching
	/// </summary>
	public class StateMatching : IFsmState<MahjongTile>
	{
		const float				AnimationTime = 0.7f;

		/// <summary>
		/// Taken from the message's first bool param. Only a tile with true plays the match sounds
		/// and reports completion to FormManager.
		/// </summary>
		bool					m_bMsgRequested;
		MahjongTile				m_otherTile;
		bool					m_bLeftTile;

		Vector2					m_vMatchPosition = new Vector2();
		/// <summary>
		/// Four values fed to GameUtil.HermiteSpline: the start position, the meeting point, a
		/// horizontal vector as long as the flight, and a fixed ±1000 horizontal vector whose signs
		/// differ for the left and right tile.
		/// </summary>
		Vector2[]				m_vSplinePosition = new Vector2[4];

		float					m_fAnimationTime;
		int						m_nStep;
		
		ParticleSystem			m_ptcTail = null;

		public StateMatching()
		{
			for( int i=0 ; i<4 ; i++ )
			{
				m_vSplinePosition[i] = new Vector2();
			}
		}

		#region override methods
		public override void Enter(GameMsg msg)
		{
			m_nStep = 0;

			m_lstMatchingTile.Add(m_owner);
			
			m_owner.SetTargetColor(1.0f,1.0f,1.0f,1.0f);
			
			m_bMsgRequested = msg.m_bParam[0];
			m_otherTile = (MahjongTile)msg.m_object;
			
			// Lifts the tile above all resting tiles for the flight. Later spriteOrder writes are
			// then recorded but not applied.
			m_owner.spriteOrder = m_owner.spriteOrder + m_nDeadTileStartSpriteOrder;

			// The meeting point is the midpoint of the pair, shifted 42 units toward each tile's
			// own side so the two land side by side rather than on top of each other.
			m_vMatchPosition = (m_owner.currentPosition + m_otherTile.currentPosition)/2.0f;

			// 태그 도형이 겹치지 않게 조절. 왼쪽 오른쪽 결정후 md 벡터값 셋팅.
			m_bLeftTile = false;
			// The left tile is the one with the smaller x. When x is equal, the higher tile counts
			// as left, so two tiles in one column still split.
			if( m_owner.currentPosition.x < m_otherTile.currentPosition.x || 
				(m_owner.currentPosition.x == m_otherTile.currentPosition.x && m_owner.currentPosition.y > m_otherTile.currentPosition.y) )
			{
				m_bLeftTile = true;
				
				m_vMatchPosition.x -= 42.0f;
				
				m_vSplinePosition[0] = m_owner.currentPosition;
				m_vSplinePosition[1] = m_vMatchPosition;
				
				float fLength = (m_vSplinePosition[0] - m_vSplinePosition[1]).magnitude;
				
				m_vSplinePosition[2].Set(-fLength,0);
				m_vSplinePosition[3].Set(1000.0f,0);
			}
			else
			{
				m_bLeftTile = false;
				
				m_vMatchPosition.x += 42.0f;
				
				m_vSplinePosition[0] = m_owner.currentPosition;
				m_vSplinePosition[1] = m_vMatchPosition;
				
				float fLength = (m_vSplinePosition[0] - m_vSplinePosition[1]).magnitude;
				
				m_vSplinePosition[2].Set(fLength,0);
				m_vSplinePosition[3].Set(-1000.0f,0);
			}
			
			m_fAnimationTime = 0;
			
			m_ptcTail = Object.Instantiate(ResourceManager.GetInstance().m_ptcTileTail);
			GameUtil.TransformSetParent( m_owner.m_gameBoard.transform,m_ptcTail.transform );
			// Order 999 sits just under the raised tile (at least 1000), so the trail draws behind
			// it.
			m_ptcTail.GetComponent<ParticleSystemRenderer>().sortingOrder = 999;
			m_ptcTail.transform.localPosition = m_owner.transform.localPosition;
			m_ptcTail.transform.localScale = new Vector3(1.5f,1.5f,1.5f);
		}

		public override void Update(float fDTime)
		{
			// Step 0 flies the tile for 0.7s. Step 1 fades it while it grows, until
			// UpdateTileColor drives the final alpha to zero.
			if( m_nStep == 0 )
			{
				// Checked before adding time, so the frame that crosses 0.7s only snaps to the end
				// point. Fading and particles start on the following frame.
				if( m_fAnimationTime >= AnimationTime )
				{
					m_nStep ++;
					// Target alpha 0 begins the fade. RGB target (0,1,1) drops the red channel as
					// it fades.
					m_owner.SetTargetColor(0,1.0f,1.0f,0);
					
					ParticleSystem pickOneShot = Object.Instantiate(ResourceManager.GetInstance().m_ptcTilePickOneShot);
					GameUtil.TransformSetParent( m_owner.m_gameBoard.transform, pickOneShot.transform );
					pickOneShot.transform.localPosition = m_owner.transform.localPosition;
					pickOneShot.transform.localScale = new Vector3(1.1f,1.1f,1.1f);
					
					pickOneShot = Object.Instantiate(ResourceManager.GetInstance().m_ptcMatch);
					GameUtil.TransformSetParent( m_owner.m_gameBoard.transform, pickOneShot.transform );
					pickOneShot.transform.localPosition = m_owner.transform.localPosition;
					
					DestroyTailParticle();
					
					if( m_bMsgRequested )
					{
						SoundManager.GetInstance().PlaySound( SoundIndex.TileMatch );
					}
				}
				else
				{
					m_fAnimationTime += fDTime;
					if( m_fAnimationTime >= AnimationTime )
					{
						m_owner.currentPosition = m_vSplinePosition[1];
					}
					else
					{
						float fRatio = m_fAnimationTime/AnimationTime;
						fRatio = EasingFunction.GetInstance().GetPosition(
							EasingFunction.FunctionType.LinearTween,
							fRatio,
							0,
							1.0f,
							1.0f,
							0.5f,
							0.5f);

						m_owner.currentPosition = GameUtil.HermiteSpline(m_vSplinePosition,fRatio);
					}

					m_ptcTail.transform.localPosition = m_owner.transform.localPosition;
				}
			}
			else
			{
				// Only UpdateTileColor moves m_vFinalColor, so this state waits on that method to
				// finish the fade. Its snap makes the zero exact.
				if( Mathf.Abs(m_owner.m_vFinalColor[3]) < Mathf.Epsilon )
				{
					m_owner.m_fsm.PopAndPushState( m_owner.m_stateDead );

					if( m_bMsgRequested )
					{
						FormManager.GetInstance().HandleMessage(
							GameMsg.Create(MsgID.GameMsg_TileMatchCompleted)
							.SetObject(m_owner));
					}
				}
				else
				{
					// Grows scale by 0.7 per second of frame time while fading.
					m_owner.transform.localScale = new Vector3(	m_owner.transform.localScale.x + fDTime*AnimationTime,
																m_owner.transform.localScale.y + fDTime*AnimationTime,
																m_owner.transform.localScale.z + fDTime*AnimationTime);
				}

			}
		}
		
		public override void HandleMessage(GameMsg msg)
		{
			switch( msg.m_id )
			{
			case MsgID.GameMsg_GameRestarted:
				break;
			}
		}
		
		public override void Exit()
		{
			m_lstMatchingTile.Remove(m_owner);

			m_otherTile = null;
			
			DestroyTailParticle();
		}
		
		private void DestroyTailParticle()
		{
			if( m_ptcTail != null )
			{
				m_ptcTail.Stop();
				// Emission stops first and the object is destroyed three seconds later, letting
				// particles already emitted play out.
				Object.Destroy(m_ptcTail.gameObject, 3.0f);
				m_ptcTail = null;
			}
		}
		#endregion
	}

	/// <summary>
	/// matching simple
	/// </summary>
	public class StateMatchingSimple : IFsmState<MahjongTile>
	{
		const float				AnimationTime = 0.5f;
		
		bool					m_bMsgRequested;
		MahjongTile				m_otherTile;

		float					m_fAnimationTime;
		int						m_nStep;

		Vector3					vOriginScale;
		Vector3					vOriginPosition;
		
		public StateMatchingSimple()
		{
		}
		
		#region override methods
		public override void Enter(GameMsg msg)
		{
			m_nStep = 0;

			// Scale is saved so the shrink is relative to the tile's size on entry.
			vOriginScale = m_owner.transform.localScale;
			vOriginPosition = m_owner.transform.localPosition;
			
			m_lstMatchingTile.Add(m_owner);
			
			m_owner.SetTargetColor(1.0f,1.0f,1.0f,1.0f);
			
			m_bMsgRequested = msg.m_bParam[0];
			m_otherTile = (MahjongTile)msg.m_object;
			
			m_owner.spriteOrder = m_owner.spriteOrder + m_nDeadTileStartSpriteOrder;
			
			m_fAnimationTime = 0;

			// Here the sound plays on entry, unlike the animated match, which plays it after the
			// flight.
			if( m_bMsgRequested )
			{
				SoundManager.GetInstance().PlaySound( SoundIndex.TileMatchSimple );
			}
		}
		
		public override void Update(float fDTime)
		{
			if( m_nStep == 0 )
			{
				// Over 0.5s, target alpha falls linearly and scale is multiplied by one minus the
				// eased ratio. For example, at 0.25s the ratio is 0.5, giving a target alpha of
				// 0.5.
				m_fAnimationTime += fDTime;
				if( m_fAnimationTime >= AnimationTime )
				{
					m_nStep ++;
					// Pins target alpha at 0 so the final fade completes.
					m_owner.SetTargetColor(1.0f,1.0f,1.0f,0);
				}
				else
				{
					float fRatio = m_fAnimationTime/AnimationTime;
					float fShrinkRatio = EasingFunction.GetInstance().GetPosition(
						EasingFunction.FunctionType.EaseInBack,
						fRatio,
						0,
						1.0f,
						1.0f,
						0.5f,
						0.5f);

					float fScaleRatio = 1.0f - fShrinkRatio;

					m_owner.SetTargetColor(1.0f,1.0f,1.0f,(1.0f - fRatio));
					m_owner.transform.localScale = new Vector3( vOriginScale.x*fScaleRatio, vOriginScale.y*fScaleRatio, vOriginScale.z*fScaleRatio );
				}
			}
			else
			{
				if( Mathf.Abs(m_owner.m_vFinalColor[3]) < Mathf.Epsilon )
				{
					m_owner.m_fsm.PopAndPushState( m_owner.m_stateDead );

					if( m_bMsgRequested )
					{
						FormManager.GetInstance().HandleMessage(
							GameMsg.Create(MsgID.GameMsg_TileMatchCompleted)
							.SetObject(m_owner));
					}
				}
			}
		}
		
		public override void HandleMessage(GameMsg msg)
		{
			switch( msg.m_id )
			{
			case MsgID.GameMsg_GameRestarted:
				break;
			}
		}
		
		public override void Exit()
		{
			m_lstMatchingTile.Remove(m_owner);

			m_otherTile = null;
		}
		#endregion
	}

	/// <summary>
	/// unmatching
	/// </summary>
	public class StateUnMatching : IFsmState<MahjongTile>
	{
		private const float				AnimationTime = 0.5f;

		private float					m_fAnimationTime;
		private float					m_fAngle;
		private float					m_fAniModifyTime;
		Vector2							m_vAddedPos = new Vector2();

		public StateUnMatching()
		{
		}

		#region override methods
		/// <summary>
		/// Refused pick: tints red, plays the refusal sound and shakes for 0.5s before returning to
		/// Normal.
		/// </summary>
		public override void Enter(GameMsg msg)
		{
			m_lstUnMatchingTile.Add(m_owner);

			m_owner.SetTargetColor(1.0f,0.6f,0.6f,1.0f);

			m_fAnimationTime = 0;
			m_vAddedPos.Set(0,0);
			m_fAngle = 0;
			m_fAniModifyTime = 0;

			SoundManager.GetInstance().PlaySound( SoundIndex.TileUnMatch );
		}

		public override void Update(float fDTime)
		{
			m_fAnimationTime += fDTime;

			if( m_fAnimationTime >= AnimationTime )
			{
				// Rotation is reset before leaving, so the tile never stays tilted.
				m_owner.transform.localRotation = Quaternion.identity;
				m_owner.m_fsm.PopAndPushState( m_owner.m_stateNormal );
			}
			else
			{
				m_fAniModifyTime -= fDTime;
				if( m_fAniModifyTime <= 0 )
				{
					// A new random tilt of up to ±5 degrees about z is chosen every 0.03s, not
					// every frame, so the shake has a steady rhythm whatever the frame rate.
					m_fAniModifyTime = 0.03f;
					m_vAddedPos.x = Random.Range(-2.0f,2.0f);
					m_fAngle = Random.Range(-5.0f,5.0f);
				}
				
				m_owner.transform.localRotation = Quaternion.AngleAxis(m_fAngle,new Vector3(0,0,1));
			}
		}

		public override void HandleMessage(GameMsg msg)
		{
		}

		public override void Exit()
		{
			m_lstUnMatchingTile.Remove(m_owner);
		}
		#endregion
	}

	/// <summary>
	/// side unmatching
	/// </summary>
	public class StateSideUnMatching : IFsmState<MahjongTile>
	{
		private const float				AnimationTime = 0.5f;
		
		private float					m_fAnimationTime;
		private float					m_fAngle;
		private float					m_fAniModifyTime;
		Vector2							m_vAddedPos = new Vector2();
		
		public StateSideUnMatching()
		{
		}
		
		#region override methods
		/// <summary>
		/// A gentler refusal than StateUnMatching: no tint or sound, tilts of up to ±2 degrees
		/// chosen every 0.05s, over 0.5s.
		/// </summary>
		public override void Enter(GameMsg msg)
		{
			m_lstSideUnMatchingTile.Add(m_owner);
			
			m_owner.SetTargetColor(1.0f,1.0f,1.0f,1.0f);
			
			m_fAnimationTime = 0;
			m_vAddedPos.Set(0,0);
			m_fAngle = 0;
			m_fAniModifyTime = 0;
		}
		
		public override void Update(float fDTime)
		{
			m_fAnimationTime += fDTime;
			
			if( m_fAnimationTime >= AnimationTime )
			{
				m_owner.transform.localRotation = Quaternion.identity;
				m_owner.m_fsm.PopAndPushState( m_owner.m_stateNormal );
			}
			else
			{
				m_fAniModifyTime -= fDTime;
				if( m_fAniModifyTime <= 0 )
				{
					m_fAniModifyTime = 0.05f;
					m_vAddedPos.x = Random.Range(-0.5f,0.5f);
					m_fAngle = Random.Range(-2.0f,2.0f);
				}
				
				m_owner.transform.localRotation = Quaternion.AngleAxis(m_fAngle,new Vector3(0,0,1));
			}
		}
		
		public override void HandleMessage(GameMsg msg)
		{
		}
		
		public override void Exit()
		{
			m_lstSideUnMatchingTile.Remove(m_owner);
		}
		#endregion
	}

	/// <summary>
	/// hinting
	/// </summary>
	public class StateHinting : IFsmState<MahjongTile>
	{
		/// <summary>
		/// Hint bounce: rises 20 units during the first 40% of 1s, then bounces back down over the
		/// remaining 60%.
		/// </summary>
		private const float					UpDistance = 20;
		private const float					UpTimeRatio = 0.4f;
		private const float					AnimationTime = 1.0f;

		private float						m_fAnimationTime;

		private SpriteRenderer				m_sprHintTile = null;
		private Vector3						m_vPrevPosition = new Vector3();

		public StateHinting()
		{
		}

		#region override methods
		public override void Enter(GameMsg msg)
		{
			m_lstHintingTile.Add(m_owner);
			
			m_owner.SetTargetColor(1.0f,1.0f,1.0f,1.0f);
			m_fAnimationTime = 0;
			
			// The start position is saved so both the last frame and Exit can put the tile back
			// exactly.
			m_vPrevPosition = m_owner.transform.localPosition;

			m_sprHintTile = Object.Instantiate(ResourceManager.GetInstance().m_sprHintTile);
			GameUtil.TransformSetParent( m_owner.transform, m_sprHintTile.transform );
			// The hint marker is a child of the tile, so it moves with the bounce, one order above
			// the tile.
			m_sprHintTile.transform.localPosition = new Vector3(23,-10,0);
			m_sprHintTile.sortingOrder = m_owner.GetComponent<SpriteRenderer>().sortingOrder + 1;
		}
		
		public override void Update(float fDTime)
		{
			if( m_fAnimationTime < AnimationTime )
			{
				m_fAnimationTime += fDTime;
				// Time is clamped to exactly 1.0 so the equality test below fires once and snaps
				// the tile home. After that Update does nothing, but the state stays until a
				// message arrives.
				m_fAnimationTime = Mathf.Min(m_fAnimationTime,AnimationTime);
				if( m_fAnimationTime == AnimationTime )
				{
					m_owner.transform.localPosition = m_vPrevPosition;
				}
				else
				{
					float fPlayedTimeRatio = m_fAnimationTime/AnimationTime;
					if( fPlayedTimeRatio < UpTimeRatio )
					{
						// 0 ~ 0.4 : move up
						fPlayedTimeRatio = fPlayedTimeRatio/UpTimeRatio;
						
						fPlayedTimeRatio = EasingFunction.GetInstance().GetPosition(
							EasingFunction.FunctionType.EaseOutQuad,
							fPlayedTimeRatio,
							0,
							1.0f,
							1.0f,
							0.5f,
							0.5f);

						m_owner.transform.localPosition = new Vector3(m_vPrevPosition.x, 
																		                 m_vPrevPosition.y + UpDistance*fPlayedTimeRatio, 
																		                 m_vPrevPosition.z);
					}
					else
					{
						// 0.4 <= ratio <= 1.0 : bounce down
						fPlayedTimeRatio = (fPlayedTimeRatio-UpTimeRatio)/(1-UpTimeRatio);	// make it [0-1]
						
						fPlayedTimeRatio = EasingFunction.GetInstance().GetPosition(
							EasingFunction.FunctionType.EaseOutBounce,
							fPlayedTimeRatio,
							0,
							1.0f,
							1.0f,
							0.5f,
							0.5f);
						
						m_owner.transform.localPosition = new Vector3(m_vPrevPosition.x, 
																		                m_vPrevPosition.y + UpDistance - UpDistance*fPlayedTimeRatio, 
																		                m_vPrevPosition.z);
					}
				}
			}
		}
		
		public override void HandleMessage(GameMsg msg)
		{
			switch( msg.m_id )
			{
			case MsgID.GameMsg_TilePick:
				m_owner.m_fsm.PopAndPushState( m_owner.m_statePicked );
				break;
			case MsgID.GameMsg_TileMatch:
				if( GameOption.GetInstance().useMatchAnimation == true )
				{
					SoundManager.GetInstance().PlaySound( SoundIndex.TilePick );
				}
				m_owner.PopAndPushMatchingState( msg );
				m_owner.MakePickOneShotParticle();
				break;
			// When another pair is matched, hinted tiles go back to Normal, and Exit removes the
			// marker.
			case MsgID.GameMsg_OtherTileMatch:
				m_owner.m_fsm.PopAndPushState( m_owner.m_stateNormal );
				break;
			}
		}
		
		public override void Exit()
		{
			m_lstHintingTile.Remove(m_owner);
			
			// Restores the position in case the hint was cut short mid-bounce.
			m_owner.transform.localPosition = m_vPrevPosition;
			m_owner.transform.localRotation = Quaternion.identity;

			if( m_sprHintTile != null )
			{
				Object.Destroy(m_sprHintTile.gameObject);	m_sprHintTile = null;
			}
		}
		#endregion
	}
	
	/// <summary>
	/// undo
	/// </summary>
	public class StateUndo : IFsmState<MahjongTile>
	{
		private const float				AnimationTime = 0.7f;
		
		private float					m_fAnimationTime;
		private bool					m_bMsgRequested;
		
		public StateUndo()
		{
		}
		
		#region override methods
		/// <summary>
		/// Brings a dead tile back: it flies in from off screen, shrinking from scale 3 to 1 over
		/// 0.7s while lifted above the board.
		/// </summary>
		public override void Enter(GameMsg msg)
		{
			m_owner.m_compSpriteRenderer.sortingOrder += MahjongTile.m_nDeadTileStartSpriteOrder;
			
			float cameraScaleX	= m_owner.m_gameBoard.m_game.gameCamera.cameraScale.x;
			float cameraScaleY	= m_owner.m_gameBoard.m_game.gameCamera.cameraScale.y;
			Vector3 cameraCenter	= m_owner.m_gameBoard.m_game.gameCamera.cameraCenter;

			// Screen size in board units, from dividing by the camera scale.
			float fScreenWidth = ScreenInfo.GetInstance().screenWidth / cameraScaleX;
			float fScreenHeight = ScreenInfo.GetInstance().screenHeight / cameraScaleY;
			
			m_fAnimationTime = 0;
			m_lstUndoTile.Add(m_owner);
			m_bMsgRequested = msg.m_bParam[0];
			
			m_owner.endPosition = m_owner.basePosition;
			// The start x lies beyond the screen edge on the tile's own side of the camera centre:
			// half the screen width plus 252 scaled units. The start y is random within three
			// quarters of the screen height around the centre.
			m_owner.startPosition = new Vector3(cameraCenter.x + (fScreenWidth/2 + 252*cameraScaleX) * (m_owner.basePosition.x<cameraCenter.x?-1:1),
				Random.Range(cameraCenter.y + fScreenHeight*3/4,cameraCenter.y - fScreenHeight*3/4),
				m_owner.endPosition.z);
			
			// The tile is activated here. UpdateTileColor skips Undo, so it won't hide the tile
			// while its final alpha fades back in.
			m_owner.gameObject.SetActive(true);
			// Clearing the dead flag keeps saved data in step with the tile coming back.
			m_owner.isDead = false;
			
			m_owner.SetTargetColor(1.0f,1.0f,1.0f,1.0f);
		}

		public override void Update(float fDTime)
		{
			if( m_fAnimationTime < AnimationTime )
			{
				m_fAnimationTime += fDTime;
				m_fAnimationTime = Mathf.Min(m_fAnimationTime,AnimationTime);
				
				float fTimeRatio = m_fAnimationTime/AnimationTime;
				float fScaleRatio = EasingFunction.GetInstance().GetPosition(
					EasingFunction.FunctionType.EaseOutBack,
					fTimeRatio,
					0,
					1.0f,
					1.0f,
					0.005f,
					0.5f);
				
				float fMoveRatio = EasingFunction.GetInstance().GetPosition(
					EasingFunction.FunctionType.EaseOutQuad,
					fTimeRatio,
					0,
					1.0f,
					1.0f,
					0.5f,
					0.5f);

				// Position eases from start to base with the quad curve. Scale uses a separate
				// back curve: fScale is 3 at a ratio of 0 and 1 at a ratio of 1.
				m_owner.currentPosition = m_owner.startPosition + (m_owner.endPosition - m_owner.startPosition) * fMoveRatio;
				
				float fScale = 3.0f + -2.0f * fScaleRatio;
				m_owner.transform.localScale = new Vector3( fScale, fScale, fScale );
			}
			else
			{
				// Restores the last requested order, including any spriteOrder set during the
				// flight, before returning to Normal.
				m_owner.m_compSpriteRenderer.sortingOrder = m_owner.m_nTargetSpriteOrder;
				m_owner.m_fsm.PopAndPushState( m_owner.m_stateNormal );
				
				if( m_bMsgRequested )
				{
					FormManager.GetInstance().HandleMessage( GameMsg.Create(MsgID.GameMsg_TileUndoCompleted) );
				}
			}
		}
		
		public override void HandleMessage(GameMsg msg)
		{
			
		}
		
		public override void Exit()
		{
			m_lstUndoTile.Remove(m_owner);
		}
		#endregion
	}

	/// <summary>
	/// Dead
	/// </summary>
	public class StateDead : IFsmState<MahjongTile>
	{
		public StateDead()
		{
		}
		
		#region override methods
		public override void Enter(GameMsg msg)
		{
			// Hides the tile and marks its data dead, so a saved board rebuilds it in StateDead
			// through Start.
			m_owner.gameObject.SetActive(false);
			m_lstDeadTile.Add(m_owner);
			
			m_owner.isDead = true;
		}
		
		public override void Update(float fDTime)
		{
			
		}
		
		public override void HandleMessage(GameMsg msg)
		{
			switch( msg.m_id )
			{
			// Undo is the only way out of this state. The message is passed on because StateUndo
			// reads its first bool param to decide whether to report completion.
			case MsgID.GameMsg_UndoTile:
				m_owner.m_fsm.PopAndPushState( m_owner.m_stateUndo, msg );
				break;
			}
		}
		
		public override void Exit()
		{
			m_lstDeadTile.Remove(m_owner);
		}
		#endregion
	}
	#endregion
}
