/// <summary>
/// Contract for objects stepped through GameUpdate, which is passed a float, fDTime.
/// </summary>
public interface IUpdateAble
{
    void GameUpdate(float fDTime);
}
