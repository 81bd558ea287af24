/*
 * LINQ to SQL entity for a named document type and the parent side of two one-to-many associations
 * keyed on IdDocType, one to the requests of that type and one to the user documents. The
 * constructor creates both EntitySets with attach and detach callbacks. Adding a child to either
 * set points the child's DocumentType back at this object, and removing it clears that reference,
 * so both ends stay in step. Scalar setters raise change notifications only when the value
 * actually differs.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Support
{
	/// <summary>
	/// Lookup of document type names shared by requests and user documents.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute()]
	public partial class DocumentType : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _IdDocType;
		
		private string _DocType;
		
		private EntitySet<Support.Requests> _Requests;
		
		private EntitySet<Support.UserDocuments> _UserDocuments;
		
    #region Extensibility Method Definitions
    partial void OnCreated();
    partial void OnIdDocTypeChanging(int value);
    partial void OnIdDocTypeChanged();
    partial void OnDocTypeChanging(string value);
    partial void OnDocTypeChanged();
    #endregion
		
		public DocumentType()
		{
			// The sets are created before OnCreated runs, so the hook sees a fully built object.
			this._Requests = new EntitySet<Support.Requests>(new Action<Support.Requests>(this.attach_Requests), new Action<Support.Requests>(this.detach_Requests));
			this._UserDocuments = new EntitySet<Support.UserDocuments>(new Action<Support.UserDocuments>(this.attach_UserDocuments), new Action<Support.UserDocuments>(this.detach_UserDocuments));
			OnCreated();
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IdDocType", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int IdDocType
		{
			get
			{
				return this._IdDocType;
			}
			set
			{
				if ((this._IdDocType != value))
				{
					this.OnIdDocTypeChanging(value);
					this.SendPropertyChanging();
					this._IdDocType = value;
					this.SendPropertyChanged("IdDocType");
					this.OnIdDocTypeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DocType", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string DocType
		{
			get
			{
				return this._DocType;
			}
			set
			{
				if ((this._DocType != value))
				{
					this.OnDocTypeChanging(value);
					this.SendPropertyChanging();
					this._DocType = value;
					this.SendPropertyChanged("DocType");
					this.OnDocTypeChanged();
				}
			}
		}
		
		/// <summary>
		/// There is no IsForeignKey here: the key lives on the Requests rows, and a row belongs to
		/// this type when its IdDocType equals this one's.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="FK_DOD_TYPE_2_REQ", Storage="_Requests", ThisKey="IdDocType", OtherKey="IdDocType")]
		public EntitySet<Support.Requests> Requests
		{
			get
			{
				return this._Requests;
			}
			set
			{
				// Assign replaces the contents of the existing set rather than the set object
				// itself, so the callbacks bound in the constructor stay attached.
				this._Requests.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="FK_DOD_TYPE_2_DOCS", Storage="_UserDocuments", ThisKey="IdDocType", OtherKey="IdDocType")]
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
		/// The set calls this on Add. SendPropertyChanging comes first so the change to this entity
		/// is announced before the child's reference is rewritten.
		/// </summary>
		private void attach_Requests(Support.Requests entity)
		{
			this.SendPropertyChanging();
			entity.DocumentType = this;
		}
		
		/// <summary>
		/// The set calls this on Remove; it clears the child's side of the link after announcing
		/// the change.
		/// </summary>
		private void detach_Requests(Support.Requests entity)
		{
			this.SendPropertyChanging();
			entity.DocumentType = null;
		}
		
		private void attach_UserDocuments(Support.UserDocuments entity)
		{
			this.SendPropertyChanging();
			entity.DocumentType = this;
		}
		
		private void detach_UserDocuments(Support.UserDocuments entity)
		{
			this.SendPropertyChanging();
			entity.DocumentType = null;
		}
	}
}
