/*
 * Adapts the load-assignment model to a SlideProject. It limits the load types to two and routes
 * the load action through the given load conditions object. It also ties UseLoadActions to whether
 * the project's design standard is in use.
 */
using System;
using System.Collections.Generic;

using RFC;

namespace Slide3
{
    public class SlideAddLoadToSelectedModel : AddLoadToSelectedModel
    {
        private readonly SlideProject _SlideProject;
        private SlideLoadConditions _loadConditions;

        public SlideAddLoadToSelectedModel(SlideProject project, SlideLoadConditions lc, IGravityDirection gravityDirection, IExcessPorePressure excessPP, List<RFC.EntityPiece> edited_subents = null) :
            base(project, lc, gravityDirection, excessPP, edited_subents)
        {
            _SlideProject = project;
            _loadConditions = lc;
        }

        public override void AddLoadTypes()
        {
            // Replaces LoadTypes with a new two-item list on each call instead of adding to what
            // is there.
            LoadTypes = new List<LoadConditions.LoadType>() { LoadConditions.LoadType.SURFACE_TRACTION, LoadConditions.LoadType.MESH_SURFACE_DISPLACEMENT };
        }

        public override LoadConditions.eLoadAction LoadAction
        {
            get
            {
                return _loadConditions.LoadAction;
            }
            set
            {
                // The value is written straight into the load conditions object that was passed
                // in. The change is then raised under the name LoadAction so that listeners see
                // the new value.
                _loadConditions.LoadAction = value;
                RaisePropertyChanged("LoadAction");
            }
        }

        public override System.Boolean UseLoadActions
        {
            get
            {
                // Read from the project each time, so a change to the design standard setting
                // shows here without rebuilding this model.
                return _SlideProject.DesignStandardSetting.DesignStandardInUse;
            }
        }
    }
}
