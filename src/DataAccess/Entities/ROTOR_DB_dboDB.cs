using System.Configuration;
using SubSonic.DataProviders;
using SubSonic.Schema;

namespace DataAccess.Entities
{
    /// <summary>
    /// The database: its provider and the columns of its tables. The connection string is the
    /// host's connection string "ROTOR_DB", else the database rotor_db on this machine.
    /// </summary>
    public class ROTOR_DB_dboDB
    {
        public const string DefaultConnectionString = "Host=localhost;Database=rotor_db;Username=rotor;Password=rotor";

        public ROTOR_DB_dboDB()
        {
            ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings["ROTOR_DB"];
            Provider = new DbDataProvider(setting != null ? setting.ConnectionString : DefaultConnectionString);
        }

        public IDataProvider Provider { get; private set; }

        public SampleResultsDefinition SampleResultsDef
        {
            get { return new SampleResultsDefinition(); }
        }

        public SampleResultSetsDefinition SampleResultSetsDef
        {
            get { return new SampleResultSetsDefinition(); }
        }

        public DeviceTaskMethodicPositionsDefinition DeviceTaskMethodicPositionsDef
        {
            get { return new DeviceTaskMethodicPositionsDefinition(); }
        }
    }

    public class DatabaseInfo
    {
        public static readonly ROTOR_DB_dboDB cschema = new ROTOR_DB_dboDB();
    }

    public class SampleResultsDefinition
    {
        public IColumn IdOrder
        {
            get { return new DatabaseColumn(SampleResultsTable.TableName, SampleResultsTable.IdOrderColumn); }
        }
    }

    public class SampleResultSetsDefinition
    {
        public IColumn IdResult
        {
            get { return new DatabaseColumn(SampleResultSetsTable.TableName, SampleResultSetsTable.IdResultColumn); }
        }
    }

    public class DeviceTaskMethodicPositionsDefinition
    {
        public IColumn IdSample
        {
            get { return new DatabaseColumn(DeviceTaskMethodicPositionsTable.TableName, DeviceTaskMethodicPositionsTable.IdSampleColumn); }
        }
    }
}
