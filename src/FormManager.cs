/*
 * Keeps the forms (screens and popups) as a stack under its own transform, the last pushed on top,
 * and starts the game by pushing the title. Messages given to HandleMessage are queued and handed
 * to the top form at the next Update, then every form from the bottom up gets GameUpdate. The back
 * key and the application going to the background or coming back are told to the top form.
 */
using UnityEngine;
using System.Collections.Generic;

public class FormManager : MonoBehaviour
{
    private static FormManager m_instance = null;

    private List<IBaseForm> m_lstForm = new List<IBaseForm>();
    private List<IBaseForm> m_lstRejectForm = new List<IBaseForm>();    // forms set not to accept messages
    private Queue<GameMsg> m_queMsg = new Queue<GameMsg>();

    public static FormManager GetInstance()
    {
        if (m_instance == null)
            m_instance = GameObject.Find("FormManager").GetComponent<FormManager>();
        return m_instance;
    }

    void Start()
    {
        PushFormBack(Instantiate<TitleForm>(ResourceManager.GetInstance().m_titleForm));
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            HandleMessage(GameMsg.Create(MsgID.System_OnKeyBack));

        // Messages queued while these are handed on are handed on in this frame too.
        while (m_queMsg.Count > 0)
            SendMessageToForm(GetTopForm(), m_queMsg.Dequeue());

        // Forms under a popup keep updating; a form taken out during this loop is skipped.
        IBaseForm[] arrForm = m_lstForm.ToArray();
        for (int i = 0; i < arrForm.Length; i++)
        {
            if (m_lstForm.Contains(arrForm[i]))
                arrForm[i].GameUpdate(Time.deltaTime);
        }
    }

    void OnApplicationPause(bool bPause)
    {
        SendMessageToForm(GetTopForm(), GameMsg.Create(bPause ? MsgID.System_PauseApplication : MsgID.System_ResumeApplication));
    }

    public void HandleMessage(GameMsg msg)
    {
        m_queMsg.Enqueue(msg);
    }

    public void PushFormBack(IBaseForm form)
    {
        SendMessageToForm(GetTopForm(), GameMsg.Create(MsgID.GameMsg_FormEnterBackground));

        m_lstForm.Add(form);
        GameUtil.TransformSetParent(transform, ((MonoBehaviour)form).transform);
    }

    public void PopFormByObject(IBaseForm form, MsgID retMsg = MsgID.None)
    {
        bool bWasTop = (form == GetTopForm());

        m_lstForm.Remove(form);
        m_lstRejectForm.Remove(form);
        form.ClearResources();
        Destroy(((MonoBehaviour)form).gameObject);

        if (bWasTop)
        {
            // The returned message comes first, then the foreground message.
            IBaseForm topForm = GetTopForm();
            if (retMsg != MsgID.None)
                SendMessageToForm(topForm, GameMsg.Create(retMsg));
            SendMessageToForm(topForm, GameMsg.Create(MsgID.GameMsg_FormEnterForeground));
        }
    }

    public IBaseForm GetTopForm()
    {
        return m_lstForm.Count > 0 ? m_lstForm[m_lstForm.Count - 1] : null;
    }

    public int stackCount
    {
        get { return m_lstForm.Count; }
    }

    public void SendMessageToBehindForm(IBaseForm form, GameMsg msg)
    {
        int nIndex = m_lstForm.IndexOf(form);
        if (nIndex > 0)
            SendMessageToForm(m_lstForm[nIndex - 1], msg);
    }

    public void SetFormMessageAcceptable(IBaseForm form, bool bAcceptable)
    {
        m_lstRejectForm.Remove(form);
        if (!bAcceptable)
            m_lstRejectForm.Add(form);
    }

    private void SendMessageToForm(IBaseForm form, GameMsg msg)
    {
        if (form != null && !m_lstRejectForm.Contains(form))
            form.HandleMessage(msg);
    }
}
