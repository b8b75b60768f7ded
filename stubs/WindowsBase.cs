// Stands in for WPF's WindowsBase.dll: the System.Windows.Input.Key enum (WPF's own values),
// which PresentationCore's Keyboard.IsKeyDown takes.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows.Input {
    public enum Key {
        LeftShift = 116, RightShift = 117, LeftCtrl = 118, RightCtrl = 119,
    }
}
