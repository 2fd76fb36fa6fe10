// Stand-in for the Infragistics.Win enumerations the library uses.
using System;

namespace Infragistics.Win
{
    public enum DefaultableBoolean
    {
        Default,
        True,
        False
    }

    public enum GradientStyle
    {
        Default,
        None,
        Vertical,
        Horizontal
    }

    public enum GradientAlignment
    {
        Default,
        Element,
        Client,
        Form
    }

    public enum UIElementBorderStyle
    {
        Default,
        None,
        Solid,
        Dotted
    }

    public enum HAlign
    {
        Default,
        Left,
        Center,
        Right
    }

    public enum VAlign
    {
        Default,
        Top,
        Middle,
        Bottom
    }

    public enum Alpha
    {
        Default,
        Opaque,
        Transparent
    }

    public enum TextTrimming
    {
        Default,
        None,
        EllipsisCharacter
    }

    public enum ImageBackgroundStyle
    {
        Default,
        Centered,
        Stretched
    }

    [Flags]
    public enum AppearancePropFlags
    {
        BackColor = 1
    }

    public enum HeaderStyle
    {
        Default,
        Standard,
        WindowsXPCommand
    }

    public enum UIElementButtonStyle
    {
        Default,
        FlatBorderless
    }

    public enum ButtonDisplayStyle
    {
        Always,
        OnMouseEnter
    }

    public enum ValueListDisplayStyle
    {
        DisplayText,
        Picture,
        DisplayTextAndPicture
    }
}
