using RFC;

namespace Slide3
{
  /// <summary>
  /// A fine search.  In other words, higher quality with more teams for more generations manipulating higher numbers of surfaces but
  /// takes more time to run
  /// </summary>
  public class FineDepthOfSearch : PropertyChangedRaiser, ITaperDepthOfSearch
  {
    /// <summary>
    /// Fine preset: 10 teams, 4000 initial surfaces and 20 iterations, which makes it the slowest
    /// of the fixed presets.
    /// </summary>
    public const string NAME = "Fine";

    #region Implementing ITaperDepthOfSearch

    public string FileLabel
    {
      get { return NAME; }
    }

    private int _numDisplayedSurfaces = 3;
    public string Name
    {
      get { return NAME; }
    }

    /// <summary>
    /// Is editable must by the last thing implemented for all search modifiers
    /// </summary>
    public bool IsEditable
    {
      get { return false; }
    }

    public int NumDisplayedSurfaces
    {
      get => _numDisplayedSurfaces;
      set
      {
        if (_numDisplayedSurfaces != value)
        {
          _numDisplayedSurfaces = value;
          RaisePropertyChanged("NumDisplayedSurfaces");
        }
      }
    }

    /// <summary>
    /// The setters ignore input, so these values stay fixed.
    /// </summary>
    public int NumberOfSearchTeams {
      get => 10;
      set {
      }
    }

    public int NumberOfInitialSurfaces {
      get => 4000;
      set {
      }
    }

    public int SurfaceAlteringIterations {
      get => 20;
      set {
      }
    }
    #endregion
  }
}
