/*
 * Provides the partial settings class with a parameterless constructor and two empty handlers for
 * setting-changing and settings-saving events.
 */
namespace Slide3.Properties {

    internal sealed partial class Settings {

        public Settings() {
        }

        private void SettingChangingEventHandler(object sender, System.Configuration.SettingChangingEventArgs e) {
        }

        private void SettingsSavingEventHandler(object sender, System.ComponentModel.CancelEventArgs e) {
        }
    }
}
