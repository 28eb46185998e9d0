/*
 * Search depth whose team count, initial surface count, surface-altering iterations and displayed
 * surface count can all be changed; IsEditable returns true. The defaults equal the moderate
 * preset's 8, 3500 and 10. Each setter raises a change notification only when the value differs.
 */
using RFC;


namespace Slide3
{
  public class UserDefinedDepthOfSearch : PropertyChangedRaiser, ITaperDepthOfSearch
  {
    public const string NAME = "User Defined";

    #region Implementing ITaperDepthOfSearch

    public string FileLabel
    {
      // The file label "UserDefined" has no space, unlike the shown Name.
      get { return "UserDefined"; }
    }

    private int _numDisplayedSurfaces = 3;
    public string Name
    {
      get { return NAME; }
    }

    /// <summary>
    /// Is editable must by the last thing implemented for all search modifiers
    /// </summary>
    public bool IsEditable {
      get { return true; }
    }

    public UserDefinedDepthOfSearch() { } //Use defaults

    public UserDefinedDepthOfSearch(UserDefinedDepthOfSearch other)
    {
      // Values are read through the other object's properties and written straight to the fields,
      // so the copy raises no change notifications. A null other throws.
      _numDisplayedSurfaces = other.NumDisplayedSurfaces;
      _numberOfSearchTeams = other.NumberOfSearchTeams;
      _numberOfInitialSurfaces = other.NumberOfInitialSurfaces;
      _surfaceAlteringIterations = other.SurfaceAlteringIterations;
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

    private int _numberOfSearchTeams = 8;
    public int NumberOfSearchTeams
    {
      get => _numberOfSearchTeams;
      set
      {
        if (_numberOfSearchTeams != value)
        {
          _numberOfSearchTeams = value;
          RaisePropertyChanged("NumberOfSearchTeams");
        }
      }
    }

    private int _numberOfInitialSurfaces = 3500;
    public int NumberOfInitialSurfaces
    {
      get => _numberOfInitialSurfaces;
      set
      {
        if (_numberOfInitialSurfaces != value)
        {
          _numberOfInitialSurfaces = value;
          RaisePropertyChanged("NumberOfInitialSurfaces");
        }
      }

    }

    private int _surfaceAlteringIterations = 10;
    public int SurfaceAlteringIterations
    {
      get => _surfaceAlteringIterations;
      set
      {
        if (_surfaceAlteringIterations != value)
        {
          _surfaceAlteringIterations = value;
          RaisePropertyChanged("SurfaceAlteringIterations");
        }
      }

    }
    #endregion
  }
}
