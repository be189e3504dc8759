/*
 * Checks, without a server, that the SQL a database build would send is sound. Load reads the
 * table, view, function and procedure objects that Reflection.GetStaticObjects returns for the
 * given types, builds the CREATE text for each, and parses it with the T-SQL 150 parser. The
 * result is a Schema: table and view columns, function names, and procedure parameters. Checker
 * then walks every parsed module against that Schema, and TempTables with CheckTempTables compare
 * the #tables of procedures with those of the procedures they EXEC. Every step appends to one
 * shared problems list, and each Fact asserts that list is empty. A third Fact scans the
 * repository's C# sources for procedure calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using SolriVan.Shared.Database;
using Xunit;
using Build = SolriVan.Shared.Database.Build;
using Db = SolriVan.Shared.iService.Database;

namespace Enterprise.Tests
{
    /// <summary>
    /// SQL Server is not at hand, so the database build is checked by parsing: every CREATE text the
    /// build sends (tables, views, functions, procedures of the master and of a tenant database) is
    /// taken from 006's own definitions and text builders, parsed by ScriptDom, and each table,
    /// column, procedure and function a module names must be one the same build defines.
    /// </summary>
    public class DatabaseTests
    {
        /// <summary>
        /// One CREATE text and its parse tree. The tree stays null when the text did not parse, and
        /// every later pass skips such modules.
        /// </summary>
        class Module { public string kind, name, text; public TSqlFragment tree; }

        class Schema
        {
            /// <summary>
            /// Maps a table, view or table function name to its column names. A null set means the
            /// columns cannot be known, for example a view that uses SELECT *; any column of such a
            /// source is accepted.
            /// </summary>
            public Dictionary<string, HashSet<string>> tables = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
            // name -> declared parameters, e.g. "@ID int" or "@x int = 0"
            public Dictionary<string, string[]> procedures = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            /// <summary>
            /// Names only; Checker uses them to judge schema-qualified calls and FROM-clause
            /// functions.
            /// </summary>
            public HashSet<string> functions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            /// <summary>
            /// Filled in the order Load adds them: views, then functions, then procedures.
            /// </summary>
            public List<Module> modules = new List<Module>();
        }

        /// <summary>
        /// One parser is shared by every call. The false argument starts it with QUOTED_IDENTIFIER
        /// off, so double-quoted text reads as a string literal.
        /// </summary>
        static readonly TSqlParser parser = new TSql150Parser(false);

        static TSqlFragment Parse(string kind, string name, string text, List<string> problems)
        {
            IList<ParseError> errors;
            TSqlFragment tree = parser.Parse(new StringReader(text), out errors);
            foreach (ParseError e in errors)
                problems.Add(string.Format("{0} {1}: line {2}: {3}", kind, name, e.Line, e.Message));
            return errors.Count == 0 ? tree : null;
        }

        // Tables.Create sends "CREATE TABLE [name]" and the fields, then the constraints, one a line
        // between parentheses; it only does so on a connection, so the same text is made here.
        static string TableText(Build.Tables.Table t)
        {
            // Constraints may be null; then only the fields are listed.
            string[] all = t.fields.Concat(t.constraints ?? new string[0]).ToArray();
            // For example, table T with field "[ID] int" and constraint "PRIMARY KEY (ID)" gives
            // CREATE TABLE [T], then "(" on its own line, the two entries joined by a comma and
            // line break, and ")".
            return string.Format("CREATE TABLE [{0}]", t.name) + (all.Length > 0 ? "\r\n(\r\n" + string.Join(",\r\n", all) + "\r\n)" : "");
        }

        /// <summary>
        /// The views and functions types may be null, as for the master database, which has
        /// neither. Problems from parsing are added to the same list the later checks use.
        /// </summary>
        static Schema Load(Type tables, Type views, Type functions, Type procedures, List<string> problems)
        {
            Schema s = new Schema();
            // Column names are read from the parsed text, not the raw field strings, so brackets
            // and spacing are handled the way the parser reads them.
            foreach (Build.Tables.Table t in SolriVan.Shared.Reflection.GetStaticObjects<Build.Tables.Table>(tables))
            {
                TSqlFragment tree = Parse("table", t.name, TableText(t), problems);
                // A text with no CREATE TABLE leaves the table out of s.tables. A text with more
                // than one makes SingleOrDefault throw.
                CreateTableStatement c = tree == null ? null : Statements(tree).OfType<CreateTableStatement>().SingleOrDefault();
                if (c != null)
                    s.tables[t.name] = new HashSet<string>(c.Definition.ColumnDefinitions.Select(d => d.ColumnIdentifier.Value), StringComparer.OrdinalIgnoreCase);
            }
            if (views != null)
                foreach (Build.Views.View v in SolriVan.Shared.Reflection.GetStaticObjects<Build.Views.View>(views))
                    s.modules.Add(new Module { kind = "view", name = v.name, text = v.MakeCreateCommandText() });
            if (functions != null)
                foreach (FunctionBase f in SolriVan.Shared.Reflection.GetStaticObjects<FunctionBase>(functions))
                {
                    // The name is recorded before parsing, so a function whose text fails to parse
                    // still counts as defined for callers.
                    s.functions.Add(f.name);
                    s.modules.Add(new Module { kind = "function", name = f.name, text = f.MakeCreateCommandText() });
                }
            foreach (ProcedureBase p in SolriVan.Shared.Reflection.GetStaticObjects<ProcedureBase>(procedures))
            {
                // A repeated procedure name keeps the parameters of the last object read, although
                // both texts are still parsed as modules.
                s.procedures[p.name] = p.parameters;
                s.modules.Add(new Module { kind = "procedure", name = p.name, text = p.MakeCreateCommandText() });
            }
            // All modules are parsed only after collection is complete; nothing here depends on
            // parse order.
            foreach (Module m in s.modules)
                m.tree = Parse(m.kind, m.name, m.text, problems);
            // Views and table functions are read like tables, with the columns their SELECT yields.
            foreach (Module m in s.modules.Where(x => x.tree != null && x.kind != "procedure"))
            {
                // The first statement of a view or function script is its CREATE statement.
                TSqlStatement st = Statements(m.tree).First();
                // Stays null for a view whose SELECT yields an unnamed or starred column, so that
                // view accepts any column.
                HashSet<string> cols = null;
                if (st is CreateViewStatement)
                    cols = OutputColumns(((CreateViewStatement)st).SelectStatement.QueryExpression);
                else if (st is CreateFunctionStatement)
                {
                    CreateFunctionStatement f = (CreateFunctionStatement)st;
                    // Inline table functions (RETURNS TABLE AS RETURN SELECT) yield their SELECT's
                    // names; multi-statement ones yield their declared return table.
                    if (f.ReturnType is SelectFunctionReturnType)
                        cols = OutputColumns(((SelectFunctionReturnType)f.ReturnType).SelectStatement.QueryExpression);
                    else if (f.ReturnType is TableValuedFunctionReturnType)
                        cols = Columns(((TableValuedFunctionReturnType)f.ReturnType).DeclareTableVariableBody.Definition);
                    else
                        continue;
                }
                // A view or function is added under its own name beside the tables, so FROM
                // clauses resolve it like a table. A scalar function has already been skipped by
                // the continue above.
                s.tables[m.name] = cols;
            }
            return s;
        }

        /// <summary>
        /// Parse returns a TSqlScript for any text it accepts, so this cast holds for every
        /// non-null tree.
        /// </summary>
        static IEnumerable<TSqlStatement> Statements(TSqlFragment tree)
        {
            return ((TSqlScript)tree).Batches.SelectMany(b => b.Statements);
        }

        /// <summary>
        /// Only column definitions are read; constraints and indexes in the same definition add no
        /// names.
        /// </summary>
        static HashSet<string> Columns(TableDefinition d)
        {
            return new HashSet<string>(d.ColumnDefinitions.Select(c => c.ColumnIdentifier.Value), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The names a query yields, or null when one of them cannot be told (SELECT *).</summary>
        static HashSet<string> OutputColumns(QueryExpression q)
        {
            while (q is BinaryQueryExpression) q = ((BinaryQueryExpression)q).FirstQueryExpression;
            while (q is QueryParenthesisExpression) q = ((QueryParenthesisExpression)q).QueryExpression;
            // For UNION and similar queries the names come from the first query, the one SQL
            // Server takes them from. For example, SELECT a, b AS c, t.d, 1 gives {a, c, d}. The
            // literal has no name and adds nothing.
            QuerySpecification spec = q as QuerySpecification;
            if (spec == null) return null;
            // Set to ignore case, like every name set in this class.
            HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (SelectElement e in spec.SelectElements)
            {
                SelectScalarExpression se = e as SelectScalarExpression;
                // A star element makes the result null, meaning unknown. A SELECT @v = ... element
                // instead ends the scan with the names gathered so far.
                if (se == null) return e is SelectSetVariable ? names : null;
                if (se.ColumnName != null) names.Add(se.ColumnName.Value);
                else if (se.Expression is ColumnReferenceExpression && ((ColumnReferenceExpression)se.Expression).MultiPartIdentifier != null)
                    names.Add(((ColumnReferenceExpression)se.Expression).MultiPartIdentifier.Identifiers.Last().Value);
            }
            return names;
        }

        /// <summary>The names a query gives its columns with AS, which its ORDER BY may use.</summary>
        static HashSet<string> Aliases(QueryExpression q)
        {
            while (q is BinaryQueryExpression) q = ((BinaryQueryExpression)q).FirstQueryExpression;
            while (q is QueryParenthesisExpression) q = ((QueryParenthesisExpression)q).QueryExpression;
            // Only names given with AS count. SELECT a, b AS c gives {c}, so ORDER BY c resolves
            // through the aliases stack and not through a table.
            QuerySpecification spec = q as QuerySpecification;
            return new HashSet<string>(spec == null ? new string[0] : spec.SelectElements.OfType<SelectScalarExpression>()
                .Where(e => e.ColumnName != null).Select(e => e.ColumnName.Value), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Keeps only the final part of a dotted name: dbo.Orders becomes Orders. Names in
        /// different schemas therefore share one key.
        /// </summary>
        static string Last(SchemaObjectName n) { return n.BaseIdentifier.Value; }

        /// <summary>
        /// Names that carry a database part, names in sys or INFORMATION_SCHEMA, and names
        /// beginning with "sys" (such as sysobjects) are treated as outside the build and are never
        /// checked.
        /// </summary>
        static bool IsSystem(SchemaObjectName n)
        {
            string schema = n.SchemaIdentifier == null ? "" : n.SchemaIdentifier.Value;
            return n.DatabaseIdentifier != null || schema.Equals("sys", StringComparison.OrdinalIgnoreCase)
                || schema.Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase)
                || Last(n).StartsWith("sys", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Walks one module. Each query (SELECT, UPDATE, DELETE, INSERT target) opens a scope of the
        /// sources its FROM names, keyed by alias or table name; a column is looked up in the scopes
        /// from the innermost out. A source whose columns cannot be known (a temporary table made by
        /// the caller, SELECT * in a derived table) lets any column of it pass.
        /// </summary>
        class Checker : TSqlFragmentVisitor
        {
            /// <summary>
            /// A Checker serves one module: its temporary sources and scope stacks are never shared
            /// with another module.
            /// </summary>
            readonly Schema schema; readonly Module module; readonly List<string> problems;
            // name -> columns; a null set is a source whose columns are not known
            readonly Dictionary<string, HashSet<string>> local = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
            /// <summary>
            /// A stack of FROM scopes, innermost last. Outer scopes stay visible, so correlated
            /// subqueries resolve outer aliases.
            /// </summary>
            readonly List<Dictionary<string, HashSet<string>>> scopes = new List<Dictionary<string, HashSet<string>>>();
            /// <summary>
            /// Runs parallel to scopes: entry i holds the AS names of the query that opened scope
            /// i.
            /// </summary>
            readonly List<HashSet<string>> aliases = new List<HashSet<string>>();
            /// <summary>
            /// Holds the first argument of the date functions listed below. In DATEADD(day, 1, x),
            /// "day" parses as a column reference but is a date part, so it is skipped.
            /// </summary>
            readonly HashSet<TSqlFragment> notColumns = new HashSet<TSqlFragment>();
            static readonly string[] dateFunctions = { "DATEADD", "DATEDIFF", "DATEDIFF_BIG", "DATEPART", "DATENAME", "DATETRUNC" };

            /// <summary>
            /// The constructor runs Collector over the whole tree. CheckModules starts the Checker
            /// walk itself only after this returns.
            /// </summary>
            public Checker(Schema schema, Module module, List<string> problems)
            {
                this.schema = schema; this.module = module; this.problems = problems;
                // Temporary tables, table variables and common table expressions the body makes.
                module.tree.Accept(new Collector(this));
            }

            class Collector : TSqlFragmentVisitor
            {
                readonly Checker c;
                public Collector(Checker c) { this.c = c; }
                /// <summary>
                /// Only #tables are collected; a permanent table created in a body is not added.
                /// </summary>
                public override void Visit(CreateTableStatement n) { if (Last(n.SchemaObjectName).StartsWith("#")) c.local[Last(n.SchemaObjectName)] = Columns(n.Definition); }
                /// <summary>
                /// Stored under its variable name including the @, which matches how
                /// VariableTableReference looks it up.
                /// </summary>
                public override void Visit(DeclareTableVariableBody n) { c.local[n.VariableName.Value] = Columns(n.Definition); }
                public override void Visit(CommonTableExpression n)
                {
                    // An explicit column list wins; otherwise the CTE's output names are used, and
                    // those are null (unknown) for SELECT *.
                    c.local[n.ExpressionName.Value] = n.Columns.Count > 0
                        ? new HashSet<string>(n.Columns.Select(x => x.Value), StringComparer.OrdinalIgnoreCase) : OutputColumns(n.QueryExpression);
                }
                /// <summary>
                /// Covers every SELECT INTO target, not only #tables, and later uses of the new
                /// table in the same body resolve to these columns.
                /// </summary>
                public override void Visit(SelectStatement n) { if (n.Into != null) c.local[Last(n.Into)] = OutputColumns(n.QueryExpression); }
                public override void Visit(FunctionCall n)
                {
                    // Only calls that have at least one argument are marked; the name comparison
                    // ignores case.
                    if (dateFunctions.Contains(n.FunctionName.Value, StringComparer.OrdinalIgnoreCase) && n.Parameters.Count > 0)
                        c.notColumns.Add(n.Parameters[0]);
                }
            }

            void Problem(string format, params object[] args)
            {
                // Each message starts with the module kind and name, for example "procedure
                // iServiceX: table T is not defined".
                problems.Add(string.Format("{0} {1}: ", module.kind, module.name) + string.Format(format, args));
            }

            /// <summary>
            /// Lookup order matters. Sources made in the body come first, so they shadow build
            /// tables. Other # or @ names, presumably made by a caller, and system names come next
            /// and return null (unknown). Build tables and views follow. Anything else is reported
            /// when report is true and returns null.
            /// </summary>
            HashSet<string> Source(SchemaObjectName n, bool report)
            {
                string name = Last(n);
                if (local.ContainsKey(name)) return local[name];
                if (name.StartsWith("#") || name.StartsWith("@") || IsSystem(n)) return null;
                if (schema.tables.ContainsKey(name)) return schema.tables[name];
                if (report) Problem("table {0} is not defined", name);
                return null;
            }

            void AddSources(Dictionary<string, HashSet<string>> scope, TableReference r)
            {
                if (r is NamedTableReference)
                {
                    NamedTableReference t = (NamedTableReference)r;
                    string name = Last(t.SchemaObject);
                    // The trigger and OUTPUT pseudo-tables inserted and deleted get unknown
                    // columns, so any column of them passes.
                    if (name.Equals("inserted", StringComparison.OrdinalIgnoreCase) || name.Equals("deleted", StringComparison.OrdinalIgnoreCase)) { scope[name] = null; return; }
                    HashSet<string> cols = Source(t.SchemaObject, true);
                    // The source is keyed by its alias and also by its bare name, unless that name
                    // is already taken. With FROM Orders o, both o.ID and Orders.ID resolve.
                    scope[t.Alias != null ? t.Alias.Value : name] = cols;
                    if (t.Alias != null && !scope.ContainsKey(name)) scope[name] = cols;
                }
                else if (r is JoinTableReference)
                {
                    // Both sides of a join add to the same scope, so every joined source is
                    // visible to the whole query.
                    AddSources(scope, ((JoinTableReference)r).FirstTableReference);
                    AddSources(scope, ((JoinTableReference)r).SecondTableReference);
                }
                else if (r is JoinParenthesisTableReference)
                    AddSources(scope, ((JoinParenthesisTableReference)r).Join);
                else if (r is QueryDerivedTable)
                {
                    QueryDerivedTable d = (QueryDerivedTable)r;
                    // An explicit column list, as in (...) AS d(x, y), wins over the names the
                    // inner query yields.
                    scope[d.Alias.Value] = d.Columns.Count > 0 ? new HashSet<string>(d.Columns.Select(x => x.Value), StringComparer.OrdinalIgnoreCase) : OutputColumns(d.QueryExpression);
                }
                else if (r is SchemaObjectFunctionTableReference)
                {
                    SchemaObjectFunctionTableReference f = (SchemaObjectFunctionTableReference)r;
                    string name = Last(f.SchemaObject);
                    // An unknown non-system function is reported, and it is still added under its
                    // alias so that its columns do not cause a second report.
                    if (!schema.functions.Contains(name) && !IsSystem(f.SchemaObject)) Problem("function {0} is not defined", name);
                    // Only views and table functions are in schema.tables; any other name gets
                    // unknown columns.
                    HashSet<string> cols = schema.tables.ContainsKey(name) ? schema.tables[name] : null;
                    scope[f.Alias != null ? f.Alias.Value : name] = cols;
                }
                else if (r is VariableTableReference)
                {
                    VariableTableReference v = (VariableTableReference)r;
                    // A table variable the body did not declare, such as a parameter, gets unknown
                    // columns.
                    HashSet<string> cols = local.ContainsKey(v.Variable.Name) ? local[v.Variable.Name] : null;
                    scope[v.Alias != null ? v.Alias.Value : v.Variable.Name] = cols;
                }
                else if (r is TableReferenceWithAlias && ((TableReferenceWithAlias)r).Alias != null)
                    scope[((TableReferenceWithAlias)r).Alias.Value] = null;
            }

            /// <summary>
            /// Pushes a scope and its alias set together. The finally block pops both, even if the
            /// walk throws, so the two stacks always stay the same depth.
            /// </summary>
            void InScope(Dictionary<string, HashSet<string>> scope, HashSet<string> names, Action visit)
            {
                scopes.Add(scope); aliases.Add(names ?? new HashSet<string>(StringComparer.OrdinalIgnoreCase));
                try { visit(); } finally { scopes.RemoveAt(scopes.Count - 1); aliases.RemoveAt(aliases.Count - 1); }
            }

            /// <summary>
            /// The FROM sources are added first, so the test below can tell when a DELETE or UPDATE
            /// target is only an alias of one of them.
            /// </summary>
            Dictionary<string, HashSet<string>> NewScope(FromClause from, params TableReference[] more)
            {
                Dictionary<string, HashSet<string>> scope = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
                if (from != null) foreach (TableReference r in from.TableReferences) AddSources(scope, r);
                foreach (TableReference r in more)
                {
                    NamedTableReference t = r as NamedTableReference;
                    // UPDATE a ... FROM T a: the target is the alias of a source already in scope.
                    if (t != null && t.SchemaObject.SchemaIdentifier == null && scope.ContainsKey(Last(t.SchemaObject))) continue;
                    // A null target, such as a missing DELETE target, is skipped.
                    if (r != null) AddSources(scope, r);
                }
                return scope;
            }

            public override void ExplicitVisit(QuerySpecification n)
            {
                // Each query opens its own scope around its children, so a subquery in WHERE gets
                // an inner scope above this one.
                InScope(NewScope(n.FromClause), Aliases(n), () => base.ExplicitVisit(n));
            }
            /// <summary>
            /// The target is added after FROM. Columns in SET and WHERE therefore resolve against
            /// both the target and the joined sources.
            /// </summary>
            public override void ExplicitVisit(UpdateSpecification n) { InScope(NewScope(n.FromClause, n.Target), null, () => base.ExplicitVisit(n)); }
            public override void ExplicitVisit(DeleteSpecification n) { InScope(NewScope(n.FromClause, n.Target), null, () => base.ExplicitVisit(n)); }
            public override void ExplicitVisit(InsertSpecification n)
            {
                // The column list belongs to the target; the rows come from a query of its own.
                InScope(NewScope(null, n.Target), null, () => { foreach (ColumnReferenceExpression c in n.Columns) c.Accept(this); });
                // The source rows and the OUTPUT clause are walked outside the target's scope; a
                // VALUES row or SELECT resolves only in the enclosing scopes and its own FROM.
                if (n.InsertSource != null) n.InsertSource.Accept(this);
                if (n.OutputClause != null) n.OutputClause.Accept(this);
            }
            public override void ExplicitVisit(SelectStatement n)
            {
                // ORDER BY of a query may name the columns the query yields.
                InScope(new Dictionary<string, HashSet<string>>(), Aliases(n.QueryExpression), () => base.ExplicitVisit(n));
            }

            public override void Visit(ColumnReferenceExpression n)
            {
                // Skips non-regular references, such as $IDENTITY, references with no identifier,
                // and date parts.
                if (n.ColumnType != ColumnType.Regular || n.MultiPartIdentifier == null || notColumns.Contains(n)) return;
                IList<Identifier> ids = n.MultiPartIdentifier.Identifiers;
                string column = ids.Last().Value;
                if (ids.Count >= 2)
                {
                    // The second-to-last part names the source, so s.T.c and T.c both look up T.
                    string source = ids[ids.Count - 2].Value;
                    if (source.Equals("inserted", StringComparison.OrdinalIgnoreCase) || source.Equals("deleted", StringComparison.OrdinalIgnoreCase)) return;
                    // The innermost scope that knows the source decides the outcome. If that
                    // source's columns are unknown (null), any column passes.
                    for (int i = scopes.Count - 1; i >= 0; i--)
                        if (scopes[i].ContainsKey(source))
                        {
                            HashSet<string> cols = scopes[i][source];
                            if (cols != null && !cols.Contains(column)) Problem("column {0}.{1} is not defined", source, column);
                            return;
                        }
                    Problem("{0}.{1}: no table or alias {0} in scope", source, column);
                    return;
                }
                // An unqualified name passes if any scope, from the innermost out, has it as an AS
                // name, or holds a source that has it, or holds a source with unknown columns.
                for (int i = scopes.Count - 1; i >= 0; i--)
                {
                    if (aliases[i].Contains(column)) return;
                    foreach (HashSet<string> cols in scopes[i].Values)
                        if (cols == null || cols.Contains(column)) return;
                }
                // The message lists every source key in every open scope, to show where the name
                // was looked for.
                Problem("column {0} is not defined in {1}", column, string.Join(", ", scopes.SelectMany(s => s.Keys).Distinct()));
            }

            public override void Visit(ExecutableProcedureReference n)
            {
                // EXEC of a variable or a string has no procedure name and is not checked.
                if (n.ProcedureReference == null || n.ProcedureReference.ProcedureReference == null) return;
                SchemaObjectName name = n.ProcedureReference.ProcedureReference.Name;
                string proc = Last(name);
                // System procedures and names beginning with sp_ or xp_ are left alone.
                if (IsSystem(name) || proc.StartsWith("sp_", StringComparison.OrdinalIgnoreCase) || proc.StartsWith("xp_", StringComparison.OrdinalIgnoreCase)) return;
                if (!schema.procedures.ContainsKey(proc))
                    Problem("EXEC of procedure {0}, which the build does not define", proc);
                else if (n.Parameters.Count > schema.procedures[proc].Length || n.Parameters.Count < schema.procedures[proc].Count(x => !x.Contains("=")))
                    Problem("EXEC {0} with {1} arguments; it declares {2}", proc, n.Parameters.Count, schema.procedures[proc].Length);
            }

            public override void Visit(FunctionCall n)
            {
                // Functions of the database are called by their schema, e.g. dbo.fn_X(...).
                if (n.CallTarget is MultiPartIdentifierCallTarget && !schema.functions.Contains(n.FunctionName.Value))
                    Problem("function {0} is not defined", n.FunctionName.Value);
            }
        }

        /// <summary>
        /// Each module gets a new Checker, so the temporary sources of one body never reach
        /// another.
        /// </summary>
        static void CheckModules(Schema s, List<string> problems)
        {
            foreach (Module m in s.modules.Where(x => x.tree != null))
                m.tree.Accept(new Checker(s, m, problems));
        }

        /// <summary>
        /// The #tables a procedure creates, inserts into (with the columns it names) and drops
        /// unguarded, and the procedures it EXECs.
        /// </summary>
        class TempTables : TSqlFragmentVisitor
        {
            /// <summary>
            /// Maps a #table name to its columns, from CREATE TABLE or SELECT INTO. The set is null
            /// when SELECT * leaves them unknown.
            /// </summary>
            public Dictionary<string, HashSet<string>> created = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
            /// <summary>
            /// Only names listed in an INSERT column list are gathered; an INSERT with no list adds
            /// an empty set.
            /// </summary>
            public Dictionary<string, HashSet<string>> filled = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
            public HashSet<string> dropped = new HashSet<string>(StringComparer.OrdinalIgnoreCase), called = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            /// <summary>
            /// Holds the THEN statement of every IF. Because Visit(IfStatement) runs before the
            /// IF's children are visited, the set is filled before the DROP inside it is seen.
            /// </summary>
            readonly HashSet<TSqlFragment> guarded = new HashSet<TSqlFragment>();

            public override void Visit(CreateTableStatement n) { if (Last(n.SchemaObjectName).StartsWith("#")) created[Last(n.SchemaObjectName)] = Columns(n.Definition); }
            public override void Visit(SelectStatement n) { if (n.Into != null && Last(n.Into).StartsWith("#")) created[Last(n.Into)] = OutputColumns(n.QueryExpression); }
            public override void Visit(InsertSpecification n)
            {
                NamedTableReference t = n.Target as NamedTableReference;
                if (t == null || !Last(t.SchemaObject).StartsWith("#")) return;
                if (!filled.ContainsKey(Last(t.SchemaObject))) filled[Last(t.SchemaObject)] = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                filled[Last(t.SchemaObject)].UnionWith(n.Columns.Select(c => c.MultiPartIdentifier.Identifiers.Last().Value));
            }
            // IF OBJECT_ID('tempdb..#x') IS NOT NULL DROP TABLE #x, and DROP TABLE IF EXISTS #x, drop only what is there.
            public override void Visit(IfStatement n) { guarded.Add(n.ThenStatement); }
            public override void Visit(DropTableStatement n)
            {
                // Drops guarded by IF EXISTS or a direct IF are left out; only #names are kept.
                if (!n.IsIfExists && !guarded.Contains(n)) dropped.UnionWith(n.Objects.Select(Last).Where(x => x.StartsWith("#")));
            }
            public override void Visit(ExecutableProcedureReference n)
            {
                // Records every EXEC target, system names included. CheckTempTables keeps only
                // those that are procedures of the same build.
                if (n.ProcedureReference != null && n.ProcedureReference.ProcedureReference != null) called.Add(Last(n.ProcedureReference.ProcedureReference.Name));
            }
        }

        /// <summary>
        /// A procedure sees the #tables of the procedure that EXECs it. Where the caller creates a
        /// #table the callee inserts into, the callee's columns must be the caller's; where the
        /// caller creates any of the #tables the callee drops, it is the one that sets them up
        /// (not the C# code), and must create all of them.
        /// </summary>
        static void CheckTempTables(Schema s, List<string> problems)
        {
            // Master and tenant procedures are checked in separate calls, so a caller and a callee
            // are always from the same build.
            Dictionary<string, TempTables> all = new Dictionary<string, TempTables>(StringComparer.OrdinalIgnoreCase);
            foreach (Module m in s.modules.Where(x => x.tree != null && x.kind == "procedure"))
                m.tree.Accept(all[m.name] = new TempTables());
            // Every caller is paired with every build procedure it EXECs; nothing goes further
            // than one level of calls.
            foreach (KeyValuePair<string, TempTables> caller in all)
                foreach (string name in caller.Value.called.Where(all.ContainsKey))
                {
                    TempTables callee = all[name];
                    // Only #tables the callee fills but does not create itself, and whose columns
                    // the caller's CREATE makes known, are compared. For example, if the caller
                    // creates #r (ID int) and the callee inserts #r (ID, Name), "inserts #r.Name"
                    // is reported.
                    foreach (KeyValuePair<string, HashSet<string>> f in callee.filled.Where(x => !callee.created.ContainsKey(x.Key) && caller.Value.created.ContainsKey(x.Key) && caller.Value.created[x.Key] != null))
                        foreach (string column in f.Value.Where(x => !caller.Value.created[f.Key].Contains(x)))
                            problems.Add(string.Format("procedure {0}: inserts {1}.{2}, which its caller {3} does not declare", name, f.Key, column, caller.Key));
                    // These are the #tables the callee drops but expects from outside.
                    string[] drops = callee.dropped.Where(x => !callee.created.ContainsKey(x)).ToArray();
                    // If the caller creates none of them, nothing is reported. If it creates at
                    // least one, every other one must be created too: when the callee drops #a and
                    // #b and the caller creates only #a, #b is reported.
                    if (drops.Any(caller.Value.created.ContainsKey))
                        foreach (string table in drops.Where(x => !caller.Value.created.ContainsKey(x)))
                            problems.Add(string.Format("procedure {0}: drops {1}, which its caller {2} does not create", name, table, caller.Key));
                }
        }

        [Fact]
        public void EveryTemporaryTableAProcedureFillsOrDropsIsOneItsCallersCreate()
        {
            List<string> problems = new List<string>();
            // Load also reports parse errors, so this Fact fails on text that does not parse, as
            // well as on #table mismatches.
            Schema master = Load(typeof(Db.Master.Tables), null, null, typeof(Db.Master.Procedures), problems);
            Schema tenant = Load(typeof(Db.Tables), typeof(Db.Views), typeof(Db.Functions), typeof(Db.Procedures), problems);
            CheckTempTables(master, problems);
            CheckTempTables(tenant, problems);
            Assert.True(problems.Count == 0, problems.Count + " problems:\n" + string.Join("\n", problems));
        }

        [Fact]
        public void EveryCreateTextParsesAndNamesOnlyDefinedTablesColumnsAndModules()
        {
            List<string> problems = new List<string>();
            Schema master = Load(typeof(Db.Master.Tables), null, null, typeof(Db.Master.Procedures), problems);
            Schema tenant = Load(typeof(Db.Tables), typeof(Db.Views), typeof(Db.Functions), typeof(Db.Procedures), problems);
            // These lower bounds make sure reflection found the build's lists; an empty Schema
            // would let every check pass with nothing checked.
            Assert.True(master.procedures.Count > 20 && tenant.procedures.Count > 400 && tenant.tables.Count > 80, "the build's lists were not found");
            CheckModules(master, problems);
            CheckModules(tenant, problems);
            Assert.True(problems.Count == 0, problems.Count + " problems:\n" + string.Join("\n", problems));
        }

        /// <summary>
        /// CallerFilePath gives this source file's path at compile time, and two levels up from
        /// tests/Enterprise.Tests is taken as the repository root.
        /// </summary>
        static string RepositoryRoot([CallerFilePath] string path = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", ".."));
        }

        /// <summary>
        /// Procedures reach the database as a field of the procedure classes: Procedures.iServiceX, or
        /// iServiceX.NoResult(...) (and the other call forms) through `using static`. Every name so
        /// called anywhere in the parts' sources must be one the build creates. This also covers
        /// the parts that are not compiled into this test.
        /// </summary>
        [Fact]
        public void EveryProcedureThePartsCallIsCreatedByTheBuild()
        {
            // Group 1 catches iServiceX.Method(...) for the listed methods, and group 3 catches
            // Procedures.iServiceX. The lookbehind stops a match inside a longer identifier.
            Regex call = new Regex(@"(?<![A-Za-z0-9_])(iService[A-Za-z0-9_]+)\s*\.\s*(NoResult|Invoke|ArrayOfStrings|FirstOrNoResultString|SingleOrNoResultString|DoubleOrNoResultString|SingleResultString|SingleResultInteger|SingleResult)\b|\bProcedures\s*\.\s*(iService[A-Za-z0-9_]+)");
            // Callers name the field, which for a few master procedures differs from the procedure's name.
            HashSet<string> built = new HashSet<string>(new[] { typeof(Db.Procedures), typeof(Db.Master.Procedures) }
                .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
                .Where(f => typeof(ProcedureBase).IsAssignableFrom(f.FieldType)).Select(f => f.Name));
            // The names come from the public static fields whose type is a ProcedureBase; the test
            // compares field names, not procedure names.
            string root = RepositoryRoot();
            // SortedSet keeps the failure message in a stable, alphabetical order.
            SortedSet<string> called = new SortedSet<string>(), missing = new SortedSet<string>();
            foreach (string file in Directory.GetFiles(root, "*.cs", SearchOption.AllDirectories))
            {
                // The relative path keeps its leading separator, which the directory pattern below
                // needs in order to match a folder name right under the root.
                string relative = file.Substring(root.Length);
                // Skips files under any tests, obj or bin folder at any depth.
                if (Regex.IsMatch(relative, @"[\\/](tests|obj|bin)[\\/]")) continue;
                foreach (Match m in call.Matches(File.ReadAllText(file)))
                {
                    // Exactly one of the two name groups matches each call form.
                    string name = m.Groups[1].Success ? m.Groups[1].Value : m.Groups[3].Value;
                    called.Add(name);
                    if (!built.Contains(name)) missing.Add(name + " (" + relative + ")");
                }
            }
            // Guards against a wrong root, where finding no files would make the missing check
            // pass with nothing checked.
            Assert.True(called.Count > 400, "no procedure calls found under " + root);
            Assert.True(missing.Count == 0, "called but not built:\n" + string.Join("\n", missing));
        }
    }
}
