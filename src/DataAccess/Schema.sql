-- The database of the library (PostgreSQL): the tables with the columns the code uses.
-- Names are unquoted, so PostgreSQL folds them to lower case, as the code's SQL does.

CREATE TABLE DeviceTasks (Id bigserial PRIMARY KEY, Name text, Comment text, Email text, ArchivePassword text,
    Status integer NOT NULL DEFAULT 0, RotorIndex integer NOT NULL DEFAULT 0, IdCompatibility bigint NOT NULL DEFAULT 0,
    IdDevice bigint, IdDeviceModel bigint, IsSourceDataDirty boolean NOT NULL DEFAULT false,
    IsSourceResultsDirty boolean NOT NULL DEFAULT false);
CREATE TABLE DeviceTaskMethodics (Id bigserial PRIMARY KEY, IdTask bigint NOT NULL, IdMethodic bigint NOT NULL DEFAULT 0,
    IdSerie bigint, Status integer NOT NULL DEFAULT 0, ErrorMessage text, Color text, PublicationDate timestamp,
    ReagentsState integer NOT NULL DEFAULT 0, IsUseUserProcessingSettings boolean NOT NULL DEFAULT false,
    IsNeedToRecalculateProcessedResults boolean NOT NULL DEFAULT false);
CREATE TABLE DeviceTaskMethodicPositions (Id bigserial PRIMARY KEY, IdTaskMethodic bigint NOT NULL,
    IdSample bigint, IdReagentRepeat bigint, IdReactionMix bigint, PositionNum integer NOT NULL DEFAULT 0,
    PositionOrder integer NOT NULL DEFAULT 0, Color text, RowIndex integer NOT NULL DEFAULT 0,
    ColumnIndex integer NOT NULL DEFAULT 0);
CREATE TABLE ReagentRepeats (Id bigserial PRIMARY KEY, IdReagent bigint NOT NULL);
CREATE TABLE CalibrationTaskMethodics (Id bigserial PRIMARY KEY, IdTaskMethodic bigint NOT NULL, IdSerie bigint,
    IdDevice bigint);
CREATE TABLE SampleOrders (Id bigserial PRIMARY KEY, IdSample bigint NOT NULL, IdMethodic bigint NOT NULL DEFAULT 0,
    IdTaskMethodic bigint, Status integer NOT NULL DEFAULT 0, Reason integer);
CREATE TABLE SampleResults (Id bigserial PRIMARY KEY, IdOrder bigint NOT NULL, IdTaskMethodic bigint NOT NULL,
    IdTask bigint NOT NULL DEFAULT 0, ResultStatus integer NOT NULL DEFAULT 0);
CREATE TABLE SampleResultSets (Id bigserial PRIMARY KEY, IdResult bigint NOT NULL, ChannelName text,
    Ct double precision, Estimation integer NOT NULL DEFAULT 0);
CREATE TABLE RunResults (Id bigserial PRIMARY KEY, IdTaskMethodic bigint NOT NULL);
CREATE TABLE RunResultSets (Id bigserial PRIMARY KEY, IdResult bigint NOT NULL);
CREATE TABLE ResultFunctionParameterValues (Id bigserial PRIMARY KEY, IdSample bigint NOT NULL,
    IdDeviceTaskMethodic bigint NOT NULL);
CREATE TABLE GraphComponentValues (Id bigserial PRIMARY KEY, IdDeviceTaskMethodic bigint NOT NULL);

CREATE TABLE Samples (Id bigserial PRIMARY KEY, Prefix text, Number text, Suffix text,
    IdBiomaterial bigint NOT NULL DEFAULT 0, CreatedOn timestamp NOT NULL, CreatedBy text);
CREATE TABLE Biomaterials (Id bigserial PRIMARY KEY, Name text);
CREATE TABLE MethodicBiomaterials (Id bigserial PRIMARY KEY, IdMethodic bigint NOT NULL, IdBiomaterial bigint NOT NULL);
CREATE TABLE Methodics (Id bigserial PRIMARY KEY, Code text, ShortName text, Status integer NOT NULL DEFAULT 0,
    IdCompatibility bigint NOT NULL DEFAULT 0, IdGroup bigint NOT NULL DEFAULT 0, IdLastUsedSerie bigint,
    PublicationDate timestamp);
CREATE TABLE MethodicCompatibilities (Id bigserial PRIMARY KEY, Name text, IdAnalisysTemplate bigint);
CREATE TABLE AnalisysTemplates (Id bigserial PRIMARY KEY, DeviceModelName text);
CREATE TABLE ReactionMixes (Id bigserial PRIMARY KEY, IdMethodic bigint NOT NULL, Name text,
    OrderID integer NOT NULL DEFAULT 0);
CREATE TABLE Reagents (Id bigserial PRIMARY KEY, IdMethodic bigint NOT NULL, Name text, Type integer NOT NULL DEFAULT 0,
    RequireConstraint integer NOT NULL DEFAULT 0, ReagentsOrder integer NOT NULL DEFAULT 0);
CREATE TABLE ReagentSeries (Id bigserial PRIMARY KEY, IdMethodic bigint NOT NULL, Name text,
    Status integer NOT NULL DEFAULT 0);
CREATE TABLE DeviceModels (Id bigserial PRIMARY KEY, Name text);
CREATE TABLE Devices (Id bigserial PRIMARY KEY, Name text);

CREATE TABLE ArchivedDeviceTaskMethodics (Id bigserial PRIMARY KEY, Status integer NOT NULL DEFAULT 0,
    ErrorMessage text);
CREATE TABLE ArchivedDeviceTaskMethodicPositions (Id bigserial PRIMARY KEY, IdTaskMethodic bigint NOT NULL);
CREATE TABLE ArchivedSampleOrders (Id bigserial PRIMARY KEY, IdTaskMethodic bigint);
CREATE TABLE ArchivedSampleResults (Id bigserial PRIMARY KEY, IdTaskMethodic bigint NOT NULL,
    ResultStatus integer NOT NULL DEFAULT 0);
CREATE TABLE ArchivedSampleResultSets (Id bigserial PRIMARY KEY, IdResult bigint NOT NULL);
CREATE TABLE ArchivedRunResults (Id bigserial PRIMARY KEY, IdTaskMethodic bigint NOT NULL);
CREATE TABLE ArchivedRunResultSets (Id bigserial PRIMARY KEY, IdResult bigint NOT NULL);
CREATE TABLE ArchivedResultFunctionParameterValues (Id bigserial PRIMARY KEY, IdDeviceTaskMethodic bigint NOT NULL);
CREATE TABLE ArchivedGraphComponentValues (Id bigserial PRIMARY KEY, IdDeviceTaskMethodic bigint NOT NULL);
