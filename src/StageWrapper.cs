/*
 * Wraps one stage for the water assignment view. It holds the stage's material wrappers, the water
 * conditions on offer, and a tri-state check box and selected water that reflect those materials.
 * Checking the stage pushes the state down to every material, and material changes come back
 * through VerifyCheckState and CallWaterOnPropertyChanged. Besides the plain PropertyChanged
 * event, it raises PropertyChangedExtended, which carries a value and is raised only when one is
 * passed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace Slide3 {
    public class StageWrapper : INotifyPropertyChanged {
        public StageWrapper(RFC.Stage s) {

            this.stage = s;
            this.materials = new List<MaterialWrapper>();
            this.Water = new ObservableCollection<PhreaticCondition>();
        }

        public bool IsChecked_ {
            get {
                return this.IsChecked.HasValue ? this.IsChecked.Value : false;
            }
        }

        private bool? _isChecked = false;
        public bool? IsChecked {
            get { return this._isChecked; }
            set {
                this.SetIsChecked(value, true, true);
            }
        }

        /// <summary>
        /// A non-null value is pushed to every material with updateParent false, so the children do
        /// not each call back here. The recompute through VerifyCheckState then sets the stage to
        /// what its materials hold. With no materials that is null, so checking an empty stage
        /// leaves it indeterminate.
        /// </summary>
        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent) {
            if (value == _isChecked) {
                return;
            }
            _isChecked = value;

            if (updateChildren && this._isChecked.HasValue)
                this.materials.ForEach(c => c.SetIsChecked(this._isChecked, true, false));

            if (updateParent)
                this.VerifyCheckState();

            this.OnPropertyChanged("IsChecked");
            this.OnPropertyChanged("IsCheckedFinal");
        }

        /// <summary>
        /// If all materials hold the same value, the stage takes it, so true, true gives true; any
        /// mismatch, such as true, false, gives null. The result is applied without pushing it back
        /// to the materials.
        /// </summary>
        public void VerifyCheckState() {
            bool? state = null;
            for (int i = 0; i < this.materials.Count; ++i) {
                bool? current = this.materials[i].IsChecked;
                if (i == 0) {
                    state = current;
                } else if (state != current) {

                    state = null;
                    break;
                }
            }
            this.SetIsChecked(state, false, true);
        }

        /// <summary>
        /// Changes the stage's selection without touching the materials, unlike the selected_water
        /// setter.
        /// </summary>
        public void SetParentOnly(PhreaticCondition value) {
            this._selected_water = value;
            this.OnPropertyChanged("selected_water", this);
        }

        private PhreaticCondition _selected_water;
        public PhreaticCondition selected_water {
            get {
                return this._selected_water;
            }
            // Each material's setter calls back into CallWaterOnPropertyChanged, so the child
            // events are raised before the stage's own selected_water event.
            set {
                this._selected_water = value;
                foreach (MaterialWrapper link in this.materials) {
                    link.selected_water = value;
                }
                this.OnPropertyChanged("selected_water", this);
            }
        }

        public ObservableCollection<PhreaticCondition> Water { get; set; }

        public string Name {
            get {
                return this.stage.Name;
            }
            set { this.stage.Name = value; }
        }

        public RFC.Stage stage { get; set; }

        public List<MaterialWrapper> materials { get; set; }

        public void CallWaterOnPropertyChanged(MaterialWrapper link) {
            this.OnPropertyChanged("watere_assignment_children", link);
        }

        /// <summary>
        /// PropertyChangedExtended fires only when new_val is given, so SetIsChecked's
        /// notifications reach only PropertyChanged.
        /// </summary>
        private void OnPropertyChanged(string prop, object new_val = null) {
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
            if (this.PropertyChangedExtended != null && new_val != null) {
                this.PropertyChangedExtended(this, new RFC.PropertyChangedExtendedEventArgs(prop, this, new_val, null));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event RFC.PropertyChangedExtendedEventHandler PropertyChangedExtended;
    }
}
