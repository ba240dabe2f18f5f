/// <summary>
/// UnitCfg extended with a buildSpeed setting.
/// </summary>
public class StudentCfg : UnitCfg
{
    public float buildSpeed;
}
