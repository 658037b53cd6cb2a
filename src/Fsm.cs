/*
 * Keeps a stack of states for one owner in m_lstStates, and the last entry is the top. Only the
 * top state receives Update and HandleMessage calls. Pushing suspends the old top before entering
 * the new state, and popping exits the top before resuming the state beneath it, which is passed
 * the popped state.
 */
using UnityEngine;
using System.Collections.Generic;

public class Fsm<entity_type>
{
    public entity_type              m_owner;
    public List<IFsmState<entity_type>> m_lstStates = new List<IFsmState<entity_type>>();

    public Fsm( entity_type owner )
    {
        m_owner = owner;
    }

    public void PushState( IFsmState<entity_type> state )
    {
        PushState( state, GameMsg.None );
    }

    /// <summary>
    /// The old top is read before Add, because afterwards topState would return the new state. With
    /// bCallStateFuncs false the state is still stacked and given the owner, but neither Suspend
    /// nor Enter runs.
    /// </summary>
    public void PushState( IFsmState<entity_type> state, GameMsg msg, bool bCallStateFuncs = true )
    {
        state.m_owner = m_owner;
        IFsmState<entity_type> oldTopState = this.topState;
        m_lstStates.Add( state );
        if( oldTopState != null && bCallStateFuncs ) {
            oldTopState.Suspend( state );
        }
        if ( bCallStateFuncs ) {
            state.Enter( msg );
        }
        if ( msg == GameMsg.None ) {
            GameMsg.Reset( GameMsg.None );
        }
    }

    public void PopState()
    {
        if( m_lstStates.Count == 0 ) {
            return;
        }
        IFsmState<entity_type> cur = topState;
        // Removal comes before Exit, so during Exit topState already returns the state beneath.
        m_lstStates.RemoveAt( m_lstStates.Count-1 );
        if( cur != null ) {
            cur.Exit();
        }
        IFsmState<entity_type> next = topState;
        if( next != null ) {
            // Resume receives the state that was just popped, not the new top.
            next.Resume( cur );
        }
    }

    public void ClearState()
    {
        // States are dropped without Exit being called, and the next push finds no old top to
        // suspend.
        m_lstStates.Clear();
    }

    public void ClearAndPushState( IFsmState<entity_type> state )
    {
        ClearAndPushState( state, GameMsg.None );
    }

    public void ClearAndPushState( IFsmState<entity_type> state, GameMsg msg )
    {
        ClearState();
        PushState( state, msg );
    }

    public void PopAndPushState( IFsmState<entity_type> state )
    {
        PopAndPushState( state, GameMsg.None );
    }

    public void PopAndPushState( IFsmState<entity_type> state, GameMsg msg )
    {
        // The state beneath is resumed by PopState and then suspended again by the push.
        PopState();
        PushState( state, msg );
    }

    public void HandleMessage( GameMsg msg )
    {
        IFsmState<entity_type> state = topState;
        if ( state != null ) {
            state.HandleMessage( msg );
        }
        if ( msg == GameMsg.None ) {
            GameMsg.Reset( GameMsg.None );
        }
    }

    public void Update( float fDTime )
    {
        IFsmState<entity_type> state = topState;
        if( state != null ) {
            state.Update( fDTime );
        }
    }

    public IFsmState<entity_type> topState
    {
        get { return m_lstStates.Count > 0 ? m_lstStates[ m_lstStates.Count - 1 ] : null; }
    }

    public IFsmState<entity_type> GetBottomState()
    {
        return m_lstStates.Count > 0 ? m_lstStates[ 0 ] : null;
    }

    /// <summary>
    /// Returns the second state from the top, so with three states this is index 1, and it returns
    /// null with fewer than two.
    /// </summary>
    public IFsmState<entity_type> GetPrevState()
    {
        return m_lstStates.Count > 1 ? m_lstStates[ m_lstStates.Count - 2 ] : null;
    }
}

public abstract class IFsmState<entity_type>
{
    public entity_type m_owner;

    public abstract void HandleMessage( GameMsg msg );
    public virtual void Enter( GameMsg msg )
    {
    }

    public virtual void Update( float fDTime )
    {
    }

    public virtual void Suspend( IFsmState<entity_type> topState )
    {
    }

    public virtual void Resume( IFsmState<entity_type> poppedState )
    {
    }

    public virtual void Exit()
    {
    }
}
