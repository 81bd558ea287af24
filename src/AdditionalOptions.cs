/*
 * LINQ to SQL entity for one saved option set, mapped to a table with a database-generated key and
 * a required display name; the region, type, OKATO and OKTMO columns may be null. Every property
 * setter follows the same sequence. It returns early if the value is unchanged, then calls the
 * partial Changing hook and raises PropertyChanging. It stores the field, raises PropertyChanged
 * with the property name and calls the partial Changed hook.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Support
{
	/// <summary>
	/// A saved set of request options (region, type, OKATO, OKTMO) shown under a user-chosen name.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute()]
	public partial class AdditionalOptions : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared argument object serves every PropertyChanging event. It names no property, so
		/// listeners learn only that this entity is about to change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ID;
		
		private string _DisplayName;
		
		private string _RegionCode;
		
		private string _TypeCode;
		
		private string _Okato;
		
		private string _Oktmo;
		
    #region Extensibility Method Definitions
    /// <summary>
    /// These partial methods do nothing unless another part of this partial class implements them.
    /// They give that part a place to act before and after each property change, and right after
    /// construction.
    /// </summary>
    partial void OnCreated();
    partial void OnIDChanging(int value);
    partial void OnIDChanged();
    partial void OnDisplayNameChanging(string value);
    partial void OnDisplayNameChanged();
    partial void OnRegionCodeChanging(string value);
    partial void OnRegionCodeChanged();
    partial void OnTypeCodeChanging(string value);
    partial void OnTypeCodeChanged();
    partial void OnOkatoChanging(string value);
    partial void OnOkatoChanged();
    partial void OnOktmoChanging(string value);
    partial void OnOktmoChanged();
    #endregion
		
		public AdditionalOptions()
		{
			OnCreated();
		}
		
		/// <summary>
		/// IsDbGenerated with AutoSync.OnInsert means the database assigns the identity on insert
		/// and the new value is copied back into this property afterwards, so a new object holds 0
		/// until its row is submitted.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int ID
		{
			get
			{
				return this._ID;
			}
			set
			{
				// The inequality test turns a repeated assignment of the same value into a no-op,
				// with no hooks, no events and no change recorded.
				if ((this._ID != value))
				{
					this.OnIDChanging(value);
					this.SendPropertyChanging();
					this._ID = value;
					this.SendPropertyChanged("ID");
					this.OnIDChanged();
				}
			}
		}
		
		/// <summary>
		/// CanBeNull=false mirrors the NOT NULL column, but the setter itself accepts null; the
		/// constraint is only applied by the mapping and the database when the row is written.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DisplayName", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string DisplayName
		{
			get
			{
				return this._DisplayName;
			}
			set
			{
				if ((this._DisplayName != value))
				{
					this.OnDisplayNameChanging(value);
					this.SendPropertyChanging();
					this._DisplayName = value;
					this.SendPropertyChanged("DisplayName");
					this.OnDisplayNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RegionCode", DbType="NVarChar(50)")]
		public string RegionCode
		{
			get
			{
				return this._RegionCode;
			}
			set
			{
				if ((this._RegionCode != value))
				{
					this.OnRegionCodeChanging(value);
					this.SendPropertyChanging();
					this._RegionCode = value;
					this.SendPropertyChanged("RegionCode");
					this.OnRegionCodeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TypeCode", DbType="NVarChar(50)")]
		public string TypeCode
		{
			get
			{
				return this._TypeCode;
			}
			set
			{
				if ((this._TypeCode != value))
				{
					this.OnTypeCodeChanging(value);
					this.SendPropertyChanging();
					this._TypeCode = value;
					this.SendPropertyChanged("TypeCode");
					this.OnTypeCodeChanged();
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
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Raised before the field is overwritten, so a change tracker listening here can still
		/// capture the old state.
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
	}
}
