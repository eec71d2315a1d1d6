/*
 * Backs the settings screen by reading and writing device preferences through Xamarin.Essentials
 * Preferences on every get and set, so no setting value is cached in the object. Only the two
 * picker option lists are kept; they load lazily from ListManager on first read. The selected-item
 * getters match the stored Id against those cached lists and return null until the matching list
 * getter has run once. A view must therefore read GpsSensitivities or MeasurementUnits before it
 * reads the selection.
 */
using ZaldeTra.Components;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace ZaldeTra.Models
{
    public class SettingsModel
    {
        private List<PickerItem> _gpsSensitivities;
        private List<PickerItem> _measurementUnits;

        public List<PickerItem> GpsSensitivities
        {
            get
            {
                if (_gpsSensitivities == null)
                {
                    _gpsSensitivities = ListManager.GetGpsSensitivity();
                }

                return _gpsSensitivities;
            }
        }

        public PickerItem GpsSensitivity
        {
            get
            {
                // The stored Id defaults to "2500"; an Id that no list item carries also gives
                // null.
                var sensitivity = Preferences.Get("gps_sensitivity", "2500");

                if (_gpsSensitivities != null)
                {
                    return _gpsSensitivities.FirstOrDefault(g => g.Id == sensitivity);
                }

                return null;
            }

            set
            {
                // A null selection is ignored, so clearing the picker keeps the stored preference.
                if (value != null)
                {
                    Preferences.Set("gps_sensitivity", value.Id);
                }
            }
        }

        public List<PickerItem> MeasurementUnits
        {
            get
            {
                if (_measurementUnits == null)
                {
                    _measurementUnits = ListManager.GetMeasurementUnits();
                }

                return _measurementUnits;
            }
        }

        public PickerItem MeasurementUnit
        {
            get
            {
                // Defaults to "YD" and follows the same null rules as GpsSensitivity.
                var measurementUnit = Preferences.Get("measurement_unit", "YD");

                if (_measurementUnits != null)
                {
                    return _measurementUnits.FirstOrDefault(g => g.Id == measurementUnit);
                }

                return null;
            }

            set
            {
                if (value != null)
                {
                    Preferences.Set("measurement_unit", value.Id);
                }
            }
        }

        public bool AutoHoleTransition
        {
            // Defaults to true until it is first written, and each set is written straight to
            // preferences; the flags below work the same way with their own defaults.
            get { return Preferences.Get("auto_hole_transition", true); }
            set { Preferences.Set("auto_hole_transition", value); }
        }

        public bool ShowHoleOverlay
        {
            get { return Preferences.Get("show_hole_overlay", true); }
            set { Preferences.Set("show_hole_overlay", value); }
        }

        public bool BackgroundLocationConsent
        {
            get { return Preferences.Get("background_consent", false); }
            set { Preferences.Set("background_consent", value); }
        }

        /// <summary>
        /// True only when the runtime platform is Android; it controls whether settings that apply
        /// only to that platform are shown.
        /// </summary>
        public bool AndroidOnlySettingVisible
        {
            get
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    return true;
                }

                return false;
            }
        }

        public bool KeepScreenActive
        {
            get { return Preferences.Get("keep_screen_active", false); }
            set { Preferences.Set("keep_screen_active", value); }
        }

        public string VersionNumber
        {
            get
            {
                return App.Status.GetVersionNumber();
            }
        }
    }
}
