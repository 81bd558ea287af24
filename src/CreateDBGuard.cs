using System;

namespace Support
{
  public static class CreateDBGuard
  {
    /// <summary>
    /// Opens the database at dbPath, creating it when absent or bringing an existing one to the
    /// current table layout.
    /// </summary>
    public static Main GetDBInstance(string dbPath)
    {
      var result = new Main(dbPath);
      if (result.DatabaseExists())
      {
        CorrectDb(result);
      }
      else
      {
        result.CreateDatabase();
      }

      return result;
    }

    private static void CorrectDb(Main db)
    {
      // Dropping runs before adding so stale tables and the InnerVersion column are gone before
      // new ones are created.
      DropTables(db);
      AddTables(db);
    }

    private static void DropTables(Main db)
    {
      // Each batch stops at its first failing statement and the error is ignored, so on an already
      // updated database the remaining statements in that batch are skipped.
      try
      {
        db.ExecuteCommand("DROP TABLE [RequestRegionTypeDictionare];");
        db.ExecuteCommand("DROP TABLE [RequestTypeDictionary];");
        db.ExecuteCommand("DROP TABLE[CurrentVersion];");
        db.ExecuteCommand("ALTER TABLE[Requests] DROP COLUMN[InnerVersion];");
      }
      catch (Exception) { }
    }

    private static void AddTables(Main db)
    {
      try
      {
        db.ExecuteCommand("CREATE TABLE [DocumentType] ( [IdDocType] int IDENTITY(1, 1) NOT NULL, [DocType] nvarchar(100) NOT NULL);");
        db.ExecuteCommand("ALTER TABLE [DocumentType] ADD CONSTRAINT [PK_DocumentType] PRIMARY KEY ([IdDocType]);");

        db.ExecuteCommand("CREATE TABLE[ObjectDefinition] ([IdObjDef] int IDENTITY (1, 1) NOT NULL, [ObjDef] nvarchar(50) NOT NULL);");
        db.ExecuteCommand("ALTER TABLE[ObjectDefinition] ADD CONSTRAINT[PK_ObjectDefinition] PRIMARY KEY ([IdObjDef]);");

        // The new Requests columns are nullable and use ON DELETE SET NULL, so rows already in the
        // table stay valid.
        db.ExecuteCommand("ALTER TABLE [Requests] ADD [IdDocType] int NULL ;");
        db.ExecuteCommand("ALTER TABLE [Requests] ADD CONSTRAINT [FK_DOD_TYPE_2_REQ] FOREIGN KEY ([IdDocType]) REFERENCES [DocumentType]([IdDocType]) ON DELETE SET NULL ON UPDATE CASCADE;");
        db.ExecuteCommand("ALTER TABLE[Requests] ADD[IdObjDef] int NULL;");
        db.ExecuteCommand("ALTER TABLE[Requests] ADD CONSTRAINT[FK_OBJ_DEF_2_REQUEST] FOREIGN KEY ([IdObjDef]) REFERENCES[ObjectDefinition]([IdObjDef]) ON DELETE SET NULL ON UPDATE CASCADE;");

        db.ExecuteCommand("CREATE TABLE[UserDocuments] (  [IdUserDoc] int IDENTITY (1, 1) NOT NULL, [DocPath] nvarchar(300) NOT NULL, [IdDocType] int NULL, [IdObjDef] int NULL);");
        db.ExecuteCommand("ALTER TABLE[UserDocuments] ADD CONSTRAINT[PK_UserDocuments] PRIMARY KEY ([IdUserDoc]);");
        db.ExecuteCommand("ALTER TABLE[UserDocuments] ADD CONSTRAINT[FK_DOD_TYPE_2_DOCS] FOREIGN KEY ([IdDocType]) REFERENCES[DocumentType]([IdDocType]) ON DELETE NO ACTION ON UPDATE CASCADE;");
        db.ExecuteCommand("ALTER TABLE[UserDocuments] ADD CONSTRAINT[FK_OBJ_DEF_2_DOCS] FOREIGN KEY ([IdObjDef]) REFERENCES[ObjectDefinition]([IdObjDef]) ON DELETE NO ACTION ON UPDATE CASCADE;");
        db.ExecuteCommand("ALTER TABLE[UserDocuments] ADD[DocDate] datetime NULL;");
      }
      catch (Exception) { }
    }
  }
}
