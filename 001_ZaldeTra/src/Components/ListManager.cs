/*
 * Supplies option lists for pickers. Countries, regions and equipment subtypes are read as JSON
 * from embedded resources under ZaldeTra.Resources.Data and deserialized into PickerItem lists.
 * Equipment types, GPS sensitivities and measurement units are fixed lists with localized names.
 * Manufacturers are fetched through ApiClient using the stored session token. PickerItem pairs a
 * display Name with an Id, an optional ParentId and a Selected flag.
 */
using ZaldeTra.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace ZaldeTra.Components
{
    public class ListManager
    {
        private const string Namespace = "ZaldeTra.Resources.Data";

        public static string GetListJson(string filename)
        {
            try
            {
                // The resource is looked up in the assembly that holds AppSettingsManager. A
                // missing resource gives a null stream, StreamReader throws, and the error is
                // logged below.
                using (var resStream = new StreamReader(typeof(AppSettingsManager).GetTypeInfo().Assembly.GetManifestResourceStream($"{Namespace}.{filename}")))
                {
                    return resStream.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                // unable to load list json file
                App.Log.Error("ListManager.GetListJson", "Unable to load settings file " + e.Message);
            }
            // An empty string marks a failed load; the deserializing getters below pass it on to
            // JsonConvert unchecked.
            return String.Empty;
        }

        public static List<PickerItem> GetCountries()
        {
            // The resource name resolves to ZaldeTra.Resources.Data.countries.json.
            string countryJson = GetListJson("countries.json");
            return JsonConvert.DeserializeObject<List<PickerItem>>(countryJson);
        }

        public static List<PickerItem> GetRegions()
        {
            string regionJson = GetListJson("regions.json");
            return JsonConvert.DeserializeObject<List<PickerItem>>(regionJson);
        }

        public static List<PickerItem> GetEquipmentSubtypes()
        {
            string subtypeJson = GetListJson("equipment_subtypes.json");
            return JsonConvert.DeserializeObject<List<PickerItem>>(subtypeJson);
        }

        public static List<PickerItem> GetEquipmentTypes()
        {
            // "PT" Resources.Language.putter
            // "WG" Resources.Language.wedge
            // "IR" Resources.Language.irons
            // "HB" Resources.Language.hybrid
            // "DR" Resources.Language.driver
            // "FW" Resources.Language.fairway_wood
            return new List<PickerItem>
                {
                    new PickerItem()
                    {
                        // The list runs from driver to putter; Id holds the two-letter code and
                        // Name the localized label.
                        Id = "DR",
                        Name = Resources.Language.driver
                    },
                    new PickerItem()
                    {
                        Id = "FW",
                        Name = Resources.Language.fairway_wood
                    },
                    new PickerItem()
                    {
                        Id = "HB",
                        Name = Resources.Language.hybrid
                    },
                    new PickerItem()
                    {
                        Id = "IR",
                        Name = Resources.Language.irons
                    },
                    new PickerItem()
                    {
                        Id = "WG",
                        Name = Resources.Language.wedge
                    },
                    new PickerItem()
                    {
                        Id = "PT",
                        Name = Resources.Language.putter
                    }
                };
        }

        public static List<PickerItem> GetGpsSensitivity()
        {
            return new List<PickerItem>
            {
                new PickerItem()
                {
                    // The Ids are numbers stored as strings, rising from 500 to 10000 as the
                    // labels go from most frequent to very infrequent; a caller can turn them into
                    // numbers with ToInt32 from Extensions.
                    Id = "500",
                    Name = Resources.Language.most_frequent
                },
                new PickerItem()
                {
                    Id = "1000",
                    Name = Resources.Language.very_frequent
                },
                new PickerItem()
                {
                    Id = "2500",
                    Name = Resources.Language.frequent
                },
                new PickerItem()
                {
                    Id = "5000",
                    Name = Resources.Language.medium
                },
                new PickerItem()
                {
                    Id = "7500",
                    Name = Resources.Language.infrequent
                },
                new PickerItem()
                {
                    Id = "10000",
                    Name = Resources.Language.very_infrequent
                },
            };
        }

        public static async System.Threading.Tasks.Task<List<PickerItem>> GetManufacturerTypesAsync()
        {
            List<PickerItem> listItems = new List<PickerItem>();
            // The session_token preference defaults to empty. An empty or malformed token makes
            // the Guid constructor throw FormatException, which reaches the caller before any
            // request is made.
            List<ListDataItem> manufacturer_types = await ApiClient.GetListAsync(new Guid(Xamarin.Essentials.Preferences.Get("session_token", "")), "manufacturers");
            // A null reply from the API yields an empty list.
            if (manufacturer_types != null)
            {
                foreach (ListDataItem manufacturer in manufacturer_types)
                {
                    // Each entry's Value becomes the picker Id and its Name the label.
                    listItems.Add(new PickerItem()
                    {
                        Name = manufacturer.Name,
                        Id = manufacturer.Value
                    });
                }
            }
            return listItems;
        }

        public static List<PickerItem> GetMeasurementUnits()
        {
            return new List<PickerItem>
            {
                new PickerItem()
                {
                    // YD and MT are the Ids for yards and meters.
                    Id = "YD",
                    Name = Resources.Language.yards
                },
                new PickerItem()
                {
                    Id = "MT",
                    Name = Resources.Language.meters
                }
            };
        }
    }

    public class PickerItem
    {
        public string Name { get; set; }
        public string Id { get; set; }
        /// <summary>
        /// The fixed lists in this file never set ParentId; only items deserialized from JSON can
        /// carry one.
        /// </summary>
        public string ParentId { get; set; }
        public bool Selected { get; set; }
    }
}
