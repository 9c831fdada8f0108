/*
 * Describes the reply for a manufacturer list. Root carries the list together with an admin flag,
 * a record count and success and error fields. Each UTG_Manufactures entry keeps its values in
 * private fields and raises PropertyChanged only when a setter receives a different value. Id is
 * excluded from JSON reading and writing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace VelteVel.APIResponses
{

    public class UTG_Manufacturer_Response
    {

        /// <summary>
        /// Every setter compares first and returns early on an equal value. PropertyChanged
        /// therefore fires only on a real change, and always after the backing field already holds
        /// the new value.
        /// </summary>
        public class UTG_Manufactures : INotifyPropertyChanged
        {
            private int _id;
            private int _manufactureId;
            private int _itemtypeId;
            private string _manufactureName;
            private string _syncId;

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// The property name is passed via nameof, so the event argument keeps matching the
            /// property if it is renamed. Subclasses can override this method to see every
            /// notification.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// JsonIgnore makes Newtonsoft skip Id in both directions, so after deserializing it
            /// stays 0 unless code sets it.
            /// </summary>
            [JsonIgnore]
            public int Id
            {
                get => _id;
                set
                {
                    if (_id == value)
                        return;
                    _id = value;
                    OnPropertyChanged(nameof(Id));
                }
            }

            public int ManufactureId
            {
                get => _manufactureId;
                set
                {
                    if (_manufactureId == value)
                        return;
                    _manufactureId = value;
                    OnPropertyChanged(nameof(ManufactureId));
                }
            }

            public int ItemtypeId
            {
                get => _itemtypeId;
                set
                {
                    if (_itemtypeId == value)
                        return;
                    _itemtypeId = value;
                    OnPropertyChanged(nameof(ItemtypeId));
                }
            }

            public string ManufactureName
            {
                get => _manufactureName;
                set
                {
                    // Static string.Equals compares ordinally and tolerates null. Assigning null
                    // over null returns early, while null versus an empty string counts as a
                    // change and notifies.
                    if (string.Equals(_manufactureName, value))
                        return;
                    _manufactureName = value;
                    OnPropertyChanged(nameof(ManufactureName));
                }
            }

            public string SyncId
            {
                get => _syncId;
                set
                {
                    if (string.Equals(_syncId, value))
                        return;
                    _syncId = value;
                    OnPropertyChanged(nameof(SyncId));
                }
            }
        }

        public class Root
        {
            /// <summary>
            /// The collection signals adds and removes, while each item signals its own field
            /// edits. There is no initializer, so the list is null until something assigns it.
            /// </summary>
            public ObservableCollection<UTG_Manufactures> ManufactureList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }

    }
}
