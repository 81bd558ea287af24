/*
 * LINQ to SQL entity for one event of a request. It is a child of Requests through RequestID and
 * the parent of status, document and receipt rows through EventID. The RequestID column and the
 * Requests reference describe the same link. Once the reference is loaded or assigned, the raw key
 * can no longer be changed directly, and changes go through the Requests property, which updates
 * both. The three child sets use attach and detach callbacks to keep each child's Events reference
 * matching the set it is in.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Support
{
	/// <summary>
	/// One event of a request received from the service: a status, a document or a receipt.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute()]
	public partial class Events : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _EventID;
		
		private int _RequestID;
		
		private string _EventName;
		
		private System.DateTime _EventDateTime;
		
		private string _Type;
		
		/// <summary>
		/// Holds the parent once it is loaded or assigned. HasLoadedOrAssignedValue stays false
		/// until either happens, and both the RequestID and Requests setters test it.
		/// </summary>
		private EntityRef<Support.Requests> _Requests;
		
		private EntitySet<Support.RequestStatus> _RequestStatus;
		
		private EntitySet<Support.RequestDocument> _RequestDocument;
		
		private EntitySet<Support.RequestReceipt> _RequestReceipt;
		
    #region Extensibility Method Definitions
    partial void OnCreated();
    partial void OnEventIDChanging(int value);
    partial void OnEventIDChanged();
    partial void OnRequestIDChanging(int value);
    partial void OnRequestIDChanged();
    partial void OnEventNameChanging(string value);
    partial void OnEventNameChanged();
    partial void OnEventDateTimeChanging(System.DateTime value);
    partial void OnEventDateTimeChanged();
    partial void OnTypeChanging(string value);
    partial void OnTypeChanged();
    #endregion
		
		public Events()
		{
			this._RequestStatus = new EntitySet<Support.RequestStatus>(new Action<Support.RequestStatus>(this.attach_RequestStatus), new Action<Support.RequestStatus>(this.detach_RequestStatus));
			this._RequestDocument = new EntitySet<Support.RequestDocument>(new Action<Support.RequestDocument>(this.attach_RequestDocument), new Action<Support.RequestDocument>(this.detach_RequestDocument));
			this._RequestReceipt = new EntitySet<Support.RequestReceipt>(new Action<Support.RequestReceipt>(this.attach_RequestReceipt), new Action<Support.RequestReceipt>(this.detach_RequestReceipt));
			// A new event starts with no parent loaded or assigned, so RequestID can still be set
			// directly on it.
			this._Requests = default(EntityRef<Support.Requests>);
			OnCreated();
		}
		
		/// <summary>
		/// Identity key assigned by the database on insert and copied back by AutoSync; the child
		/// status, document and receipt rows link to it through EventID.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EventID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int EventID
		{
			get
			{
				return this._EventID;
			}
			set
			{
				if ((this._EventID != value))
				{
					this.OnEventIDChanging(value);
					this.SendPropertyChanging();
					this._EventID = value;
					this.SendPropertyChanged("EventID");
					this.OnEventIDChanged();
				}
			}
		}
		
		/// <summary>
		/// NOT NULL foreign key to Requests.RequestID, so in the database every event belongs to a
		/// request.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RequestID", DbType="Int NOT NULL")]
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
					// Keeps the key and the reference from disagreeing. With a parent already
					// present, assigning a different RequestID throws
					// ForeignKeyReferenceAlreadyHasValueException, while assigning the same value
					// never reaches this point because of the inequality test.
					if (this._Requests.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnRequestIDChanging(value);
					this.SendPropertyChanging();
					this._RequestID = value;
					this.SendPropertyChanged("RequestID");
					this.OnRequestIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EventName", DbType="NVarChar(300) NOT NULL", CanBeNull=false)]
		public string EventName
		{
			get
			{
				return this._EventName;
			}
			set
			{
				if ((this._EventName != value))
				{
					this.OnEventNameChanging(value);
					this.SendPropertyChanging();
					this._EventName = value;
					this.SendPropertyChanged("EventName");
					this.OnEventNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EventDateTime", DbType="DateTime NOT NULL")]
		public System.DateTime EventDateTime
		{
			get
			{
				return this._EventDateTime;
			}
			set
			{
				if ((this._EventDateTime != value))
				{
					this.OnEventDateTimeChanging(value);
					this.SendPropertyChanging();
					this._EventDateTime = value;
					this.SendPropertyChanged("EventDateTime");
					this.OnEventDateTimeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Type", DbType="NVarChar(20) NOT NULL", CanBeNull=false)]
		public string Type
		{
			get
			{
				return this._Type;
			}
			set
			{
				if ((this._Type != value))
				{
					this.OnTypeChanging(value);
					this.SendPropertyChanging();
					this._Type = value;
					this.SendPropertyChanged("Type");
					this.OnTypeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="FK_EVENTS_2_REQUESTS", Storage="_Requests", ThisKey="RequestID", OtherKey="RequestID", IsForeignKey=true)]
		public Support.Requests Requests
		{
			get
			{
				return this._Requests.Entity;
			}
			set
			{
				Support.Requests previousValue = this._Requests.Entity;
				// Runs when the parent changes, or when nothing has been loaded yet. The second
				// test lets even a first assignment of null go through and mark the reference as
				// assigned.
				if (((previousValue != value) 
							|| (this._Requests.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before leaving the old parent's Events set, and
						// set before joining the new one. If either set calls back into this
						// setter, the values already match and the check above returns at once
						// instead of recursing.
						this._Requests.Entity = null;
						previousValue.Events.Remove(this);
					}
					this._Requests.Entity = value;
					if ((value != null))
					{
						value.Events.Add(this);
						// The key is written to the field, not through the RequestID property,
						// which would throw now that a reference is assigned; a null parent resets
						// it to 0.
						this._RequestID = value.RequestID;
					}
					else
					{
						this._RequestID = default(int);
					}
					this.SendPropertyChanged("Requests");
				}
			}
		}
		
		/// <summary>
		/// Rows below are deleted with this one (ON DELETE CASCADE).
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="FK_STATUS_2_EVENTS", Storage="_RequestStatus", ThisKey="EventID", OtherKey="EventID", DeleteRule="CASCADE")]
		public EntitySet<Support.RequestStatus> RequestStatus
		{
			get
			{
				return this._RequestStatus;
			}
			set
			{
				// Assign refills the existing set, so the attach and detach callbacks wired in the
				// constructor keep working.
				this._RequestStatus.Assign(value);
			}
		}
		
		/// <summary>
		/// Rows below are deleted with this one (ON DELETE CASCADE).
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="FK_DOCUMENT_2_EVENTS", Storage="_RequestDocument", ThisKey="EventID", OtherKey="EventID", DeleteRule="CASCADE")]
		public EntitySet<Support.RequestDocument> RequestDocument
		{
			get
			{
				return this._RequestDocument;
			}
			set
			{
				this._RequestDocument.Assign(value);
			}
		}
		
		/// <summary>
		/// Rows below are deleted with this one (ON DELETE CASCADE).
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="FK_RECEIPT_2_EVENTS", Storage="_RequestReceipt", ThisKey="EventID", OtherKey="EventID", DeleteRule="CASCADE")]
		public EntitySet<Support.RequestReceipt> RequestReceipt
		{
			get
			{
				return this._RequestReceipt;
			}
			set
			{
				this._RequestReceipt.Assign(value);
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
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
		
		/// <summary>
		/// Add and Remove on the three child sets route through these callbacks. Each one raises
		/// PropertyChanging on this event first and then rewrites the child's Events reference to
		/// this event or to null.
		/// </summary>
		private void attach_RequestStatus(Support.RequestStatus entity)
		{
			this.SendPropertyChanging();
			entity.Events = this;
		}
		
		private void detach_RequestStatus(Support.RequestStatus entity)
		{
			this.SendPropertyChanging();
			entity.Events = null;
		}
		
		private void attach_RequestDocument(Support.RequestDocument entity)
		{
			this.SendPropertyChanging();
			entity.Events = this;
		}
		
		private void detach_RequestDocument(Support.RequestDocument entity)
		{
			this.SendPropertyChanging();
			entity.Events = null;
		}
		
		private void attach_RequestReceipt(Support.RequestReceipt entity)
		{
			this.SendPropertyChanging();
			entity.Events = this;
		}
		
		private void detach_RequestReceipt(Support.RequestReceipt entity)
		{
			this.SendPropertyChanging();
			entity.Events = null;
		}
	}
}
