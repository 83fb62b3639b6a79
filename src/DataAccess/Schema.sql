-- The database of the library (PostgreSQL): the tables with the columns the code uses.
-- Names are unquoted, so PostgreSQL folds them to lower case, as the code's SQL does.

CREATE TABLE DeviceTasks (Id bigserial PRIMARY KEY);
CREATE TABLE DeviceTaskMethodics (Id bigserial PRIMARY KEY, IdTask bigint NOT NULL,
    Status integer NOT NULL DEFAULT 0, ErrorMessage text);
CREATE TABLE DeviceTaskMethodicPositions (Id bigserial PRIMARY KEY, IdTaskMethodic bigint NOT NULL,
    IdSample bigint, IdReagentRepeat bigint);
CREATE TABLE ReagentRepeats (Id bigserial PRIMARY KEY);
CREATE TABLE CalibrationTaskMethodics (Id bigserial PRIMARY KEY, IdTaskMethodic bigint NOT NULL);
CREATE TABLE SampleOrders (Id bigserial PRIMARY KEY, IdSample bigint NOT NULL, IdTaskMethodic bigint,
    Status integer NOT NULL DEFAULT 0);
CREATE TABLE SampleResults (Id bigserial PRIMARY KEY, IdOrder bigint NOT NULL, IdTaskMethodic bigint NOT NULL,
    ResultStatus integer NOT NULL DEFAULT 0);
CREATE TABLE SampleResultSets (Id bigserial PRIMARY KEY, IdResult bigint NOT NULL);
CREATE TABLE RunResults (Id bigserial PRIMARY KEY, IdTaskMethodic bigint NOT NULL);
CREATE TABLE RunResultSets (Id bigserial PRIMARY KEY, IdResult bigint NOT NULL);
CREATE TABLE ResultFunctionParameterValues (Id bigserial PRIMARY KEY, IdSample bigint NOT NULL,
    IdDeviceTaskMethodic bigint NOT NULL);
CREATE TABLE GraphComponentValues (Id bigserial PRIMARY KEY, IdDeviceTaskMethodic bigint NOT NULL);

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
