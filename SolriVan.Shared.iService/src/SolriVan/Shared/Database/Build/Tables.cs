/*
 * Creates and changes SQL Server tables by building T-SQL text and running it through
 * context.connection. Table objects hold a table's column and constraint clauses, its foreign keys
 * and its indexes. CreateDatabaseTables collects those objects from container types, creates each
 * missing table, and adds the foreign keys in a second pass. The database methods build a Context
 * from the caller and a static name string, return false when a step fails, and pass caught
 * exceptions to ierror.ExceptionError, so results come back through out and ref parameters.
 * Catalog queries on sysobjects, sys.tables, sys.columns and related views answer existence and
 * shape questions. Those answers drive the alter steps, such as DropColumn and SetColumnDefault.
 */
using System;
using System.Collections; 
using System.Collections.Generic; 
using System.Data;
using Microsoft.CSharp;
using System.IO; 
using SolriVan;
using Sample;

namespace SolriVan.Shared.Database.Build
{ 
public class Tables 
	{
	/// <summary>
	/// Describes one table. Fields and constraints are raw T-SQL clauses pasted as given inside
	/// CREATE TABLE. Foreign keys are kept apart so they can be added once the tables they
	/// reference exist. An optional full-text field and the indexes are applied right after the
	/// table is created.
	/// </summary>
	public class Table
		{
		/// <summary>
		/// One foreign key. It is either defined for ALTER TABLE on an existing table, or filled
		/// from the catalog by ExistingConstraintsForeign so that existing keys can be matched by
		/// column and dropped.
		/// </summary>
		public class ForeignKeyConstraint
			{
			public string name;
			public string columnName;
			public string foreignTable;
			public string foreignColumn;
			public bool cascadeDelete;
			static string nameCreate = "Tables.Table.ForeignKeyConstraint.Create";
		
			/// <summary>
			/// cascadeDelete keeps its default of false here, so the key gets no ON DELETE clause.
			/// </summary>
			public ForeignKeyConstraint(string name, string columnName, string foreignTable, string foreignColumn)
				{
				this.name = name;
				this.columnName = columnName;
				this.foreignTable = foreignTable;
				this.foreignColumn = foreignColumn;
				}

			public ForeignKeyConstraint(string name, string columnName, string foreignTable, string foreignColumn, bool cascadeDelete)
				{
				this.name = name;
				this.columnName = columnName;
				this.foreignTable = foreignTable;
				this.foreignColumn = foreignColumn;
				this.cascadeDelete = cascadeDelete;
				}

			/// <summary>
			/// Adds this key to tableName. Unlike the constraint, column and referenced names,
			/// tableName goes into the statement without brackets. With cascadeDelete set, ON
			/// DELETE CASCADE is appended after the REFERENCES clause; otherwise nothing is
			/// appended.
			/// </summary>
			public bool Create(string tableName, IError ierror, Context caller)
				{
				Context context = new Context(caller, ref nameCreate); 
				try
					{
					string command = String.Format
						(
						"ALTER TABLE {0} ADD CONSTRAINT [{1}] FOREIGN KEY ([{2}]) REFERENCES [{3}]([{4}]){5}",
						tableName,
						name,
						columnName,
						foreignTable,
						foreignColumn,
						!cascadeDelete ? "" : "ON DELETE CASCADE"
						);
					if (!context.connection.NonQueryCommand(command, true, ierror, context)) 
						return false;										
					return true;
					} 
				catch (Exception e)
					{
					return ierror.ExceptionError(context, e);
					}
				}

			}

		/// <summary>
		/// Column shape as read by GetColumnType and written back by SetColumnType. length is text
		/// so it can hold a number, max or null.
		/// </summary>
		public class ColumnDef
			{
			public string table;
			public string name;
			public string type;
			public string length;
			public bool isNullable; 

			public ColumnDef() { } 

			}

		/// <summary>
		/// Index definition applied by Tables.Create through IndexAdd. Neither constructor sets
		/// isUnique, so it stays false unless assigned; when it is true, IndexAdd gives it priority
		/// over the clustered choice.
		/// </summary>
		public class Index
			{
			public bool isNonclustered;
			public bool isUnique;
			public string[] columnName;
			public string indexName;
			public string[] includes;

			public Index(bool isNonclustered, string[] columnName, string indexName) 
				{
				this.isNonclustered = isNonclustered;
				this.columnName = columnName;
				this.indexName = indexName;
				}

			/// <summary>
			/// Covering-index form: always nonclustered, with includes listed as INCLUDE columns.
			/// </summary>
			public Index(string[] columnName, string indexName, string[] includes) 
				{
				this.isNonclustered = true;
				this.columnName = columnName;
				this.indexName = indexName;
				this.includes = includes;
				}
                        
			}

		public string name;
		public string[] fields;
		public string[] constraints;
		public ForeignKeyConstraint[] foreignKeyConstraints;
		public Index[] indexes;
		/// <summary>
		/// When non-null, Create calls FullTextSearch.IndexCreate for this field with
		/// fullTextKeyConstraintName, right after CREATE TABLE succeeds.
		/// </summary>
		public string fullTextIndexField; 
		public string fullTextKeyConstraintName; 

		public Table(string name, string[] fields, string[] constraints, ForeignKeyConstraint[] foreignKeyConstraints) 
			{
			this.name = name;
			this.fields = fields;
			this.constraints = constraints.KeepNotNull(); 
			this.foreignKeyConstraints = foreignKeyConstraints.KeepNotNull();
			}

		public Table(string name, string[] fields, string[] constraints, ForeignKeyConstraint[] foreignKeyConstraints, Index[] indexes) 
			{
			this.name = name;
			this.fields = fields;
			this.constraints = constraints;
			this.foreignKeyConstraints = foreignKeyConstraints;
			this.indexes = indexes;
			}

		public Table(string name, string[] fields, string[] constraints, ForeignKeyConstraint[] foreignKeyConstraints, Index[] indexes, string fullTextIndexField, string fullTextKeyConstraintName)
			{
			this.name = name;
			this.fields = fields;
			this.constraints = constraints;
			this.foreignKeyConstraints = foreignKeyConstraints;
			this.indexes = indexes;
			this.fullTextIndexField = fullTextIndexField;
			this.fullTextKeyConstraintName = fullTextKeyConstraintName;
			}

		static string nameCreateTable = "Tables.Table.CreateTable"; 

		/// <summary>
		/// Creates the table only when it is missing. Foreign keys are left to CreateConstraints,
		/// so tables that reference each other can all exist first.
		/// </summary>
		public bool CreateTable(IError ierror, Context caller)
			{
			Context context = new Context(caller, ref nameCreateTable); 

			if (!Tables.CreateIfNotExist(this, ierror, context)) 
				return false; 

			return true; 
			} 
            
		static string nameCreateConstraints = "Tables.Table.CreateConstraints"; 

		/// <summary>
		/// Adds each foreign key in array order and stops at the first failure. Keys added before
		/// that failure stay in place.
		/// </summary>
		public bool CreateConstraints(IError ierror, Context caller)
			{
			Context context = new Context(caller, ref nameCreateConstraints); 

			foreach (ForeignKeyConstraint constraint in foreignKeyConstraints)
				if (!constraint.Create(name, ierror, context))
					return false; 

			return true; 
			} 

		/// <summary>
		/// Thin wrappers that run the static catalog queries with this table's name.
		/// </summary>
		public bool Exists(out bool exists, IError ierror, Context caller)
			{
			return Tables.Exists(name, out exists, ierror, caller); 
			}

		public bool HasColumn(string columnName, out bool exists, IError ierror, Context caller)
			{
			return Tables.HasColumn(name, columnName, out exists, ierror, caller);
			}
        
		}

	/// <summary>
	/// Doubles single quotes so a name can sit inside a '...' literal in the catalog queries; for
	/// example, a'b becomes a''b. Null stays null, and String.Format writes it as empty text.
	/// </summary>
	static string EscapeLiteral(string value)
		{
		return value == null ? null : value.Replace("'", "''"); 
		}

	/// <summary>
	/// These params helpers only return their arguments as an array, so table definitions can be
	/// written as Fields(...) and Constraints(...) lists. Called with no arguments, they give an
	/// empty array, not null.
	/// </summary>
	public static string[] Fields(params string[] fields)
		{
		return fields; 
		}

	public static string[] Constraints(params string[] constraints)
		{
		return constraints; 
		}

	public static string[] Columns(params string[] names)
		{
		return names; 
		}

	public static Table.ForeignKeyConstraint[] ForeignKeys(params Table.ForeignKeyConstraint[] constraints)
		{
		return constraints; 
		}

	public static Table.Index[] Indexes(params Table.Index[] indexes)
		{
		return indexes; 
		}

	static string nameCreate = "Tables.Create"; 

	/// <summary>
	/// Builds CREATE TABLE from the fields followed by the constraints, then applies the full-text
	/// index and each index in order. If a step after the table is made fails, the method returns
	/// false and the table stays in place.
	/// </summary>
	public static bool Create(Table table, IError ierror, Context caller)
		{
		Context context = new Context(caller, ref nameCreate); 
		try
			{
			string command = String.Format("CREATE TABLE [{0}]", table.name); 

			// Fields come first so that column definitions precede the constraint clauses that
			// refer to them. A null fields or constraints array throws here and ends in the catch.
			string[] all = new string[table.fields.Length + table.constraints.Length];
			table.fields.CopyTo(all, 0); 
			table.constraints.CopyTo(all, table.fields.Length);
			// With at least one item, the items are joined by a comma and CRLF inside parentheses.
			// For example, two fields and one constraint give three lines, with commas after the
			// first two. With no items, only CREATE TABLE [name] is sent.
			if (all.Length > 0) 
				{
				command += "\r\n(\r\n"; 
				for (int i = 0; i < all.Length - 1; ++i)
					{
					command += all[i];
					command += ",\r\n";
					}
				command += all[all.Length - 1];
				command += "\r\n)";
				}

			if (!context.connection.NonQueryCommand(command, true, ierror, context)) 
				return false; 

			if (table.fullTextIndexField != null && !SolriVan.Shared.Database.FullTextSearch.IndexCreate(table.name, table.fullTextIndexField, table.fullTextKeyConstraintName, ierror, context)) 
				return false; 

			// Unlike fields and constraints, indexes may be null, in which case this step is
			// skipped.
			if (table.indexes != null)
				foreach (Table.Index index in table.indexes)
					if (!IndexAdd(table.name, index.isNonclustered, index.isUnique, index.columnName, index.indexName, index.includes, ierror, context))
						return false; 

			return true; 
			}
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}

		}

	static string nameCreateIfNotExist = "Tables.CreateIfNotExist"; 

	/// <summary>
	/// An existing table is accepted as it is: its columns are not compared with the definition,
	/// and the method returns true without changes.
	/// </summary>
	public static bool CreateIfNotExist(Table table, IError ierror, Context caller)
		{
		Context context = new Context(caller, ref nameCreateIfNotExist); 

		bool exists; 
		if (!Exists(table.name, out exists, ierror, context))
			return false; 

		if (exists) 
			return true; 

		if (!Create(table, ierror, context)) 
			return false;  

		return true;
		}

	static string nameExists = "Tables.Exists"; 

	/// <summary>
	/// Counts user tables (type U) with this name. exists is set to false first, so it has a value
	/// on every return path.
	/// </summary>
	public static bool Exists(string tableName, out bool exists, IError ierror, Context caller)
		{
		Context context = new Context(caller, ref nameExists); 
		exists = false; 
		try
			{
			string command = String.Format
				(
				"SELECT COUNT(*) FROM sysobjects WHERE name = '{0}' AND type = 'U'",     
				EscapeLiteral(tableName)
				);
			object result = null; 
			if (!context.connection.ScalarCommand(command, false, ref result, ierror, context)) 
				return false;

			// COUNT(*) is expected to come back as an int. Any other result is reported through
			// InternalError rather than cast.
			if (result == null || !(result is int))
				return ierror.InternalError(context, "Unexpected result when testing if table exists."); 

			int count = (int)result; 
			exists = count > 0; 

			return true; 
			}
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}
		}

	static string nameHasColumn = "Tables.HasColumn"; 

	/// <summary>
	/// Reads every column name of the table and matches each against columnName with Compare.Comp.
	/// An unknown table yields no rows, so exists stays false and the call still returns true.
	/// </summary>
	public static bool HasColumn(string tableName, string columnName, out bool exists, IError ierror, Context caller)
		{
		Context context = new Context(caller, ref nameHasColumn); 

		exists = false; 

		try
			{
			string command = String.Format
				(
				"select c.[name] from sys.tables t, sys.columns c where t.[object_id] = c.[object_id] AND t.[name] = '{0}'",
				EscapeLiteral(tableName)
				); 

			List<string> columns = new List<string>(); 
			if (!context.connection.ArrayOfStrings(command, false, ref columns, ierror, context)) 
				return false; 

			foreach (string name in columns)
				if (Compare.Comp(columnName, name))
					{
					exists = true; 
					return true; 
					}
			exists = false; 
			return true; 
			}
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}
		}

	static string nameGetColumnType = "Tables.GetColumnType"; 

	/// <summary>
	/// Reads type, byte length and nullability from the catalog. When no row matches, column is set
	/// to null and true is returned, so callers must test column, not the result, to learn that the
	/// column is absent. The raw length is in bytes and is normalized below.
	/// </summary>
	public static bool GetColumnType(string tableName, string columnName, ref Tables.Table.ColumnDef column, IError ierror, Context caller)
		{
		Context context = new Context(caller, ref nameGetColumnType); 

		try
			{
			string command = String.Format
				(
				"SELECT y.name, c.length, CAST(c.isnullable AS bit) FROM syscolumns c, sys.tables t, systypes y WHERE c.name = '{0}' AND c.id = t.object_id AND t.name = '{1}' AND c.xusertype = y.xusertype",
				EscapeLiteral(columnName),
				EscapeLiteral(tableName)
				);
				
			using (Invocation read = context.connection.Execute(command, false, ierror, context))
				{
				if (read == null) 
					return false; 

				if (!read.Read())
					{
					column = null; 
					return true; 
					}

				column = column.KeepNotNull();
				column.table = tableName; 
				column.name = columnName; 
				column.type = read.GetString(0);
				column.length = read.GetString(1);
				column.isNullable = (bool)read.GetValue(2);

				// ntext reports a fixed length of 16, which is not a declared size. The length is
				// cleared so that no size is written back.
				if (CompareID.SameID(column.type, "ntext") && CompareID.SameID(column.length, "16"))
					column.length = null; 

				// -1 marks a (max) type. It becomes max before the nvarchar step, where max fails
				// to parse and is kept as it is.
				if (CompareID.SameID(column.length, "-1"))
					column.length = "max"; 

				// nvarchar stores two bytes per character, so the byte length is halved to get the
				// declared size: 200 becomes 100. Other types keep their byte length.
				if (CompareID.SameID(column.type, "nvarchar"))
					{
					int num = 0; 
					if (Int32.TryParse(column.length, out num)) 
						{
						num = num / 2; 
						column.length = num.ToString();
						}
					}

				}

			return true; 
			}
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}
		}

	static string nameSetColumnType = "Tables.SetColumnType"; 

	/// <summary>
	/// Rewrites a column's type and nullability. Example: type nvarchar, length 100, specifyLength
	/// true and isNullable false give [nvarchar](100) NOT NULL. With specifyLength false the length
	/// is left out, as needed for int or ntext. A length of max from GetColumnType gives (max).
	/// </summary>
	public static bool SetColumnType(string tableName, string columnName, Tables.Table.ColumnDef column, bool specifyLength, IError ierror, Context caller)
		{
		Context context = new Context(caller, ref nameSetColumnType); 

		try
			{
			string def = String.Format
				(
				"[{0}]{1} {2}NULL",    
				column.type,
				specifyLength ? "(" + column.length + ")" : "",
				!column.isNullable ? "NOT " : ""
				); 

			string command = String.Format
				(
				"ALTER TABLE [{0}] ALTER COLUMN [{1}] {2}",  
				tableName,
				columnName,
				def
				);

			if (!context.connection.NonQueryCommand(command, true, ierror, context)) 
				return false;
			
			return true; 
			}
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}
		}

	static string nameRename = "Tables.Rename"; 

	/// <summary>
	/// Both names go to sp_rename as quoted literals, so EscapeLiteral doubles any quotes in them.
	/// </summary>
	public static bool Rename(string oldName, string newName, IError ierror, Context caller)
		{
		Context context = new Context(caller, ref nameRename); 
		try
			{
			string command = String.Format("EXEC sp_rename '{0}', '{1}'", EscapeLiteral(oldName), EscapeLiteral(newName));
			if (!context.connection.NonQueryCommand(command, false, ierror, context)) 
				return false;										
			return true;
			} 
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}
		}

	static string nameCreateTables = "Tables.CreateTables"; 

	/// <summary>
	/// Collects the Table objects that Reflection.GetStaticObjects returns for containerType and
	/// creates each missing one, stopping at the first failure.
	/// </summary>
	public static bool CreateTables(System.Type containerType, IError ierror, Context caller)
		{
		Context context = new Context(caller, ref nameCreateTables); 
		try
			{
			List<Table> list = Reflection.GetStaticObjects<Table>(containerType); 
			foreach (Table table in list)
				if (!table.CreateTable(ierror, context))
					return false; 
			return true; 
			}
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}			
		}

	static string nameCreateTablesList = "Tables.CreateTables-list"; 

	public static bool CreateTables(Table[] tables, IError ierror, Context caller) 
		{
		Context context = new Context(caller, ref nameCreateTablesList); 

		try
			{
			foreach (Table table in tables)
				if (!table.CreateTable(ierror, context))
					return false; 
			return true; 
			}
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}			
		}

	static string nameCreateTableConstraints = "Tables.CreateTableConstraints"; 

	public static bool CreateTableConstraints(System.Type containerType, IError ierror, Context caller)
		{
		Context context = new Context(caller, ref nameCreateTableConstraints); 
		try
			{
			List<Table> list = Reflection.GetStaticObjects<Table>(containerType); 
			foreach (Table table in list)
				if (!table.CreateConstraints(ierror, context))
					return false; 
			return true; 
			}
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}			
		}

	static string nameCreateTableConstraintsList = "Tables.CreateTableConstraints-list"; 

	public static bool CreateTableConstraints(Table[] tables, IError ierror, Context caller) 
		{
		Context context = new Context(caller, ref nameCreateTableConstraintsList); 

		try
			{
			foreach (Table table in tables)
				if (!table.CreateConstraints(ierror, context))
					return false; 
			return true; 
			}
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}			
		}

	static string nameCreateDatabaseTables = "Tables.CreateDatabaseTables"; 

	/// <summary>
	/// Runs two passes over all container types: first every table, then every foreign key. A key
	/// can therefore reference a table declared on any of the types. Doing both in one pass could
	/// send ALTER TABLE ... REFERENCES to a table not yet created.
	/// </summary>
	public static bool CreateDatabaseTables(IError ierror, Context caller, params System.Type[] containerTypes)
		{
		Context context = new Context(caller, ref nameCreateDatabaseTables); 
		try
			{
			// tables 
			foreach (System.Type type in containerTypes)
				if (!CreateTables(type, ierror, context))
					return false; 
			// constraints 
			foreach (System.Type type in containerTypes)
				if (!CreateTableConstraints(type, ierror, context))
					return false; 
			return true; 
			}
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}			
		}

	static string nameDrop = "Tables.Drop"; 

	/// <summary>
	/// tableName is inserted as given, without brackets.
	/// </summary>
	public static bool Drop(string tableName, IError ierror, Context caller)
		{
		Context context = new Context(caller, ref nameDrop); 
		try
			{
			string command = String.Format("DROP TABLE {0}", tableName);
			if (!context.connection.NonQueryCommand(command, true, ierror, context)) 
				return false;										
			return true;
			} 
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}
		}

	static string nameDropConstraint = "Tables.DropConstraint"; 

	public static bool DropConstraint(string tableName, string constraintName, IError ierror, Context caller)
		{
		Context context = new Context(caller, ref nameDropConstraint); 
		try
			{
			string command = String.Format("ALTER TABLE {0} DROP CONSTRAINT [{1}]", tableName, constraintName);
			if (!context.connection.NonQueryCommand(command, true, ierror, context)) 
				return false;										
			return true;
			} 
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}
		}

	static string nameExistingConstraintsForeign = "Tables.ExistingConstraintsForeign"; 

	/// <summary>
	/// Loads the table's foreign keys into constraints, keyed by constraint name, with one row per
	/// referencing and referenced column pair. CnstIsDeleteCascade comes back as an int, and any
	/// nonzero value sets cascadeDelete.
	/// </summary>
	public static bool ExistingConstraintsForeign(string tableName, ref Hashtable<string, Table.ForeignKeyConstraint> constraints, IError ierror, Context caller) 
		{
		Context context = new Context(caller, ref nameExistingConstraintsForeign); 

		try
			{
			string command = String.Format
					(
@"SELECT fk.name, c.name, tr.name, cr.name, ObjectProperty(fkc.constraint_object_id, 'CnstIsDeleteCascade') FROM sys.tables t, sys.foreign_keys fk, sys.foreign_key_columns fkc, sys.columns c, sys.tables tr, sys.columns cr 
                        WHERE
                            t.name = '{0}' AND 
                            t.object_id = fk.parent_object_id AND fk.object_id = fkc.constraint_object_id AND 
                            fkc.parent_column_id = c.column_id AND t.object_id = c.object_id AND 
                            tr.object_id = fkc.referenced_object_id AND fkc.referenced_column_id = cr.column_id AND cr.object_id = tr.object_id", 
					EscapeLiteral(tableName)
					);

			using (Invocation read = context.connection.Execute(command, false, ierror, context))
				{
				if (read == null) 
					return false; 

				constraints = constraints.KeepNotNull(); 

				while (read.Read())
					{
					string name = read.GetString(0); 
					string columnName = read.GetString(1);
					string foreignTable = read.GetString(2);
					string foreignColumn = read.GetString(3);
					int deleteCascade = (int)read.GetValue(4); 

					Table.ForeignKeyConstraint constraint = new Table.ForeignKeyConstraint(name, columnName, foreignTable, foreignColumn, deleteCascade != 0); 

					constraints.Add(name, constraint);
					}
				}

			return true; 
			}
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}
		}

	static string nameExistingConstraintsDefault = "Tables.ExistingConstraintsDefault"; 

	/// <summary>
	/// Maps each column of the table that has a default (xtype D) to the name of its default
	/// constraint. SetColumnDefault looks up the result by column.
	/// </summary>
	public static bool ExistingConstraintsDefault(string tableName, ref Hashtable<string, string> constraints, IError ierror, Context caller)
		{
		Context context = new Context(caller, ref nameExistingConstraintsDefault); 

		try
			{
			string command = String.Format
				(
				"SELECT c.name, dc.name FROM sysobjects t, sysobjects dc, syscolumns c WHERE c.id = t.id AND dc.id = c.cdefault AND dc.xtype = 'D' AND t.name = '{0}'",
				EscapeLiteral(tableName)
				);

			using (Invocation read = context.connection.Execute(command, false, ierror, context))
				{
				if (read == null) 
					return false; 

				constraints = constraints.KeepNotNull(); 

				while (read.Read())
					{
					string columnName = read.GetString(0);
					string defaultName = read.GetString(1);
					constraints.Add(columnName, defaultName);
					}
				}

			return true; 
			}
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}
		}

	static string nameDropConstraintUnique = "Tables.DropConstraintUnique"; 

	/// <summary>
	/// Finds UQ key constraints whose unique index includes the column and drops each one. A unique
	/// constraint over several columns is also dropped when it covers this column. With no match,
	/// nothing is dropped and the method returns true.
	/// </summary>
	public static bool DropConstraintUnique(string tableName, string columnName, IError ierror, Context caller)
		{
		Context context = new Context(caller, ref nameDropConstraintUnique); 

		try
			{
			string command = String.Format
				(
				"SELECT k.name FROM sys.key_constraints k, sys.tables t, sys.columns c, sys.index_columns ic WHERE k.type = 'UQ' AND k.parent_object_id = t.object_id AND t.object_id = c.object_id AND ic.object_id = t.object_id AND ic.index_id = k.unique_index_id AND ic.column_id = c.column_id AND t.name = '{0}' AND c.name = '{1}'",
				EscapeLiteral(tableName), EscapeLiteral(columnName)
				);

			List<string> constraintList = new List<string>(); 

			if (!context.connection.ArrayOfStrings(command, false, ref constraintList, ierror, context)) 
				return false; 

			foreach (string constraintName in constraintList)
				if (!DropConstraint(tableName, constraintName, ierror, context))
					return false; 

			return true; 
			}
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}
		}

	static string nameCreateConstraintUnique = "Tables.CreateConstraintUnique"; 

	public static bool CreateConstraintUnique(string tableName, string columnName, string constraintName, IError ierror, Context caller)
		{
		Context context = new Context(caller, ref nameCreateConstraintUnique); 
		try
			{
			string command = String.Format("ALTER TABLE [{0}] ADD CONSTRAINT {1} UNIQUE ([{2}])", tableName, constraintName, columnName);
			if (!context.connection.NonQueryCommand(command, true, ierror, context)) 
				return false;										
			return true;
			} 
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}
		}

	static string nameCreateConstraintPrimary = "Tables.CreateConstraintPrimary"; 

	/// <summary>
	/// Adds a clustered primary key. A table can have only one clustered index, so an existing one
	/// must go first, for example through IndexDropClustered.
	/// </summary>
	public static bool CreateConstraintPrimary(string tableName, string columnName, string constraintName, IError ierror, Context caller)
		{
		Context context = new Context(caller, ref nameCreateConstraintPrimary); 
		try
			{
			string command = String.Format("ALTER TABLE [{0}] ADD CONSTRAINT {1} PRIMARY KEY CLUSTERED ([{2}])", tableName, constraintName, columnName);
			if (!context.connection.NonQueryCommand(command, true, ierror, context)) 
				return false;										
			return true;
			} 
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}
		}

	static string nameAddColumn = "Tables.AddColumn"; 

	/*************
	 * The fillvalue is set to an existing nullable column before dropping the default on this column. 
	 *************/

	public static bool AddColumn(string tableName, string columnName, string columnType, bool isNull, string defaultValue, string fillValue, IError ierror, Context caller)
		{
		Context context = new Context(caller, ref nameAddColumn); 

		try
			{
			// Defaults made here and by SetColumnDefault share the DF_table_column naming.
			string constraintName = "DF_" + tableName + "_" + columnName; 
	
			// When fillValue is given, it wins over defaultValue in the ADD so that rows already
			// in the table receive it; for a NOT NULL column, SQL Server fills existing rows from
			// the default. Example: AddColumn(Orders, Status, int, false, 0, 1) sends ALTER TABLE
			// Orders ADD Status int CONSTRAINT [DF_Orders_Status] DEFAULT 1 NOT NULL, and
			// SetColumnDefault then switches the default to 0.
			string def = defaultValue != null || fillValue != null 
				? 
				String.Format(" CONSTRAINT [{0}] DEFAULT {1}", constraintName, fillValue != null ? fillValue : defaultValue) 
				: 
				""; 

			string nulli = isNull ? "NULL" : "NOT NULL"; 

			string command = String.Format("ALTER TABLE {0} ADD {1} {2}{3} {4}", tableName, columnName, columnType, def, nulli);

			if (!context.connection.NonQueryCommand(command, true, ierror, context)) 
				return false; 

			// Replaces the fill default with defaultValue. If defaultValue is null, the fill
			// default is only dropped and the column is left with no default.
			if (fillValue != null)
				if (!SetColumnDefault(tableName, columnName, defaultValue, ierror, context)) 
					return false; 

			return true; 
			}
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}
		}

	static string nameDropColumn = "Tables.DropColumn"; 

	public static bool DropColumn(string tableName, string columnName, IError ierror, Context caller)
		{
		Context context = new Context(caller, ref nameDropColumn); 

		// Dependent objects are removed first, because SQL Server refuses to drop a column that a
		// unique, default or foreign key constraint still depends on. If any step fails, the
		// column is not dropped.
		try
			{
			// need to drop unique constraints on this column  

			if (!DropConstraintUnique(tableName, columnName, ierror, context))
				return false; 

			// need to drop default on column 

			if (!SetColumnDefault(tableName, columnName, null, ierror, context))
				return false; 

			// need to drop foreign keys on column 

			Hashtable<string, Table.ForeignKeyConstraint> constraints = new Hashtable<string, Table.ForeignKeyConstraint>(); 
			if (!ExistingConstraintsForeign(tableName, ref constraints, ierror, context))
				return false; 

			// Only keys whose referencing column is this column are dropped; keys on other columns
			// of the table stay.
			foreach (Table.ForeignKeyConstraint constraint in constraints.Values)
				if (Compare.Comp(constraint.columnName, columnName))
					if (!DropConstraint(tableName, constraint.name, ierror, context))
						return false; 

			// do it 

			string command = String.Format("ALTER TABLE {0} DROP COLUMN {1}", tableName, columnName);
			if (!context.connection.NonQueryCommand(command, true, ierror, context)) 
				return false; 

			return true; 
			}
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}
		}

	static string nameSetColumnDefault = "Tables.SetColumnDefault"; 

	/// <summary>
	/// value is raw T-SQL, so text defaults need their own quotes, such as 'new', while 0 or
	/// getdate() go in as they are. A null value only removes the current default.
	/// </summary>
	public static bool SetColumnDefault(string tableName, string columnName, string value, IError ierror, Context caller)
		{
		Context context = new Context(caller, ref nameSetColumnDefault); 
		try
			{
			Hashtable<string, string> constraints = new Hashtable<string, string>(); 
			if (!ExistingConstraintsDefault(tableName, ref constraints, ierror, context))
				return false; 

			// A column holds at most one default constraint, so any existing one is dropped,
			// whatever its name, before the new one is added.
			if (constraints[columnName] != null) 
				if (!DropConstraint(tableName, constraints[columnName], ierror, context))
					return false; 

			if (value != null)
				{
				string constraintName = "DF_" + tableName + "_" + columnName; 

				string command = String.Format("ALTER TABLE [{0}] ADD CONSTRAINT {1} DEFAULT {2} FOR [{3}]", tableName, constraintName, value, columnName);
				if (!context.connection.NonQueryCommand(command, false, ierror, context)) 
					return false;	
				}

			return true; 
			} 
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}
		}

	static string nameIndexExists = "Tables.IndexExists"; 

	/// <summary>
	/// Scans every index that touches the column. exists becomes true when an index is named
	/// indexName or, with anyUnique set, when any of those indexes is unique. If the query fails,
	/// exists keeps the value passed in.
	/// </summary>
	public static bool IndexExists(string tableName, string columnName, bool anyUnique, string indexName, ref bool exists, IError ierror, Context caller)
		{
		Context context = new Context(caller, ref nameIndexExists); 

		string command;

		try
			{
			command = String.Format
					(
@"select DISTINCT i.name, i.is_unique from sysindexkeys ik, sys.indexes i, sys.columns sc, sys.objects o
                        where ik.indid = i.index_id and ik.colid = sc.column_id and sc.object_id = i.object_id AND sc.object_id = o.object_id AND ik.id = o.object_id
                        and o.name = '{0}' and sc.name = '{1}'", 
					EscapeLiteral(tableName),
					EscapeLiteral(columnName)
					);
			using (Invocation read = context.connection.Execute(command, false, ierror, context))
				{
				if (read == null) 
					return false;
				while (read.Read())
					{
					string name = read.GetString(0); 
					bool isUnique = (bool)read.GetValue(1); 

					if (Compare.Comp(name, indexName) || anyUnique && isUnique)
						{
						exists = true; 
						return true;
						}
					}					
				}
			exists = false; 
			return true;  
			}
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}

		}

	static string nameIndexAdd = "Tables.IndexAdd"; 

	/// <summary>
	/// Builds CREATE ... INDEX with each key column in ascending order. Example: nonclustered, not
	/// unique, columns A and B, includes C give CREATE NONCLUSTERED INDEX [IX] ON [T] ( [A] ASC,
	/// [B] ASC ) INCLUDE ([C]), followed by the fixed WITH options.
	/// </summary>
	public static bool IndexAdd(string tableName, bool isNonclustered, bool isUnique, string[] columnName, string indexName, string[] includes, IError ierror, Context caller)
		{
		Context context = new Context(caller, ref nameIndexAdd); 

		try
			{
			string columnNamesOrdered = ""; 

			string separator = ""; 
			foreach (string column in columnName)
				{
				columnNamesOrdered += separator;
				columnNamesOrdered += "[" + column + "] ASC";
				separator = ", "; 
				}

			// isUnique takes priority. A unique index is sent as CREATE UNIQUE INDEX, which SQL
			// Server makes nonclustered by default, and isNonclustered is then not used.
			string uniqueStr = isUnique ? "UNIQUE" : isNonclustered ? "NONCLUSTERED" : "CLUSTERED";

			string command = String.Format("CREATE {0} INDEX [{1}] ON [{2}] ( {3} )", uniqueStr, indexName, tableName, columnNamesOrdered); 

			// Null or empty includes add no INCLUDE clause.
			if (includes != null && includes.Length > 0)
				{
				command += " INCLUDE (";

				separator = ""; 
				foreach (string include in includes)
					{
					command += separator;
					command += "[" + include + "]";
					separator = ", ";
					}
				command += ")";
				}

			// Fixed options. DROP_EXISTING = OFF makes the statement fail if an index with that
			// name already exists on the table, and ONLINE = OFF builds the index offline.
			command += " WITH ( PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, SORT_IN_TEMPDB = OFF, IGNORE_DUP_KEY = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON )"; 

			if (!context.connection.NonQueryCommand(command, true, ierror, context)) 
				return false; 

			return true; 
			}
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}
		}

	static string nameIndexDrop = "Tables.IndexDrop"; 

	public static bool IndexDrop(string tableName, string indexName, IError ierror, Context caller)
		{
		Context context = new Context(caller, ref nameIndexDrop); 

		try
			{
			// Uses the table.index form of DROP INDEX, with both names inserted without brackets.
			string command = String.Format("DROP INDEX {0}.{1}", tableName, indexName); 

			if (!context.connection.NonQueryCommand(command, true, ierror, context)) 
				return false; 

			return true; 
			}
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}
		}

	static string nameIndexDropClustered = "Tables.IndexDropClustered"; 

	/// <summary>
	/// Looks up the name of the table's clustered index and drops that index. For a table with no
	/// clustered index, clusteredIndex stays null and the method returns true without dropping
	/// anything.
	/// </summary>
	public static bool IndexDropClustered(string tableName, IError ierror, Context caller)
		{
		Context context = new Context(caller, ref nameIndexDropClustered);

		try
			{
			string clusteredIndex = null; 
			if (!context.connection.ScalarCommandString(String.Format(
				"SELECT i.name FROM sys.indexes i, sys.objects o WHERE i.object_id = o.object_id AND i.type_desc = 'clustered' AND o.type = 'U' and o.name = '{0}'", EscapeLiteral(tableName)), false, 
				ref clusteredIndex, ierror, context))
				return false; 

			if (clusteredIndex != null)
				{
				string command = String.Format("DROP INDEX {0}.{1}", tableName, clusteredIndex);

				if (!context.connection.NonQueryCommand(command, true, ierror, context))
					return false;
				}

			return true;
			}
		catch (Exception e)
			{
			return ierror.ExceptionError(context, e);
			}
		}

	}

}
