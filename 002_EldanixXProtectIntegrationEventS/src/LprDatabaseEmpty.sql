-- The empty LPR database that ArchiveManager copies for each new active database. The build turns
-- this script into the embedded LprDatabaseEmpty.sdf. An [Id] INTEGER PRIMARY KEY is the table's
-- identity: it takes the next number when none is given.

CREATE TABLE [Site] (
    [Id] INTEGER PRIMARY KEY NOT NULL,
    [Name] NVARCHAR(100) NOT NULL
);

CREATE TABLE [Level] (
    [Id] INTEGER PRIMARY KEY NOT NULL,
    [Name] NVARCHAR(100) NOT NULL
);

CREATE TABLE [PlateStatus] (
    [Id] INTEGER PRIMARY KEY NOT NULL,
    [Name] NVARCHAR(100) NOT NULL
);

CREATE TABLE [VehicleColor] (
    [Id] INTEGER PRIMARY KEY NOT NULL,
    [Name] NVARCHAR(100) NOT NULL
);

CREATE TABLE [VehicleMake] (
    [Id] INTEGER PRIMARY KEY NOT NULL,
    [Name] NVARCHAR(100) NOT NULL
);

CREATE TABLE [Model] (
    [Id] INTEGER PRIMARY KEY NOT NULL,
    [Name] NVARCHAR(100) NOT NULL,
    [VehicleMakeId] INT NOT NULL REFERENCES [VehicleMake] ([Id])
);

CREATE TABLE [BlackList] (
    [Id] INTEGER PRIMARY KEY NOT NULL,
    [Lpr] NVARCHAR(30) NOT NULL,
    [SiteId] INT NOT NULL REFERENCES [Site] ([Id]),
    [LevelId] INT NOT NULL REFERENCES [Level] ([Id]),
    [PlateStatusId] INT NOT NULL REFERENCES [PlateStatus] ([Id]),
    [VehicleMakeId] INT NOT NULL REFERENCES [VehicleMake] ([Id]),
    [ModelId] INT NOT NULL REFERENCES [Model] ([Id]),
    [VehicleColorId] INT NOT NULL REFERENCES [VehicleColor] ([Id]),
    [Features] NVARCHAR(1000),
    [CrimeTime] DATETIME NOT NULL,
    [GenerateAlarm] BIT NOT NULL
);

CREATE TABLE [LprData] (
    [Id] INTEGER PRIMARY KEY NOT NULL,
    [PacketId] NVARCHAR(50) NOT NULL,
    [LpId] NVARCHAR(50) NOT NULL,
    [Lane] NVARCHAR(50) NOT NULL,
    [TimeLocal] DATETIME NOT NULL,
    [TimeUtc] DATETIME NOT NULL,
    [FrameSizePix] NVARCHAR(50) NOT NULL,
    [LaneRectPix] NVARCHAR(50) NOT NULL,
    [LaneRectRel] NVARCHAR(50) NOT NULL,
    [PlateRectPix] NVARCHAR(50) NOT NULL,
    [PlateRectRel] NVARCHAR(50) NOT NULL,
    [Image] IMAGE,
    [ImageFormat] NVARCHAR(50),
    [ImageFileName] NVARCHAR(100),
    [Frame] IMAGE,
    [FrameFormat] NVARCHAR(50),
    [FrameFileName] NVARCHAR(100)
);

CREATE TABLE [LprDataAdditionalField] (
    [Id] INTEGER PRIMARY KEY NOT NULL,
    [FieldName] NVARCHAR(100) NOT NULL,
    [FieldValue] NVARCHAR(1000) NOT NULL,
    [LprDataId] INT NOT NULL REFERENCES [LprData] ([Id])
);
