/// <summary>
/// Enums used across the game; each CustomLabel gives a member a Chinese display label, such as
/// regular play for Offline and networked play for Online.
/// </summary>
public enum GameType
{
    [CustomLabel("常规")]
    Offline,
    [CustomLabel("联机")]
    Online,
    [CustomLabel("无尽")]
    Endless,
}
public enum AfforestType
{
    [CustomLabel("荒原")]
    Wreckage,
    [CustomLabel("沙漠")]
    Desert,
    [CustomLabel("草原")]
    Grass,
    [CustomLabel("森林")]
    Forest,
}
public enum BuildChangeMode
{
    [CustomLabel("无")]
    None,
    [CustomLabel("抬升|沉降")]
    Lift,
    [CustomLabel("动画")]
    Anim,
}
/// <summary>
/// Values run from 0 to 12 in order, with no Flags attribute, so members are single values and not
/// bits to combine.
/// </summary>
public enum BuildFlag
{
    [CustomLabel("具有方向")]
    Direction,
    [CustomLabel("障碍")]
    Obstacle,
    [CustomLabel("无法交互")]
    UnableOperate,
    [CustomLabel("创建路灯")]
    CreatLamp,
    [CustomLabel("开启驾驭")]
    Drive,
    [CustomLabel("清除地基")]
    ClearFoundation,
    [CustomLabel("建造后关闭交互")]
    CloseClear,
    [CustomLabel("操作后隐藏")]
    HideOperate,
    [CustomLabel("具有动画")]
    HaveIdle,
    [CustomLabel("随机旋转")]
    RandomRotate,
    [CustomLabel("随机尺寸")]
    RandomScale,
    [CustomLabel("寻找空地时忽略")]
    IgnoreFind,
    [CustomLabel("地基建筑")]
    Foundation,
}
public enum BulletState
{
    [CustomLabel("近战")]
    COMBAT,
    [CustomLabel("子弹")]
    BULLET,
    [CustomLabel("榴弹")]
    GRENADE,
    [CustomLabel("光束")]
    BEAM,
    [CustomLabel("持续光束")]
    HEAVYBEAM,
    [CustomLabel("霰弹")]
    SHRAONEL,
}
public enum EnemyType
{
    [CustomLabel("普通")]
    Normal,
    [CustomLabel("猎物")]
    Prey,
    [CustomLabel("巡逻")]
    Patrol,
    [CustomLabel("空军")]
    Fly,
    [CustomLabel("首领")]
    Boss,
}
/// <summary>
/// Each label starts with a short ending-category code before the ending's title.
/// </summary>
public enum GameEnd
{
    [CustomLabel("NE - 黎明将至")]
    Dawn,
    [CustomLabel("TE - 绿色天堂")]
    Paradise,
    [CustomLabel("NE - 以眼还眼")]
    Revenge,
    [CustomLabel("OE - 梦的延续")]
    Resurrection,
    [CustomLabel("HE - 梦的终结")]
    Flawless,
    [CustomLabel("DE - 灯火将熄")]
    Loser,
}
/// <summary>
/// Unlike most enums here, NightType carries no CustomLabel.
/// </summary>
public enum NightType
{
    Normal,
    Red,
    Blue,
}
/// <summary>
/// Values run from E = 0 to EX = 8 in declaration order, so comparing underlying values follows
/// this order.
/// </summary>
public enum Rank
{
    E,
    D,
    C,
    B,
    A,
    S,
    SS,
    SSS,
    EX
}
public enum UnitFlag
{
    [CustomLabel("无法拾取")]
    UnablePick,
    [CustomLabel("无视障碍")]
    IgnorObstacle,
    [CustomLabel("伤害致死")]
    CausingDeath,
    [CustomLabel("重型单位")]
    Heavy,
}
public enum UnitState
{
    [CustomLabel("休息")]
    Rest,
    [CustomLabel("移动")]
    Move,
    [CustomLabel("攻击")]
    Attack,
    [CustomLabel("工作")]
    Work,
    [CustomLabel("展示")]
    Show,
    [CustomLabel("投降")]
    Surrender,
    [CustomLabel("逃跑")]
    Flee,
    [CustomLabel("死亡")]
    Dead,
}
public enum WindowState
{
    [CustomLabel("游戏界面")]
    Game,
    [CustomLabel("选择界面")]
    Select,
}
/// <summary>
/// None is labelled student, so the value with no job still has a display name.
/// </summary>
public enum WorkType
{
    [CustomLabel("学生")]
    None,
    [CustomLabel("流浪")]
    Wander,
    [CustomLabel("工人")]
    Engineer,
    [CustomLabel("猎人")]
    Hunter,
    [CustomLabel("商人")]
    Trader,
    [CustomLabel("税官")]
    Taxer,
    [CustomLabel("武士")]
    Warrior,
    [CustomLabel("随从")]
    Entourage,
}
