/*
 * Describes a result that pairs item types with manufacturers. Root wraps an ObservableCollection
 * of ItemTypeManufacturer links together with count, id, admin, success and error members. Each
 * link carries both numeric ids, their sync identifiers and the display names.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VelteVel.APIResponses
{
    class ItemTypeManufactureResponse
    {
        public class ItemTypeManufacturer
        {
            public int ItemTypeManufactureId { get; set; }
            public int ManufactureId { get; set; }
            /// <summary>
            /// Only ItemTypeId is nullable, so a link can lack an item type, while ManufactureId
            /// always holds a number.
            /// </summary>
            public int? ItemTypeId { get; set; }
            public string ManufactureName { get; set; }
            public string ItemTypeName { get; set; }
            public string SyncId { get; set; }
            public string ItemtypeSyncId { get; set; }
            public string ManufactureSyncId { get; set; }
        }

        public class Root
        {
            public ObservableCollection<ItemTypeManufacturer> ItemType_M_List { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }


        



    }
}
