// Stand-in for the maker's ControlLibrary: only the members Cubic Puzzle calls.
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace ControlLibrary {
  /// <summary>
  /// One entry of the most-recent file list.
  /// </summary>
  public class MRUFile {
    public MRUFile(string file) { this.file = file; }

    public string file { get; }
  }

  /// <summary>
  /// A most-recent file list, most recent first: no duplicates (ignoring case), at most the given count.
  /// </summary>
  public class MruManage {
    private readonly List<MRUFile> _list = new List<MRUFile>();
    private readonly Dictionary<string, string> _icons = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    private int _max = 10;

    /// <param name="showFullPath">A menu would show the full path; false the file name only.</param>
    public MruManage(bool showFullPath) { }

    public IReadOnlyList<MRUFile> List => _list;
    public int Count => _list.Count;

    /// <summary>
    /// Empties the list and sets the most files kept. No menu is kept here, so folder, removeMissing and
    /// menu are not used.
    /// </summary>
    public void Initialize(string folder, int max, bool removeMissing, MenuItem? menu) {
      _max = Math.Max(1, max);
      _list.Clear();
    }

    /// <summary>
    /// Remembers the icon for files with this extension (e.g. ".cube").
    /// </summary>
    public void AddIcon(string extension, string iconUri) => _icons[extension] = iconUri;

    /// <summary>
    /// Adds a file after the ones already listed (a list is read back most recent first), once, within the maximum.
    /// </summary>
    public void Add(string file) {
      if (string.IsNullOrEmpty(file) || _list.Count >= _max || _list.Exists(m => string.Equals(m.file, file, StringComparison.OrdinalIgnoreCase))) return;
      _list.Add(new MRUFile(file));
    }
  }
}
