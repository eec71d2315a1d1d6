/*
 * Models a paged equipment search. The detail object carries paging counts and a list of result
 * rows. Each row builds a display description and a thumbnail image source from its own fields
 * plus the PortraitPath app setting.
 */
using System;
using ZaldeTra.Components;
using Xamarin.Forms;

namespace ZaldeTra.Models
{
    public class EquipmentSearchResultDetail
    {
        public int RecordCount { get; set; }

        public int PageCount { get; set; }

        public int StartRecord { get; set; }

        public int EndRecord { get; set; }

        public System.Collections.Generic.List<EquipmentSearchResult> Results { get; set; }
    }

    public class EquipmentSearchResult
    {
        public int RecordCount { get; set; }

        public Guid EquipmentId { get; set; }

        public string EquipmentName { get; set; }

        public Guid BusinessId { get; set; }

        public string BusinessName { get; set; }

        public string EquipmentTypeCode { get; set; }

        public string EquipmentTypeName { get; set; }

        public double Rating { get; set; }

        public string PortraitKey { get; set; }

        // Computed properties

        public string Description
        {
            get
            {
                return BusinessName + " " + EquipmentName;
            }
        }

        /// <summary>
        /// When PortraitKey is null or empty, this falls back to a stock thumbnail chosen by
        /// EquipmentTypeCode. Both branches append straight onto PortraitPath with no separator and
        /// pass the result to new Uri, which throws unless the joined string is an absolute URI.
        /// </summary>
        public ImageSource ImageUri
        {
            get
            {
                if (string.IsNullOrEmpty(PortraitKey))
                {
                    return ImageSource.FromUri(new Uri(AppSettingsManager.Settings["PortraitPath"] + Utilities.Get_StockImage("Thumb", "EQ", EquipmentTypeCode)));
                }
                else
                {
                    return ImageSource.FromUri(new Uri(AppSettingsManager.Settings["PortraitPath"] + "Portraits/Thumb/" + PortraitKey));
                }
            }
        }
    }
}
