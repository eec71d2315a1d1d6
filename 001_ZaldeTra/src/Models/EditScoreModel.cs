/*
 * Wraps a ScoreDetail for score editing, exposing the hole list, background photo addresses and a
 * GHIN score type picker. Photo addresses join the configured PhotoPath, a size folder and the
 * score's PhotoS3ID. The picker is meant to show only when the user's handicap mode is "GH", and
 * its selection reads and writes ScoreInfo.GhinScoreType by Id. Nothing here raises
 * PropertyChanged, so a view sees each value as of its read.
 */
using ZaldeTra.Components;
using ZaldeTra.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace ZaldeTra.Models
{
    public class EditScoreModel : INotifyPropertyChanged
    {
        private List<PickerItem> _ghinScoreTypes;

        public event PropertyChangedEventHandler PropertyChanged;

        public ScoreDetail ScoreDetail { get; set; }
        
        public string HandicapMode { get; set; }

        public string GhinScoreType { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<EditScoreHoleItem> EditHoles { get; set; }

        public EditScoreModel()
        {
            // Creating the collection here means it is non-null from construction. Callers fill
            // it.
            EditHoles = new System.Collections.ObjectModel.ObservableCollection<EditScoreHoleItem>();
        }

        public Xamarin.Forms.ImageSource BackgroundPhotoUri
        {
            get
            {
                if (ScoreDetail != null && ScoreDetail.ScoreInfo != null)
                {
                    // The address is PhotoPath + "Medium/" + id + ".jpg", so PhotoPath must end
                    // with a separator. The Uri constructor throws if the result is not absolute.
                    return Xamarin.Forms.ImageSource.FromUri(new Uri(Components.AppSettingsManager.Settings["PhotoPath"] + "Medium/" + ScoreDetail.ScoreInfo.PhotoS3ID + ".jpg"));
                }
                else
                {
                    return null;
                }
            }
        }

        public string NormalBackgroundPhotoUri
        {
            get
            {
                if (ScoreDetail != null && ScoreDetail.ScoreInfo != null)
                {
                    // Same pattern with the "Normal/" folder, returned as a plain string without
                    // being parsed.
                    return Components.AppSettingsManager.Settings["PhotoPath"] + "Normal/" + ScoreDetail.ScoreInfo.PhotoS3ID + ".jpg";
                }
                else
                {
                    return null;
                }
            }
        }

        public bool GhinScoreTypeVisible
        {
            get
            {
                if (ScoreDetail?.UserInfo?.HandicapMode == "GH")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public List<PickerItem> GhinScoreTypes
        {
            get
            {
                // The options are built on first read and cached, so every read returns the same
                // PickerItem objects that SelectedGhinScoreType hands out.
                if (_ghinScoreTypes == null)
                {
                    _ghinScoreTypes = new List<PickerItem>();
                    _ghinScoreTypes.Add(new PickerItem() { Id = "H", Name = Language.home });
                    _ghinScoreTypes.Add(new PickerItem() { Id = "A", Name = Language.away });
                    _ghinScoreTypes.Add(new PickerItem() { Id = "C", Name = Language.competition });
                    _ghinScoreTypes.Add(new PickerItem() { Id = "D", Name = Language.exclude_from_ghin });
                }

                return _ghinScoreTypes;
            }
        }

        public PickerItem SelectedGhinScoreType
        {
            get
            {
                if (GhinScoreTypes != null)
                {
                    // Compares the stored code with the Ids H, A, C and D. An unknown or missing
                    // code yields null, so no option appears selected.
                    return GhinScoreTypes.FirstOrDefault(c => c.Id == ScoreDetail?.ScoreInfo?.GhinScoreType);
                }

                return null;
            }
            set
            {
                // A null selection leaves the stored code unchanged, and without ScoreInfo the
                // choice is dropped.
                if (value != null)
                {
                    if (ScoreDetail?.ScoreInfo != null)
                    {
                        ScoreDetail.ScoreInfo.GhinScoreType = value.Id;
                    }
                }
            }
        }
    }
}
