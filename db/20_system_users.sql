USE smscenter;
-- Users, logins and their settings (System database): tables and procedures called by src/Users/**
-- and src/Authorizes/**. Derived from the parameters the callers send and the columns they read.
-- Types follow the readers' casts: (int) INT, (byte) TINYINT UNSIGNED, (bool) TINYINT(1),
-- (decimal) DECIMAL, (DateTime) DATETIME, strings VARCHAR/TEXT.

-- ---------------------------------------------------------------------------------------------
-- Tables
-- ---------------------------------------------------------------------------------------------

-- Ids start at 9 digits: a "#"+id customer-number hint (UserProvider.GetUserHintType) needs 9 digits.
CREATE TABLE IF NOT EXISTS Users (
    UserId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserName VARCHAR(50) NOT NULL,
    Password VARCHAR(100) NOT NULL DEFAULT '',
    IsClearPassWord TINYINT(1) NOT NULL DEFAULT 0,
    UserGroup VARCHAR(10) NOT NULL DEFAULT '',
    Name VARCHAR(100) NOT NULL DEFAULT '',
    Surname VARCHAR(100) NOT NULL DEFAULT '',
    Company VARCHAR(255) NOT NULL DEFAULT '',
    ResellerId INT NOT NULL,
    TimeZoneId VARCHAR(100) NOT NULL DEFAULT '',
    Culture VARCHAR(10) NOT NULL DEFAULT '',
    CountryCode VARCHAR(10) NOT NULL DEFAULT '',
    RecipientCountryCode VARCHAR(10) NULL,
    Gender INT NOT NULL DEFAULT 0,
    Email VARCHAR(255) NOT NULL DEFAULT '',
    Telephone VARCHAR(50) NOT NULL DEFAULT '',
    SecretQuestion INT NOT NULL DEFAULT 0,
    SecretQuestionText VARCHAR(255) NULL,
    SecretAnswer VARCHAR(255) NOT NULL DEFAULT '',
    BirthDate DATETIME NULL,
    CreateDate DATETIME NULL,
    ExpireDate DATETIME NULL,
    SuspendDate DATETIME NULL,
    LastLoginDate DATETIME NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    IsAgent TINYINT(1) NULL,
    MainUserId INT NULL,
    MailToSms VARCHAR(255) NULL,
    UNIQUE KEY UX_Users_Reseller_UserName (ResellerId, UserName),
    KEY IX_Users_Email (Email),
    KEY IX_Users_Telephone (Telephone),
    KEY IX_Users_MainUserId (MainUserId)
) AUTO_INCREMENT = 100000001;

CREATE TABLE IF NOT EXISTS PendingUsers (
    PendingUserId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserName VARCHAR(50) NULL,
    Password VARCHAR(100) NULL,
    Originators TEXT NULL,
    UserGroup VARCHAR(10) NULL,
    Name VARCHAR(100) NULL,
    SurName VARCHAR(100) NULL,
    ResellerId INT NULL,
    TimeZoneId VARCHAR(100) NULL,
    Culture VARCHAR(10) NULL,
    CountryCode VARCHAR(10) NULL,
    RecipientCountryCode VARCHAR(10) NULL,
    Gender INT NULL,
    Email VARCHAR(255) NULL,
    Telephone VARCHAR(50) NULL,
    SecretQuestion INT NULL,
    SecretQuestionText VARCHAR(255) NULL,
    SecretAnswer VARCHAR(255) NULL,
    BirthDate DATETIME NULL,
    CreateDate DATETIME NULL,
    ExpireDate DATETIME NULL,
    SuspendDate DATETIME NULL,
    LastLoginDate DATETIME NULL,
    IsActive TINYINT(1) NULL,
    IsAgent TINYINT(1) NULL,
    Address_AddressType TINYINT UNSIGNED NULL,
    Address_Telephone VARCHAR(50) NULL,
    Address_Fax VARCHAR(50) NULL,
    Address_Street VARCHAR(255) NULL,
    Address_Area VARCHAR(100) NULL,
    Address_City VARCHAR(100) NULL,
    Address_PostCode VARCHAR(20) NULL,
    Address_TaxOffice VARCHAR(100) NULL,
    Address_TaxNo VARCHAR(50) NULL,
    Address_CountryCode VARCHAR(10) NULL
);

CREATE TABLE IF NOT EXISTS Roles (
    RoleName VARCHAR(50) NOT NULL PRIMARY KEY,
    RoleComment VARCHAR(255) NOT NULL DEFAULT ''
);

CREATE TABLE IF NOT EXISTS UserRoles (
    UserId INT NOT NULL,
    RoleName VARCHAR(50) NOT NULL,
    PRIMARY KEY (UserId, RoleName)
);

CREATE TABLE IF NOT EXISTS Address (
    UserId INT NOT NULL,
    AddressType TINYINT UNSIGNED NOT NULL,
    Telephone VARCHAR(50) NULL,
    Fax VARCHAR(50) NULL,
    Street VARCHAR(255) NULL,
    Area VARCHAR(100) NULL,
    City VARCHAR(100) NULL,
    PostCode VARCHAR(20) NULL,
    TaxNo VARCHAR(50) NULL,
    TaxOffice VARCHAR(100) NULL,
    CountryCode VARCHAR(10) NULL,
    PRIMARY KEY (UserId, AddressType)
);

CREATE TABLE IF NOT EXISTS Countrys (
    CountryId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    CountryCode VARCHAR(10) NOT NULL,
    CountryName VARCHAR(100) NOT NULL,
    TelephoneCode VARCHAR(10) NOT NULL,
    CultureCode VARCHAR(10) NOT NULL,
    TimeZoneId VARCHAR(100) NULL,
    UNIQUE KEY UX_Countrys_CountryCode (CountryCode)
);

-- No unique key: the code stores duplicates as given.
CREATE TABLE IF NOT EXISTS Originators (
    UserId INT NOT NULL,
    Originator VARCHAR(50) NOT NULL,
    RowNumber INT NULL,
    KEY IX_Originators_UserId (UserId)
);

-- Column order matters: the code inserts without a column list (UserId, Address).
CREATE TABLE IF NOT EXISTS Blacklist (
    UserId INT NOT NULL,
    Address VARCHAR(255) NOT NULL,
    KEY IX_Blacklist_UserId (UserId)
);

CREATE TABLE IF NOT EXISTS CreditRecords (
    CreditRecordId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL,
    CreditType INT NOT NULL DEFAULT 0,
    IsLoad TINYINT(1) NOT NULL,
    RemoteId VARCHAR(100) NULL,
    Comment VARCHAR(1000) NULL,
    CreditValue DECIMAL(18,2) NOT NULL,
    CreditResult DECIMAL(18,2) NOT NULL DEFAULT 0,
    CreateDate DATETIME NOT NULL,
    KEY IX_CreditRecords_UserId (UserId, CreditRecordId)
);

CREATE TABLE IF NOT EXISTS CreditResult (
    UserId INT NOT NULL PRIMARY KEY,
    LoadTotal DECIMAL(18,2) NOT NULL DEFAULT 0,
    ExpendTotal DECIMAL(18,2) NOT NULL DEFAULT 0,
    CalculateDateTime DATETIME NULL
);

CREATE TABLE IF NOT EXISTS CouponCodes (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL,
    CampaignId INT NULL,
    Code VARCHAR(100) NULL,
    IsUsed TINYINT(1) NOT NULL DEFAULT 0,
    UsedFor VARCHAR(255) NULL,
    UsedDate DATETIME NULL,
    CreateDate DATETIME NULL,
    UpdateDate DATETIME NULL,
    ExpireDate DATETIME NULL,
    KEY IX_CouponCodes_UserId (UserId)
);

CREATE TABLE IF NOT EXISTS CRMRecord (
    RecordId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL,
    SupportUserId INT NULL,
    RelationDate DATETIME NULL,
    RelationType TINYINT UNSIGNED NULL,
    Title VARCHAR(255) NULL,
    Description TEXT NULL,
    KEY IX_CRMRecord_UserId (UserId)
);

CREATE TABLE IF NOT EXISTS CRMDocument (
    DocumentId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    RecordId INT NOT NULL,
    DocumentType TINYINT UNSIGNED NULL,
    DocumentName VARCHAR(255) NULL,
    DocumentPath VARCHAR(1000) NULL,
    KEY IX_CRMDocument_RecordId (RecordId)
);

CREATE TABLE IF NOT EXISTS FileReports (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL,
    ReportType TINYINT UNSIGNED NOT NULL,
    ConditionExpression TEXT NULL,
    CreateDate DATETIME NOT NULL
);

-- UserSettingsProvider: one row per user; UserId 0 is the template copied for new resellers.
-- IsApiUsageEnabled defaults to 1 as UserSettings.IsApiUsageEnabled does (a NULL reads as false).
CREATE TABLE IF NOT EXISTS UserSettings (
    UserId INT NOT NULL PRIMARY KEY,
    ConfigRouteRate VARCHAR(100) NULL,
    ConfigRouteGatewayGroup VARCHAR(100) NULL,
    ConfigRestrictClientIps VARCHAR(1000) NULL,
    ConfigOriginatorIsFree TINYINT(1) NULL,
    ConfigIsCanNegative TINYINT(1) NULL,
    ConfigDefaultMessagePriority VARCHAR(20) NULL,
    ConfigAvailableMessageTypes VARCHAR(255) NULL,
    IsApiUsageEnabled TINYINT(1) NULL DEFAULT 1,
    InheritIYSPackageFromAdminAccount TINYINT(1) NULL,
    InheritSendToOnlyPermittedSettingFromAdminAccount TINYINT(1) NULL,
    SubUserPermissionLimitingIsActive TINYINT(1) NULL,
    SubUserCanDisplayListDetails TINYINT(1) NULL,
    SubUserCanDisplayMessageReportDetails TINYINT(1) NULL,
    SubUserCanUseSearch TINYINT(1) NULL,
    SubUserCanUseDownload TINYINT(1) NULL,
    IsSendLimitActive TINYINT(1) NULL,
    IsUseAdminLimit TINYINT(1) NULL,
    DailySendLimit DECIMAL(18,2) NULL,
    MonthlySendLimit DECIMAL(18,2) NULL,
    YearlySendLimit DECIMAL(18,2) NULL,
    TotalSendLimit DECIMAL(18,2) NULL,
    DailySendCount DECIMAL(18,2) NULL,
    MonthlySendCount DECIMAL(18,2) NULL,
    YearlySendCount DECIMAL(18,2) NULL,
    TotalSendCount DECIMAL(18,2) NULL,
    LastSendDate DATETIME NULL,
    IsSendLimitActiveEmail TINYINT(1) NULL,
    IsUseAdminLimitEmail TINYINT(1) NULL,
    DailySendLimitEmail DECIMAL(18,2) NULL,
    MonthlySendLimitEmail DECIMAL(18,2) NULL,
    YearlySendLimitEmail DECIMAL(18,2) NULL,
    TotalSendLimitEmail DECIMAL(18,2) NULL,
    DailySendCountEmail DECIMAL(18,2) NULL,
    MonthlySendCountEmail DECIMAL(18,2) NULL,
    YearlySendCountEmail DECIMAL(18,2) NULL,
    TotalSendCountEmail DECIMAL(18,2) NULL,
    LastSendDateEmail DATETIME NULL,
    PrimTurkcellResellerType VARCHAR(50) NULL,
    PrimTurkcellResellerDate DATETIME NULL,
    IncomingAutoReplyMesageText VARCHAR(1000) NULL,
    IncomingReceiverServiceUrl VARCHAR(500) NULL,
    IncomingReceiverServiceUrlShell2313 VARCHAR(500) NULL,
    IncomingInfoMail VARCHAR(255) NULL,
    IncomingReceiverServiceVersion VARCHAR(20) NULL,
    BadpasswordCount INT NULL,
    BadPasswordDate DATETIME NULL,
    LastLoginIp VARCHAR(64) NULL,
    UserHasEditInfos TINYINT(1) NULL,
    WhoChangePassword VARCHAR(100) NULL,
    SuspendSubject VARCHAR(500) NULL,
    AccountEmailActivationCode VARCHAR(50) NULL,
    AccountSmsActivationCode VARCHAR(50) NULL,
    AccountSmsActivationCount INT NULL,
    AccountPasswordResetCode VARCHAR(100) NULL,
    CanUseDifferentGateway TINYINT(1) NULL,
    RedirectServerUrl VARCHAR(500) NULL,
    SendToOnlyPermitted TINYINT(1) NULL,
    IsBulkAnnoyPeriodActive TINYINT(1) NULL,
    BulkAnnoyPeriodDays INT NULL,
    OperatorName VARCHAR(50) NULL,
    AddressBookServiceUrl VARCHAR(500) NULL,
    IsFa2Change TINYINT(1) NULL,
    Sms2FA TINYINT(1) NULL,
    LastAddressBookAPICallDate DATETIME NULL
);

CREATE TABLE IF NOT EXISTS UserSettingsTcell (
    UserId INT NOT NULL PRIMARY KEY,
    VoiceMessage_Msisdn VARCHAR(50) NULL,
    VoiceMessage_UserName VARCHAR(100) NULL,
    VoiceMessage_Password VARCHAR(100) NULL,
    VoiceMessage_IsActive TINYINT(1) NULL,
    TargetedMessage_IsActive TINYINT(1) NULL,
    TargetedMessage_Msisdn VARCHAR(50) NULL,
    TargetedMessage_VariantId VARCHAR(100) NULL,
    TargetedMessage_CID VARCHAR(100) NULL,
    TargetedMessage_Alphanumeric1 VARCHAR(50) NULL,
    TargetedMessage_Alphanumeric2 VARCHAR(50) NULL,
    TargetedMessage_Alphanumeric3 VARCHAR(50) NULL,
    TargetedMessageMMS_IsActive TINYINT(1) NULL,
    TargetedMessageMMS_Msisdn VARCHAR(50) NULL,
    TargetedMessageMMS_VariantId VARCHAR(100) NULL,
    TargetedMessageMMS_CID VARCHAR(100) NULL,
    TargetedMessageMMS_Alphanumeric1 VARCHAR(50) NULL,
    TargetedMessageMMS_Alphanumeric2 VARCHAR(50) NULL,
    TargetedMessageMMS_Alphanumeric3 VARCHAR(50) NULL,
    MMS_IsActive TINYINT(1) NULL,
    MMS_MSISDN VARCHAR(50) NULL,
    MMS_VariantId VARCHAR(100) NULL,
    MMS_CID VARCHAR(100) NULL,
    MMS_Alphanumeric1 VARCHAR(50) NULL,
    MMS_Alphanumeric2 VARCHAR(50) NULL,
    MMS_Alphanumeric3 VARCHAR(50) NULL,
    WapPush_IsActive TINYINT(1) NULL,
    WapPush_MSISDN VARCHAR(50) NULL,
    WapPush_VariantId VARCHAR(100) NULL,
    WapPush_CID VARCHAR(100) NULL,
    MobileInfo_IsActive TINYINT(1) NULL,
    MobileInfo_Msisdn VARCHAR(50) NULL,
    MobileInfo_VariantId VARCHAR(100) NULL,
    MobileInfo_CID VARCHAR(100) NULL,
    MobileInfo_Alphanumeric1 VARCHAR(50) NULL,
    MobileInfo_Alphanumeric2 VARCHAR(50) NULL,
    MobileInfo_Alphanumeric3 VARCHAR(50) NULL,
    SmartCapabilities_IsActive TINYINT(1) NULL,
    SmartCapabilities_UserId VARCHAR(100) NULL,
    SmartCapabilities_Password VARCHAR(100) NULL,
    SmartCapabilities_VariantId VARCHAR(100) NULL,
    SmartCapabilities_Vdfn_Username VARCHAR(100) NULL,
    SmartCapabilities_Vdfn_Password VARCHAR(100) NULL,
    SmartCapabilities_Telvirix_Username VARCHAR(100) NULL,
    SmartCapabilities_Telvirix_Password VARCHAR(100) NULL,
    SimInteraktif_IsActive TINYINT(1) NULL,
    SimInteraktif_UserId VARCHAR(100) NULL,
    SimInteraktif_Password VARCHAR(100) NULL,
    SimInteraktif_VariantId VARCHAR(100) NULL,
    SMS_IsActive TINYINT(1) NULL,
    SMS_TTMSISDN VARCHAR(50) NULL,
    SMS_MSISDN VARCHAR(50) NULL,
    SMS_SRCMSISDN VARCHAR(50) NULL,
    SMS_VariantId VARCHAR(100) NULL,
    SMS_CID VARCHAR(100) NULL,
    SMS_Turkce_IsActive TINYINT(1) NULL,
    TurkcellKrediLastQuery DATETIME NULL,
    TurkcellKrediMA DECIMAL(18,2) NULL,
    TurkcellKrediSMSDA DECIMAL(18,2) NULL,
    TurkcellKrediMMSDA DECIMAL(18,2) NULL,
    TCKN_IsActive TINYINT(1) NULL,
    TCKN_Alphanumeric1 VARCHAR(50) NULL,
    TCKN_Alphanumeric2 VARCHAR(50) NULL,
    TCKN_Alphanumeric3 VARCHAR(50) NULL,
    VergiNo_IsActive TINYINT(1) NULL,
    TurkcellAbroad_IsActive TINYINT(1) NULL,
    VIP_OTPSIM VARCHAR(100) NULL,
    VIP_ONNETSIMCHANGE VARCHAR(100) NULL,
    KEY IX_UserSettingsTcell_SMS_MSISDN (SMS_MSISDN)
);

CREATE TABLE IF NOT EXISTS UserSettingsOTP (
    UserId INT NOT NULL PRIMARY KEY,
    ServiceUrl VARCHAR(500) NULL,
    Username VARCHAR(100) NULL,
    Password VARCHAR(100) NULL,
    Sender VARCHAR(50) NULL
);

CREATE TABLE IF NOT EXISTS UserSettingsAlert (
    UserId INT NOT NULL PRIMARY KEY,
    NewsletterAdmin TINYINT(1) NULL,
    NewsletterStuff TINYINT(1) NULL,
    CyriticalSystemAdmin TINYINT(1) NULL,
    CyriticalSystemStuff TINYINT(1) NULL,
    WeeklyBalanceAdmin TINYINT(1) NULL,
    WeeklyBalanceStuff TINYINT(1) NULL,
    MessageSendAdmin TINYINT(1) NULL,
    MessageSendStuff TINYINT(1) NULL
);

CREATE TABLE IF NOT EXISTS UserSettingsContact (
    UserId INT NOT NULL PRIMARY KEY,
    Company VARCHAR(255) NULL,
    Street VARCHAR(255) NULL,
    Area VARCHAR(100) NULL,
    City VARCHAR(100) NULL,
    CountryCode VARCHAR(10) NULL,
    TaxNo VARCHAR(50) NULL,
    TaxOffice VARCHAR(100) NULL,
    TurkcellCoverNo VARCHAR(50) NULL,
    AdminName VARCHAR(100) NULL,
    AdminSurname VARCHAR(100) NULL,
    AdminTitle VARCHAR(100) NULL,
    AdminEmail VARCHAR(255) NULL,
    AdminPhone VARCHAR(50) NULL,
    AdminMobileNo VARCHAR(50) NULL,
    AdminApproveEmails VARCHAR(1000) NULL,
    StuffName VARCHAR(100) NULL,
    StuffSurname VARCHAR(100) NULL,
    StuffTitle VARCHAR(100) NULL,
    StuffEmail VARCHAR(255) NULL,
    StuffPhone VARCHAR(50) NULL,
    StuffMobileNo VARCHAR(50) NULL,
    UpdateDate DATETIME NULL
);

CREATE TABLE IF NOT EXISTS UserSettingsExternalLogin (
    UserId INT NOT NULL PRIMARY KEY,
    FtpAddress VARCHAR(255) NULL,
    FtpPort INT NULL,
    FtpUsername VARCHAR(100) NULL,
    FtpPassword VARCHAR(100) NULL,
    FtpRoot VARCHAR(500) NULL,
    UpdateDate DATETIME NULL
);

CREATE TABLE IF NOT EXISTS UserSettingsSubscription (
    UserId INT NOT NULL PRIMARY KEY,
    AllInOneSubscriptionType TINYINT UNSIGNED NULL,
    AllInOneSubscriptionStartDate DATETIME NULL
);

CREATE TABLE IF NOT EXISTS UserSettingsTcellLocationSms (
    UserId INT NOT NULL PRIMARY KEY,
    LbsUser VARCHAR(100) NULL,
    LbsPassword VARCHAR(100) NULL,
    ServiceUser VARCHAR(100) NULL,
    ServicePassword VARCHAR(100) NULL,
    ProductId VARCHAR(100) NULL,
    ShortCode VARCHAR(50) NULL,
    VariantId VARCHAR(100) NULL,
    UpdateDate DATETIME NULL
);

-- Brand / IYS configuration (iys_cfg_get_param / iys_cfg_set_param; AddressListRecipient also reads
-- CompanyInfo and ServerId from it).
CREATE TABLE IF NOT EXISTS UserSettingsIYSOrgBrands (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL,
    IsActive TINYINT(1) NULL,
    BrandCode INT NULL,
    IYSCode INT NULL,
    SmsIsActive TINYINT(1) NULL,
    SmsBrandCode INT NULL,
    SmsIYSCode INT NULL,
    SmsPermissionStatus TINYINT UNSIGNED NULL,
    CompanyInfo VARCHAR(1000) NULL,
    ServerId TINYINT UNSIGNED NULL,
    UNIQUE KEY UX_UserSettingsIYSOrgBrands_UserId (UserId)
);

-- ---------------------------------------------------------------------------------------------
-- Users (UserProvider)
-- ---------------------------------------------------------------------------------------------

-- UserProvider.IsUserExist: @HintType is FullUserName (ResellerId + UserName), CustomerNumber (UserId)
-- or Email. @UserId is 0 when no user matches.
DROP PROCEDURE IF EXISTS usrIsExist;
DELIMITER //
CREATE PROCEDURE usrIsExist(IN p_ResellerId INT, IN p_UserHint VARCHAR(100), IN p_HintType VARCHAR(50), OUT p_UserId INT)
BEGIN
    SET p_UserId = NULL;
    IF p_HintType = 'FullUserName' THEN
        SELECT UserId INTO p_UserId FROM Users WHERE ResellerId = p_ResellerId AND UserName = p_UserHint LIMIT 1;
    ELSEIF p_HintType = 'CustomerNumber' THEN
        SELECT UserId INTO p_UserId FROM Users WHERE UserId = CAST(p_UserHint AS SIGNED) LIMIT 1;
    ELSEIF p_HintType = 'Email' THEN
        SELECT UserId INTO p_UserId FROM Users WHERE Email = p_UserHint ORDER BY UserId LIMIT 1;
    END IF;
    SET p_UserId = IFNULL(p_UserId, 0);
END //
DELIMITER ;

-- UserProvider.IsResselerExist
DROP PROCEDURE IF EXISTS usrIsResellerExist;
DELIMITER //
CREATE PROCEDURE usrIsResellerExist(IN p_ResellerId INT, OUT p_IsExist TINYINT(1))
BEGIN
    SET p_IsExist = EXISTS (SELECT 1 FROM Users WHERE ResellerId = p_ResellerId);
END //
DELIMITER ;

-- UserProvider.GetResellerAdminUserId: the reseller's user named @DefaultResellerName; 0 if none.
DROP PROCEDURE IF EXISTS usrGetResellerAdminUserId;
DELIMITER //
CREATE PROCEDURE usrGetResellerAdminUserId(OUT p_UserId INT, IN p_ResellerId INT, IN p_DefaultResellerName VARCHAR(50))
BEGIN
    SET p_UserId = NULL;
    SELECT UserId INTO p_UserId FROM Users WHERE ResellerId = p_ResellerId AND UserName = p_DefaultResellerName LIMIT 1;
    SET p_UserId = IFNULL(p_UserId, 0);
END //
DELIMITER ;

-- UserProvider.addUser. Text columns the loader casts without a NULL check are stored as '' when not
-- sent. @IsNeedActivation has no column (User.IsNeedActivation is computed from UserId).
DROP PROCEDURE IF EXISTS usrAddUser;
DELIMITER //
CREATE PROCEDURE usrAddUser(
    OUT p_UserId INT, IN p_IsNeedActivation TINYINT(1), IN p_UserName VARCHAR(50), IN p_Password VARCHAR(100),
    IN p_IsClearPassWord TINYINT(1), IN p_UserGroup VARCHAR(10), IN p_Name VARCHAR(100), IN p_Surname VARCHAR(100),
    IN p_Company VARCHAR(255), IN p_ResellerId INT, IN p_TimeZoneId VARCHAR(100), IN p_Culture VARCHAR(10),
    IN p_CountryCode VARCHAR(10), IN p_RecipientCountryCode VARCHAR(10), IN p_Gender INT, IN p_Email VARCHAR(255),
    IN p_Telephone VARCHAR(50), IN p_SecretQuestion INT, IN p_SecretQuestionText VARCHAR(255), IN p_SecretAnswer VARCHAR(255),
    IN p_BirthDate DATETIME, IN p_CreateDate DATETIME, IN p_ExpireDate DATETIME, IN p_SuspendDate DATETIME,
    IN p_LastLoginDate DATETIME, IN p_IsActive TINYINT(1), IN p_IsAgent TINYINT(1), IN p_MainUserId INT)
BEGIN
    INSERT INTO Users (UserName, Password, IsClearPassWord, UserGroup, Name, Surname, Company, ResellerId, TimeZoneId,
        Culture, CountryCode, RecipientCountryCode, Gender, Email, Telephone, SecretQuestion, SecretQuestionText,
        SecretAnswer, BirthDate, CreateDate, ExpireDate, SuspendDate, LastLoginDate, IsActive, IsAgent, MainUserId)
    VALUES (p_UserName, IFNULL(p_Password, ''), IFNULL(p_IsClearPassWord, 0), IFNULL(p_UserGroup, ''), IFNULL(p_Name, ''),
        IFNULL(p_Surname, ''), IFNULL(p_Company, ''), p_ResellerId, IFNULL(p_TimeZoneId, ''), IFNULL(p_Culture, ''),
        IFNULL(p_CountryCode, ''), p_RecipientCountryCode, IFNULL(p_Gender, 0), IFNULL(p_Email, ''), IFNULL(p_Telephone, ''),
        IFNULL(p_SecretQuestion, 0), p_SecretQuestionText, IFNULL(p_SecretAnswer, ''), p_BirthDate,
        IFNULL(p_CreateDate, UTC_TIMESTAMP()), p_ExpireDate, p_SuspendDate, p_LastLoginDate, IFNULL(p_IsActive, 1),
        p_IsAgent, p_MainUserId);
    SET p_UserId = LAST_INSERT_ID();
END //
DELIMITER ;

-- UserProvider.UpdateUser
DROP PROCEDURE IF EXISTS usrUpdateUser;
DELIMITER //
CREATE PROCEDURE usrUpdateUser(
    IN p_UserId INT, IN p_UserName VARCHAR(50), IN p_Password VARCHAR(100), IN p_IsClearPassWord TINYINT(1),
    IN p_UserGroup VARCHAR(10), IN p_Name VARCHAR(100), IN p_Surname VARCHAR(100), IN p_Company VARCHAR(255),
    IN p_ResellerId INT, IN p_TimeZoneId VARCHAR(100), IN p_Culture VARCHAR(10), IN p_CountryCode VARCHAR(10),
    IN p_RecipientCountryCode VARCHAR(10), IN p_Gender INT, IN p_Email VARCHAR(255), IN p_Telephone VARCHAR(50),
    IN p_SecretQuestion INT, IN p_SecretQuestionText VARCHAR(255), IN p_SecretAnswer VARCHAR(255), IN p_BirthDate DATETIME,
    IN p_CreateDate DATETIME, IN p_ExpireDate DATETIME, IN p_SuspendDate DATETIME, IN p_IsActive TINYINT(1),
    IN p_IsAgent TINYINT(1), IN p_MainUserId INT)
BEGIN
    UPDATE Users SET UserName = p_UserName, Password = IFNULL(p_Password, ''), IsClearPassWord = IFNULL(p_IsClearPassWord, 0),
        UserGroup = IFNULL(p_UserGroup, ''), Name = IFNULL(p_Name, ''), Surname = IFNULL(p_Surname, ''),
        Company = IFNULL(p_Company, ''), ResellerId = p_ResellerId, TimeZoneId = IFNULL(p_TimeZoneId, ''),
        Culture = IFNULL(p_Culture, ''), CountryCode = IFNULL(p_CountryCode, ''), RecipientCountryCode = p_RecipientCountryCode,
        Gender = IFNULL(p_Gender, 0), Email = IFNULL(p_Email, ''), Telephone = IFNULL(p_Telephone, ''),
        SecretQuestion = IFNULL(p_SecretQuestion, 0), SecretQuestionText = p_SecretQuestionText,
        SecretAnswer = IFNULL(p_SecretAnswer, ''), BirthDate = p_BirthDate, CreateDate = p_CreateDate,
        ExpireDate = p_ExpireDate, SuspendDate = p_SuspendDate, IsActive = IFNULL(p_IsActive, 0), IsAgent = p_IsAgent,
        MainUserId = p_MainUserId
    WHERE UserId = p_UserId;
END //
DELIMITER ;

-- UserProvider.GetSubUsers
DROP PROCEDURE IF EXISTS User_SubUsers;
DELIMITER //
CREATE PROCEDURE User_SubUsers(IN p_UserId INT)
BEGIN
    SELECT * FROM Users WHERE MainUserId = p_UserId ORDER BY UserId;
END //
DELIMITER ;

-- UserProvider.HasSubUsers (scalar read as int: an INT variable keeps the column type INT)
DROP PROCEDURE IF EXISTS User_HasSubUsers;
DELIMITER //
CREATE PROCEDURE User_HasSubUsers(IN p_UserId INT)
BEGIN
    DECLARE v_Count INT;
    SELECT COUNT(*) INTO v_Count FROM Users WHERE MainUserId = p_UserId;
    SELECT v_Count AS SubUserCount;
END //
DELIMITER ;

-- UserProvider.IsUserExistAndHasBrandWithMultipleDb: this installation is one server ("Server1").
-- CheckAgentServer returns the user's id when the user is here; CheckAgentServer6 returns no row.
DROP PROCEDURE IF EXISTS CheckAgentServer;
DELIMITER //
CREATE PROCEDURE CheckAgentServer(IN p_UserName VARCHAR(50), IN p_ResellerId INT)
BEGIN
    SELECT UserId FROM Users WHERE ResellerId = p_ResellerId AND UserName = p_UserName LIMIT 1;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS CheckAgentServer6;
DELIMITER //
CREATE PROCEDURE CheckAgentServer6(IN p_UserName VARCHAR(50), IN p_ResellerId INT)
BEGIN
    DO 0;
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Authorization (AuthorizeManager)
-- ---------------------------------------------------------------------------------------------

-- AuthorizeManager.UserCheckPassKey: return value 19 = accept, 13 = reject, anything else = the
-- normal password check. No passkeys are kept here, so it always returns 0 (normal check).
-- Return value convention of the shim: OUT p_RETURN_VALUE INT.
DROP PROCEDURE IF EXISTS Check_passkey;
DELIMITER //
CREATE PROCEDURE Check_passkey(IN p_passkey TEXT, OUT p_RETURN_VALUE INT)
BEGIN
    SET p_RETURN_VALUE = 0;
END //
DELIMITER ;

-- AuthorizeManager.UserCheckSendKey (no caller in src): nothing to record.
DROP PROCEDURE IF EXISTS Check_sendkey;
DELIMITER //
CREATE PROCEDURE Check_sendkey(IN p_number VARCHAR(50), IN p_message TEXT)
BEGIN
    DO 0;
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Roles (RoleProvider)
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS rlsGetAllRoles;
DELIMITER //
CREATE PROCEDURE rlsGetAllRoles()
BEGIN
    SELECT RoleName, RoleComment FROM Roles ORDER BY RoleName;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS rlsGetUserRoles;
DELIMITER //
CREATE PROCEDURE rlsGetUserRoles(IN p_userId INT)
BEGIN
    SELECT RoleName FROM UserRoles WHERE UserId = p_userId ORDER BY RoleName;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS rlsClearUserRoles;
DELIMITER //
CREATE PROCEDURE rlsClearUserRoles(IN p_userId INT)
BEGIN
    DELETE FROM UserRoles WHERE UserId = p_userId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS rlsAddUserRole;
DELIMITER //
CREATE PROCEDURE rlsAddUserRole(IN p_userId INT, IN p_RoleName VARCHAR(50))
BEGIN
    INSERT IGNORE INTO UserRoles (UserId, RoleName) VALUES (p_userId, p_RoleName);
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Credits (CreditProvider). CreditRecords.CreditResult is the user's balance (LoadTotal - ExpendTotal)
-- after the record, as ChangeCreditRecord's batch keeps it.
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS crdGetUserCreditResult;
DELIMITER //
CREATE PROCEDURE crdGetUserCreditResult(IN p_UserId INT, OUT p_ExpendTotal DECIMAL(18,2), OUT p_LoadTotal DECIMAL(18,2), OUT p_CalculateDateTime DATETIME)
BEGIN
    SET p_ExpendTotal = NULL, p_LoadTotal = NULL, p_CalculateDateTime = NULL;
    SELECT ExpendTotal, LoadTotal, IFNULL(CalculateDateTime, UTC_TIMESTAMP())
      INTO p_ExpendTotal, p_LoadTotal, p_CalculateDateTime
      FROM CreditResult WHERE UserId = p_UserId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS crdAddCreditRecord;
DELIMITER //
CREATE PROCEDURE crdAddCreditRecord(IN p_UserId INT, IN p_CreditType INT, IN p_IsLoad TINYINT(1), IN p_RemoteId VARCHAR(100),
    IN p_Comment VARCHAR(1000), IN p_CreditValue DECIMAL(18,2), OUT p_CreditRecordId INT)
BEGIN
    INSERT INTO CreditResult (UserId, LoadTotal, ExpendTotal, CalculateDateTime)
    VALUES (p_UserId, IF(p_IsLoad, p_CreditValue, 0), IF(p_IsLoad, 0, p_CreditValue), UTC_TIMESTAMP())
    ON DUPLICATE KEY UPDATE LoadTotal = LoadTotal + IF(p_IsLoad, p_CreditValue, 0),
        ExpendTotal = ExpendTotal + IF(p_IsLoad, 0, p_CreditValue), CalculateDateTime = UTC_TIMESTAMP();
    INSERT INTO CreditRecords (UserId, CreditType, IsLoad, RemoteId, Comment, CreditValue, CreditResult, CreateDate)
    SELECT p_UserId, IFNULL(p_CreditType, 0), p_IsLoad, p_RemoteId, IFNULL(p_Comment, ''), p_CreditValue,
           LoadTotal - ExpendTotal, UTC_TIMESTAMP()
      FROM CreditResult WHERE UserId = p_UserId;
    SET p_CreditRecordId = LAST_INSERT_ID();
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Coupon codes (CouponCode)
-- ---------------------------------------------------------------------------------------------

-- @FixedMobilePhone is accepted but not used: nothing in the callers says how it selects a code.
DROP PROCEDURE IF EXISTS CouponCode_GetNotUsed;
DELIMITER //
CREATE PROCEDURE CouponCode_GetNotUsed(IN p_UserId INT, IN p_FixedMobilePhone VARCHAR(50))
BEGIN
    SELECT Id, UserId, CampaignId, Code, IsUsed, UsedFor, UsedDate, CreateDate, UpdateDate, ExpireDate
      FROM CouponCodes
     WHERE UserId = p_UserId AND IsUsed = 0
     ORDER BY Id LIMIT 1;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS CouponCodes_Create;
DELIMITER //
CREATE PROCEDURE CouponCodes_Create(OUT p_Id INT, IN p_UserId INT, IN p_CampaignId INT, IN p_Code VARCHAR(100), IN p_IsUsed TINYINT(1),
    IN p_UsedFor VARCHAR(255), IN p_UsedDate DATETIME, IN p_CreateDate DATETIME, IN p_UpdateDate DATETIME, IN p_ExpireDate DATETIME)
BEGIN
    INSERT INTO CouponCodes (UserId, CampaignId, Code, IsUsed, UsedFor, UsedDate, CreateDate, UpdateDate, ExpireDate)
    VALUES (p_UserId, p_CampaignId, p_Code, IFNULL(p_IsUsed, 0), p_UsedFor, p_UsedDate, IFNULL(p_CreateDate, UTC_TIMESTAMP()), p_UpdateDate, p_ExpireDate);
    SET p_Id = LAST_INSERT_ID();
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS CouponCodes_Read;
DELIMITER //
CREATE PROCEDURE CouponCodes_Read(IN p_Id INT)
BEGIN
    SELECT Id, UserId, CampaignId, Code, IsUsed, UsedFor, UsedDate, CreateDate, UpdateDate, ExpireDate
      FROM CouponCodes WHERE Id = p_Id;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS CouponCodes_Update;
DELIMITER //
CREATE PROCEDURE CouponCodes_Update(IN p_Id INT, IN p_UserId INT, IN p_CampaignId INT, IN p_Code VARCHAR(100), IN p_IsUsed TINYINT(1),
    IN p_UsedFor VARCHAR(255), IN p_UsedDate DATETIME, IN p_CreateDate DATETIME, IN p_UpdateDate DATETIME, IN p_ExpireDate DATETIME)
BEGIN
    UPDATE CouponCodes SET UserId = p_UserId, CampaignId = p_CampaignId, Code = p_Code, IsUsed = IFNULL(p_IsUsed, 0),
        UsedFor = p_UsedFor, UsedDate = p_UsedDate, CreateDate = p_CreateDate, UpdateDate = p_UpdateDate, ExpireDate = p_ExpireDate
    WHERE Id = p_Id;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS CouponCodes_Delete;
DELIMITER //
CREATE PROCEDURE CouponCodes_Delete(IN p_Id INT)
BEGIN
    DELETE FROM CouponCodes WHERE Id = p_Id;
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- CRM (CRMProvider)
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS CRMRecord_Create;
DELIMITER //
CREATE PROCEDURE CRMRecord_Create(OUT p_RecordId INT, IN p_UserId INT, IN p_SupportUserId INT, IN p_RelationDate DATETIME,
    IN p_RelationType TINYINT UNSIGNED, IN p_Title VARCHAR(255), IN p_Description TEXT)
BEGIN
    INSERT INTO CRMRecord (UserId, SupportUserId, RelationDate, RelationType, Title, Description)
    VALUES (p_UserId, p_SupportUserId, p_RelationDate, p_RelationType, p_Title, p_Description);
    SET p_RecordId = LAST_INSERT_ID();
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS CRMRecord_Update;
DELIMITER //
CREATE PROCEDURE CRMRecord_Update(IN p_RecordId INT, IN p_UserId INT, IN p_SupportUserId INT, IN p_RelationDate DATETIME,
    IN p_RelationType TINYINT UNSIGNED, IN p_Title VARCHAR(255), IN p_Description TEXT)
BEGIN
    UPDATE CRMRecord SET UserId = p_UserId, SupportUserId = p_SupportUserId, RelationDate = p_RelationDate,
        RelationType = p_RelationType, Title = p_Title, Description = p_Description
    WHERE RecordId = p_RecordId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS CRMRecord_Delete;
DELIMITER //
CREATE PROCEDURE CRMRecord_Delete(IN p_RecordId INT)
BEGIN
    DELETE FROM CRMRecord WHERE RecordId = p_RecordId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS CRMRecord_Read;
DELIMITER //
CREATE PROCEDURE CRMRecord_Read(IN p_RecordId INT)
BEGIN
    SELECT RecordId, UserId, SupportUserId, RelationDate, RelationType, Title, Description
      FROM CRMRecord WHERE RecordId = p_RecordId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS CRMRecord_GetList_ByUserId;
DELIMITER //
CREATE PROCEDURE CRMRecord_GetList_ByUserId(IN p_UserId INT)
BEGIN
    SELECT RecordId, UserId, SupportUserId, RelationDate, RelationType, Title, Description
      FROM CRMRecord WHERE UserId = p_UserId ORDER BY RelationDate DESC, RecordId DESC;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS CRMDocument_Create;
DELIMITER //
CREATE PROCEDURE CRMDocument_Create(OUT p_DocumentId INT, IN p_RecordId INT, IN p_DocumentType TINYINT UNSIGNED,
    IN p_DocumentName VARCHAR(255), IN p_DocumentPath VARCHAR(1000))
BEGIN
    INSERT INTO CRMDocument (RecordId, DocumentType, DocumentName, DocumentPath)
    VALUES (p_RecordId, p_DocumentType, p_DocumentName, p_DocumentPath);
    SET p_DocumentId = LAST_INSERT_ID();
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS CRMDocument_Update;
DELIMITER //
CREATE PROCEDURE CRMDocument_Update(IN p_DocumentId INT, IN p_RecordId INT, IN p_DocumentType TINYINT UNSIGNED,
    IN p_DocumentName VARCHAR(255), IN p_DocumentPath VARCHAR(1000))
BEGIN
    UPDATE CRMDocument SET RecordId = p_RecordId, DocumentType = p_DocumentType, DocumentName = p_DocumentName,
        DocumentPath = p_DocumentPath
    WHERE DocumentId = p_DocumentId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS CRMDocument_Delete;
DELIMITER //
CREATE PROCEDURE CRMDocument_Delete(IN p_DocumentId INT)
BEGIN
    DELETE FROM CRMDocument WHERE DocumentId = p_DocumentId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS CRMDocument_Read;
DELIMITER //
CREATE PROCEDURE CRMDocument_Read(IN p_DocumentId INT)
BEGIN
    SELECT DocumentId, RecordId, DocumentType, DocumentName, DocumentPath FROM CRMDocument WHERE DocumentId = p_DocumentId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS CRMDocument_GetList_ByRecordId;
DELIMITER //
CREATE PROCEDURE CRMDocument_GetList_ByRecordId(IN p_RecordId INT)
BEGIN
    SELECT DocumentId, RecordId, DocumentType, DocumentName, DocumentPath FROM CRMDocument WHERE RecordId = p_RecordId ORDER BY DocumentId;
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- File reports (FileReport.Create): queues the request only.
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS FileReports_create;
DELIMITER //
CREATE PROCEDURE FileReports_create(IN p_UserId INT, IN p_ReportType INT, IN p_ConditionExpression TEXT)
BEGIN
    INSERT INTO FileReports (UserId, ReportType, ConditionExpression, CreateDate)
    VALUES (p_UserId, p_ReportType, p_ConditionExpression, UTC_TIMESTAMP());
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Draft messages (DraftMessageProvider)
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS DraftMessage_GetByUserId;
DELIMITER //
CREATE PROCEDURE DraftMessage_GetByUserId(IN p_UserId INT)
BEGIN
    -- A draft is a message saved and not published yet (MessageCategory Draft = 0; Messages is in 30_messages.sql).
    SELECT MessageId, Text, CreateDate FROM Messages WHERE UserId = p_UserId AND MessageCategory = 0 ORDER BY CreateDate DESC, MessageId DESC;
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- IYS brand settings (UserSettingsProvider.UserSettingsIYSOrg_Get / _InsertOrUpdate, called as
-- "exec [dbo].[iys_cfg_*_param] @UserId, ..." with positional arguments)
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS iys_cfg_get_param;
DELIMITER //
CREATE PROCEDURE iys_cfg_get_param(IN p_UserId INT)
BEGIN
    SELECT Id, UserId, IsActive, BrandCode, IYSCode, SmsIsActive, SmsBrandCode, SmsIYSCode, SmsPermissionStatus
      FROM UserSettingsIYSOrgBrands WHERE UserId = p_UserId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS iys_cfg_set_param;
DELIMITER //
CREATE PROCEDURE iys_cfg_set_param(IN p_UserId INT, IN p_IsActive TINYINT(1), IN p_BrandCode INT, IN p_IYSCode INT,
    IN p_SmsIsActive TINYINT(1), IN p_SmsBrandCode INT, IN p_SmsIYSCode INT, IN p_SmsPermissionStatus TINYINT UNSIGNED)
BEGIN
    INSERT INTO UserSettingsIYSOrgBrands (UserId, IsActive, BrandCode, IYSCode, SmsIsActive, SmsBrandCode, SmsIYSCode, SmsPermissionStatus)
    VALUES (p_UserId, p_IsActive, p_BrandCode, p_IYSCode, p_SmsIsActive, p_SmsBrandCode, p_SmsIYSCode, p_SmsPermissionStatus)
    ON DUPLICATE KEY UPDATE IsActive = p_IsActive, BrandCode = p_BrandCode, IYSCode = p_IYSCode, SmsIsActive = p_SmsIsActive,
        SmsBrandCode = p_SmsBrandCode, SmsIYSCode = p_SmsIYSCode, SmsPermissionStatus = p_SmsPermissionStatus;
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Seed data
-- ---------------------------------------------------------------------------------------------

-- Role names: the Role enum (src/Users/SMSCenter.Commons.cs).
INSERT IGNORE INTO Roles (RoleName, RoleComment) VALUES
    ('Everyone', 'Everyone'),
    ('Users', 'Users'),
    ('SubUser', 'Sub users'),
    ('Resellers', 'Resellers'),
    ('MainUser', 'Main users'),
    ('Admins', 'Administrators'),
    ('ThinSubUser', 'Thin sub users');

-- Time zone ids are IANA ids: the program runs under Mono on Linux, where
-- TimeZoneInfo.FindSystemTimeZoneById does not know Windows ids.
INSERT IGNORE INTO Countrys (CountryCode, CountryName, TelephoneCode, CultureCode, TimeZoneId) VALUES
    ('TR', 'Turkey', '90', 'tr-TR', 'Europe/Istanbul'),
    ('AZ', 'Azerbaijan', '994', 'az-Latn-AZ', 'Asia/Baku'),
    ('CY', 'Cyprus', '357', 'el-CY', 'Asia/Nicosia'),
    ('DE', 'Germany', '49', 'de-DE', 'Europe/Berlin'),
    ('FR', 'France', '33', 'fr-FR', 'Europe/Paris'),
    ('GB', 'United Kingdom', '44', 'en-GB', 'Europe/London'),
    ('NL', 'Netherlands', '31', 'nl-NL', 'Europe/Amsterdam'),
    ('US', 'United States', '1', 'en-US', 'America/New_York');

-- The system user Variables.SystemUser = "3501-admin": reseller 3501, user name "admin"
-- (= Variables.ResellerDefaultUserName, so it is also reseller 3501's admin account).
-- Password "admin", stored as CryptographyUtils.MD5Hash (lowercase hex MD5 of UTF-8).
INSERT IGNORE INTO Users (UserId, UserName, Password, IsClearPassWord, UserGroup, Name, Surname, Company, ResellerId,
    TimeZoneId, Culture, CountryCode, Gender, Email, Telephone, SecretQuestion, SecretAnswer, CreateDate, IsActive)
VALUES (100000001, 'admin', '21232f297a57a5a743894a0e4a801fc3', 0, 'F', 'System', 'Admin', '', 3501,
    'Europe/Istanbul', 'tr-tr', 'TR', 0, '', '', 0, '', UTC_TIMESTAMP(), 1);

INSERT IGNORE INTO UserRoles (UserId, RoleName) VALUES
    (100000001, 'Everyone'), (100000001, 'Users'), (100000001, 'Resellers'), (100000001, 'Admins');

-- UserId 0: the settings template InsertDefaultAdminUserSettings copies for a new reseller admin
-- (users of a reseller copy from that reseller's admin).
INSERT IGNORE INTO UserSettings (UserId, ConfigRouteRate, ConfigRouteGatewayGroup, ConfigDefaultMessagePriority,
    ConfigIsCanNegative, ConfigAvailableMessageTypes)
VALUES (0, 'Standard', 'Default', 'Normal', 0, ''),
       (100000001, 'Standard', 'Default', 'Normal', 0, '');

INSERT IGNORE INTO UserSettingsTcell (UserId) VALUES (100000001);
