/*
 * Returns a database wrapper for the given path. It creates a new database when none exists, and
 * otherwise reworks the schema of the existing one. The rework first drops the old tables and
 * column. It then adds the document type, object definition and user document tables, and the
 * links from Requests to them. Each statement is sent separately through Execute, and every
 * failure is swallowed, so the rework can run again on a database that already has the new schema;
 * the failing steps are just skipped.
 */
using System;

namespace Support
{
  public static class CreateDBGuard
  {
    public static Main GetDBInstance(string dbPath)
    {
      var result = new Main(dbPath);
      // Only an existing database gets the drop and add steps; a new one is left as CreateDatabase
      // makes it.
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
      DropTables(db);
      AddTables(db);
    }

    private static void DropTables(Main db)
    {
      // Each statement runs on its own and its error is ignored, so a step that is already done
      // (a table already dropped or added) does not stop the steps after it.
      Execute(db, "DROP TABLE [RequestRegionTypeDictionare];");
      Execute(db, "DROP TABLE [RequestTypeDictionary];");
      Execute(db, "DROP TABLE[CurrentVersion];");
      Execute(db, "ALTER TABLE[Requests] DROP COLUMN[InnerVersion];");
    }

    private static void AddTables(Main db)
    {
      // Each table is created before its primary key, and the referenced tables exist before the
      // foreign keys on Requests and UserDocuments that point to them. If a CREATE fails, the
      // later ALTERs on that table also fail and are skipped silently.
      Execute(db, "CREATE TABLE [DocumentType] ( [IdDocType] int IDENTITY(1, 1) NOT NULL, [DocType] nvarchar(100) NOT NULL);");
      Execute(db, "ALTER TABLE [DocumentType] ADD CONSTRAINT [PK_DocumentType] PRIMARY KEY ([IdDocType]);");

      Execute(db, "CREATE TABLE[ObjectDefinition] ([IdObjDef] int IDENTITY (1, 1) NOT NULL, [ObjDef] nvarchar(50) NOT NULL);");
      Execute(db, "ALTER TABLE[ObjectDefinition] ADD CONSTRAINT[PK_ObjectDefinition] PRIMARY KEY ([IdObjDef]);");

      Execute(db, "ALTER TABLE [Requests] ADD [IdDocType] int NULL ;");
      Execute(db, "ALTER TABLE [Requests] ADD CONSTRAINT [FK_DOD_TYPE_2_REQ] FOREIGN KEY ([IdDocType]) REFERENCES [DocumentType]([IdDocType]) ON DELETE SET NULL ON UPDATE CASCADE;");
      Execute(db, "ALTER TABLE[Requests] ADD[IdObjDef] int NULL;");
      Execute(db, "ALTER TABLE[Requests] ADD CONSTRAINT[FK_OBJ_DEF_2_REQUEST] FOREIGN KEY ([IdObjDef]) REFERENCES[ObjectDefinition]([IdObjDef]) ON DELETE SET NULL ON UPDATE CASCADE;");

      Execute(db, "CREATE TABLE[UserDocuments] (  [IdUserDoc] int IDENTITY (1, 1) NOT NULL, [DocPath] nvarchar(300) NOT NULL, [IdDocType] int NULL, [IdObjDef] int NULL);");
      Execute(db, "ALTER TABLE[UserDocuments] ADD CONSTRAINT[PK_UserDocuments] PRIMARY KEY ([IdUserDoc]);");
      Execute(db, "ALTER TABLE[UserDocuments] ADD CONSTRAINT[FK_DOD_TYPE_2_DOCS] FOREIGN KEY ([IdDocType]) REFERENCES[DocumentType]([IdDocType]) ON DELETE NO ACTION ON UPDATE CASCADE;");
      Execute(db, "ALTER TABLE[UserDocuments] ADD CONSTRAINT[FK_OBJ_DEF_2_DOCS] FOREIGN KEY ([IdObjDef]) REFERENCES[ObjectDefinition]([IdObjDef]) ON DELETE NO ACTION ON UPDATE CASCADE;");
      Execute(db, "ALTER TABLE[UserDocuments] ADD[DocDate] datetime NULL;");
    }

    private static void Execute(Main db, string command)
    {
      try
      {
        db.ExecuteCommand(command);
      }
      catch (Exception) { }
    }
  }
}
