/*
 * Builds the data provider that every entity query goes through, and offers column descriptors for
 * a few tables. ROTOR_DB_dboDB reads the connection setting in its constructor. EntityBase creates
 * a new instance for each Save, Delete and Find, so each such call gets a fresh provider. The
 * Definition classes return a new DatabaseColumn naming the table and column on each property
 * read. DatabaseInfo keeps one shared instance.
 */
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
        /// <summary>
        /// Fallback used only when the configuration has no ROTOR_DB entry; in that case it decides
        /// where every entity load and save goes.
        /// </summary>
        public const string DefaultConnectionString = "Host=localhost;Database=rotor_db;Username=rotor;Password=rotor";

        public ROTOR_DB_dboDB()
        {
            ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings["ROTOR_DB"];
            // An entry that is present but empty is passed on as it is; only a missing entry falls
            // back to the default.
            Provider = new DbDataProvider(setting != null ? setting.ConnectionString : DefaultConnectionString);
        }

        public IDataProvider Provider { get; private set; }

        /// <summary>
        /// Each read builds a new definition object, so nothing is shared between reads and the
        /// objects hold no state.
        /// </summary>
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

        public SampleOrdersDefinition SampleOrdersDef
        {
            get { return new SampleOrdersDefinition(); }
        }

        public MethodicsDefinition MethodicsDef
        {
            get { return new MethodicsDefinition(); }
        }

        public MethodicCompatibilitiesDefinition MethodicCompatibilitiesDef
        {
            get { return new MethodicCompatibilitiesDefinition(); }
        }

        public AnalisysTemplatesDefinition AnalisysTemplatesDef
        {
            get { return new AnalisysTemplatesDefinition(); }
        }

        public BiomaterialsDefinition BiomaterialsDef
        {
            get { return new BiomaterialsDefinition(); }
        }

        public MethodicBiomaterialsDefinition MethodicBiomaterialsDef
        {
            get { return new MethodicBiomaterialsDefinition(); }
        }
    }

    public class DatabaseInfo
    {
        /// <summary>
        /// Created once, when DatabaseInfo is first used, so the connection setting is read at that
        /// moment and later changes to it do not reach this instance.
        /// </summary>
        public static readonly ROTOR_DB_dboDB cschema = new ROTOR_DB_dboDB();
    }

    public class SampleResultsDefinition
    {
        public IColumn IdOrder
        {
            // The table and column names here are plain strings kept apart from the [Table]
            // attributes and the *Table constant classes, so renaming a table or column means
            // changing all of them together.
            get { return new DatabaseColumn("SampleResults", "IdOrder"); }
        }
    }

    public class SampleResultSetsDefinition
    {
        public IColumn IdResult
        {
            get { return new DatabaseColumn("SampleResultSets", "IdResult"); }
        }
    }

    public class DeviceTaskMethodicPositionsDefinition
    {
        public IColumn IdSample
        {
            get { return new DatabaseColumn("DeviceTaskMethodicPositions", "IdSample"); }
        }
    }

    public class SampleOrdersDefinition
    {
        public IColumn IdSample
        {
            get { return new DatabaseColumn("SampleOrders", "IdSample"); }
        }
    }

    public class MethodicsDefinition
    {
        public IColumn IdCompatibility
        {
            get { return new DatabaseColumn("Methodics", "IdCompatibility"); }
        }

        public IColumn Status
        {
            get { return new DatabaseColumn("Methodics", "Status"); }
        }
    }

    public class MethodicCompatibilitiesDefinition
    {
        public IColumn Id
        {
            get { return new DatabaseColumn("MethodicCompatibilities", "Id"); }
        }

        public IColumn IdAnalisysTemplate
        {
            get { return new DatabaseColumn("MethodicCompatibilities", "IdAnalisysTemplate"); }
        }
    }

    public class AnalisysTemplatesDefinition
    {
        public IColumn Id
        {
            get { return new DatabaseColumn("AnalisysTemplates", "Id"); }
        }

        public IColumn DeviceModelName
        {
            get { return new DatabaseColumn("AnalisysTemplates", "DeviceModelName"); }
        }
    }

    public class BiomaterialsDefinition
    {
        public IColumn Id
        {
            get { return new DatabaseColumn("Biomaterials", "Id"); }
        }
    }

    public class MethodicBiomaterialsDefinition
    {
        public IColumn IdBiomaterial
        {
            get { return new DatabaseColumn("MethodicBiomaterials", "IdBiomaterial"); }
        }
    }
}
