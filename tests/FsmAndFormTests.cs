/*
 * The state stack every form, tile and game runs on, and the form stack that hands messages,
 * updates, the back key and the pause to the forms.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// A state that writes what the stack does to it into its owner, the log.
public class LogState : IFsmState<List<string>>
{
	public string m_name;
	public LogState(string name) { m_name = name; }
	void Log(string text) { m_owner.Add(m_name + " " + text); }
	public override void HandleMessage(GameMsg msg) { Log("msg " + msg.m_id); }
	public override void Enter(GameMsg msg) { Log("enter " + msg.m_id); }
	public override void Update(float fDTime) { Log("update"); }
	/// <summary>
	/// The casts here and in Resume need every state on the stack to be a LogState.
	/// </summary>
	public override void Suspend(IFsmState<List<string>> topState) { Log("suspend for " + ((LogState)topState).m_name); }
	public override void Resume(IFsmState<List<string>> poppedState) { Log("resume from " + ((LogState)poppedState).m_name); }
	public override void Exit() { Log("exit"); }
}

// A form that writes the messages, updates and clean-up it gets into one shared log.
public class LogForm : MonoBehaviour, IBaseForm
{
	/// <summary>
	/// The log is shared by all LogForms and nothing here empties it, so each test clears it before
	/// the part it checks.
	/// </summary>
	public static List<string> Log = new List<string>();
	public Action<GameMsg> m_onMessage;
	public Action m_onUpdate;

	/// <summary>
	/// As the first form test shows, each push sends GameMsg_FormEnterBackground to the form that
	/// was on top before it.
	/// </summary>
	public static LogForm Push(string name)
	{
		LogForm form = new GameObject(name).AddComponent<LogForm>();
		FormManager.GetInstance().PushFormBack(form);
		return form;
	}

	/// <summary>
	/// The message is logged before the hook runs, so a message the hook queues appears after it.
	/// </summary>
	public void HandleMessage(GameMsg msg) { Log.Add(name + " " + msg.m_id); if (m_onMessage != null) m_onMessage(msg); }
	public void GameUpdate(float fDTime) { Log.Add(name + " update"); if (m_onUpdate != null) m_onUpdate(); }
	public void ClearResources() { Log.Add(name + " clear"); }
}

public class FsmAndFormTests
{
	[Fact]
	public void PushSuspendsTheTopBeforeEnter_PopExitsAndResumesTheStateBeneath()
	{
		TestScene.Reset();
		List<string> log = new List<string>();
		Fsm<List<string>> fsm = new Fsm<List<string>>(log);
		LogState a = new LogState("a"), b = new LogState("b"), c = new LogState("c");
		// Popping an empty stack adds nothing to the log; the first entry is a's enter.
		fsm.PopState();
		fsm.PushState(a);
		// Without a message, Enter gets None, as the later pushes in the expected log show.
		fsm.PushState(b, GameMsg.Create(MsgID.GameMsg_NextGame));
		fsm.Update(0.1f);
		fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_TouchDown));
		fsm.PopState();
		fsm.PushState(b);
		// The log shows this is a full pop and then a push: b exits, a resumes, and then a is
		// suspended for c, which enters.
		fsm.PopAndPushState(c);
		Assert.Equal(new[] { "a enter None", "a suspend for b", "b enter GameMsg_NextGame", "b update", "b msg GameMsg_TouchDown",
			"b exit", "a resume from b", "a suspend for b", "b enter None", "b exit", "a resume from b", "a suspend for c", "c enter None" }, log);
		Assert.Same(c, fsm.topState);
		Assert.Same(a, fsm.GetPrevState());
	}

	[Fact]
	public void ClearDropsStatesWithoutExit_QuietPushCallsNothing_SharedNoneIsResetAfterUse()
	{
		TestScene.Reset();
		List<string> log = new List<string>();
		Fsm<List<string>> fsm = new Fsm<List<string>>(log);
		LogState a = new LogState("a"), b = new LogState("b"), c = new LogState("c");
		fsm.PushState(a);
		fsm.PushState(b);
		log.Clear();
		// The title sends its buttons' messages on the shared None.
		fsm.HandleMessage(GameMsg.None.SetMsgID(MsgID.GameMsg_TitleContinueGame).SetBooleanParam(true));
		Assert.Equal(MsgID.None, GameMsg.None.m_id);
		Assert.False(GameMsg.None.m_bParam[0]);
		// a and b are dropped with no exit in the log, and only c enters.
		fsm.ClearAndPushState(c);
		// With false, neither c's suspend nor a's enter is logged, yet a becomes the top that
		// Update reaches and still gets its owner.
		fsm.PushState(a, GameMsg.None, false);
		fsm.Update(0.1f);
		Assert.Equal(new[] { "b msg GameMsg_TitleContinueGame", "c enter None", "a update" }, log);
		Assert.Same(c, fsm.GetBottomState());
		Assert.Same(log, a.m_owner);
	}

	[Fact]
	public void QueuedMessagesGoToTheTopFormAtTheNextFrame_ThenEveryFormUpdatesBottomUp()
	{
		TestScene.Start();
		FormManager manager = FormManager.GetInstance();
		LogForm.Log.Clear();
		LogForm f1 = LogForm.Push("f1");
		// The message is queued before f2 and f3 exist, but it is handed out at the next frame to
		// f3, the top form by then.
		manager.HandleMessage(GameMsg.Create(MsgID.GameMsg_NextGame));
		LogForm f2 = LogForm.Push("f2");
		LogForm f3 = LogForm.Push("f3");
		Assert.Equal(new[] { "f1 GameMsg_FormEnterBackground", "f2 GameMsg_FormEnterBackground" }, LogForm.Log);

		LogForm.Log.Clear();
		// A message queued while the queue is handed on goes out in the same frame; a form popped
		// during the updates is not updated.
		f3.m_onMessage = msg => { if (msg.m_id == MsgID.GameMsg_NextGame) manager.HandleMessage(GameMsg.Create(MsgID.GameMsg_RestartGame)); };
		f1.m_onUpdate = () => manager.PopFormByObject(f2);
		// Trace: f3 gets NextGame, and the RestartGame it queues goes out in the same frame. Then
		// the updates run bottom up: f1 pops f2 (f2 clear), so f2 is never updated, and f3
		// updates.
		Engine.RunFrame(0.1f);
		Assert.Equal(new[] { "f3 GameMsg_NextGame", "f3 GameMsg_RestartGame", "f1 update", "f2 clear", "f3 update" }, LogForm.Log);

		LogForm.Log.Clear();
		f1.m_onUpdate = null;
		Engine.PressBackKey();
		Engine.RunFrame(0.1f);
		// Pause and resume reach the top form at once, without a frame, while the back key waited
		// for RunFrame.
		Engine.SendApplicationPause(true);
		Engine.SendApplicationPause(false);
		Assert.Equal(new[] { "f3 System_OnKeyBack", "f1 update", "f3 update", "f3 System_PauseApplication", "f3 System_ResumeApplication" }, LogForm.Log);
	}

	[Fact]
	public void PoppingTheTopSendsItsReturnBeforeForeground_BehindFormAndRefusingFormRules()
	{
		TestScene.Start();
		FormManager manager = FormManager.GetInstance();
		LogForm f1 = LogForm.Push("f1"), f2 = LogForm.Push("f2"), f3 = LogForm.Push("f3");
		LogForm.Log.Clear();
		// Popping a form that is not on top logs only its clear, with no message to the others.
		manager.PopFormByObject(f2, MsgID.GameMsg_NextGame);
		manager.SendMessageToBehindForm(f3, GameMsg.Create(MsgID.GameMsg_TileArtChanged));
		// Popping the top logs its clear, then its return id goes to the new top, and then
		// Foreground follows.
		manager.PopFormByObject(f3, MsgID.GameMsg_RestartGame);
		Assert.Equal(new[] { "f2 clear", "f1 GameMsg_TileArtChanged", "f3 clear", "f1 GameMsg_RestartGame", "f1 GameMsg_FormEnterForeground" }, LogForm.Log);
		Assert.Same(f1, manager.GetTopForm());

		LogForm.Log.Clear();
		manager.SetFormMessageAcceptable(f1, false);
		// The NextGame sent while f1 refuses messages is dropped for good. It does not arrive
		// after f1 accepts again, though the updates go on.
		manager.HandleMessage(GameMsg.Create(MsgID.GameMsg_NextGame));
		Engine.RunFrame(0.1f);
		manager.SetFormMessageAcceptable(f1, true);
		manager.HandleMessage(GameMsg.Create(MsgID.GameMsg_RestartGame));
		Engine.RunFrame(0.1f);
		Assert.Equal(new[] { "f1 update", "f1 GameMsg_RestartGame", "f1 update" }, LogForm.Log);
	}
}
