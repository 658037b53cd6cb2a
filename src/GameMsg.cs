/*
 * The message passed between forms, states and controls: an id with up to three int, float and
 * bool values and one object. The setters return the message so callers can chain them. None is
 * one shared message that Fsm compares by reference and resets after use.
 */
public class GameMsg
{
    public MsgID m_id;
    public int[] m_nParam = new int[3];
    public float[] m_fParam = new float[3];
    public bool[] m_bParam = new bool[3];
    public object m_object;

    public static readonly GameMsg None = new GameMsg(MsgID.None);

    private GameMsg(MsgID id)
    {
        m_id = id;
    }

    public static GameMsg Create(MsgID id)
    {
        return new GameMsg(id);
    }

    public static void Reset(GameMsg msg)
    {
        msg.m_id = MsgID.None;
        System.Array.Clear(msg.m_nParam, 0, msg.m_nParam.Length);
        System.Array.Clear(msg.m_fParam, 0, msg.m_fParam.Length);
        System.Array.Clear(msg.m_bParam, 0, msg.m_bParam.Length);
        msg.m_object = null;
    }

    public GameMsg SetMsgID(MsgID id)
    {
        m_id = id;
        return this;
    }

    public GameMsg SetObject(object obj)
    {
        m_object = obj;
        return this;
    }

    public GameMsg SetIntParam(int nParam0, int nParam1 = 0, int nParam2 = 0)
    {
        m_nParam[0] = nParam0;
        m_nParam[1] = nParam1;
        m_nParam[2] = nParam2;
        return this;
    }

    public GameMsg SetFloatParam(float fParam0, float fParam1 = 0.0f)
    {
        m_fParam[0] = fParam0;
        m_fParam[1] = fParam1;
        return this;
    }

    public GameMsg SetBooleanParam(bool bParam0, bool bParam1 = false, bool bParam2 = false)
    {
        m_bParam[0] = bParam0;
        m_bParam[1] = bParam1;
        m_bParam[2] = bParam2;
        return this;
    }
}
