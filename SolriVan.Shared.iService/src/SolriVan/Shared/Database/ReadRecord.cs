/*
 * Builds and caches one SELECT string per derived type, from a table definition, a key column and
 * an optional ORDER BY. It uses the self-referencing generic pattern, so every static field
 * belongs to the closed type TableQueryHelper<Derived>, and each derived type keeps its own copy.
 * ReadRecordTransform pairs a field name with a conversion delegate that is stored in the per-type
 * transform table.
 */
namespace SolriVan.Shared.Database
{
    public class ReadRecordTransform
    {
        public string fieldName;
        public delegate object Transform(object container, object dataToTransform);
        public ReadRecordTransform.Transform transformFunc;

        public ReadRecordTransform(string fieldName, ReadRecordTransform.Transform transform)
        {
            this.transformFunc = transform;
            this.fieldName = fieldName;
        }
    }

    /// <summary>
    /// Because this class has only a parameterised constructor, every Derived constructor must
    /// chain to it, and that chained call is what fills the static fields below.
    /// </summary>
    public class TableQueryHelper<Derived> where Derived : TableQueryHelper<Derived>, new()
    {
        private static SolriVan.Shared.Database.Build.Tables.Table table;
        private static string keyField;
        private static string orderBy;
        private static string queryString = null;

        /// <summary>
        /// Filled only on the first construction that has transforms, keyed by field name.
        /// </summary>
        private static Sample.StringTable<ReadRecordTransform.Transform> transforms =
            new Sample.StringTable<ReadRecordTransform.Transform>();

        /// <summary>
        /// Created lazily, only so that its constructor runs and sets table, keyField and orderBy
        /// before the query is built.
        /// </summary>
        private static Derived instance;

        //  Constructor.

        public TableQueryHelper(SolriVan.Shared.Database.Build.Tables.Table table, string keyField, string orderBy,
            params ReadRecordTransform[] transforms)
        {
            TableQueryHelper<Derived>.table = table;
            TableQueryHelper<Derived>.keyField = keyField;
            TableQueryHelper<Derived>.orderBy = orderBy;

            // The check stops later constructions from adding the same field names again. Later
            // calls still overwrite table, keyField and orderBy.
            if (TableQueryHelper<Derived>.transforms.Count < 1)
                foreach (ReadRecordTransform transform in transforms)
                    TableQueryHelper<Derived>.transforms.Add(transform.fieldName, transform.transformFunc);
        }

        //  Query Member.

        public string QueryString()
        {
            return TableQueryHelper<Derived>.TypeQueryString();
        }

        //  Query Static.

        public static string TypeQueryString()
        {
            // Once built, the string is returned as it is, so changes made later by the
            // constructor do not alter it.
            if (TableQueryHelper<Derived>.queryString != null)
                return TableQueryHelper<Derived>.queryString;

            if (TableQueryHelper<Derived>.instance == null)
                TableQueryHelper<Derived>.instance = new Derived();

            // The key value is left as a literal {0} for a later string.Format by the caller. For
            // example, fields Id and Name on table T with key Id and orderBy Name give "SELECT
            // [Id], [Name] FROM T WHERE Id = {0} ORDER BY Name".
            TableQueryHelper<Derived>.queryString = string.Format("SELECT {0} FROM {1} WHERE {2} = {3}{4}",
                GetFieldNames(TableQueryHelper<Derived>.table), TableQueryHelper<Derived>.table.name,
                TableQueryHelper<Derived>.keyField, "{0}",
                TableQueryHelper<Derived>.orderBy == null ? "" : " ORDER BY " + orderBy);

            return TableQueryHelper<Derived>.queryString;
        }

        //  Utility.

        private static string GetFieldNames(SolriVan.Shared.Database.Build.Tables.Table table)
        {
            if (table.fields == null || table.fields.Length < 1)
                return "";

            string result = string.Format("[{0}]", GetFieldName(table.fields[0]));

            for (int i = 1; i < table.fields.Length; i++)
                result = string.Format("{0}, [{1}]", result, GetFieldName(table.fields[i]));

            return result;
        }

        /// <summary>
        /// Takes the text between the first '[' and the first ']'. For example, "[Id] int NOT NULL"
        /// yields Id. A definition without both brackets yields "", which shows up in the field
        /// list as [].
        /// </summary>
        private static string GetFieldName(string fieldDef)
        {
            int start = fieldDef.IndexOf('[');
            int end = fieldDef.IndexOf(']');

            if (start == -1 || end == -1)
                return "";

            return fieldDef.Substring(start + 1, end - start - 1);
        }
    }
}
