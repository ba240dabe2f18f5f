/// <summary>
/// 阵营(belong)
/// </summary>
public enum PlayerType
{
    Nobody,
    Town,
    Enemy,
}
