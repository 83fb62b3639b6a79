using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using SubSonic.Query;

namespace DataAccess.Entities
{
    /// <summary>
    /// What every entity shares: the row id, and loading, saving and deleting its row of the table
    /// named by its [Table] attribute. Its columns are its public read-write properties of simple
    /// types; navigation properties load other rows by their ids.
    /// </summary>
    public abstract class EntityBase<T> : ISupportInitialize where T : EntityBase<T>, new()
    {
        private static readonly PropertyInfo[] _columns = typeof(T).GetProperties()
            .Where(o => o.CanRead && o.CanWrite && o.Name != "Id" && IsSimple(o.PropertyType))
            .ToArray();

        private object[] _stored;

        public long Id { get; set; }

        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal);
        }

        private static string TableName
        {
            get { return ((TableAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(TableAttribute))).Name; }
        }

        private object[] GetValues()
        {
            return _columns.Select(o => o.GetValue(this, null)).ToArray();
        }

        /// <summary>
        /// True until the row is saved or loaded.
        /// </summary>
        public bool IsNew()
        {
            return _stored == null;
        }

        /// <summary>
        /// True when a column differs from the stored row.
        /// </summary>
        public bool IsDirty()
        {
            return _stored == null || !_stored.SequenceEqual(GetValues());
        }

        /// <summary>
        /// Inserts a new row, taking its id, or updates the stored one.
        /// </summary>
        public void Save()
        {
            object[] values = GetValues();
            using (DbConnection connection = new ROTOR_DB_dboDB().Provider.CreateConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                for (int i = 0; i < values.Length; i++)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "p" + i;
                    parameter.Value = values[i] ?? DBNull.Value;
                    command.Parameters.Add(parameter);
                }
                if (IsNew())
                {
                    command.CommandText = values.Length == 0
                        ? string.Format("INSERT INTO {0} DEFAULT VALUES RETURNING Id", TableName)
                        : string.Format("INSERT INTO {0} ({1}) VALUES ({2}) RETURNING Id", TableName,
                            string.Join(", ", _columns.Select(o => o.Name).ToArray()),
                            string.Join(", ", _columns.Select((o, i) => "@p" + i).ToArray()));
                    Id = Convert.ToInt64(command.ExecuteScalar());
                }
                else if (values.Length > 0)
                {
                    DbParameter id = command.CreateParameter();
                    id.ParameterName = "id";
                    id.Value = Id;
                    command.Parameters.Add(id);
                    command.CommandText = string.Format("UPDATE {0} SET {1} WHERE Id = @id", TableName,
                        string.Join(", ", _columns.Select((o, i) => o.Name + " = @p" + i).ToArray()));
                    command.ExecuteNonQuery();
                }
            }
            _stored = values;
        }

        public void Delete()
        {
            new Delete<T>(new ROTOR_DB_dboDB().Provider).Where("Id").IsEqualTo(Id).Execute();
            _stored = null;
        }

        /// <summary>
        /// The row of the given id, kept in cache while its id stays the same; null for no id.
        /// </summary>
        protected static TEntity Load<TEntity>(ref TEntity cache, long? id) where TEntity : EntityBase<TEntity>, new()
        {
            if (id == null)
                return null;
            if (cache == null || cache.Id != id)
                cache = EntityBase<TEntity>.SingleOrDefault(o => o.Id == id);
            return cache;
        }

        /// <summary>
        /// Two objects of the same stored row are equal; an unsaved one equals only itself.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as T;
            return other != null && (ReferenceEquals(this, other) || (!IsNew() && !other.IsNew() && Id == other.Id));
        }

        public override int GetHashCode()
        {
            return IsNew() ? RuntimeHelpers.GetHashCode(this) : Id.GetHashCode();
        }

        public static IList<T> Find(Expression<Func<T, bool>> expression)
        {
            return new Select(new ROTOR_DB_dboDB().Provider).From<T>().Where(expression).ExecuteTypedList<T>();
        }

        public static T SingleOrDefault(Expression<Func<T, bool>> expression)
        {
            return Find(expression).SingleOrDefault();
        }

        public static bool Exists(Expression<Func<T, bool>> expression)
        {
            return Find(expression).Count > 0;
        }

        void ISupportInitialize.BeginInit()
        {
        }

        /// <summary>
        /// Called once a query has filled the object from its row.
        /// </summary>
        void ISupportInitialize.EndInit()
        {
            _stored = GetValues();
        }
    }
}
