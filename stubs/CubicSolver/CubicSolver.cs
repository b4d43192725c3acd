// Stand-in for the maker's table solver (assembly CubicSolver). Cubic Puzzle calls only TableClear, when
// its settings file is older than 3.7.6.14; no solver tables are kept here, so there is nothing to clear.
namespace CubicSolver {
  public static class CubicSolver {
    public static void TableClear(string folder) { }
  }
}
