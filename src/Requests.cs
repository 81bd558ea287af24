/*
 * Maps one row of the Requests table to a LINQ to SQL entity. Plain columns describe the request,
 * two nullable keys point to an optional document type and object definition, and the Events set
 * holds the events joined on RequestID. Each column setter returns on an equal value; otherwise it
 * runs its Changing hook, raises PropertyChanging, stores the field, raises PropertyChanged and
 * runs its Changed hook. The two reference properties and their key columns stay in step: while a
 * reference is loaded or assigned, its key can only change through it. On the set side, adding or
 * removing an event runs attach_Events or detach_Events, which point that event back at this
 * request or clear that link.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Support
{
	/// <summary>
	/// A request sent to the registry; its events hang below it and are removed with it.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute()]
	public partial class Requests : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _RequestID;
		
		private string _RequestNumber;
		
		private System.DateTime _RequestDateTime;
		
		private string _RequestType;
		
		private string _Region;
		
		private string _Okato;
		
		private string _Oktmo;
		
		private string _Label;
		
		private bool _IsViewed;
		
		private int _Status;
		
		/// <summary>
		/// Null means no document type. Clearing DocumentType sets it back to null, unlike the int
		/// EventID keys of the event rows, which fall to 0.
		/// </summary>
		private System.Nullable<int> _IdDocType;
		
		private System.Nullable<int> _IdObjDef;
		
		private EntityRef<Support.DocumentType> _DocumentType;
		
		private EntityRef<Support.ObjectDefinition> _ObjectDefinition;
		
		/// <summary>
		/// Built in the constructor with the two callbacks at the end of the class, so adding or
		/// removing an event through the set also sets or clears that event's Requests.
		/// </summary>
		private EntitySet<Support.Events> _Events;
		
    #region Extensibility Method Definitions
    partial void OnCreated();
    partial void OnRequestIDChanging(int value);
    partial void OnRequestIDChanged();
    partial void OnRequestNumberChanging(string value);
    partial void OnRequestNumberChanged();
    partial void OnRequestDateTimeChanging(System.DateTime value);
    partial void OnRequestDateTimeChanged();
    partial void OnRequestTypeChanging(string value);
    partial void OnRequestTypeChanged();
    partial void OnRegionChanging(string value);
    partial void OnRegionChanged();
    partial void OnOkatoChanging(string value);
    partial void OnOkatoChanged();
    partial void OnOktmoChanging(string value);
    partial void OnOktmoChanged();
    partial void OnLabelChanging(string value);
    partial void OnLabelChanged();
    partial void OnIsViewedChanging(bool value);
    partial void OnIsViewedChanged();
    partial void OnStatusChanging(int value);
    partial void OnStatusChanged();
    partial void OnIdDocTypeChanging(System.Nullable<int> value);
    partial void OnIdDocTypeChanged();
    partial void OnIdObjDefChanging(System.Nullable<int> value);
    partial void OnIdObjDefChanged();
    #endregion
		
		public Requests()
		{
			// The set needs its callbacks before any event can be added, so it is created here
			// rather than left at a default like the two references below it.
			this._Events = new EntitySet<Support.Events>(new Action<Support.Events>(this.attach_Events), new Action<Support.Events>(this.detach_Events));
			this._DocumentType = default(EntityRef<Support.DocumentType>);
			this._ObjectDefinition = default(EntityRef<Support.ObjectDefinition>);
			OnCreated();
		}
		
		/// <summary>
		/// Assigned by the database on insert and read back after SubmitChanges; it is the key the
		/// Events set is joined on.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RequestID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int RequestID
		{
			get
			{
				return this._RequestID;
			}
			set
			{
				if ((this._RequestID != value))
				{
					this.OnRequestIDChanging(value);
					this.SendPropertyChanging();
					this._RequestID = value;
					this.SendPropertyChanged("RequestID");
					this.OnRequestIDChanged();
				}
			}
		}
		
		/// <summary>
		/// CanBeNull=false is a mapping setting; this setter still stores null, so the NOT NULL
		/// rule holds only outside this class.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RequestNumber", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string RequestNumber
		{
			get
			{
				return this._RequestNumber;
			}
			set
			{
				if ((this._RequestNumber != value))
				{
					this.OnRequestNumberChanging(value);
					this.SendPropertyChanging();
					this._RequestNumber = value;
					this.SendPropertyChanged("RequestNumber");
					this.OnRequestNumberChanged();
				}
			}
		}
		
		/// <summary>
		/// A new object holds DateTime.MinValue until this is set, which lies below the range of
		/// the SQL datetime type. The != below compares ticks only, so a value differing only in
		/// Kind counts as equal and is not stored.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RequestDateTime", DbType="DateTime NOT NULL")]
		public System.DateTime RequestDateTime
		{
			get
			{
				return this._RequestDateTime;
			}
			set
			{
				if ((this._RequestDateTime != value))
				{
					this.OnRequestDateTimeChanging(value);
					this.SendPropertyChanging();
					this._RequestDateTime = value;
					this.SendPropertyChanged("RequestDateTime");
					this.OnRequestDateTimeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RequestType", DbType="NVarChar(50)")]
		public string RequestType
		{
			get
			{
				return this._RequestType;
			}
			set
			{
				if ((this._RequestType != value))
				{
					this.OnRequestTypeChanging(value);
					this.SendPropertyChanging();
					this._RequestType = value;
					this.SendPropertyChanged("RequestType");
					this.OnRequestTypeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Region", DbType="NVarChar(50)")]
		public string Region
		{
			get
			{
				return this._Region;
			}
			set
			{
				if ((this._Region != value))
				{
					this.OnRegionChanging(value);
					this.SendPropertyChanging();
					this._Region = value;
					this.SendPropertyChanged("Region");
					this.OnRegionChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Okato", DbType="NVarChar(50)")]
		public string Okato
		{
			get
			{
				return this._Okato;
			}
			set
			{
				if ((this._Okato != value))
				{
					this.OnOkatoChanging(value);
					this.SendPropertyChanging();
					this._Okato = value;
					this.SendPropertyChanged("Okato");
					this.OnOkatoChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Oktmo", DbType="NVarChar(50)")]
		public string Oktmo
		{
			get
			{
				return this._Oktmo;
			}
			set
			{
				if ((this._Oktmo != value))
				{
					this.OnOktmoChanging(value);
					this.SendPropertyChanging();
					this._Oktmo = value;
					this.SendPropertyChanged("Oktmo");
					this.OnOktmoChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Label", DbType="NVarChar(300)")]
		public string Label
		{
			get
			{
				return this._Label;
			}
			set
			{
				if ((this._Label != value))
				{
					this.OnLabelChanging(value);
					this.SendPropertyChanging();
					this._Label = value;
					this.SendPropertyChanged("Label");
					this.OnLabelChanged();
				}
			}
		}
		
		/// <summary>
		/// IsViewed and Status map to NOT NULL value columns; a new object starts at false and 0.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsViewed", DbType="Bit NOT NULL")]
		public bool IsViewed
		{
			get
			{
				return this._IsViewed;
			}
			set
			{
				if ((this._IsViewed != value))
				{
					this.OnIsViewedChanging(value);
					this.SendPropertyChanging();
					this._IsViewed = value;
					this.SendPropertyChanged("IsViewed");
					this.OnIsViewedChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Status", DbType="Int NOT NULL")]
		public int Status
		{
			get
			{
				return this._Status;
			}
			set
			{
				if ((this._Status != value))
				{
					this.OnStatusChanging(value);
					this.SendPropertyChanging();
					this._Status = value;
					this.SendPropertyChanged("Status");
					this.OnStatusChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IdDocType", DbType="Int")]
		public System.Nullable<int> IdDocType
		{
			get
			{
				return this._IdDocType;
			}
			set
			{
				// This is a lifted comparison: null against 5 differs, while null against null is
				// equal and returns.
				if ((this._IdDocType != value))
				{
					// A loaded or assigned document type pins this key; changing it by number
					// throws, so the type must be changed through DocumentType.
					if (this._DocumentType.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnIdDocTypeChanging(value);
					this.SendPropertyChanging();
					this._IdDocType = value;
					this.SendPropertyChanged("IdDocType");
					this.OnIdDocTypeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IdObjDef", DbType="Int")]
		public System.Nullable<int> IdObjDef
		{
			get
			{
				return this._IdObjDef;
			}
			set
			{
				if ((this._IdObjDef != value))
				{
					if (this._ObjectDefinition.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnIdObjDefChanging(value);
					this.SendPropertyChanging();
					this._IdObjDef = value;
					this.SendPropertyChanged("IdObjDef");
					this.OnIdObjDefChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="FK_DOD_TYPE_2_REQ", Storage="_DocumentType", ThisKey="IdDocType", OtherKey="IdDocType", IsForeignKey=true)]
		public Support.DocumentType DocumentType
		{
			get
			{
				return this._DocumentType.Entity;
			}
			set
			{
				Support.DocumentType previousValue = this._DocumentType.Entity;
				// Runs on a first assignment even when the value equals the current one, so
				// setting null on a fresh object marks the reference assigned and leaves IdDocType
				// null.
				if (((previousValue != value) 
							|| (this._DocumentType.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._DocumentType.Entity = null;
						// The request leaves the old type's Requests collection before it joins
						// the new one, so it is listed under one type at a time.
						previousValue.Requests.Remove(this);
					}
					this._DocumentType.Entity = value;
					if ((value != null))
					{
						value.Requests.Add(this);
						// The key goes straight to the field: a type with IdDocType 3 gives
						// IdDocType 3, with no IdDocType notification, only the DocumentType one
						// below.
						this._IdDocType = value.IdDocType;
					}
					else
					{
						this._IdDocType = default(Nullable<int>);
					}
					this.SendPropertyChanged("DocumentType");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="FK_OBJ_DEF_2_REQUEST", Storage="_ObjectDefinition", ThisKey="IdObjDef", OtherKey="IdObjDef", IsForeignKey=true)]
		public Support.ObjectDefinition ObjectDefinition
		{
			get
			{
				return this._ObjectDefinition.Entity;
			}
			set
			{
				Support.ObjectDefinition previousValue = this._ObjectDefinition.Entity;
				// Same steps as DocumentType, for the object definition and the IdObjDef key.
				if (((previousValue != value) 
							|| (this._ObjectDefinition.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._ObjectDefinition.Entity = null;
						previousValue.Requests.Remove(this);
					}
					this._ObjectDefinition.Entity = value;
					if ((value != null))
					{
						value.Requests.Add(this);
						this._IdObjDef = value.IdObjDef;
					}
					else
					{
						this._IdObjDef = default(Nullable<int>);
					}
					this.SendPropertyChanged("ObjectDefinition");
				}
			}
		}
		
		/// <summary>
		/// Rows below are deleted with this one (ON DELETE CASCADE).
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="FK_EVENTS_2_REQUESTS", Storage="_Events", ThisKey="RequestID", OtherKey="RequestID", DeleteRule="CASCADE")]
		public EntitySet<Support.Events> Events
		{
			get
			{
				return this._Events;
			}
			set
			{
				// Assign replaces the set's contents with the items of value, running
				// detach_Events for each event that leaves and attach_Events for each that joins;
				// the set object itself is kept.
				this._Events.Assign(value);
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Every column setter, both reference setters and both set callbacks raise their change
		/// notice through this virtual method.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_Events(Support.Events entity)
		{
			// Signals that this request is about to change, then hands it to the event's Requests
			// setter as its parent.
			this.SendPropertyChanging();
			entity.Requests = this;
		}
		
		private void detach_Events(Support.Events entity)
		{
			// Runs when an event leaves the set and clears that event's Requests back reference.
			this.SendPropertyChanging();
			entity.Requests = null;
		}
	}
}
