/*
 * Maps one row of a user documents table for LINQ to SQL: an identity key, a required path of up
 * to 300 characters, optional document type and object definition foreign keys, and an optional
 * date. Each scalar setter acts only on a real change. It raises the partial hooks and the
 * changing and changed notifications around the assignment, so change tracking can capture the old
 * value. The two association properties keep both sides consistent by moving this record between
 * parents' UserDocuments collections and copying the parent key. Once an association is loaded or
 * assigned, setting its raw key throws.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Support
{
	[global::System.Data.Linq.Mapping.TableAttribute()]
	public partial class UserDocuments : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared instance with an empty property name serves every PropertyChanging raise.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _IdUserDoc;
		
		private string _DocPath;
		
		private System.Nullable<int> _IdDocType;
		
		private System.Nullable<int> _IdObjDef;

		private System.Nullable<System.DateTime> _DocDate;

		/// <summary>
		/// The EntityRef holds the related row, and HasLoadedOrAssignedValue tells whether it was
		/// loaded or set.
		/// </summary>
		private EntityRef<DocumentType> _DocumentType;
		
		private EntityRef<Support.ObjectDefinition> _ObjectDefinition;
		
    #region Extensibility Method Definitions
    /// <summary>
    /// Calls to these partial methods do nothing unless another part of this partial class
    /// implements them.
    /// </summary>
    partial void OnCreated();
    partial void OnIdUserDocChanging(int value);
    partial void OnIdUserDocChanged();
    partial void OnDocPathChanging(string value);
    partial void OnDocPathChanged();
    partial void OnIdDocTypeChanging(System.Nullable<int> value);
    partial void OnIdDocTypeChanged();
    partial void OnIdObjDefChanging(System.Nullable<int> value);
    partial void OnIdObjDefChanged();
    partial void OnDocDateChanging(System.Nullable<System.DateTime> value);
    partial void OnDocDateChanged();
    #endregion
		
		public UserDocuments()
		{
			this._DocumentType = default(EntityRef<DocumentType>);
			this._ObjectDefinition = default(EntityRef<Support.ObjectDefinition>);
			OnCreated();
		}

		/// <summary>
		/// The database generates this key, and after an insert the generated value is read back
		/// into the field.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IdUserDoc", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int IdUserDoc
		{
			get
			{
				return this._IdUserDoc;
			}
			set
			{
				if ((this._IdUserDoc != value))
				{
					this.OnIdUserDocChanging(value);
					// Raising PropertyChanging before the assignment lets listeners see the old
					// value.
					this.SendPropertyChanging();
					this._IdUserDoc = value;
					this.SendPropertyChanged("IdUserDoc");
					this.OnIdUserDocChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DocPath", DbType="NVarChar(300) NOT NULL", CanBeNull=false)]
		public string DocPath
		{
			get
			{
				return this._DocPath;
			}
			set
			{
				// Strings compare by value here, so assigning an equal string raises no events.
				if ((this._DocPath != value))
				{
					this.OnDocPathChanging(value);
					this.SendPropertyChanging();
					this._DocPath = value;
					this.SendPropertyChanged("DocPath");
					this.OnDocPathChanged();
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
				// Nullable comparison treats null against 5 as a change, while null against null
				// is no change.
				if ((this._IdDocType != value))
				{
					// After DocumentType is loaded or assigned, the key can only change through
					// the DocumentType property.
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_DocDate", DbType = "DateTime")]
		public System.Nullable<DateTime> DocDate
		{
			get
			{
				return this._DocDate;
			}
			set
			{
				if ((this._DocDate != value))
				{
					this.OnDocDateChanging(value);
					this.SendPropertyChanging();
					this._DocDate = value;
					this.SendPropertyChanged("DocDate");
					this.OnDocDateChanged();
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="FK_DOD_TYPE_2_DOCS", Storage="_DocumentType", ThisKey="IdDocType", OtherKey="IdDocType", IsForeignKey=true)]
		public DocumentType DocumentType
		{
			get
			{
				return this._DocumentType.Entity;
			}
			set
			{
				DocumentType previousValue = this._DocumentType.Entity;
				// The second condition lets a first assignment go through even when the value
				// equals the current entity, for example null to null. That assignment marks the
				// reference as assigned.
				if (((previousValue != value) 
							|| (this._DocumentType.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._DocumentType.Entity = null;
						// The old parent's collection drops this record, keeping both ends in
						// step.
						previousValue.UserDocuments.Remove(this);
					}
					this._DocumentType.Entity = value;
					if ((value != null))
					{
						value.UserDocuments.Add(this);
						// The field is written directly because the IdDocType setter would now
						// throw. For example, a parent with IdDocType 7 sets the key to 7.
						this._IdDocType = value.IdDocType;
					}
					else
					{
						// Clearing the parent also clears the foreign key to null.
						this._IdDocType = default(Nullable<int>);
					}
					// Only DocumentType is announced; no PropertyChanged is raised for IdDocType,
					// although its field changed.
					this.SendPropertyChanged("DocumentType");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="FK_OBJ_DEF_2_DOCS", Storage="_ObjectDefinition", ThisKey="IdObjDef", OtherKey="IdObjDef", IsForeignKey=true)]
		public Support.ObjectDefinition ObjectDefinition
		{
			get
			{
				return this._ObjectDefinition.Entity;
			}
			set
			{
				Support.ObjectDefinition previousValue = this._ObjectDefinition.Entity;
				if (((previousValue != value) 
							|| (this._ObjectDefinition.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._ObjectDefinition.Entity = null;
						previousValue.UserDocuments.Remove(this);
					}
					this._ObjectDefinition.Entity = value;
					if ((value != null))
					{
						value.UserDocuments.Add(this);
						// As with DocumentType, the key is copied straight into the field, since
						// the IdObjDef setter would throw once the reference is assigned.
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
				// Unlike the changing event, each raise creates arguments that carry the property
				// name.
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
