/*
 * Maps one row of the RequestStatus table to a LINQ to SQL entity: a database-generated StatusID,
 * the parent event's EventID, and the StatusCode and Message text. Every column setter skips equal
 * values and otherwise brackets the field write with its partial hooks and the PropertyChanging
 * and PropertyChanged events. The Events property links the status to its parent, keeping the
 * parent's RequestStatus collection and EventID in step.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Support
{
	/// <summary>
	/// Status code and message of a STATUS event.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute()]
	public partial class RequestStatus : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _StatusID;
		
		private int _EventID;
		
		private string _StatusCode;
		
		private string _Message;
		
		private EntityRef<Support.Events> _Events;
		
    #region Extensibility Method Definitions
    /// <summary>
    /// A hook with no implementing part of the class does nothing when called; a Changing hook that
    /// throws stops the change before any event or write.
    /// </summary>
    partial void OnCreated();
    partial void OnStatusIDChanging(int value);
    partial void OnStatusIDChanged();
    partial void OnEventIDChanging(int value);
    partial void OnEventIDChanged();
    partial void OnStatusCodeChanging(string value);
    partial void OnStatusCodeChanged();
    partial void OnMessageChanging(string value);
    partial void OnMessageChanged();
    #endregion
		
		public RequestStatus()
		{
			this._Events = default(EntityRef<Support.Events>);
			OnCreated();
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StatusID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int StatusID
		{
			get
			{
				return this._StatusID;
			}
			set
			{
				if ((this._StatusID != value))
				{
					this.OnStatusIDChanging(value);
					this.SendPropertyChanging();
					this._StatusID = value;
					this.SendPropertyChanged("StatusID");
					this.OnStatusIDChanged();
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
					// A loaded or assigned parent fixes the key, so changing it by number throws;
					// a move to another event goes through Events.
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
		
		/// <summary>
		/// NVarChar(50) describes the column only; this setter stores a string of any length, and
		/// null too.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StatusCode", DbType="NVarChar(50)")]
		public string StatusCode
		{
			get
			{
				return this._StatusCode;
			}
			set
			{
				// The != compares string contents, so assigning equal text held in another string
				// object is skipped.
				if ((this._StatusCode != value))
				{
					this.OnStatusCodeChanging(value);
					this.SendPropertyChanging();
					this._StatusCode = value;
					this.SendPropertyChanged("StatusCode");
					this.OnStatusCodeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Message", DbType="NVarChar(4000)")]
		public string Message
		{
			get
			{
				return this._Message;
			}
			set
			{
				if ((this._Message != value))
				{
					this.OnMessageChanging(value);
					this.SendPropertyChanging();
					this._Message = value;
					this.SendPropertyChanged("Message");
					this.OnMessageChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="FK_STATUS_2_EVENTS", Storage="_Events", ThisKey="EventID", OtherKey="EventID", IsForeignKey=true)]
		public Support.Events Events
		{
			get
			{
				return this._Events.Entity;
			}
			set
			{
				Support.Events previousValue = this._Events.Entity;
				// Passes for a changed parent and also for any first assignment, including null
				// onto a never-loaded reference.
				if (((previousValue != value) 
							|| (this._Events.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Cleared first so that a call back into this setter from the Remove finds
						// the reference already null.
						this._Events.Entity = null;
						previousValue.RequestStatus.Remove(this);
					}
					this._Events.Entity = value;
					if ((value != null))
					{
						// Joins the new parent's collection, then takes its key: a parent with
						// EventID 12 gives EventID 12, and clearing the parent gives 0.
						value.RequestStatus.Add(this);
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
