/*
 * Maps one row of the RequestReceipt table to a LINQ to SQL entity with a database-generated
 * ReceiptID and an EventID key to its parent event. The setters follow one pattern: return on an
 * equal value, then Changing hook, PropertyChanging, field write, PropertyChanged and Changed
 * hook. The Events property moves the receipt between parents' RequestReceipt collections and
 * copies the parent's key.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Support
{
	/// <summary>
	/// A RECEIPT event; the decrypted receipt lies in the request's Inbox.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute()]
	public partial class RequestReceipt : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ReceiptID;
		
		private int _EventID;
		
		/// <summary>
		/// Starts unloaded; once it is loaded or set through Events, the EventID setter refuses a
		/// new number.
		/// </summary>
		private EntityRef<Support.Events> _Events;
		
    #region Extensibility Method Definitions
    partial void OnCreated();
    partial void OnReceiptIDChanging(int value);
    partial void OnReceiptIDChanged();
    partial void OnEventIDChanging(int value);
    partial void OnEventIDChanged();
    #endregion
		
		public RequestReceipt()
		{
			this._Events = default(EntityRef<Support.Events>);
			OnCreated();
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ReceiptID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int ReceiptID
		{
			get
			{
				return this._ReceiptID;
			}
			set
			{
				if ((this._ReceiptID != value))
				{
					this.OnReceiptIDChanging(value);
					this.SendPropertyChanging();
					this._ReceiptID = value;
					this.SendPropertyChanged("ReceiptID");
					this.OnReceiptIDChanged();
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="FK_RECEIPT_2_EVENTS", Storage="_Events", ThisKey="EventID", OtherKey="EventID", IsForeignKey=true)]
		public Support.Events Events
		{
			get
			{
				return this._Events.Entity;
			}
			set
			{
				Support.Events previousValue = this._Events.Entity;
				if (((previousValue != value) 
							|| (this._Events.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Events.Entity = null;
						previousValue.RequestReceipt.Remove(this);
					}
					this._Events.Entity = value;
					if ((value != null))
					{
						value.RequestReceipt.Add(this);
						// The key goes into the field, not the property, which skips that refusal
						// and raises no EventID notification; a parent whose EventID is 57 leaves
						// 57 here.
						this._EventID = value.EventID;
					}
					else
					{
						// With no parent the key falls back to 0, the int default, not null.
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
				// Listeners always get the shared empty-name args here, never the name of the
				// property about to change.
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			// A new args object per call carries the name of the property that changed.
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
