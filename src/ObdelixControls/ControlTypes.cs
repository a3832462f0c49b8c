using System.Runtime.InteropServices;

namespace ObroVik.AddIns.ObdelixControls
{
    /// <summary>Which style of the style set a Button takes; None takes its own Style.</summary>
    [ComVisible(false)]
    public enum ButtonType
    {
        None,
        Default,
        ToolbarButton,
        AcceptButton,
        PreviewButton
    }

    /// <summary>Which style of the style set a Label takes; None takes its own Style.</summary>
    [ComVisible(false)]
    public enum LabelType
    {
        None,
        Default,
        Title,
        Bold,
        BoldTitle,
        BlueTitleLabel,
        Description
    }

    /// <summary>Which style of the style set a LinkLabel takes; None takes its own Style.</summary>
    [ComVisible(false)]
    public enum LinkLabelType
    {
        None,
        Default,
        Title
    }

    [ComVisible(false)]
    public enum PanelType
    {
        Default,
        Gray,
        White,
        GroupBox
    }

    [ComVisible(false)]
    public enum TextBoxErrorMode
    {
        None,
        Error
    }

    /// <summary>Where dragged table nodes go against the target node.</summary>
    [ComVisible(false)]
    public enum DragPosition
    {
        None,
        Before,
        After,
        Into
    }

    /// <summary>An item of a ComboBox that gives its own text.</summary>
    public interface IComboBoxItem
    {
        string Text { get; }
    }
}
