// Stand-in for the access-control host's SDK report queries, run over the stand-in Engine's
// entities.
using System;
using System.Collections.Generic;
using System.Data;

namespace Genetec.Sdk.Queries
{
    public enum StringSearchMode
    {
        Contains
    }

    public abstract class ReportQuery
    {
        public abstract QueryCompletedEventArgs Query();
    }

    public class EntityConfigurationQuery : ReportQuery
    {
        private readonly Engine engine;

        internal EntityConfigurationQuery(Engine engine)
        {
            this.engine = engine;
        }

        public Dictionary<EntityType, byte[]> EntityTypeFilter { get; } = new Dictionary<EntityType, byte[]>();
        public string Name { get; set; }
        public StringSearchMode NameSearchMode { get; set; }

        /// <summary>
        /// One row for each kept entity of a filtered type whose name contains Name, its Guid in
        /// the first column.
        /// </summary>
        public override QueryCompletedEventArgs Query()
        {
            var table = new DataTable();
            table.Columns.Add("Guid", typeof(Guid));
            foreach (var entity in engine.Entities)
            {
                if ((EntityTypeFilter.Count == 0 || EntityTypeFilter.ContainsKey(entity.EntityType))
                    && (string.IsNullOrEmpty(Name) || (entity.Name ?? "").IndexOf(Name, StringComparison.OrdinalIgnoreCase) >= 0))
                    table.Rows.Add(entity.Guid);
            }
            return new QueryCompletedEventArgs(true, table);
        }
    }

    public class QueryCompletedEventArgs : EventArgs
    {
        public QueryCompletedEventArgs(bool success, DataTable data)
        {
            Success = success;
            Data = data;
        }

        public bool Success { get; }
        public DataTable Data { get; }
    }
}
