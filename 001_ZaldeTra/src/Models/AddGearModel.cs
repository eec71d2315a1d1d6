/*
 * Holds an equipment search result together with the picker subtypes whose ParentId matches its
 * EquipmentTypeCode, filtered once when the model is built.
 */
using System.Linq;
using System.Collections.Generic;
using ZaldeTra.Components;

namespace ZaldeTra.Models
{
    public class AddGearModel
    {
        public EquipmentSearchResult SearchResult { get; private set; }

        public List<PickerItem> EquipmentSubTypes { get; set; }


        public AddGearModel(EquipmentSearchResult searchResult)
        {
            SearchResult = searchResult;
            
            var allTypes = ListManager.GetEquipmentSubtypes();
            EquipmentSubTypes = allTypes.Where(e => e.ParentId == SearchResult.EquipmentTypeCode).ToList();
        }
    }
}
