/*
 * Describes a result listing locations, each tied by numeric id to a client, a rig and an internal
 * rig location. Root keeps the LocationsList entries in an ObservableCollection alongside count,
 * id, admin, success and error members. Each entry raises PropertyChanged, naming the property,
 * only when a setter receives a value that differs from the stored one, so assigning the same
 * value again raises nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace VelteVel.APIResponses
{
    public class LocationResponse
    {
        public class LocationsList : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Raises PropertyChanged in one place for every setter; the null-conditional invoke
            /// skips the call when no handler is attached.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// The ids are non-nullable ints, so an unset id reads 0, and assigning 0 to a fresh
            /// entry raises no event.
            /// </summary>
            private int _LocationId; public int LocationId { get => _LocationId; set { if (_LocationId == value) return; _LocationId = value; OnPropertyChanged(nameof(LocationId)); } }
            /// <summary>
            /// Strings are compared ordinally, so a change in case alone, such as "North" to
            /// "north", still raises a change.
            /// </summary>
            private string _LocationName; public string LocationName { get => _LocationName; set { if (string.Equals(_LocationName, value, StringComparison.Ordinal)) return; _LocationName = value; OnPropertyChanged(nameof(LocationName)); } }
            private int _InternalRigLocationId; public int InternalRigLocationId { get => _InternalRigLocationId; set { if (_InternalRigLocationId == value) return; _InternalRigLocationId = value; OnPropertyChanged(nameof(InternalRigLocationId)); } }
            private int _ClientId; public int ClientId { get => _ClientId; set { if (_ClientId == value) return; _ClientId = value; OnPropertyChanged(nameof(ClientId)); } }
            private string _ClientName; public string ClientName { get => _ClientName; set { if (string.Equals(_ClientName, value, StringComparison.Ordinal)) return; _ClientName = value; OnPropertyChanged(nameof(ClientName)); } }
            private int _RigId; public int RigId { get => _RigId; set { if (_RigId == value) return; _RigId = value; OnPropertyChanged(nameof(RigId)); } }
            private string _RigName; public string RigName { get => _RigName; set { if (string.Equals(_RigName, value, StringComparison.Ordinal)) return; _RigName = value; OnPropertyChanged(nameof(RigName)); } }
            private string _SyncId; public string SyncId { get => _SyncId; set { if (string.Equals(_SyncId, value, StringComparison.Ordinal)) return; _SyncId = value; OnPropertyChanged(nameof(SyncId)); } }
            private string _ModifiedBy; public string ModifiedBy { get => _ModifiedBy; set { if (string.Equals(_ModifiedBy, value, StringComparison.Ordinal)) return; _ModifiedBy = value; OnPropertyChanged(nameof(ModifiedBy)); } }
            /// <summary>
            /// DateTime.Equals looks only at ticks, so reassigning the same instant with a
            /// different Kind raises nothing.
            /// </summary>
            private DateTime _ModifiedOn; public DateTime ModifiedOn { get => _ModifiedOn; set { if (DateTime.Equals(_ModifiedOn, value)) return; _ModifiedOn = value; OnPropertyChanged(nameof(ModifiedOn)); } }
            private string _CreatedBy; public string CreatedBy { get => _CreatedBy; set { if (string.Equals(_CreatedBy, value, StringComparison.Ordinal)) return; _CreatedBy = value; OnPropertyChanged(nameof(CreatedBy)); } }
            private DateTime _CreatedOn; public DateTime CreatedOn { get => _CreatedOn; set { if (DateTime.Equals(_CreatedOn, value)) return; _CreatedOn = value; OnPropertyChanged(nameof(CreatedOn)); } }
        }

        public class Root
        {
            /// <summary>
            /// Assigning a new collection to this property raises no event; only changes to its
            /// items can be observed.
            /// </summary>
            public ObservableCollection<LocationsList> LocationList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
       
    }
}
