namespace ObroVik.AddIns.Styles
{
    /// <summary>
    /// The state a control is painted in; each style keeps an Appearance per state.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum ControlState
    {
        Normal,
        Disabled,
        Hover,
        Pressed
    }
}
