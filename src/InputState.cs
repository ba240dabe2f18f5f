public enum InputState
{
    Start, Down, Escape,
    Move,
    Z,X,C,B,U,J,K,L,
}
