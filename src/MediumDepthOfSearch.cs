/*
 * Fixed-setting search depth that reports 8 search teams, 3500 initial surfaces and 10
 * surface-altering iterations. The setters of those three values are empty, so assignments are
 * dropped, and only the displayed surface count can change, raising a notification when it does.
 */
namespace Slide3
{
  public class MediumDepthOfSearch : RFC.PropertyChangedRaiser, ITaperDepthOfSearch
  {
    public const int NUM_INITIAL_SURFACES = 3500;
    public const string NAME = "Moderate";

    #region Implementing ITaperDepthOfSearch

    public string FileLabel
    {
      // The file label "Medium" differs from the shown Name, which is "Moderate".
      get { return "Medium"; }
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

    public int NumberOfSearchTeams {
      get => 8;
      set {
      }
    }

    public int NumberOfInitialSurfaces {
      get => NUM_INITIAL_SURFACES;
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
