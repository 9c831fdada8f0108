-- Schema of the local database LiftingGearDB.db, created by DataAccess on first use

CREATE TABLE Login (
    UserName TEXT,
    Password TEXT,
    Id TEXT,
    Email TEXT,
    InspectorId INTEGER,
    Role TEXT
);

CREATE TABLE FetchDataParam (
    rigId INTEGER,
    jobNo INTEGER,
    clientId INTEGER
);

CREATE TABLE Clients (
    ClientID INTEGER,
    ClientName TEXT,
    ClientAddress TEXT,
    Location TEXT
);

CREATE TABLE Rigs (
    RigID INTEGER,
    ClientID INTEGER,
    ClientName TEXT,
    RigName TEXT,
    RigLocation TEXT,
    RigType INTEGER,
    RigTypeName TEXT
);

CREATE TABLE JobInfo (
    JobNo INTEGER,
    JobNumber TEXT,
    JobDescription TEXT,
    JobStatus INTEGER,
    RigID INTEGER,
    Rig TEXT,
    InspectionDate TEXT,
    NextInspection TEXT,
    CurrentStage INTEGER,
    CreatedOn TEXT,
    ModifiedOn TEXT,
    CreatedBy TEXT,
    ModifiedBy TEXT,
    Client TEXT
);

CREATE TABLE Inspector (
    InspectorId INTEGER,
    InspectorName TEXT,
    Qualification TEXT,
    EmailAddress TEXT,
    SignatureUrl TEXT,
    SignatureThumbnailUrl TEXT
);

CREATE TABLE Well (
    WellId INTEGER,
    WellNumber TEXT,
    RigId INTEGER,
    CreatedOn TEXT,
    ModifiedOn TEXT,
    CreatedBy TEXT,
    ModifiedBy TEXT,
    SyncId TEXT,
    SyncStatus TEXT DEFAULT 'SYNCED'
);

CREATE TABLE DrillPipeInspectionTools (
    InspectionToolId INTEGER,
    Name TEXT,
    SerialNumber TEXT,
    Model TEXT,
    CreatedOn TEXT,
    ModifiedOn TEXT,
    CreatedBy TEXT,
    SyncId TEXT,
    ModifiedBy TEXT,
    SyncStatus TEXT
);

CREATE TABLE PipeDetails (
    PipeDetailId INTEGER,
    PipeOD TEXT,
    Grade TEXT,
    Range TEXT,
    Weightlbft TEXT,
    NomWallThickness TEXT,
    ThreadConnections TEXT,
    ToolJointOD TEXT,
    ItemTypeId INTEGER,
    CreatedBy TEXT,
    ModifiedBy TEXT,
    CreatedOn TEXT,
    ModifiedOn TEXT,
    SyncId TEXT
);

CREATE TABLE PipeRanges (
    PipeRangeId INTEGER,
    FieldName TEXT,
    MinRange TEXT,
    MaxRange TEXT,
    PipeDetailId INTEGER,
    DisplayName TEXT,
    OrderBy INTEGER
);

CREATE TABLE Locations (
    LocationId INTEGER,
    LocationName TEXT,
    InternalRigLocationId INTEGER,
    ClientId INTEGER,
    ClientName TEXT,
    RigId INTEGER,
    RigName TEXT,
    SyncId TEXT,
    CreatedBy TEXT,
    CreatedOn TEXT,
    ModifiedBy TEXT,
    ModifiedOn TEXT
);

CREATE TABLE InternalRigLocations (
    Id INTEGER,
    Name TEXT,
    RigTypeName TEXT,
    RigsTypeId INTEGER,
    CreatedBy TEXT,
    SelectedRigTypes TEXT,
    CreatedOn TEXT,
    ModifiedBy TEXT,
    ModifiedOn TEXT,
    RigId INTEGER,
    RigTypes TEXT,
    RigTypesId TEXT,
    SyncId TEXT
);

CREATE TABLE ItemType (
    ItemTypeID INTEGER,
    Name TEXT,
    CreatedOn TEXT,
    ModifiedOn TEXT,
    CreatedBy TEXT,
    ModifiedBy TEXT,
    SyncId TEXT,
    CategoryTypeId INTEGER,
    IsContainsSections INTEGER,
    IsUpdated INTEGER
);

CREATE TABLE Manufacturer (
    ManufactureId INTEGER,
    ManufactureName TEXT,
    ItemtypeId INTEGER,
    SyncId TEXT
);

CREATE TABLE ItemTypeManufacturer (
    ItemTypeManufactureId INTEGER,
    ManufactureId INTEGER,
    ManufactureName TEXT,
    ItemTypeId INTEGER,
    ItemTypeName TEXT,
    SyncId TEXT
);

CREATE TABLE Standard (
    StandardID INTEGER,
    Standardtypeid INTEGER,
    Name TEXT,
    ItemtypeID INTEGER,
    CreatedOn TEXT,
    ModifiedOn TEXT,
    CreatedBy TEXT,
    ModifiedBy TEXT,
    SyncId TEXT,
    IsUpdated INTEGER,
    IsDeleted INTEGER
);

CREATE TABLE OperationalData (
    LocalOperationalDataId INTEGER PRIMARY KEY AUTOINCREMENT,
    OperationalDataId INTEGER,
    Material TEXT,
    JointEfficiency TEXT,
    Temperature TEXT,
    TotalOperLife TEXT,
    TAdmissive TEXT,
    OperateTime TEXT,
    PMTA TEXT,
    CreatedBy TEXT,
    ModifiedBy TEXT,
    CreatedOn TEXT,
    ModifiedOn TEXT,
    SyncId TEXT,
    SyncStatus TEXT,
    IsUpdated INTEGER,
    IsDeleted INTEGER
);

CREATE TABLE OperationalDataMeasurement (
    LocalODMId INTEGER PRIMARY KEY AUTOINCREMENT,
    ODMId INTEGER DEFAULT 0,
    OperationalDataId INTEGER,
    LocalOperationalDataId INTEGER,
    ExtDiameter TEXT,
    TNominal TEXT,
    TMinimum TEXT,
    CreatedBy TEXT,
    ModifiedBy TEXT,
    CreatedOn TEXT,
    ModifiedOn TEXT,
    SyncId TEXT,
    SyncStatus TEXT,
    IsUpdated INTEGER,
    IsDeleted INTEGER
);

CREATE TABLE Pipe_Item_Inspections (
    PipeItemInspectionId INTEGER,
    SerialNumber TEXT,
    LenghtInFeet TEXT,
    IDCoatingConditior TEXT,
    ODCond_STNS TEXT,
    RemWallthick TEXT,
    FinalClass TEXT,
    ShoulWidth_CBORETHICK TEXT,
    Dept TEXT,
    Diameter TEXT,
    BoxToolJointTongSpace TEXT,
    BoxToolJointBevelDia TEXT,
    BoxToolJointConnLeng TEXT,
    BoxOD TEXT,
    Comments TEXT,
    BoxToolJointHBCond TEXT,
    HeatCheck TEXT,
    BoxCond TEXT,
    BoxToolJointMPIUTSlipAndUpset TEXT,
    ID TEXT,
    PinToolJointTongSpace TEXT,
    PinToolJointBevelDia TEXT,
    PinToolJointConnLength TEXT,
    PinNoseDia TEXT,
    PinCylDia TEXT,
    Lead TEXT,
    Necklength TEXT,
    PinToolJointHBCond TEXT,
    PinCond TEXT,
    PinToolJointMPIUTSlipAndUpset TEXT,
    JobNo INTEGER,
    InspectorId INTEGER,
    ItemtypeId INTEGER,
    StandardId INTEGER,
    PipeDetailId INTEGER,
    SubcategoryId INTEGER,
    WellId INTEGER,
    ServiceCategoriesId INTEGER,
    LenghtInFeetText TEXT,
    RemWallthickText TEXT,
    ShoulWidth_CBORETHICKText TEXT,
    DeptText TEXT,
    DiameterText TEXT,
    BoxToolJointTongSpaceText TEXT,
    BoxToolJointBevelDiaText TEXT,
    BoxToolJointConnLengText TEXT,
    BoxODText TEXT,
    IDText TEXT,
    PinToolJointTongSpaceText TEXT,
    PinToolJointBevelDiaText TEXT,
    PinToolJointConnLengthText TEXT,
    PinNoseDiaText TEXT,
    PinCylDiaText TEXT,
    LeadText TEXT,
    NecklengthText TEXT,
    SyncId TEXT,
    CreatedOn TEXT,
    ModifiedOn TEXT,
    CreatedBy TEXT,
    ModifiedBy TEXT,
    SyncStatus TEXT,
    IsDeleted INTEGER DEFAULT 0,
    ClientName TEXT,
    RigName TEXT,
    WellNUmber TEXT,
    PipeOD TEXT,
    Grade TEXT,
    Range TEXT,
    WeightlbOrft TEXT,
    NomWallThickness TEXT,
    ThreadConnections TEXT
);

CREATE TABLE UTGInspections (
    LocalUTGInspectionId INTEGER PRIMARY KEY AUTOINCREMENT,
    UTGInspectionId INTEGER,
    SerialNumber TEXT,
    JobNo INTEGER,
    InspectorId INTEGER,
    ItemtypeId INTEGER,
    StandardId INTEGER,
    LocationId INTEGER,
    CertId INTEGER,
    SubcategoryId INTEGER,
    ManufacturerId INTEGER,
    TypeAndTag TEXT,
    Transducer TEXT,
    CalibrationDate TEXT,
    CalibrationBlock TEXT,
    CalibrationValidity TEXT,
    RevisionDate TEXT,
    Inspect_Date TEXT,
    Next_Insp_Date TEXT,
    Inspect_Start_Date TEXT,
    Inspect_End_Date TEXT,
    RevisionReason TEXT,
    RevisionReviewNo TEXT,
    Comments TEXT,
    OperationalDataId INTEGER,
    OperationalDataSyncId TEXT,
    Revision TEXT,
    ExecutedService TEXT,
    InspectLineSys TEXT,
    Wo TEXT,
    Scope TEXT,
    TestExamExecuted TEXT,
    Results TEXT,
    CreatedBy TEXT,
    ModifiedBy TEXT,
    CreatedOn TEXT,
    ModifiedOn TEXT,
    SyncId TEXT,
    SyncStatus TEXT,
    IsDeleted INTEGER
);

CREATE TABLE UTGMeasurement (
    LocalUTGMeasurementId INTEGER PRIMARY KEY AUTOINCREMENT,
    UTGMeasurementId INTEGER,
    UTGInspectionId INTEGER,
    LocalUTGInspectionId INTEGER,
    PointNPosition TEXT,
    Drawing TEXT,
    CorrosionLoop TEXT,
    Piping TEXT,
    TNominal TEXT,
    LastThickness TEXT,
    CurrentThickness TEXT,
    MinThickness TEXT,
    Difference TEXT,
    CorrosionRate TEXT,
    RemainingLife TEXT,
    CreatedBy TEXT,
    ModifiedBy TEXT,
    CreatedOn TEXT,
    ModifiedOn TEXT,
    SyncId TEXT,
    SyncStatus TEXT,
    IsDeleted INTEGER
);

CREATE TABLE UTG_InspectionItem_Pictures (
    PictureId INTEGER,
    UTGInspectionId INTEGER,
    UTGItemMasterId INTEGER,
    LocalUTGInspectionId INTEGER,
    SyncId TEXT,
    PicturePath TEXT,
    Picture TEXT,
    Comments TEXT,
    IsSketch INTEGER,
    ImageBase64 TEXT,
    ItemImageBinary BLOB,
    CreatedOn TEXT,
    ModifiedOn TEXT,
    ThumbnailPath TEXT,
    CreatedById TEXT,
    ModifiedById TEXT,
    SyncStatus TEXT,
    IsDeleted INTEGER
);
