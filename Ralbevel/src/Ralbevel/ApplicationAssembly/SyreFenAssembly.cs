/*
 * The buttons and the icon of an EMMessageDialog. The buttons are flags, so a caller can combine
 * them (ButtonYes | ButtonNo).
 */
using System;

namespace SyreFenAssembly
{
    [Flags]
    public enum EMMessageDialogButtons
    {
        ButtonYes = 1,
        ButtonNo = 2,
        ButtonOk = 4,
        ButtonCancel = 8,
        ButtonApply = 16
    }

    public enum EMMessageBoxImage
    {
        None,
        Error,
        Question,
        Exclamation,
        Information
    }
}
