/// <summary>
/// Contract for objects that take a GameMsg and react to it in HandleMessage.
/// </summary>
public interface IMsgAble
{
    void HandleMessage(GameMsg msg);
}
