// Replacement of SubSonic (the query builder and data provider), which no package registry
// serves here. Only the members that the library calls: it builds PostgreSQL SQL, passes values
// as parameters and runs it through Npgsql. A query's table is the entity's [Table] name (else
// its class name); a property of an entity is the column of the same name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using Npgsql;
using SubSonic.Schema;

namespace SubSonic.DataProviders
{
    public interface IDataProvider
    {
        string ConnectionString { get; }

        /// <summary>
        /// An open connection to the database.
        /// </summary>
        DbConnection CreateConnection();
    }

    public class DbDataProvider : IDataProvider
    {
        public DbDataProvider(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; private set; }

        public DbConnection CreateConnection()
        {
            var connection = new NpgsqlConnection(ConnectionString);
            // The stub takes only a connection string and always opens an Npgsql (PostgreSQL)
            // connection, whereas SubSonic's DbDataProvider also takes a provider name and creates
            // its connection through that provider's DbProviderFactory.
            connection.Open();
            return connection;
        }
    }
}

namespace SubSonic.Schema
{
    public interface IColumn
    {
        string Name { get; }

        string TableName { get; }
    }

    public class DatabaseColumn : IColumn
    {
        public DatabaseColumn(string tableName, string name)
        {
            TableName = tableName;
            Name = name;
        }

        public string Name { get; private set; }

        public string TableName { get; private set; }

        public string QualifiedName
        {
            get { return TableName + "." + Name; }
        }
    }
}

namespace SubSonic.Query
{
    using SubSonic.DataProviders;

    public class Aggregate
    {
        private Aggregate(string column)
        {
            Column = column;
        }

        internal string Column { get; private set; }

        public static Aggregate GroupBy(IColumn column)
        {
            return new Aggregate(column.TableName + "." + column.Name);
        }
    }

    /// <summary>
    /// One condition of a query's WHERE clause; its methods complete it and return the query.
    /// </summary>
    public class Constraint
    {
        private readonly SqlQuery _query;
        private readonly string _column;
        private string _operator;
        private object _value;

        internal Constraint(SqlQuery query, string conjunction, string column, bool opensGroup)
        {
            _query = query;
            Conjunction = conjunction;
            _column = column;
            OpensGroup = opensGroup;
        }

        internal string Conjunction { get; private set; }

        internal bool OpensGroup { get; private set; }

        internal LambdaExpression Expression { get; set; }

        public SqlQuery IsEqualTo(object value)
        {
            return Complete(value == null ? "IS NULL" : "=", value);
        }

        public SqlQuery IsNotNull()
        {
            return Complete("IS NOT NULL", null);
        }

        public SqlQuery In(SqlQuery query)
        {
            return Complete("IN", query);
        }

        public SqlQuery In(IEnumerable values)
        {
            return Complete("IN", values.Cast<object>().ToList());
        }

        public SqlQuery NotIn(IEnumerable values)
        {
            return Complete("NOT IN", values.Cast<object>().ToList());
        }

        private SqlQuery Complete(string op, object value)
        {
            _operator = op;
            _value = value;
            return _query;
        }

        internal void Render(StringBuilder sql, List<object> parameters)
        {
            if (Expression != null)
            {
                new ExpressionSql(sql, parameters).Visit(Expression.Body);
                return;
            }
            sql.Append(_column).Append(' ');
            var list = _value as List<object>;
            var query = _value as SqlQuery;
            if (query != null)
                sql.Append(_operator).Append(" (").Append(query.BuildSql(parameters)).Append(')');
            else if (list != null && list.Count == 0)
                sql.Append(_operator).Append(" (NULL)");
            else if (list != null)
                sql.Append(_operator).Append(" (")
                   .Append(string.Join(",", list.Select(o => SqlQuery.AddParameter(parameters, o)).ToArray()))
                   .Append(')');
            else if (_operator == "=")
                sql.Append("= ").Append(SqlQuery.AddParameter(parameters, _value));
            else
                sql.Append(_operator);
        }
    }

    public class SqlQuery
    {
        private readonly string _sql;
        private readonly List<string> _joins = new List<string>();
        private readonly List<Constraint> _constraints = new List<Constraint>();

        public SqlQuery(IDataProvider provider, string sql)
        {
            Provider = provider;
            _sql = sql;
        }

        protected SqlQuery(IDataProvider provider)
        {
            Provider = provider;
        }

        protected IDataProvider Provider { get; private set; }

        protected string TableName { get; set; }

        protected List<string> Columns { get; set; }

        protected string GroupBy { get; set; }

        public bool Distinct { get; set; }

        public SqlQuery From<T>()
        {
            TableName = GetTableName(typeof(T));
            return this;
        }

        /// <summary>
        /// Joins T's table where this query's table column fromColumn equals T's toColumn.
        /// </summary>
        public SqlQuery InnerJoin<T>(string fromColumn, string toColumn)
        {
            string joined = GetTableName(typeof(T));
            _joins.Add(string.Format("INNER JOIN {0} ON {1}.{2} = {0}.{3}", joined, TableName, fromColumn, toColumn));
            return this;
        }

        /// <summary>
        /// Joins the table of toColumn on equality with fromColumn.
        /// </summary>
        public SqlQuery InnerJoin(IColumn fromColumn, IColumn toColumn)
        {
            _joins.Add(string.Format("INNER JOIN {0} ON {1}.{2} = {0}.{3}",
                                     toColumn.TableName, fromColumn.TableName, fromColumn.Name, toColumn.Name));
            return this;
        }

        public Constraint Where(string column)
        {
            return AddConstraint("WHERE", column, false);
        }

        public Constraint Where(IColumn column)
        {
            return AddConstraint("WHERE", column.TableName + "." + column.Name, false);
        }

        public SqlQuery Where<T>(Expression<Func<T, bool>> expression)
        {
            AddConstraint(_constraints.Count == 0 ? "WHERE" : "AND", null, false).Expression = expression;
            return this;
        }

        public Constraint And(string column)
        {
            return AddConstraint("AND", column, false);
        }

        public Constraint And(IColumn column)
        {
            return AddConstraint("AND", column.TableName + "." + column.Name, false);
        }

        /// <summary>
        /// Opens a parenthesised group that the following Or conditions join; it closes at the end.
        /// </summary>
        public Constraint AndExpression(string column)
        {
            return AddConstraint("AND", column, true);
        }

        public Constraint Or(string column)
        {
            return AddConstraint("OR", column, false);
        }

        private Constraint AddConstraint(string conjunction, string column, bool opensGroup)
        {
            var constraint = new Constraint(this, conjunction, column, opensGroup);
            _constraints.Add(constraint);
            return constraint;
        }

        internal virtual string BuildSql(List<object> parameters)
        {
            if (_sql != null)
                return _sql;
            var sql = new StringBuilder("SELECT ");
            if (Distinct)
                sql.Append("DISTINCT ");
            if (Columns == null || Columns.Count == 0)
                sql.Append(TableName).Append(".*");
            else
                sql.Append(string.Join(", ", Columns.Select(QualifyColumn).ToArray()));
            sql.Append(" FROM ").Append(TableName);
            foreach (string join in _joins)
                sql.Append(' ').Append(join);
            AppendWhere(sql, parameters);
            if (GroupBy != null)
                sql.Append(" GROUP BY ").Append(GroupBy);
            return sql.ToString();
        }

        private string QualifyColumn(string column)
        {
            return column.Contains(".") || _joins.Count == 0 ? column : TableName + "." + column;
        }

        protected void AppendWhere(StringBuilder sql, List<object> parameters)
        {
            int openGroups = 0;
            foreach (var constraint in _constraints)
            {
                sql.Append(' ').Append(constraint.Conjunction).Append(' ');
                if (constraint.OpensGroup)
                {
                    sql.Append('(');
                    openGroups++;
                }
                constraint.Render(sql, parameters);
            }
            sql.Append(')', openGroups);
        }

        internal static string AddParameter(List<object> parameters, object value)
        {
            if (value is Enum)
                value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            parameters.Add(value);
            return "@p" + (parameters.Count - 1);
        }

        private DbCommand CreateCommand(DbConnection connection)
        {
            var parameters = new List<object>();
            DbCommand command = connection.CreateCommand();
            command.CommandText = BuildSql(parameters);
            for (int i = 0; i < parameters.Count; i++)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "p" + i;
                parameter.Value = parameters[i] ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }

        public int Execute()
        {
            using (DbConnection connection = Provider.CreateConnection())
            using (DbCommand command = CreateCommand(connection))
                return command.ExecuteNonQuery();
        }

        /// <summary>
        /// The reader closes its connection when it is closed or disposed.
        /// </summary>
        public IDataReader ExecuteReader()
        {
            DbConnection connection = Provider.CreateConnection();
            try
            {
                return CreateCommand(connection).ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        public List<T> ExecuteTypedList<T>() where T : new()
        {
            return ToList<T>();
        }

        /// <summary>
        /// A list of the first column's values for a simple T, else of T objects filled from the
        /// columns of the same names; an object that is ISupportInitialize is told when it is filled.
        /// </summary>
        public List<T> ToList<T>()
        {
            var list = new List<T>();
            Type type = typeof(T);
            bool simple = type.IsPrimitive || type == typeof(string) || Nullable.GetUnderlyingType(type) != null;
            using (IDataReader reader = ExecuteReader())
            {
                while (reader.Read())
                {
                    if (simple)
                    {
                        list.Add((T)ConvertValue(reader[0], type));
                        continue;
                    }
                    var item = Activator.CreateInstance<T>();
                    var init = item as ISupportInitialize;
                    if (init != null)
                        init.BeginInit();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        PropertyInfo property = type.GetProperty(reader.GetName(i),
                            BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                        if (property != null && property.CanWrite)
                            property.SetValue(item, ConvertValue(reader[i], property.PropertyType), null);
                    }
                    if (init != null)
                        init.EndInit();
                    list.Add(item);
                }
            }
            return list;
        }

        private static object ConvertValue(object value, Type type)
        {
            if (value == null || value == DBNull.Value)
                return null;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            return target.IsInstanceOfType(value) ? value : Convert.ChangeType(value, target);
        }

        internal static string GetTableName(Type type)
        {
            var table = (TableAttribute)Attribute.GetCustomAttribute(type, typeof(TableAttribute));
            return table != null ? table.Name : type.Name;
        }
    }

    public class Select : SqlQuery
    {
        public Select(IDataProvider provider)
            : base(provider)
        {
        }

        public Select(IDataProvider provider, params string[] columns)
            : base(provider)
        {
            Columns = columns.ToList();
        }

        public Select(IDataProvider provider, params Aggregate[] aggregates)
            : base(provider)
        {
            Columns = aggregates.Select(o => o.Column).ToList();
            GroupBy = string.Join(", ", Columns.ToArray());
        }
    }

    public class Delete<T> : SqlQuery
    {
        public Delete(IDataProvider provider)
            : base(provider)
        {
            From<T>();
        }

        internal override string BuildSql(List<object> parameters)
        {
            var sql = new StringBuilder("DELETE FROM ").Append(TableName);
            AppendWhere(sql, parameters);
            return sql.ToString();
        }
    }

    public class Update<T> : SqlQuery
    {
        private readonly List<BinaryExpression> _settings = new List<BinaryExpression>();

        public Update(IDataProvider provider)
            : base(provider)
        {
            From<T>();
        }

        /// <summary>
        /// o => o.Column == value sets the column to the value.
        /// </summary>
        public Update<T> Set(Expression<Func<T, bool>> setting)
        {
            _settings.Add((BinaryExpression)setting.Body);
            return this;
        }

        public Update<T> Where(Expression<Func<T, bool>> expression)
        {
            Where<T>(expression);
            return this;
        }

        internal override string BuildSql(List<object> parameters)
        {
            var sql = new StringBuilder("UPDATE ").Append(TableName).Append(" SET ");
            for (int i = 0; i < _settings.Count; i++)
            {
                var member = (MemberExpression)ExpressionSql.StripConvert(_settings[i].Left);
                object value = ExpressionSql.Evaluate(_settings[i].Right);
                sql.Append(i == 0 ? "" : ", ").Append(member.Member.Name).Append(" = ")
                   .Append(value == null ? "NULL" : AddParameter(parameters, value));
            }
            AppendWhere(sql, parameters);
            return sql.ToString();
        }
    }

    /// <summary>
    /// Writes a predicate over an entity as SQL: its properties are columns of its table; any other
    /// part of the expression is evaluated and passed as a parameter.
    /// </summary>
    internal class ExpressionSql
    {
        private readonly StringBuilder _sql;
        private readonly List<object> _parameters;

        public ExpressionSql(StringBuilder sql, List<object> parameters)
        {
            _sql = sql;
            _parameters = parameters;
        }

        public static Expression StripConvert(Expression expression)
        {
            while (expression.NodeType == ExpressionType.Convert || expression.NodeType == ExpressionType.ConvertChecked)
                expression = ((UnaryExpression)expression).Operand;
            return expression;
        }

        public static object Evaluate(Expression expression)
        {
            var constant = StripConvert(expression) as ConstantExpression;
            if (constant != null)
                return constant.Value;
            return Expression.Lambda(Expression.Convert(expression, typeof(object))).Compile().DynamicInvoke();
        }

        private static bool IsColumn(Expression expression)
        {
            var member = StripConvert(expression) as MemberExpression;
            return member != null && member.Expression != null && member.Expression.NodeType == ExpressionType.Parameter;
        }

        public void Visit(Expression expression)
        {
            expression = StripConvert(expression);
            var binary = expression as BinaryExpression;
            if (IsColumn(expression))
            {
                var member = (MemberExpression)expression;
                _sql.Append(SqlQuery.GetTableName(member.Expression.Type)).Append('.').Append(member.Member.Name);
            }
            else if (expression.NodeType == ExpressionType.Not)
            {
                _sql.Append("NOT (");
                Visit(((UnaryExpression)expression).Operand);
                _sql.Append(')');
            }
            else if (binary != null)
            {
                VisitBinary(binary);
            }
            else
            {
                _sql.Append(SqlQuery.AddParameter(_parameters, Evaluate(expression)));
            }
        }

        private void VisitBinary(BinaryExpression binary)
        {
            string op;
            switch (binary.NodeType)
            {
                case ExpressionType.AndAlso: op = "AND"; break;
                case ExpressionType.OrElse: op = "OR"; break;
                case ExpressionType.Equal: op = "="; break;
                case ExpressionType.NotEqual: op = "<>"; break;
                case ExpressionType.LessThan: op = "<"; break;
                case ExpressionType.LessThanOrEqual: op = "<="; break;
                case ExpressionType.GreaterThan: op = ">"; break;
                case ExpressionType.GreaterThanOrEqual: op = ">="; break;
                default: throw new NotSupportedException(binary.NodeType.ToString());
            }
            // A comparison with null is IS NULL or IS NOT NULL.
            if (op == "=" || op == "<>")
            {
                Expression column = IsColumn(binary.Left) ? binary.Left : IsColumn(binary.Right) ? binary.Right : null;
                Expression other = column == binary.Left ? binary.Right : binary.Left;
                if (column != null && !IsColumn(other) && Evaluate(other) == null)
                {
                    Visit(column);
                    _sql.Append(op == "=" ? " IS NULL" : " IS NOT NULL");
                    return;
                }
            }
            _sql.Append('(');
            Visit(binary.Left);
            _sql.Append(' ').Append(op).Append(' ');
            Visit(binary.Right);
            _sql.Append(')');
        }
    }
}
