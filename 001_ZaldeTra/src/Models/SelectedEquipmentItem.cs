/*
 * Represents one selected equipment item, with display helpers computed on each read. These are a
 * background color string that differs for deleted items, a description, a thumbnail image source,
 * and a compact label built from the type code and subtype.
 */
using System;
using ZaldeTra.Components;
using Xamarin.Forms;

namespace ZaldeTra.Models
{
    public class SelectedEquipmentItem
    {
        public int EqIndex { get; set; }
        public Guid EquipmentID { get; set; }
        public Guid BusinessID { get; set; }
        public string EquipmentName { get; set; }
        public string BusinessName { get; set; }
        public string EquipmentTypeCode { get; set; }
        public string EquipmentTypeName { get; set; }
        public string EquipmentSubType { get; set; }
        public int Distance { get; set; }
        public bool Deleted { get; set; }
        public string PortraitKey { get; set; }

        // Computed properties

        public string Background
        {
            get
            {
                // Deleted items get a different fixed color string from the white used otherwise.
                if (Deleted)
                {
                    return "#E5E5E5";
                }
                else
                {
                    return "#FFFFFF";
                }
            }
        }

        public string Description
        {
            get
            {
                return EquipmentSubType + " " + EquipmentName;
            }
        }

        public ImageSource ImageUri
        {
            get
            { 
                if (String.IsNullOrEmpty(PortraitKey))
                {
                    return ImageSource.FromUri(new Uri(AppSettingsManager.Settings["PortraitPath"] + Utilities.Get_StockImage("Thumb", "EQ", EquipmentTypeCode)));
                } else {
                    return ImageSource.FromUri(new Uri(AppSettingsManager.Settings["PortraitPath"] + "Portraits/Thumb/" + PortraitKey));
                }
            }
        }

        public string ShortDescription
        {
            get
            {
                // Unknown or null type codes fall through every branch and return an empty string.
                // Every branch except PT calls ToUpper on EquipmentSubType, which throws when it
                // is null. For example, DR with "10.5 Degree" gives "DR 10.5°", FW with "3 Wood"
                // gives "3 WD", and IR with "7 Iron" gives "7 IR".
                string desc = "";

                if (EquipmentTypeCode == "PT")
                {
                    desc = "PT";
                }
                else if (EquipmentTypeCode == "DR")
                {
                    desc = "DR " + EquipmentSubType.ToUpper().Replace(" DEGREE", "\u00B0");
                }
                else if (EquipmentTypeCode == "HB")
                {
                    // Only the plural " DEGREES" is replaced here, so "21 Degrees" gives "HB 21°".
                    desc = "HB " + EquipmentSubType.ToUpper().Replace(" DEGREES", "\u00B0");
                }
                else if (EquipmentTypeCode == "FW")
                {
                    desc = EquipmentSubType.ToUpper().Replace("WOOD", "WD");
                }
                else if (EquipmentTypeCode == "IR")
                {
                    desc = EquipmentSubType.ToUpper().Replace("IRON", "IR");
                }
                else if (EquipmentTypeCode == "WG")
                {
                    desc = EquipmentSubType.ToUpper().Replace(" DEGREE", "\u00B0");
                }

                return desc;
            }
        }
    }
}
