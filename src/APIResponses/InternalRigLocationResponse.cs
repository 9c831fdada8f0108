/*
 * Describes a result that lists internal rig locations. Root holds the entries in an
 * ObservableCollection, so a bound list sees items being added and removed. Each LocationList
 * entry implements INotifyPropertyChanged, so edits to a single field also reach bindings. Every
 * setter compares the new value with the stored one and raises PropertyChanged, with that
 * property's name, only when they differ.
 */
using VelteVel.Classes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace VelteVel.APIResponses
{
    public class InternalRigLocationResponse
    {
        public class LocationList : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Raises PropertyChanged for the named property; the null-conditional call does
            /// nothing when no handler has subscribed.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// Nullable ints are compared with Nullable.Equals, so assigning null over null counts
            /// as unchanged, while assigning 0 over null raises a change.
            /// </summary>
            private int? _id; public int? id { get => _id; set { if (Nullable.Equals(_id, value)) return; _id = value; OnPropertyChanged(nameof(id)); } }
            /// <summary>
            /// Strings are compared ordinally, so assigning "Rig" over "rig" raises a change, while
            /// assigning null over null does not.
            /// </summary>
            private string _name; public string name { get => _name; set { if (string.Equals(_name, value, StringComparison.Ordinal)) return; _name = value; OnPropertyChanged(nameof(name)); } }
            private string _RigTypeName; public string RigTypeName { get => _RigTypeName; set { if (string.Equals(_RigTypeName, value, StringComparison.Ordinal)) return; _RigTypeName = value; OnPropertyChanged(nameof(RigTypeName)); } }
            private int? _RigsTypeId; public int? RigsTypeId { get => _RigsTypeId; set { if (Nullable.Equals(_RigsTypeId, value)) return; _RigsTypeId = value; OnPropertyChanged(nameof(RigsTypeId)); } }
            private string _createdBy; public string createdBy { get => _createdBy; set { if (string.Equals(_createdBy, value, StringComparison.Ordinal)) return; _createdBy = value; OnPropertyChanged(nameof(createdBy)); } }
            private string _SelectedRigTypes; public string SelectedRigTypes { get => _SelectedRigTypes; set { if (string.Equals(_SelectedRigTypes, value, StringComparison.Ordinal)) return; _SelectedRigTypes = value; OnPropertyChanged(nameof(SelectedRigTypes)); } }
            /// <summary>
            /// DateTime.Equals compares ticks only, so a value that differs only in Kind is treated
            /// as unchanged and raises no event.
            /// </summary>
            private DateTime _createdOn; public DateTime createdOn { get => _createdOn; set { if (DateTime.Equals(_createdOn, value)) return; _createdOn = value; OnPropertyChanged(nameof(createdOn)); } }
            private string _modifiedBy; public string modifiedBy { get => _modifiedBy; set { if (string.Equals(_modifiedBy, value, StringComparison.Ordinal)) return; _modifiedBy = value; OnPropertyChanged(nameof(modifiedBy)); } }
            private DateTime _modifiedOn; public DateTime modifiedOn { get => _modifiedOn; set { if (DateTime.Equals(_modifiedOn, value)) return; _modifiedOn = value; OnPropertyChanged(nameof(modifiedOn)); } }
            /// <summary>
            /// rigId is a plain int, so it can never be null and reads 0 until something is
            /// assigned.
            /// </summary>
            private int _rigId; public int rigId { get => _rigId; set { if (_rigId == value) return; _rigId = value; OnPropertyChanged(nameof(rigId)); } }
            private string _RigTypes; public string RigTypes { get => _RigTypes; set { if (string.Equals(_RigTypes, value, StringComparison.Ordinal)) return; _RigTypes = value; OnPropertyChanged(nameof(RigTypes)); } }
            private string _RigTypesId; public string RigTypesId { get => _RigTypesId; set { if (string.Equals(_RigTypesId, value, StringComparison.Ordinal)) return; _RigTypesId = value; OnPropertyChanged(nameof(RigTypesId)); } }
            private string _syncId; public string syncId { get => _syncId; set { if (string.Equals(_syncId, value, StringComparison.Ordinal)) return; _syncId = value; OnPropertyChanged(nameof(syncId)); } }
            private string _SyncStatus; public string SyncStatus { get => _SyncStatus; set { if (string.Equals(_SyncStatus, value, StringComparison.Ordinal)) return; _SyncStatus = value; OnPropertyChanged(nameof(SyncStatus)); } }
        }

        /// <summary>
        /// Envelope around the list, holding TotalRecords, Id, the admin flag and the success and
        /// error members.
        /// </summary>
        public class Root
        {
            /// <summary>
            /// Replacing the whole collection raises no notification, because Root has no change
            /// events; only changes made inside the collection are observable.
            /// </summary>
            public ObservableCollection<LocationList> InternalRigLocationList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }



    }
}
