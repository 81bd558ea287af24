/*
 * LINQ to SQL entity for a named object definition. It is the parent side of two one-to-many
 * associations on IdObjDef, one to the requests and one to the user documents that refer to it.
 * Its key is database-generated and its name is required. Each child set is wired with callbacks
 * that set or clear the child's ObjectDefinition reference as items are added or removed. Scalar
 * setters skip unchanged values and otherwise raise PropertyChanging, store the value, then raise
 * PropertyChanged around the partial hooks.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Support
{
	/// <summary>
	/// Lookup of object definitions shared by requests and user documents.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute()]
	public partial class ObjectDefinition : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _IdObjDef;
		
		private string _ObjDef;
		
		private EntitySet<Support.Requests> _Requests;
		
		private EntitySet<Support.UserDocuments> _UserDocuments;
		
    #region Extensibility Method Definitions
    partial void OnCreated();
    partial void OnIdObjDefChanging(int value);
    partial void OnIdObjDefChanged();
    partial void OnObjDefChanging(string value);
    partial void OnObjDefChanged();
    #endregion
		
		public ObjectDefinition()
		{
			// Both child sets are built before OnCreated. Their callbacks are what tie a request
			// or user document to this definition when it is added to or removed from a set.
			this._Requests = new EntitySet<Support.Requests>(new Action<Support.Requests>(this.attach_Requests), new Action<Support.Requests>(this.detach_Requests));
			this._UserDocuments = new EntitySet<Support.UserDocuments>(new Action<Support.UserDocuments>(this.attach_UserDocuments), new Action<Support.UserDocuments>(this.detach_UserDocuments));
			OnCreated();
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IdObjDef", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int IdObjDef
		{
			get
			{
				return this._IdObjDef;
			}
			set
			{
				if ((this._IdObjDef != value))
				{
					this.OnIdObjDefChanging(value);
					this.SendPropertyChanging();
					this._IdObjDef = value;
					this.SendPropertyChanged("IdObjDef");
					this.OnIdObjDefChanged();
				}
			}
		}
		
		/// <summary>
		/// A required name of at most 50 characters. The setter does not check null or length, so
		/// those limits come only from the mapping and the column.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ObjDef", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string ObjDef
		{
			get
			{
				return this._ObjDef;
			}
			set
			{
				if ((this._ObjDef != value))
				{
					this.OnObjDefChanging(value);
					this.SendPropertyChanging();
					this._ObjDef = value;
					this.SendPropertyChanged("ObjDef");
					this.OnObjDefChanged();
				}
			}
		}
		
		/// <summary>
		/// Parent side only: the foreign key sits on the Requests rows, and those whose IdObjDef
		/// equals this row's key form the set.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="FK_OBJ_DEF_2_REQUEST", Storage="_Requests", ThisKey="IdObjDef", OtherKey="IdObjDef")]
		public EntitySet<Support.Requests> Requests
		{
			get
			{
				return this._Requests;
			}
			set
			{
				// Assign changes which entities the set holds while keeping the same set object
				// and its callbacks.
				this._Requests.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="FK_OBJ_DEF_2_DOCS", Storage="_UserDocuments", ThisKey="IdObjDef", OtherKey="IdObjDef")]
		public EntitySet<Support.UserDocuments> UserDocuments
		{
			get
			{
				return this._UserDocuments;
			}
			set
			{
				this._UserDocuments.Assign(value);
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
		/// The set calls this on Add and Remove. It raises PropertyChanging here before pointing
		/// the child's ObjectDefinition at this object or at null.
		/// </summary>
		private void attach_Requests(Support.Requests entity)
		{
			this.SendPropertyChanging();
			entity.ObjectDefinition = this;
		}
		
		private void detach_Requests(Support.Requests entity)
		{
			this.SendPropertyChanging();
			entity.ObjectDefinition = null;
		}
		
		private void attach_UserDocuments(Support.UserDocuments entity)
		{
			this.SendPropertyChanging();
			entity.ObjectDefinition = this;
		}
		
		private void detach_UserDocuments(Support.UserDocuments entity)
		{
			this.SendPropertyChanging();
			entity.ObjectDefinition = null;
		}
	}
}
