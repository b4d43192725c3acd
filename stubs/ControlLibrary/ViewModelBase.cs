// Stand-in for the maker's ControlLibrary: only the members Cubic Puzzle calls.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ControlLibrary {
  /// <summary>
  /// Base for objects that tell bindings when a property changes.
  /// </summary>
  public abstract class ViewModelBase : INotifyPropertyChanged {
    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string? name = null) {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
  }
}
