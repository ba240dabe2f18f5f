/// <summary>
/// 城墙
/// </summary>
public class WallBuild : BuildBase
{
}
