public interface Wnd
{
    /// <summary>
    /// With no argument, the call activates the window.
    /// </summary>
    void SetWndState(bool isActive=true);
}
