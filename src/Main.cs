#pragma warning disable 1591

namespace Support {
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	
	public class Main : System.Data.Linq.DataContext
	{
		/// <summary>
		/// One static AttributeMappingSource is shared by every instance built with the first two
		/// constructors, so the mapping is reused rather than rebuilt.
		/// </summary>
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();

		public Main(string connection) : 
				base(connection, mappingSource)
		{
		}
		
		public Main(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
		}
		
		/// <summary>
		/// These overloads let the caller supply its own mapping source instead of the shared one.
		/// </summary>
		public Main(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		public Main(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}

		/// <summary>
		/// Each table property returns GetTable for its entity type. Queries on it run against the
		/// database, and InsertOnSubmit or DeleteOnSubmit calls wait for SubmitChanges.
		/// </summary>
		public System.Data.Linq.Table<AdditionalOptions> AdditionalOptions
		{
			get
			{
				return this.GetTable<AdditionalOptions>();
			}
		}

		public System.Data.Linq.Table<DocumentType> DocumentType
		{
			get
			{
				return this.GetTable<DocumentType>();
			}
		}

		public System.Data.Linq.Table<Events> Events
		{
			get
			{
				return this.GetTable<Events>();
			}
		}

		public System.Data.Linq.Table<ObjectDefinition> ObjectDefinition
		{
			get
			{
				return this.GetTable<ObjectDefinition>();
			}
		}

		public System.Data.Linq.Table<RequestDocument> RequestDocument
		{
			get
			{
				return this.GetTable<RequestDocument>();
			}
		}

		public System.Data.Linq.Table<RequestReceipt> RequestReceipt
		{
			get
			{
				return this.GetTable<RequestReceipt>();
			}
		}

		public System.Data.Linq.Table<Requests> Requests
		{
			get
			{
				return this.GetTable<Requests>();
			}
		}

		public System.Data.Linq.Table<RequestStatus> RequestStatus
		{
			get
			{
				return this.GetTable<RequestStatus>();
			}
		}

		public System.Data.Linq.Table<UserDocuments> UserDocuments
		{
			get
			{
				return this.GetTable<UserDocuments>();
			}
		}
	}
}
#pragma warning restore 1591
