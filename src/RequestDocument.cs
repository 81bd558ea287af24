/*
 * Maps one row of the RequestDocument table (the mapping gives no table name, so the class name is
 * used) to an object a LINQ to SQL context can track. Each column setter returns on an equal
 * value; otherwise it runs its Changing hook, raises PropertyChanging, stores the field, raises
 * PropertyChanged and runs its Changed hook. The Events property holds the parent event, joined on
 * EventID. It keeps that key and the parent's RequestDocument collection in step, so EventID may
 * be set by number only while no parent object is loaded or assigned.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Support
{
	/// <summary>
	/// Document type, number and name of an OUTDOC event; the file lies in the request's Inbox.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute()]
	public partial class RequestDocument : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared args object with an empty property name serves every PropertyChanging call,
		/// so no object is made per change. The empty name stands for the whole object rather than
		/// one property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _DocumentID;
		
		private int _EventID;
		
		private string _DocumentName;
		
		private string _DocumentNumber;
		
		private string _Type;
		
		private EntityRef<Support.Events> _Events;
		
    #region Extensibility Method Definitions
    partial void OnCreated();
    partial void OnDocumentIDChanging(int value);
    partial void OnDocumentIDChanged();
    partial void OnEventIDChanging(int value);
    partial void OnEventIDChanged();
    partial void OnDocumentNameChanging(string value);
    partial void OnDocumentNameChanged();
    partial void OnDocumentNumberChanging(string value);
    partial void OnDocumentNumberChanged();
    partial void OnTypeChanging(string value);
    partial void OnTypeChanged();
    #endregion
		
		public RequestDocument()
		{
			this._Events = default(EntityRef<Support.Events>);
			OnCreated();
		}
		
		/// <summary>
		/// The database assigns this key on insert, and through AutoSync.OnInsert it is read back
		/// into the field after SubmitChanges; until then a new object holds 0.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DocumentID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int DocumentID
		{
			get
			{
				return this._DocumentID;
			}
			set
			{
				// An equal value returns here with no hook and no event. PropertyChanging goes out
				// before the write so that a tracking context can still see the old value.
				if ((this._DocumentID != value))
				{
					this.OnDocumentIDChanging(value);
					this.SendPropertyChanging();
					this._DocumentID = value;
					this.SendPropertyChanged("DocumentID");
					this.OnDocumentIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EventID", DbType="Int NOT NULL")]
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
					// While the parent object is loaded or assigned, the key must follow it. A new
					// number here would split the two, so it throws, and the parent has to be
					// changed through Events.
					if (this._Events.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnEventIDChanging(value);
					this.SendPropertyChanging();
					this._EventID = value;
					this.SendPropertyChanged("EventID");
					this.OnEventIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DocumentName", DbType="NVarChar(300)")]
		public string DocumentName
		{
			get
			{
				return this._DocumentName;
			}
			set
			{
				if ((this._DocumentName != value))
				{
					this.OnDocumentNameChanging(value);
					this.SendPropertyChanging();
					this._DocumentName = value;
					this.SendPropertyChanged("DocumentName");
					this.OnDocumentNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DocumentNumber", DbType="NVarChar(100)")]
		public string DocumentNumber
		{
			get
			{
				return this._DocumentNumber;
			}
			set
			{
				if ((this._DocumentNumber != value))
				{
					this.OnDocumentNumberChanging(value);
					this.SendPropertyChanging();
					this._DocumentNumber = value;
					this.SendPropertyChanged("DocumentNumber");
					this.OnDocumentNumberChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Type", DbType="NVarChar(100)")]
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="FK_DOCUMENT_2_EVENTS", Storage="_Events", ThisKey="EventID", OtherKey="EventID", IsForeignKey=true)]
		public Support.Events Events
		{
			get
			{
				return this._Events.Entity;
			}
			set
			{
				Support.Events previousValue = this._Events.Entity;
				// Also goes on when the reference was never loaded or assigned, even for an equal
				// value: setting null on a new object marks the reference assigned and sets
				// EventID to 0.
				if (((previousValue != value) 
							|| (this._Events.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before Remove, so if Remove calls back into
						// this setter with null, that call finds nothing left to change.
						this._Events.Entity = null;
						previousValue.RequestDocument.Remove(this);
					}
					this._Events.Entity = value;
					if ((value != null))
					{
						value.RequestDocument.Add(this);
						this._EventID = value.EventID;
					}
					else
					{
						this._EventID = default(int);
					}
					this.SendPropertyChanged("Events");
				}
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
	}
}
