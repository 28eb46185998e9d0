/*
 * Wraps one material for a stage-by-material water assignment view, giving it a tri-state check
 * box, a selected water condition and a list of water conditions to choose from. Changes to the
 * check state and the selected water are passed up to the owning StageWrapper through _parent,
 * which either recomputes the stage's check state or raises a child-assignment event.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Slide3 {
    public class MaterialWrapper : INotifyPropertyChanged {
        /// <summary>
        /// The owner has to set this for changes to reach the stage; while it is null, check and
        /// water changes stay local.
        /// </summary>
        public StageWrapper _parent;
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

        public bool IsCheckedFinal { //final in that it can't be null
            get {
                return this.IsChecked.HasValue ? this.IsChecked.Value : false;
            }

            // Ignores assignments, so a two-way binding cannot write to it; change the state
            // through IsChecked.
            set {
                return;
            }
        }

        /// <summary>
        /// Returns early on an unchanged value. updateChildren has no effect here. With
        /// updateParent, the stage recomputes its own state from all its materials before this
        /// material's notifications are raised.
        /// </summary>
        public void SetIsChecked(bool? value, bool updateChildren, bool updateParent) {
            if (value == _isChecked) {
                return;
            }
            _isChecked = value;

            if (updateParent && this._parent != null)
                this._parent.VerifyCheckState();

            this.OnPropertyChanged("IsChecked");
            this.OnPropertyChanged("IsCheckedFinal");
        }

        /// <summary>
        /// Forces the indeterminate state and lets the stage recompute from it.
        /// </summary>
        private void VerifyCheckState() {
            bool? state = null;

            this.SetIsChecked(state, false, true);
        }

        private PhreaticCondition selected_water_;
        public PhreaticCondition selected_water {
            get {
                return this.selected_water_;
            }
            // Each assignment notifies and then tells the parent, so when the stage sets all
            // materials at once, it raises one child event per material.
            set {
                this.selected_water_ = value;
                this.OnPropertyChanged("selected_water");

                //to update the parent 
                if (this._parent != null) {
                    this._parent.CallWaterOnPropertyChanged(this);
                }
            }
        }

        public ObservableCollection<PhreaticCondition> Water { get; set; }


        /// <summary>
        /// The new list holds the same PhreaticCondition objects; the parent, check state and
        /// selected water are not copied and start at their defaults.
        /// </summary>
        public MaterialWrapper(MaterialWrapper m) {//used for copy constructor
            this.Water = new ObservableCollection<PhreaticCondition>();
            foreach (PhreaticCondition p in m.Water) {
                this.Water.Add(p);
            }
            this.material = m.material;
        }

        public MaterialWrapper(MaterialData m) {
            this.material = m;
            this.Water = new ObservableCollection<PhreaticCondition>();
        }
        public MaterialData material { get; set; }

        private void OnPropertyChanged(string prop) {
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
