// STAND-IN for WPF's PresentationFramework, which Mono does not have. WPF does not run here and is
// not rebuilt: this only lets the plug-in's types be listed under Mono (Entity Framework lists
// them all, and one of them is the buyer window, a Window). Showing the window fails here.
namespace System.Windows
{
    public class Window { }
}
