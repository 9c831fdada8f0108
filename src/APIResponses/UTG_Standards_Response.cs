/*
 * Describes the reply for a standards list. Root wraps a collection of UTG_Standards records with
 * an admin flag, a record count and success and error fields. Each record stores twelve values in
 * private fields. Every setter returns early when the new value equals the stored one; otherwise
 * it stores the value and then raises PropertyChanged with that property's name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace VelteVel.APIResponses
{

    public class UTG_Standards_Response
    {

        /// <summary>
        /// A fresh instance holds 0 in every int, null in every string and DateTime.MinValue in
        /// both dates, so assigning those same values raises no event. For example, setting Name to
        /// "A" twice raises PropertyChanged once.
        /// </summary>
        public class UTG_Standards : INotifyPropertyChanged
        {
            private int _id;
            private int _standardId;
            private int _standardTypeId;
            private string _name;
            private int _itemtypeId;
            private DateTime _createdOn;
            private DateTime _modifiedOn;
            private string _createdBy;
            private string _modifiedBy;
            private string _syncId;
            /// <summary>
            /// IsUpdated and IsDeleted are plain ints rather than bools, so any integer is stored
            /// and compared as it is.
            /// </summary>
            private int _isUpdated;
            private int _isDeleted;

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// The null-conditional invoke reads the delegate once. With no subscribers the call
            /// does nothing, and a handler removed during the call does not cause a null reference.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// Id carries no JsonIgnore attribute here, so nothing in this class hides it from
            /// serialization.
            /// </summary>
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

            /// <summary>
            /// The event name comes from nameof, so it uses this exact casing, StandardID.
            /// Listeners that filter by name must match that casing.
            /// </summary>
            public int StandardID
            {
                get => _standardId;
                set
                {
                    if (_standardId == value)
                        return;
                    _standardId = value;
                    OnPropertyChanged(nameof(StandardID));
                }
            }

            public int Standardtypeid
            {
                get => _standardTypeId;
                set
                {
                    if (_standardTypeId == value)
                        return;
                    _standardTypeId = value;
                    OnPropertyChanged(nameof(Standardtypeid));
                }
            }

            public string Name
            {
                get => _name;
                set
                {
                    if (string.Equals(_name, value))
                        return;
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }

            public int ItemtypeID
            {
                get => _itemtypeId;
                set
                {
                    if (_itemtypeId == value)
                        return;
                    _itemtypeId = value;
                    OnPropertyChanged(nameof(ItemtypeID));
                }
            }

            public DateTime CreatedOn
            {
                get => _createdOn;
                set
                {
                    // DateTime.Equals compares ticks only and ignores Kind. A value with the same
                    // ticks but a different Kind is therefore not stored and raises nothing.
                    if (DateTime.Equals(_createdOn, value))
                        return;
                    _createdOn = value;
                    OnPropertyChanged(nameof(CreatedOn));
                }
            }

            public DateTime ModifiedOn
            {
                get => _modifiedOn;
                set
                {
                    if (DateTime.Equals(_modifiedOn, value))
                        return;
                    _modifiedOn = value;
                    OnPropertyChanged(nameof(ModifiedOn));
                }
            }

            public string CreatedBy
            {
                get => _createdBy;
                set
                {
                    // This uses the same ordinal, null-tolerant check as Name, so replacing null
                    // with an empty string counts as a change and notifies.
                    if (string.Equals(_createdBy, value))
                        return;
                    _createdBy = value;
                    OnPropertyChanged(nameof(CreatedBy));
                }
            }

            public string ModifiedBy
            {
                get => _modifiedBy;
                set
                {
                    if (string.Equals(_modifiedBy, value))
                        return;
                    _modifiedBy = value;
                    OnPropertyChanged(nameof(ModifiedBy));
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

            public int IsUpdated
            {
                get => _isUpdated;
                set
                {
                    if (_isUpdated == value)
                        return;
                    _isUpdated = value;
                    OnPropertyChanged(nameof(IsUpdated));
                }
            }

            public int IsDeleted
            {
                get => _isDeleted;
                set
                {
                    if (_isDeleted == value)
                        return;
                    _isDeleted = value;
                    OnPropertyChanged(nameof(IsDeleted));
                }
            }
        }

        public class Root
        {
            /// <summary>
            /// Root has no initializers, so Standards and Errors stay null until assigned.
            /// TotalRecords is a separate value that nothing here ties to Standards.Count.
            /// </summary>
            public ObservableCollection<UTG_Standards> Standards { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }

    }
}
