/*
 * Holds the choices for finding gear: a name, an equipment type and a manufacturer. It exposes the
 * types and manufacturers as picker lists, each with a selected item, for data binding. Each
 * selection is stored only as an id string and is looked up in its list again on every read. The
 * manufacturer list loads asynchronously from the constructor, while the equipment type list loads
 * on first read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

using ZaldeTra.Components;

namespace ZaldeTra.Models
{
    public class FindGearModel : INotifyPropertyChanged
    {
        string _name;

        List<PickerItem> _equipmentTypes;
        List<PickerItem> _manufacturers;

        // non-picker proeprties
        public string EquipmentType { get; set; }
        /// <summary>
        /// Plain auto-properties: assigning EquipmentType or ManufacturerId directly raises no
        /// PropertyChanged, so bound pickers only refresh when SelectedEquipmentType or
        /// Manufacturer is set.
        /// </summary>
        public string ManufacturerId { get; set; }

        public FindGearModel()
        {
            // The load is started without awaiting, so the constructor returns at once; until it
            // finishes, Manufacturers is null and Manufacturer reads as null.
            InitializeAsync();
        }

        public async void InitializeAsync()
        {
            _manufacturers = await ListManager.GetManufacturerTypesAsync();
            
            // Bindings only pick up the newly loaded list when this Manufacturers change
            // notification is raised after the await.
            OnPropertyChanged("Manufacturers");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Name"));
                }
            }
        }

        public List<PickerItem> EquipmentTypes
        {
            get
            {
                // The list is fetched once, on the first read, and the same cached list is
                // returned after that.
                if (_equipmentTypes == null)
                    _equipmentTypes = ListManager.GetEquipmentTypes();
                return _equipmentTypes;
            }
        }

        public PickerItem SelectedEquipmentType
        {
            get
            {
                // Returns null until EquipmentTypes has been read at least once, because that
                // getter is what fills the list. Otherwise it returns the first item whose Id
                // equals EquipmentType, or null if none matches.
                if (_equipmentTypes != null)
                    return _equipmentTypes.FirstOrDefault(c => c.Id == EquipmentType);
                return null;
            }
            set
            {
                // Only the Id is kept, not the item itself, and a null value clears the selection.
                if (value != null)
                    EquipmentType = value.Id;
                else
                    EquipmentType = null;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedEquipmentType"));
                }
            }
        }

        public List<PickerItem> Manufacturers
        {
            get
            {
                return _manufacturers;
            }
        }

        public PickerItem Manufacturer
        {
            get
            {
                if (_manufacturers != null)
                    return _manufacturers.FirstOrDefault(c => c.Id == ManufacturerId);
                return null;
            }
            set
            {
                if (value != null)
                    ManufacturerId = value.Id;
                else
                    ManufacturerId = null;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Manufacturer"));
                }
            }
        }

    }
}
