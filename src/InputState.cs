/// <summary>
/// Lists input actions; only the first nine carry Chinese CustomLabel text, where Down is labelled
/// "submit" and Shift "run", while Start through L have none.
/// </summary>
public enum InputState
{
    [CustomLabel("左")]
    Left,
    [CustomLabel("右")]
    Right,
    [CustomLabel("提交")]
    Down,

    [CustomLabel("发射")]
    Shoot,
    [CustomLabel("奔跑")]
    Shift,

    [CustomLabel("选项1")]
    Option1,
    [CustomLabel("选项2")]
    Option2,
    [CustomLabel("选项3")]
    Option3,
    [CustomLabel("选项4")]
    Option4,
    Start, Escape,
    Move,
    Z,X,C,B,U,J,K,L,
}
