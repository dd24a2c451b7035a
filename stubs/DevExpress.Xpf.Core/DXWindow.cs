// Stand-in for DevExpress' DXWindow (DevExpress.Xpf.Core, not served by NuGet here):
// a plain WPF Window under the XAML namespace that DevExpress maps to it.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]

namespace DevExpress.Xpf.Core
{
    public class DXWindow : Window
    {
    }
}
