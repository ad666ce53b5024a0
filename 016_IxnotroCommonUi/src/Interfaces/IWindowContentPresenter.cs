using System.Windows;

namespace Ixnotro.Common.Ui.Interfaces
{
  /// <summary>
  /// A content presenter that lives in a WPF window: Fog is the element laid over the window while
  /// a dialog is open.
  /// </summary>
  public interface IWindowContentPresenter : IContentPresenter
  {
    FrameworkElement Fog { get; }
    Window Window { get; }
  }
}
