using RFC;


namespace Slide3
{
  /// <summary>
  /// A coarse search.  In other words, lower quality and only runs with a few teams for a few generations manipulating only a
  /// small number of surfaces but runs in a faster amount of time.
  /// </summary>
  public class CoarseDepthOfSearch : PropertyChangedRaiser, ITaperDepthOfSearch
  {
    /// <summary>
    /// Coarse preset: 5 teams, 3000 initial surfaces and 10 altering iterations.
    /// </summary>
    public const string NAME = "Coarse";

    #region Implementing ITaperDepthOfSearch

    private int _numDisplayedSurfaces = 3;

    public string FileLabel
    {
      get { return NAME; }
    }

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
    /// Fixed values; the setters ignore input so the preset cannot be changed.
    /// </summary>
    public int NumberOfSearchTeams {
      get => 5;
      set {
      }
    }

    public int NumberOfInitialSurfaces {
      get => 3000;
      set {
      }
    }

    public int SurfaceAlteringIterations {
      get => 10;
      set {
      }
    }
    #endregion
  }
}
