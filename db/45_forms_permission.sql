USE smscenter_user;
-- Permission DB (Users.PermissionDb.PermissionDbProvider), User database: the short-number keyword messages of
-- both shell numbers (5650: IncomingMessages, 2313: IncomingMessages2313), the tariffs and add-on packs, and the
-- users' settings (UserPermissionSettings is in 21_user_users.sql; the 2313 shell has its own copy).
-- A keyword matches a user's ShortNumberKeyword (IYSType 1, stop) or OptInKeyword (IYSType 2, start).

-- Same shape as the incoming-messages area's table (read back by IncomingProvider's opt-out and İYS calls).
CREATE TABLE IF NOT EXISTS IncomingMessages (
    MessageId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NULL,
    IYSType TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Code VARCHAR(8) NULL,
    Channel VARCHAR(50) NULL,
    RouteKey VARCHAR(50) NULL,
    RemoteMsgId VARCHAR(50) NULL,
    CreateDate DATETIME NOT NULL DEFAULT UTC_TIMESTAMP(),
    ReciveDate DATETIME NULL,
    SendDate DATETIME NULL,
    ReadDate DATETIME NULL,
    PushDate DATETIME NULL,
    SenderAddress VARCHAR(50) NULL,
    RecipientAddress VARCHAR(50) NULL,
    MessageType TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Subject VARCHAR(255) NULL,
    Content VARCHAR(2048) NULL,
    KEY IX_IncomingMessages_UserId (UserId, PushDate),
    KEY IX_IncomingMessages_Code (Code),
    KEY IX_IncomingMessages_SenderAddress (SenderAddress)
);
CREATE TABLE IF NOT EXISTS IncomingMessages2313 LIKE IncomingMessages;
CREATE TABLE IF NOT EXISTS UserPermissionSettings2313 LIKE UserPermissionSettings;

CREATE TABLE IF NOT EXISTS PermissionDbTariff (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    TariffCode VARCHAR(50) NULL,
    TariffName VARCHAR(255) NULL,
    IsPermissionManagementSystemActive TINYINT(1) NULL,
    IsTabletAppActive TINYINT(1) NULL,
    IsFacebookAppActive TINYINT(1) NULL,
    IsOptOutShortLinkActive TINYINT(1) NULL,
    IsAddressbookWizardActive TINYINT(1) NULL,
    IsShortNumberServiceActive TINYINT(1) NULL,
    IsOptInServiceActive TINYINT(1) NULL,
    OptOutSmsLimit INT NULL,
    OverIncomingPrice DECIMAL(18,4) NULL,
    PackagePrice DECIMAL(18,4) NULL,
    RenewType VARCHAR(20) NULL,
    KEY IX_PermissionDbTariff_TariffCode (TariffCode)
);

CREATE TABLE IF NOT EXISTS PermissionAddPacks (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    SmsAmount INT NULL,
    Price DECIMAL(18,4) NULL
);

DROP PROCEDURE IF EXISTS PermissionDbTariff_Read;
DROP PROCEDURE IF EXISTS PermissionDbTariff_ReadByCode;
DROP PROCEDURE IF EXISTS PermissionDbTariff_GetList;
DROP PROCEDURE IF EXISTS PermissionAddPacks_Read;
DROP PROCEDURE IF EXISTS PermissionAddPacks_GetList;
DROP PROCEDURE IF EXISTS UserPermissionSettings_ReadByShortNumberKeyword;
DROP PROCEDURE IF EXISTS UserPermissionSettings_Update;
DROP PROCEDURE IF EXISTS UserPermissionSettings_Read_2313;
DROP PROCEDURE IF EXISTS UserPermissionSettings_ReadByShortNumberKeyword_2313_shell;
DROP PROCEDURE IF EXISTS UserPermissionSettings_Update_2313_shell;
DROP PROCEDURE IF EXISTS UserPermissionSettings_InsertIncomingMessage;
DROP PROCEDURE IF EXISTS UserPermissionSettings_InsertIncomingMessage_2313_shell;
DELIMITER //
CREATE PROCEDURE PermissionDbTariff_Read(IN p_Id INT)
BEGIN
    SELECT * FROM PermissionDbTariff WHERE Id = p_Id;
END //
CREATE PROCEDURE PermissionDbTariff_ReadByCode(IN p_TariffCode VARCHAR(50))
BEGIN
    SELECT * FROM PermissionDbTariff WHERE TariffCode = p_TariffCode;
END //
CREATE PROCEDURE PermissionDbTariff_GetList()
BEGIN
    SELECT * FROM PermissionDbTariff ORDER BY Id;
END //
CREATE PROCEDURE PermissionAddPacks_Read(IN p_Id INT)
BEGIN
    SELECT * FROM PermissionAddPacks WHERE Id = p_Id;
END //
CREATE PROCEDURE PermissionAddPacks_GetList()
BEGIN
    SELECT * FROM PermissionAddPacks ORDER BY SmsAmount;
END //
CREATE PROCEDURE UserPermissionSettings_ReadByShortNumberKeyword(IN p_ShortNumberKeyword VARCHAR(50))
BEGIN
    SELECT * FROM UserPermissionSettings WHERE ShortNumberKeyword = p_ShortNumberKeyword LIMIT 1;
END //
CREATE PROCEDURE UserPermissionSettings_Read_2313(IN p_UserId INT)
BEGIN
    SELECT * FROM UserPermissionSettings2313 WHERE UserId = p_UserId;
END //
CREATE PROCEDURE UserPermissionSettings_ReadByShortNumberKeyword_2313_shell(IN p_ShortNumberKeyword VARCHAR(50))
BEGIN
    SELECT * FROM UserPermissionSettings2313 WHERE ShortNumberKeyword = p_ShortNumberKeyword LIMIT 1;
END //
-- Writes every setting but EmergencyKeyword; a user without a row gets one.
CREATE PROCEDURE UserPermissionSettings_Update(IN p_UserId INT, IN p_PermissionTariffId TINYINT UNSIGNED,
    IN p_permissionTariffRenewType VARCHAR(20), IN p_IsPermissionManagementSystemActive TINYINT(1), IN p_IsTabletAppActive TINYINT(1),
    IN p_IsFacebookAppActive TINYINT(1), IN p_IsOptOutShortLinkActive TINYINT(1), IN p_IsAddressbookWizardActive TINYINT(1),
    IN p_IsShortNumberServiceActive TINYINT(1), IN p_IsOptInServiceActive TINYINT(1), IN p_ShortNumberIncomingLimit INT,
    IN p_ShortNumberThisMonthIncomingCount INT, IN p_ShortNumberThisYearIncomingCount INT, IN p_ShortNumberLastIncomingDate DATETIME,
    IN p_ShortNumberKeyword VARCHAR(50), IN p_OptInKeyword VARCHAR(50), IN p_OverIncoming INT, IN p_OverIncomingAllowed TINYINT(1),
    IN p_OverIncomingPrice DECIMAL(18,4), IN p_ShortLinkPrefix VARCHAR(100), IN p_ShortNumberPrefix VARCHAR(100), IN p_OptInPrefix VARCHAR(100),
    IN p_OptInAutoReplyText VARCHAR(1000), IN p_OptOutAutoReplyText VARCHAR(1000), IN p_OptInEmailRequired TINYINT(1),
    IN p_Orginator VARCHAR(50), IN p_TariffActivationDate DATETIME, IN p_TariffExpireDate DATETIME, IN p_IsMobileAppActive TINYINT(1))
BEGIN
    INSERT IGNORE INTO UserPermissionSettings (UserId) VALUES (p_UserId);
    UPDATE UserPermissionSettings SET PermissionTariffId = p_PermissionTariffId, PermissionTariffRenewType = p_permissionTariffRenewType,
        IsPermissionManagementSystemActive = p_IsPermissionManagementSystemActive, IsTabletAppActive = p_IsTabletAppActive,
        IsFacebookAppActive = p_IsFacebookAppActive, IsOptOutShortLinkActive = p_IsOptOutShortLinkActive,
        IsAddressbookWizardActive = p_IsAddressbookWizardActive, IsShortNumberServiceActive = p_IsShortNumberServiceActive,
        IsOptInServiceActive = p_IsOptInServiceActive, ShortNumberIncomingLimit = p_ShortNumberIncomingLimit,
        ShortNumberThisMonthIncomingCount = p_ShortNumberThisMonthIncomingCount, ShortNumberThisYearIncomingCount = p_ShortNumberThisYearIncomingCount,
        ShortNumberLastIncomingDate = p_ShortNumberLastIncomingDate, ShortNumberKeyword = p_ShortNumberKeyword, OptInKeyword = p_OptInKeyword,
        OverIncoming = p_OverIncoming, OverIncomingAllowed = p_OverIncomingAllowed, OverIncomingPrice = p_OverIncomingPrice,
        ShortLinkPrefix = p_ShortLinkPrefix, ShortNumberPrefix = p_ShortNumberPrefix, OptInPrefix = p_OptInPrefix,
        OptInAutoReplyText = p_OptInAutoReplyText, OptOutAutoReplyText = p_OptOutAutoReplyText, OptInEmailRequired = p_OptInEmailRequired,
        Orginator = p_Orginator, TariffActivationDate = p_TariffActivationDate, TariffExpireDate = p_TariffExpireDate,
        IsMobileAppActive = p_IsMobileAppActive
     WHERE UserId = p_UserId;
END //
CREATE PROCEDURE UserPermissionSettings_Update_2313_shell(IN p_UserId INT, IN p_PermissionTariffId TINYINT UNSIGNED,
    IN p_permissionTariffRenewType VARCHAR(20), IN p_IsPermissionManagementSystemActive TINYINT(1), IN p_IsTabletAppActive TINYINT(1),
    IN p_IsFacebookAppActive TINYINT(1), IN p_IsOptOutShortLinkActive TINYINT(1), IN p_IsAddressbookWizardActive TINYINT(1),
    IN p_IsShortNumberServiceActive TINYINT(1), IN p_IsOptInServiceActive TINYINT(1), IN p_ShortNumberIncomingLimit INT,
    IN p_ShortNumberThisMonthIncomingCount INT, IN p_ShortNumberThisYearIncomingCount INT, IN p_ShortNumberLastIncomingDate DATETIME,
    IN p_ShortNumberKeyword VARCHAR(50), IN p_OptInKeyword VARCHAR(50), IN p_OverIncoming INT, IN p_OverIncomingAllowed TINYINT(1),
    IN p_OverIncomingPrice DECIMAL(18,4), IN p_ShortLinkPrefix VARCHAR(100), IN p_ShortNumberPrefix VARCHAR(100), IN p_OptInPrefix VARCHAR(100),
    IN p_OptInAutoReplyText VARCHAR(1000), IN p_OptOutAutoReplyText VARCHAR(1000), IN p_OptInEmailRequired TINYINT(1),
    IN p_Orginator VARCHAR(50), IN p_TariffActivationDate DATETIME, IN p_TariffExpireDate DATETIME, IN p_IsMobileAppActive TINYINT(1))
BEGIN
    INSERT IGNORE INTO UserPermissionSettings2313 (UserId) VALUES (p_UserId);
    UPDATE UserPermissionSettings2313 SET PermissionTariffId = p_PermissionTariffId, PermissionTariffRenewType = p_permissionTariffRenewType,
        IsPermissionManagementSystemActive = p_IsPermissionManagementSystemActive, IsTabletAppActive = p_IsTabletAppActive,
        IsFacebookAppActive = p_IsFacebookAppActive, IsOptOutShortLinkActive = p_IsOptOutShortLinkActive,
        IsAddressbookWizardActive = p_IsAddressbookWizardActive, IsShortNumberServiceActive = p_IsShortNumberServiceActive,
        IsOptInServiceActive = p_IsOptInServiceActive, ShortNumberIncomingLimit = p_ShortNumberIncomingLimit,
        ShortNumberThisMonthIncomingCount = p_ShortNumberThisMonthIncomingCount, ShortNumberThisYearIncomingCount = p_ShortNumberThisYearIncomingCount,
        ShortNumberLastIncomingDate = p_ShortNumberLastIncomingDate, ShortNumberKeyword = p_ShortNumberKeyword, OptInKeyword = p_OptInKeyword,
        OverIncoming = p_OverIncoming, OverIncomingAllowed = p_OverIncomingAllowed, OverIncomingPrice = p_OverIncomingPrice,
        ShortLinkPrefix = p_ShortLinkPrefix, ShortNumberPrefix = p_ShortNumberPrefix, OptInPrefix = p_OptInPrefix,
        OptInAutoReplyText = p_OptInAutoReplyText, OptOutAutoReplyText = p_OptOutAutoReplyText, OptInEmailRequired = p_OptInEmailRequired,
        Orginator = p_Orginator, TariffActivationDate = p_TariffActivationDate, TariffExpireDate = p_TariffExpireDate,
        IsMobileAppActive = p_IsMobileAppActive
     WHERE UserId = p_UserId;
END //
-- A message whose keyword belongs to a user is stored for that user with a new 8-character code, and the
-- user's short-number counters move on (month and year counters start again in a new month or year); the
-- user id, type, code and message id come back. A keyword that matches no user stores nothing (0 rows).
CREATE PROCEDURE UserPermissionSettings_InsertIncomingMessage(INOUT p_MessageId INT, INOUT p_UserId INT,
    INOUT p_IYSType TINYINT UNSIGNED, INOUT p_Code VARCHAR(8), IN p_Keyword VARCHAR(50), IN p_Channel VARCHAR(50),
    IN p_RemoteMsgId VARCHAR(50), IN p_ReciveDate DATETIME, IN p_SendDate DATETIME, IN p_SenderAddress VARCHAR(50),
    IN p_RecipientAddress VARCHAR(50), IN p_Subject VARCHAR(255), IN p_Content VARCHAR(2048))
BEGIN
    DECLARE v_UserId INT DEFAULT (SELECT UserId FROM UserPermissionSettings
        WHERE ShortNumberKeyword = p_Keyword OR OptInKeyword = p_Keyword ORDER BY UserId LIMIT 1);
    IF v_UserId IS NOT NULL THEN
        SELECT v_UserId, IF(OptInKeyword = p_Keyword, 2, 1), UPPER(LEFT(MD5(UUID()), 8))
          INTO p_UserId, p_IYSType, p_Code FROM UserPermissionSettings WHERE UserId = v_UserId;
        UPDATE UserPermissionSettings SET
            ShortNumberThisMonthIncomingCount = IF(DATE_FORMAT(ShortNumberLastIncomingDate, '%Y%m') = DATE_FORMAT(UTC_TIMESTAMP(), '%Y%m'),
                IFNULL(ShortNumberThisMonthIncomingCount, 0), 0) + 1,
            ShortNumberThisYearIncomingCount = IF(YEAR(ShortNumberLastIncomingDate) = YEAR(UTC_TIMESTAMP()),
                IFNULL(ShortNumberThisYearIncomingCount, 0), 0) + 1,
            ShortNumberLastIncomingDate = UTC_TIMESTAMP()
         WHERE UserId = v_UserId;
        INSERT INTO IncomingMessages (UserId, IYSType, Code, Channel, RouteKey, RemoteMsgId, CreateDate, ReciveDate, SendDate,
            SenderAddress, RecipientAddress, MessageType, Subject, Content)
        VALUES (v_UserId, p_IYSType, p_Code, p_Channel, p_Keyword, IFNULL(p_RemoteMsgId, ''), UTC_TIMESTAMP(), p_ReciveDate, p_SendDate,
            p_SenderAddress, p_RecipientAddress, 0, IFNULL(p_Subject, ''), IFNULL(p_Content, ''));
        SET p_MessageId = LAST_INSERT_ID();
    END IF;
END //
CREATE PROCEDURE UserPermissionSettings_InsertIncomingMessage_2313_shell(INOUT p_MessageId INT, INOUT p_UserId INT,
    INOUT p_IYSType TINYINT UNSIGNED, INOUT p_Code VARCHAR(8), IN p_Keyword VARCHAR(50), IN p_Channel VARCHAR(50),
    IN p_RemoteMsgId VARCHAR(50), IN p_ReciveDate DATETIME, IN p_SendDate DATETIME, IN p_SenderAddress VARCHAR(50),
    IN p_RecipientAddress VARCHAR(50), IN p_Subject VARCHAR(255), IN p_Content VARCHAR(2048))
BEGIN
    DECLARE v_UserId INT DEFAULT (SELECT UserId FROM UserPermissionSettings2313
        WHERE ShortNumberKeyword = p_Keyword OR OptInKeyword = p_Keyword ORDER BY UserId LIMIT 1);
    IF v_UserId IS NOT NULL THEN
        SELECT v_UserId, IF(OptInKeyword = p_Keyword, 2, 1), UPPER(LEFT(MD5(UUID()), 8))
          INTO p_UserId, p_IYSType, p_Code FROM UserPermissionSettings2313 WHERE UserId = v_UserId;
        UPDATE UserPermissionSettings2313 SET
            ShortNumberThisMonthIncomingCount = IF(DATE_FORMAT(ShortNumberLastIncomingDate, '%Y%m') = DATE_FORMAT(UTC_TIMESTAMP(), '%Y%m'),
                IFNULL(ShortNumberThisMonthIncomingCount, 0), 0) + 1,
            ShortNumberThisYearIncomingCount = IF(YEAR(ShortNumberLastIncomingDate) = YEAR(UTC_TIMESTAMP()),
                IFNULL(ShortNumberThisYearIncomingCount, 0), 0) + 1,
            ShortNumberLastIncomingDate = UTC_TIMESTAMP()
         WHERE UserId = v_UserId;
        INSERT INTO IncomingMessages2313 (UserId, IYSType, Code, Channel, RouteKey, RemoteMsgId, CreateDate, ReciveDate, SendDate,
            SenderAddress, RecipientAddress, MessageType, Subject, Content)
        VALUES (v_UserId, p_IYSType, p_Code, p_Channel, p_Keyword, IFNULL(p_RemoteMsgId, ''), UTC_TIMESTAMP(), p_ReciveDate, p_SendDate,
            p_SenderAddress, p_RecipientAddress, 0, IFNULL(p_Subject, ''), IFNULL(p_Content, ''));
        SET p_MessageId = LAST_INSERT_ID();
    END IF;
END //
DELIMITER ;

USE smscenter;
-- Emergency DB (Users.EmergencyDb.EmergencyDbProvider), System database. A reply to a user's emergency message
-- is kept with the message it answers (OrgMessageId: the user's latest message to the sender; the locations'
-- JobId); the locations name the emergency message (JobId) and its recipient (RecipientId: MessageRecipients.OrderId).
CREATE TABLE IF NOT EXISTS EmergencyIncomingMessages (
    MessageId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NULL,
    Keyword VARCHAR(50) NULL,
    Code VARCHAR(8) NULL,
    OrgMessageId INT NOT NULL DEFAULT 0,
    Channel VARCHAR(50) NULL,
    RemoteMsgId VARCHAR(50) NULL,
    CreateDate DATETIME NOT NULL,
    ReciveDate DATETIME NULL,
    SendDate DATETIME NULL,
    SenderAddress VARCHAR(50) NULL,
    RecipientAddress VARCHAR(50) NULL,
    Subject VARCHAR(255) NULL,
    Content VARCHAR(2048) NULL
);

CREATE TABLE IF NOT EXISTS EmergencyMessageLocations (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    JobId INT NULL,
    RecipientId INT NULL,
    Title VARCHAR(255) NULL,
    Latitude DECIMAL(12,8) NULL,
    Longitude DECIMAL(12,8) NULL,
    RecivedDate DATETIME NULL,
    KEY IX_EmergencyMessageLocations_Job (JobId, RecipientId)
);

DROP PROCEDURE IF EXISTS EmergencyProvider_InsertIncomingMessage;
DROP PROCEDURE IF EXISTS usp_EmergencyMessageLocations_Create;
DROP PROCEDURE IF EXISTS usp_EmergencyMessageLocations_Read;
DROP PROCEDURE IF EXISTS usp_EmergencyMessageLocations_Update;
DROP PROCEDURE IF EXISTS usp_EmergencyMessageLocations_Delete;
DROP PROCEDURE IF EXISTS usp_EmergencyMessageLocations_GetByRecipientId;
DROP PROCEDURE IF EXISTS usp_EmergencyMessageLocations_GetByJobId;
DROP PROCEDURE IF EXISTS usp_EmergencyMessageLocations_GetJobId;
DELIMITER //
-- Stores the reply with a new code; the auto reply is the user's IncomingAutoReplyMesageText, when it has one.
CREATE PROCEDURE EmergencyProvider_InsertIncomingMessage(INOUT p_MessageId INT, INOUT p_Code VARCHAR(8),
    INOUT p_AutoReply TINYINT(1), INOUT p_Message VARCHAR(1000), INOUT p_OrgMessageId INT, IN p_ActUserId INT,
    IN p_Keyword VARCHAR(50), IN p_Channel VARCHAR(50), IN p_RemoteMsgId VARCHAR(50), IN p_ReciveDate DATETIME,
    IN p_SendDate DATETIME, IN p_SenderAddress VARCHAR(50), IN p_RecipientAddress VARCHAR(50), IN p_Subject VARCHAR(255),
    IN p_Content VARCHAR(2048))
BEGIN
    SET p_OrgMessageId = IFNULL((SELECT MAX(m.MessageId) FROM Messages m JOIN MessageRecipients r ON r.MessageId = m.MessageId
        WHERE m.UserId = p_ActUserId AND (r.Address = p_SenderAddress OR r.FixedAddress = p_SenderAddress)), 0);
    SET p_Message = IFNULL((SELECT IncomingAutoReplyMesageText FROM UserSettings WHERE UserId = p_ActUserId), '');
    SET p_AutoReply = p_Message <> '';
    SET p_Code = UPPER(LEFT(MD5(UUID()), 8));
    INSERT INTO EmergencyIncomingMessages (UserId, Keyword, Code, OrgMessageId, Channel, RemoteMsgId, CreateDate, ReciveDate,
        SendDate, SenderAddress, RecipientAddress, Subject, Content)
    VALUES (p_ActUserId, p_Keyword, p_Code, p_OrgMessageId, p_Channel, p_RemoteMsgId, UTC_TIMESTAMP(), p_ReciveDate,
        p_SendDate, p_SenderAddress, p_RecipientAddress, p_Subject, p_Content);
    SET p_MessageId = LAST_INSERT_ID();
END //
CREATE PROCEDURE usp_EmergencyMessageLocations_Create(OUT p_Id INT, IN p_JobId INT, IN p_RecipientId INT, IN p_Title VARCHAR(255),
    IN p_Latitude DECIMAL(12,8), IN p_Longitude DECIMAL(12,8), IN p_RecivedDate DATETIME)
BEGIN
    INSERT INTO EmergencyMessageLocations (JobId, RecipientId, Title, Latitude, Longitude, RecivedDate)
    VALUES (p_JobId, p_RecipientId, p_Title, p_Latitude, p_Longitude, p_RecivedDate);
    SET p_Id = LAST_INSERT_ID();
END //
-- The sender of a location is the emergency message's recipient.
CREATE PROCEDURE usp_EmergencyMessageLocations_Read(IN p_Id INT)
BEGIN
    SELECT l.*, r.Address AS SenderAddress, r.FriendlyName AS SenderName FROM EmergencyMessageLocations l
      LEFT JOIN MessageRecipients r ON r.MessageId = l.JobId AND r.OrderId = l.RecipientId WHERE l.Id = p_Id;
END //
CREATE PROCEDURE usp_EmergencyMessageLocations_Update(INOUT p_Id INT, IN p_JobId INT, IN p_RecipientId INT, IN p_Title VARCHAR(255),
    IN p_Latitude DECIMAL(12,8), IN p_Longitude DECIMAL(12,8), IN p_RecivedDate DATETIME)
BEGIN
    UPDATE EmergencyMessageLocations SET JobId = p_JobId, RecipientId = p_RecipientId, Title = p_Title, Latitude = p_Latitude,
        Longitude = p_Longitude, RecivedDate = p_RecivedDate WHERE Id = p_Id;
END //
CREATE PROCEDURE usp_EmergencyMessageLocations_Delete(IN p_Id INT)
BEGIN
    DELETE FROM EmergencyMessageLocations WHERE Id = p_Id;
END //
CREATE PROCEDURE usp_EmergencyMessageLocations_GetByRecipientId(IN p_JobId INT, IN p_RecipientId INT)
BEGIN
    SELECT l.*, r.Address AS SenderAddress, r.FriendlyName AS SenderName FROM EmergencyMessageLocations l
      LEFT JOIN MessageRecipients r ON r.MessageId = l.JobId AND r.OrderId = l.RecipientId
     WHERE l.JobId = p_JobId AND l.RecipientId = p_RecipientId ORDER BY l.Id;
END //
CREATE PROCEDURE usp_EmergencyMessageLocations_GetByJobId(IN p_JobId INT)
BEGIN
    SELECT l.*, r.Address AS SenderAddress, r.FriendlyName AS SenderName FROM EmergencyMessageLocations l
      LEFT JOIN MessageRecipients r ON r.MessageId = l.JobId AND r.OrderId = l.RecipientId
     WHERE l.JobId = p_JobId ORDER BY l.Id;
END //
-- The emergency message a reply answers.
CREATE PROCEDURE usp_EmergencyMessageLocations_GetJobId(IN p_MessageId INT)
BEGIN
    SELECT OrgMessageId AS JobId FROM EmergencyIncomingMessages WHERE MessageId = p_MessageId;
END //
DELIMITER ;

-- Permit request forms (Users.PermitRequestForms) and agreement request forms (Users.AgreementRequestForms), System
-- database: the form, its fields and its agents. A form's submitted recipients wait in the AddressBook *_Temp tables
-- (read here through *_Temp_Read) until they are moved into the form's list.
CREATE TABLE IF NOT EXISTS PermitRequestForms (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL,
    ListId INT NULL,
    Name VARCHAR(255) NULL,
    IsActive TINYINT(1) NULL,
    CommercialAgreement TEXT NULL,
    CustomAgreement TEXT NULL,
    LogoPath VARCHAR(500) NULL,
    ThankYouText TEXT NULL,
    CreateDate DATETIME NULL,
    UpdateDate DATETIME NULL,
    BeforeSMS TEXT NULL,
    AfterSMS TEXT NULL,
    SplittedPermission TINYINT(1) NULL,
    IsDefault TINYINT(1) NOT NULL DEFAULT 0,
    TTL INT NULL,
    InsertStoreInput TINYINT(1) NULL,
    StoreLabelName VARCHAR(255) NULL,
    CanUserChangeStore TINYINT(1) NULL,
    KVKKPermissionText TEXT NULL,
    IYSPermissionText TEXT NULL,
    FormType TINYINT UNSIGNED NULL,
    RequestFormTitle VARCHAR(500) NULL,
    CustomAgreementTitle VARCHAR(500) NULL,
    QRCodeTitle VARCHAR(500) NULL,
    Theme VARCHAR(100) NULL,
    KEY IX_PermitRequestForms_UserId (UserId)
);
CREATE TABLE IF NOT EXISTS PermitRequestFormField (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PermitRequestFormId INT NOT NULL,
    IsMandatory TINYINT(1) NULL,
    LineNumber INT NULL,
    CustomFieldId INT NULL,
    AddressListRecipientColumnName VARCHAR(100) NULL,
    KEY IX_PermitRequestFormField_Form (PermitRequestFormId)
);
CREATE TABLE IF NOT EXISTS PermitRequestFormAgentRel (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    AgentId INT NOT NULL,
    FormId INT NOT NULL,
    KEY IX_PermitRequestFormAgentRel_Form (FormId),
    KEY IX_PermitRequestFormAgentRel_Agent (AgentId)
);
CREATE TABLE IF NOT EXISTS AgreementRequestForms (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL,
    ListId INT NULL,
    Name VARCHAR(255) NULL,
    IsActive TINYINT(1) NULL,
    CommercialAgreement TEXT NULL,
    CustomAgreement TEXT NULL,
    LogoPath VARCHAR(500) NULL,
    CreateDate DATETIME NULL,
    UpdateDate DATETIME NULL,
    AfterSMS TEXT NULL,
    SplittedPermission TINYINT(1) NULL,
    TTL INT NULL,
    InsertStoreInput TINYINT(1) NULL,
    StoreLabelName VARCHAR(255) NULL,
    CanUserChangeStore TINYINT(1) NULL,
    KVKKPermissionText TEXT NULL,
    IYSPermissionText TEXT NULL,
    FormType TINYINT UNSIGNED NULL,
    RequestFormTitle VARCHAR(500) NULL,
    CustomAgreementTitle VARCHAR(500) NULL,
    IsFa2Active TINYINT(1) NULL,
    IsAllPageSignature TINYINT(1) NULL,
    KEY IX_AgreementRequestForms_UserId (UserId)
);
CREATE TABLE IF NOT EXISTS AgreementRequestFormField (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    AgreementRequestFormId INT NOT NULL,
    IsMandatory TINYINT(1) NULL,
    LineNumber INT NULL,
    CustomFieldId INT NULL,
    AddressListRecipientColumnName VARCHAR(100) NULL,
    KEY IX_AgreementRequestFormField_Form (AgreementRequestFormId)
);
CREATE TABLE IF NOT EXISTS AgreementRequestFormAgentRel (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    AgentId INT NOT NULL,
    FormId INT NOT NULL,
    KEY IX_AgreementRequestFormAgentRel_Form (FormId),
    KEY IX_AgreementRequestFormAgentRel_Agent (AgentId)
);

DROP PROCEDURE IF EXISTS PermitRequestForms_Create;
DROP PROCEDURE IF EXISTS PermitRequestForms_Read;
DROP PROCEDURE IF EXISTS PermitRequestForms_Update;
DROP PROCEDURE IF EXISTS PermitRequestForms_Delete;
DROP PROCEDURE IF EXISTS PermitRequestForms_GetByUserId;
DROP PROCEDURE IF EXISTS PermitRequestForms_GetByAgentRel;
DROP PROCEDURE IF EXISTS PermitRequestForms_MakeDefault;
DROP PROCEDURE IF EXISTS PermitRequestFormField_Create;
DROP PROCEDURE IF EXISTS PermitRequestFormField_Read;
DROP PROCEDURE IF EXISTS PermitRequestFormField_Update;
DROP PROCEDURE IF EXISTS PermitRequestFormField_Delete;
DROP PROCEDURE IF EXISTS PermitRequestFormField_GetByPermitRequestFormId;
DROP PROCEDURE IF EXISTS PermitRequestFormField_DeleteByPermitRequestFormId;
DROP PROCEDURE IF EXISTS PermitRequestFormAgentRel_Create;
DROP PROCEDURE IF EXISTS PermitRequestFormAgentRel_Read;
DROP PROCEDURE IF EXISTS PermitRequestFormAgentRel_Update;
DROP PROCEDURE IF EXISTS PermitRequestFormAgentRel_Delete;
DROP PROCEDURE IF EXISTS PermitRequestFormAgentRel_GetByPermitRequestFormId;
DROP PROCEDURE IF EXISTS PermitRequestFormAgentRel_DeleteByPermitRequestFormId;
DROP PROCEDURE IF EXISTS PermitRequestFormRecipient_Temp_Read;
DROP PROCEDURE IF EXISTS AgreementRequestForms_Create;
DROP PROCEDURE IF EXISTS AgreementRequestForms_Read;
DROP PROCEDURE IF EXISTS AgreementRequestForms_Update;
DROP PROCEDURE IF EXISTS AgreementRequestForms_Delete;
DROP PROCEDURE IF EXISTS AgreementRequestForms_GetByUserId;
DROP PROCEDURE IF EXISTS AgreementRequestForms_GetByAgentRel;
DROP PROCEDURE IF EXISTS AgreementRequestFormField_Create;
DROP PROCEDURE IF EXISTS AgreementRequestFormField_Read;
DROP PROCEDURE IF EXISTS AgreementRequestFormField_Update;
DROP PROCEDURE IF EXISTS AgreementRequestFormField_Delete;
DROP PROCEDURE IF EXISTS AgreementRequestFormField_GetByFormId;
DROP PROCEDURE IF EXISTS AgreementRequestFormField_DeleteByFormId;
DROP PROCEDURE IF EXISTS AgreementRequestFormAgentRel_Create;
DROP PROCEDURE IF EXISTS AgreementRequestFormAgentRel_Read;
DROP PROCEDURE IF EXISTS AgreementRequestFormAgentRel_Update;
DROP PROCEDURE IF EXISTS AgreementRequestFormAgentRel_Delete;
DROP PROCEDURE IF EXISTS AgreementRequestFormAgentRel_GetByFormId;
DROP PROCEDURE IF EXISTS AgreementRequestFormAgentRel_DeleteByFormId;
DROP PROCEDURE IF EXISTS AgreementRequestFormRecipient_Temp_Read;
DELIMITER //
CREATE PROCEDURE PermitRequestForms_Create(OUT p_Id INT, IN p_UserId INT, IN p_ListId INT, IN p_Name VARCHAR(255), IN p_IsActive TINYINT(1),
    IN p_CommercialAgreement TEXT, IN p_CustomAgreement TEXT, IN p_LogoPath VARCHAR(500), IN p_ThankYouText TEXT, IN p_CreateDate DATETIME,
    IN p_AfterSMS TEXT, IN p_BeforeSMS TEXT, IN p_SplittedPermission TINYINT(1), IN p_TTL INT, IN p_InsertStoreInput TINYINT(1),
    IN p_StoreLabelName VARCHAR(255), IN p_KVKKPermissionText TEXT, IN p_IYSPermissionText TEXT, IN p_FormType TINYINT UNSIGNED,
    IN p_RequestFormTitle VARCHAR(500), IN p_CustomAgreementTitle VARCHAR(500), IN p_QRCodeTitle VARCHAR(500), IN p_Theme VARCHAR(100))
BEGIN
    INSERT INTO PermitRequestForms (UserId, ListId, Name, IsActive, CommercialAgreement, CustomAgreement, LogoPath, ThankYouText, CreateDate,
        AfterSMS, BeforeSMS, SplittedPermission, TTL, InsertStoreInput, StoreLabelName, KVKKPermissionText, IYSPermissionText, FormType,
        RequestFormTitle, CustomAgreementTitle, QRCodeTitle, Theme)
    VALUES (p_UserId, p_ListId, p_Name, p_IsActive, p_CommercialAgreement, p_CustomAgreement, p_LogoPath, p_ThankYouText,
        IFNULL(p_CreateDate, UTC_TIMESTAMP()), p_AfterSMS, p_BeforeSMS, p_SplittedPermission, p_TTL, p_InsertStoreInput, p_StoreLabelName,
        p_KVKKPermissionText, p_IYSPermissionText, p_FormType, p_RequestFormTitle, p_CustomAgreementTitle, p_QRCodeTitle, p_Theme);
    SET p_Id = LAST_INSERT_ID();
END //
CREATE PROCEDURE PermitRequestForms_Read(IN p_Id INT)
BEGIN
    SELECT * FROM PermitRequestForms WHERE Id = p_Id;
END //
CREATE PROCEDURE PermitRequestForms_Update(IN p_Id INT, IN p_UserId INT, IN p_ListId INT, IN p_Name VARCHAR(255), IN p_IsActive TINYINT(1),
    IN p_CommercialAgreement TEXT, IN p_CustomAgreement TEXT, IN p_LogoPath VARCHAR(500), IN p_ThankYouText TEXT, IN p_CreateDate DATETIME,
    IN p_UpdateDate DATETIME, IN p_AfterSMS TEXT, IN p_BeforeSMS TEXT, IN p_SplittedPermission TINYINT(1), IN p_InsertStoreInput TINYINT(1),
    IN p_StoreLabelName VARCHAR(255), IN p_CanUserChangeStore TINYINT(1), IN p_KVKKPermissionText TEXT, IN p_IYSPermissionText TEXT,
    IN p_FormType TINYINT UNSIGNED, IN p_RequestFormTitle VARCHAR(500), IN p_CustomAgreementTitle VARCHAR(500), IN p_QRCodeTitle VARCHAR(500),
    IN p_Theme VARCHAR(100))
BEGIN
    UPDATE PermitRequestForms SET UserId = p_UserId, ListId = p_ListId, Name = p_Name, IsActive = p_IsActive,
        CommercialAgreement = p_CommercialAgreement, CustomAgreement = p_CustomAgreement, LogoPath = p_LogoPath, ThankYouText = p_ThankYouText,
        CreateDate = IFNULL(p_CreateDate, CreateDate), UpdateDate = IFNULL(p_UpdateDate, UTC_TIMESTAMP()), AfterSMS = p_AfterSMS,
        BeforeSMS = p_BeforeSMS, SplittedPermission = p_SplittedPermission, InsertStoreInput = p_InsertStoreInput,
        StoreLabelName = p_StoreLabelName, CanUserChangeStore = p_CanUserChangeStore, KVKKPermissionText = p_KVKKPermissionText,
        IYSPermissionText = p_IYSPermissionText, FormType = p_FormType, RequestFormTitle = p_RequestFormTitle,
        CustomAgreementTitle = p_CustomAgreementTitle, QRCodeTitle = p_QRCodeTitle, Theme = p_Theme
     WHERE Id = p_Id;
END //
CREATE PROCEDURE PermitRequestForms_Delete(IN p_Id INT)
BEGIN
    DELETE FROM PermitRequestForms WHERE Id = p_Id;
END //
CREATE PROCEDURE PermitRequestForms_GetByUserId(IN p_UserId INT)
BEGIN
    SELECT * FROM PermitRequestForms WHERE UserId = p_UserId ORDER BY Id;
END //
CREATE PROCEDURE PermitRequestForms_GetByAgentRel(IN p_AgentId INT)
BEGIN
    SELECT f.* FROM PermitRequestForms f JOIN PermitRequestFormAgentRel r ON r.FormId = f.Id WHERE r.AgentId = p_AgentId ORDER BY f.Id;
END //
-- The one default form among the user's forms.
CREATE PROCEDURE PermitRequestForms_MakeDefault(IN p_Id INT, IN p_UserId INT)
BEGIN
    UPDATE PermitRequestForms SET IsDefault = (Id = p_Id) WHERE UserId = p_UserId;
END //
CREATE PROCEDURE PermitRequestFormField_Create(OUT p_Id INT, IN p_PermitRequestFormId INT, IN p_IsMandatory TINYINT(1), IN p_LineNumber INT,
    IN p_CustomFieldId INT, IN p_AddressListRecipientColumnName VARCHAR(100))
BEGIN
    INSERT INTO PermitRequestFormField (PermitRequestFormId, IsMandatory, LineNumber, CustomFieldId, AddressListRecipientColumnName)
    VALUES (p_PermitRequestFormId, p_IsMandatory, p_LineNumber, p_CustomFieldId, p_AddressListRecipientColumnName);
    SET p_Id = LAST_INSERT_ID();
END //
CREATE PROCEDURE PermitRequestFormField_Read(IN p_Id INT)
BEGIN
    SELECT * FROM PermitRequestFormField WHERE Id = p_Id;
END //
CREATE PROCEDURE PermitRequestFormField_Update(IN p_Id INT, IN p_PermitRequestFormId INT, IN p_IsMandatory TINYINT(1), IN p_LineNumber INT,
    IN p_CustomFieldId INT, IN p_AddressListRecipientColumnName VARCHAR(100))
BEGIN
    UPDATE PermitRequestFormField SET PermitRequestFormId = p_PermitRequestFormId, IsMandatory = p_IsMandatory, LineNumber = p_LineNumber,
        CustomFieldId = p_CustomFieldId, AddressListRecipientColumnName = p_AddressListRecipientColumnName WHERE Id = p_Id;
END //
CREATE PROCEDURE PermitRequestFormField_Delete(IN p_Id INT)
BEGIN
    DELETE FROM PermitRequestFormField WHERE Id = p_Id;
END //
CREATE PROCEDURE PermitRequestFormField_GetByPermitRequestFormId(IN p_PermitRequestFormId INT)
BEGIN
    SELECT * FROM PermitRequestFormField WHERE PermitRequestFormId = p_PermitRequestFormId ORDER BY LineNumber, Id;
END //
CREATE PROCEDURE PermitRequestFormField_DeleteByPermitRequestFormId(IN p_PermitRequestFormId INT)
BEGIN
    DELETE FROM PermitRequestFormField WHERE PermitRequestFormId = p_PermitRequestFormId;
END //
CREATE PROCEDURE PermitRequestFormAgentRel_Create(OUT p_Id INT, IN p_AgentId INT, IN p_FormId INT)
BEGIN
    INSERT INTO PermitRequestFormAgentRel (AgentId, FormId) VALUES (p_AgentId, p_FormId);
    SET p_Id = LAST_INSERT_ID();
END //
CREATE PROCEDURE PermitRequestFormAgentRel_Read(IN p_Id INT)
BEGIN
    SELECT * FROM PermitRequestFormAgentRel WHERE Id = p_Id;
END //
CREATE PROCEDURE PermitRequestFormAgentRel_Update(IN p_Id INT, IN p_AgentId INT, IN p_FormId INT)
BEGIN
    UPDATE PermitRequestFormAgentRel SET AgentId = p_AgentId, FormId = p_FormId WHERE Id = p_Id;
END //
CREATE PROCEDURE PermitRequestFormAgentRel_Delete(IN p_Id INT)
BEGIN
    DELETE FROM PermitRequestFormAgentRel WHERE Id = p_Id;
END //
CREATE PROCEDURE PermitRequestFormAgentRel_GetByPermitRequestFormId(IN p_FormId INT)
BEGIN
    SELECT * FROM PermitRequestFormAgentRel WHERE FormId = p_FormId ORDER BY Id;
END //
CREATE PROCEDURE PermitRequestFormAgentRel_DeleteByPermitRequestFormId(IN p_FormId INT)
BEGIN
    DELETE FROM PermitRequestFormAgentRel WHERE FormId = p_FormId;
END //
CREATE PROCEDURE PermitRequestFormRecipient_Temp_Read(IN p_ListRecipientId INT)
BEGIN
    SELECT * FROM smscenter_addressbook.PermitRequestFormRecipient_Temp WHERE ListRecipientId = p_ListRecipientId;
END //
CREATE PROCEDURE AgreementRequestForms_Create(OUT p_Id INT, IN p_UserId INT, IN p_ListId INT, IN p_Name VARCHAR(255), IN p_IsActive TINYINT(1),
    IN p_CommercialAgreement TEXT, IN p_CustomAgreement TEXT, IN p_LogoPath VARCHAR(500), IN p_CreateDate DATETIME, IN p_AfterSMS TEXT,
    IN p_SplittedPermission TINYINT(1), IN p_TTL INT, IN p_InsertStoreInput TINYINT(1), IN p_StoreLabelName VARCHAR(255),
    IN p_KVKKPermissionText TEXT, IN p_IYSPermissionText TEXT, IN p_FormType TINYINT UNSIGNED, IN p_RequestFormTitle VARCHAR(500),
    IN p_CustomAgreementTitle VARCHAR(500), IN p_IsFa2Active TINYINT(1), IN p_IsAllPageSignature TINYINT(1))
BEGIN
    INSERT INTO AgreementRequestForms (UserId, ListId, Name, IsActive, CommercialAgreement, CustomAgreement, LogoPath, CreateDate, AfterSMS,
        SplittedPermission, TTL, InsertStoreInput, StoreLabelName, KVKKPermissionText, IYSPermissionText, FormType, RequestFormTitle,
        CustomAgreementTitle, IsFa2Active, IsAllPageSignature)
    VALUES (p_UserId, p_ListId, p_Name, p_IsActive, p_CommercialAgreement, p_CustomAgreement, p_LogoPath, IFNULL(p_CreateDate, UTC_TIMESTAMP()),
        p_AfterSMS, p_SplittedPermission, p_TTL, p_InsertStoreInput, p_StoreLabelName, p_KVKKPermissionText, p_IYSPermissionText, p_FormType,
        p_RequestFormTitle, p_CustomAgreementTitle, p_IsFa2Active, p_IsAllPageSignature);
    SET p_Id = LAST_INSERT_ID();
END //
CREATE PROCEDURE AgreementRequestForms_Read(IN p_Id INT)
BEGIN
    SELECT * FROM AgreementRequestForms WHERE Id = p_Id;
END //
CREATE PROCEDURE AgreementRequestForms_Update(IN p_Id INT, IN p_UserId INT, IN p_ListId INT, IN p_Name VARCHAR(255), IN p_IsActive TINYINT(1),
    IN p_CommercialAgreement TEXT, IN p_CustomAgreement TEXT, IN p_LogoPath VARCHAR(500), IN p_CreateDate DATETIME, IN p_UpdateDate DATETIME,
    IN p_AfterSMS TEXT, IN p_SplittedPermission TINYINT(1), IN p_InsertStoreInput TINYINT(1), IN p_StoreLabelName VARCHAR(255),
    IN p_CanUserChangeStore TINYINT(1), IN p_KVKKPermissionText TEXT, IN p_IYSPermissionText TEXT, IN p_FormType TINYINT UNSIGNED,
    IN p_RequestFormTitle VARCHAR(500), IN p_CustomAgreementTitle VARCHAR(500), IN p_IsFa2Active TINYINT(1), IN p_IsAllPageSignature TINYINT(1))
BEGIN
    UPDATE AgreementRequestForms SET UserId = p_UserId, ListId = p_ListId, Name = p_Name, IsActive = p_IsActive,
        CommercialAgreement = p_CommercialAgreement, CustomAgreement = p_CustomAgreement, LogoPath = p_LogoPath,
        CreateDate = IFNULL(p_CreateDate, CreateDate), UpdateDate = IFNULL(p_UpdateDate, UTC_TIMESTAMP()), AfterSMS = p_AfterSMS,
        SplittedPermission = p_SplittedPermission, InsertStoreInput = p_InsertStoreInput, StoreLabelName = p_StoreLabelName,
        CanUserChangeStore = p_CanUserChangeStore, KVKKPermissionText = p_KVKKPermissionText, IYSPermissionText = p_IYSPermissionText,
        FormType = p_FormType, RequestFormTitle = p_RequestFormTitle, CustomAgreementTitle = p_CustomAgreementTitle,
        IsFa2Active = p_IsFa2Active, IsAllPageSignature = p_IsAllPageSignature
     WHERE Id = p_Id;
END //
CREATE PROCEDURE AgreementRequestForms_Delete(IN p_Id INT)
BEGIN
    DELETE FROM AgreementRequestForms WHERE Id = p_Id;
END //
CREATE PROCEDURE AgreementRequestForms_GetByUserId(IN p_UserId INT)
BEGIN
    SELECT * FROM AgreementRequestForms WHERE UserId = p_UserId ORDER BY Id;
END //
CREATE PROCEDURE AgreementRequestForms_GetByAgentRel(IN p_AgentId INT)
BEGIN
    SELECT f.* FROM AgreementRequestForms f JOIN AgreementRequestFormAgentRel r ON r.FormId = f.Id WHERE r.AgentId = p_AgentId ORDER BY f.Id;
END //
CREATE PROCEDURE AgreementRequestFormField_Create(OUT p_Id INT, IN p_AgreementRequestFormId INT, IN p_IsMandatory TINYINT(1), IN p_LineNumber INT,
    IN p_CustomFieldId INT, IN p_AddressListRecipientColumnName VARCHAR(100))
BEGIN
    INSERT INTO AgreementRequestFormField (AgreementRequestFormId, IsMandatory, LineNumber, CustomFieldId, AddressListRecipientColumnName)
    VALUES (p_AgreementRequestFormId, p_IsMandatory, p_LineNumber, p_CustomFieldId, p_AddressListRecipientColumnName);
    SET p_Id = LAST_INSERT_ID();
END //
CREATE PROCEDURE AgreementRequestFormField_Read(IN p_Id INT)
BEGIN
    SELECT * FROM AgreementRequestFormField WHERE Id = p_Id;
END //
CREATE PROCEDURE AgreementRequestFormField_Update(IN p_Id INT, IN p_AgreementRequestFormId INT, IN p_IsMandatory TINYINT(1), IN p_LineNumber INT,
    IN p_CustomFieldId INT, IN p_AddressListRecipientColumnName VARCHAR(100))
BEGIN
    UPDATE AgreementRequestFormField SET AgreementRequestFormId = p_AgreementRequestFormId, IsMandatory = p_IsMandatory,
        LineNumber = p_LineNumber, CustomFieldId = p_CustomFieldId, AddressListRecipientColumnName = p_AddressListRecipientColumnName
     WHERE Id = p_Id;
END //
CREATE PROCEDURE AgreementRequestFormField_Delete(IN p_Id INT)
BEGIN
    DELETE FROM AgreementRequestFormField WHERE Id = p_Id;
END //
CREATE PROCEDURE AgreementRequestFormField_GetByFormId(IN p_AgreementRequestFormId INT)
BEGIN
    SELECT * FROM AgreementRequestFormField WHERE AgreementRequestFormId = p_AgreementRequestFormId ORDER BY LineNumber, Id;
END //
CREATE PROCEDURE AgreementRequestFormField_DeleteByFormId(IN p_AgreementRequestFormId INT)
BEGIN
    DELETE FROM AgreementRequestFormField WHERE AgreementRequestFormId = p_AgreementRequestFormId;
END //
CREATE PROCEDURE AgreementRequestFormAgentRel_Create(OUT p_Id INT, IN p_AgentId INT, IN p_FormId INT)
BEGIN
    INSERT INTO AgreementRequestFormAgentRel (AgentId, FormId) VALUES (p_AgentId, p_FormId);
    SET p_Id = LAST_INSERT_ID();
END //
CREATE PROCEDURE AgreementRequestFormAgentRel_Read(IN p_Id INT)
BEGIN
    SELECT * FROM AgreementRequestFormAgentRel WHERE Id = p_Id;
END //
CREATE PROCEDURE AgreementRequestFormAgentRel_Update(IN p_Id INT, IN p_AgentId INT, IN p_FormId INT)
BEGIN
    UPDATE AgreementRequestFormAgentRel SET AgentId = p_AgentId, FormId = p_FormId WHERE Id = p_Id;
END //
CREATE PROCEDURE AgreementRequestFormAgentRel_Delete(IN p_Id INT)
BEGIN
    DELETE FROM AgreementRequestFormAgentRel WHERE Id = p_Id;
END //
CREATE PROCEDURE AgreementRequestFormAgentRel_GetByFormId(IN p_FormId INT)
BEGIN
    SELECT * FROM AgreementRequestFormAgentRel WHERE FormId = p_FormId ORDER BY Id;
END //
CREATE PROCEDURE AgreementRequestFormAgentRel_DeleteByFormId(IN p_FormId INT)
BEGIN
    DELETE FROM AgreementRequestFormAgentRel WHERE FormId = p_FormId;
END //
CREATE PROCEDURE AgreementRequestFormRecipient_Temp_Read(IN p_ListRecipientId INT)
BEGIN
    SELECT * FROM smscenter_addressbook.AgreementRequestFormRecipient_Temp WHERE ListRecipientId = p_ListRecipientId;
END //
DELIMITER ;

USE smscenter_addressbook;
-- The forms' submitted recipients, waiting (*_Temp) to be moved into the form's address list, with their custom field
-- values and contact address; and the agreement texts of the agreement forms.

CREATE TABLE IF NOT EXISTS PermitRequestFormRecipient_Temp (
    ListRecipientId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NULL,
    PermitRequestFormId INT NULL,
    ListId INT NULL,
    Name VARCHAR(255) NULL,
    Surname VARCHAR(255) NULL,
    FixedMobilePhone VARCHAR(50) NULL,
    Email VARCHAR(255) NULL,
    TcKimlik VARCHAR(20) NULL,
    Gender VARCHAR(10) NULL,
    IsActiveSms TINYINT(1) NULL,
    IsActiveMail TINYINT(1) NULL,
    IsActiveMms TINYINT(1) NULL,
    IsActiveIvr TINYINT(1) NULL,
    IsActivePush TINYINT(1) NULL,
    IsActiveWhatsapp TINYINT(1) NULL,
    IsActiveCallCenter TINYINT(1) NULL,
    PermissionStatus TINYINT UNSIGNED NULL,
    PermissionDescription VARCHAR(1000) NULL,
    KVKKPermissionStatus TINYINT UNSIGNED NULL,
    KVKKPermissionDescription VARCHAR(1000) NULL,
    CreatedBy INT NULL,
    CreateDate DATETIME NOT NULL DEFAULT UTC_TIMESTAMP(),
    KEY IX_PermitRequestFormRecipient_Temp_Form (PermitRequestFormId, ListId),
    KEY IX_PermitRequestFormRecipient_Temp_Phone (FixedMobilePhone)
);
CREATE TABLE IF NOT EXISTS PermitRequestFormRecipientCustomField_Temp (
    IdenticalId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    CustomFieldId INT NULL,
    ListRecipientId INT NOT NULL,
    ListId INT NULL,
    CustomFieldValue VARCHAR(1000) NULL,
    KEY IX_PermitRequestFormRecipientCustomField_Temp (ListRecipientId)
);
CREATE TABLE IF NOT EXISTS PermitRequestFormRecipientContact_Temp (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ListRecipientId INT NOT NULL,
    CityId INT NULL,
    DistrictId INT NULL,
    FullAddress VARCHAR(1000) NULL,
    KEY IX_PermitRequestFormRecipientContact_Temp (ListRecipientId)
);
DROP PROCEDURE IF EXISTS PermitRequestFormRecipient_Temp_Create;
DROP PROCEDURE IF EXISTS PermitRequestFormRecipient_Temp_Update;
DROP PROCEDURE IF EXISTS PermitRequestFormRecipient_Temp_ReadByFixedMobilePhoneA_7cbbb4d1;
DROP PROCEDURE IF EXISTS PermitRequestFormRecipient_Temp_ReadByFixedMobilePhoneA_6c52e533;
DROP PROCEDURE IF EXISTS PermitRequestFormRecipient_Temp_ReadByPermitRequestForm_4afd9ffb;
DROP PROCEDURE IF EXISTS PermitRequestFormRecipient_Temp_ReadByPermitRequestForm_294c7022;
DROP PROCEDURE IF EXISTS PermitRequestFormRecipientCustomField_Temp_Create;
DROP PROCEDURE IF EXISTS PermitRequestFormRecipientCustomField_Temp_ReadByListRecipientId;
DROP PROCEDURE IF EXISTS PermitRequestFormRecipientCustomField_Temp_DeleteByList_d3061b92;
DROP PROCEDURE IF EXISTS PermitRequestFormRecipientContact_Temp_Create;
DROP PROCEDURE IF EXISTS PermitRequestFormRecipientContact_Temp_ReadByListRecipientId;
DROP PROCEDURE IF EXISTS PermitRequestFormRecipientContact_Temp_DeleteByListRecipientId;
DELIMITER //
CREATE PROCEDURE PermitRequestFormRecipient_Temp_Create(OUT p_ListRecipientId INT, IN p_UserId INT, IN p_PermitRequestFormId INT, IN p_ListId INT, IN p_Name VARCHAR(255), IN p_Surname VARCHAR(255), IN p_FixedMobilePhone VARCHAR(50), IN p_Email VARCHAR(255), IN p_TcKimlik VARCHAR(20), IN p_Gender VARCHAR(10), IN p_IsActiveSms TINYINT(1), IN p_IsActiveMail TINYINT(1), IN p_IsActiveMms TINYINT(1), IN p_IsActiveIvr TINYINT(1), IN p_IsActivePush TINYINT(1), IN p_IsActiveWhatsapp TINYINT(1), IN p_IsActiveCallCenter TINYINT(1), IN p_PermissionStatus TINYINT UNSIGNED, IN p_PermissionDescription VARCHAR(1000), IN p_KVKKPermissionStatus TINYINT UNSIGNED, IN p_KVKKPermissionDescription VARCHAR(1000), IN p_CreatedBy INT)
BEGIN
    INSERT INTO PermitRequestFormRecipient_Temp (UserId, PermitRequestFormId, ListId, Name, Surname, FixedMobilePhone, Email, TcKimlik, Gender, IsActiveSms, IsActiveMail, IsActiveMms, IsActiveIvr, IsActivePush, IsActiveWhatsapp, IsActiveCallCenter, PermissionStatus, PermissionDescription, KVKKPermissionStatus, KVKKPermissionDescription, CreatedBy)
    VALUES (p_UserId, p_PermitRequestFormId, p_ListId, p_Name, p_Surname, p_FixedMobilePhone, p_Email, p_TcKimlik, p_Gender, p_IsActiveSms, p_IsActiveMail, p_IsActiveMms, p_IsActiveIvr, p_IsActivePush, p_IsActiveWhatsapp, p_IsActiveCallCenter, p_PermissionStatus, p_PermissionDescription, p_KVKKPermissionStatus, p_KVKKPermissionDescription, p_CreatedBy);
    SET p_ListRecipientId = LAST_INSERT_ID();
END //
CREATE PROCEDURE PermitRequestFormRecipient_Temp_Update(IN p_ListRecipientId INT, IN p_UserId INT, IN p_PermitRequestFormId INT, IN p_ListId INT, IN p_Name VARCHAR(255), IN p_Surname VARCHAR(255), IN p_FixedMobilePhone VARCHAR(50), IN p_Email VARCHAR(255), IN p_TcKimlik VARCHAR(20), IN p_Gender VARCHAR(10), IN p_IsActiveSms TINYINT(1), IN p_IsActiveMail TINYINT(1), IN p_IsActiveMms TINYINT(1), IN p_IsActiveIvr TINYINT(1), IN p_IsActivePush TINYINT(1), IN p_IsActiveWhatsapp TINYINT(1), IN p_IsActiveCallCenter TINYINT(1), IN p_PermissionStatus TINYINT UNSIGNED, IN p_PermissionDescription VARCHAR(1000), IN p_KVKKPermissionStatus TINYINT UNSIGNED, IN p_KVKKPermissionDescription VARCHAR(1000), IN p_CreatedBy INT)
BEGIN
    UPDATE PermitRequestFormRecipient_Temp SET UserId = p_UserId, PermitRequestFormId = p_PermitRequestFormId, ListId = p_ListId, Name = p_Name, Surname = p_Surname, FixedMobilePhone = p_FixedMobilePhone, Email = p_Email, TcKimlik = p_TcKimlik, Gender = p_Gender, IsActiveSms = p_IsActiveSms, IsActiveMail = p_IsActiveMail, IsActiveMms = p_IsActiveMms, IsActiveIvr = p_IsActiveIvr, IsActivePush = p_IsActivePush, IsActiveWhatsapp = p_IsActiveWhatsapp, IsActiveCallCenter = p_IsActiveCallCenter, PermissionStatus = p_PermissionStatus, PermissionDescription = p_PermissionDescription, KVKKPermissionStatus = p_KVKKPermissionStatus, KVKKPermissionDescription = p_KVKKPermissionDescription, CreatedBy = p_CreatedBy
     WHERE ListRecipientId = p_ListRecipientId;
END //
-- PermitRequestFormRecipient_Temp_ReadByFixedMobilePhoneAndPermitRequestFormId (shortened as stubs/SqlClient does)
CREATE PROCEDURE PermitRequestFormRecipient_Temp_ReadByFixedMobilePhoneA_7cbbb4d1(IN p_PermitRequestFormId INT, IN p_FixedMobilePhone VARCHAR(50))
BEGIN
    SELECT * FROM PermitRequestFormRecipient_Temp WHERE PermitRequestFormId = p_PermitRequestFormId AND FixedMobilePhone = p_FixedMobilePhone ORDER BY ListRecipientId DESC LIMIT 1;
END //
-- PermitRequestFormRecipient_Temp_ReadByFixedMobilePhoneAndPermitRequestFormIdAndListId (shortened as stubs/SqlClient does)
CREATE PROCEDURE PermitRequestFormRecipient_Temp_ReadByFixedMobilePhoneA_6c52e533(IN p_PermitRequestFormId INT, IN p_FixedMobilePhone VARCHAR(50), IN p_ListId INT)
BEGIN
    SELECT * FROM PermitRequestFormRecipient_Temp WHERE PermitRequestFormId = p_PermitRequestFormId AND FixedMobilePhone = p_FixedMobilePhone AND ListId = p_ListId ORDER BY ListRecipientId DESC LIMIT 1;
END //
-- PermitRequestFormRecipient_Temp_ReadByPermitRequestFormIdAndListId (shortened as stubs/SqlClient does)
CREATE PROCEDURE PermitRequestFormRecipient_Temp_ReadByPermitRequestForm_4afd9ffb(IN p_PermitRequestFormId INT, IN p_ListId INT)
BEGIN
    SELECT * FROM PermitRequestFormRecipient_Temp WHERE PermitRequestFormId = p_PermitRequestFormId AND ListId = p_ListId ORDER BY ListRecipientId DESC LIMIT 1;
END //
-- PermitRequestFormRecipient_Temp_ReadByPermitRequestFormIdAndListIdAndListRecipientId (shortened as stubs/SqlClient does)
CREATE PROCEDURE PermitRequestFormRecipient_Temp_ReadByPermitRequestForm_294c7022(IN p_PermitRequestFormId INT, IN p_ListId INT, IN p_ListRecipientId INT)
BEGIN
    SELECT * FROM PermitRequestFormRecipient_Temp WHERE PermitRequestFormId = p_PermitRequestFormId AND ListId = p_ListId AND ListRecipientId = p_ListRecipientId;
END //
CREATE PROCEDURE PermitRequestFormRecipientCustomField_Temp_Create(OUT p_IdenticalId INT, IN p_CustomFieldId INT, IN p_ListRecipientId INT, IN p_ListId INT,
    IN p_CustomFieldValue VARCHAR(1000))
BEGIN
    INSERT INTO PermitRequestFormRecipientCustomField_Temp (CustomFieldId, ListRecipientId, ListId, CustomFieldValue)
    VALUES (p_CustomFieldId, p_ListRecipientId, p_ListId, p_CustomFieldValue);
    SET p_IdenticalId = LAST_INSERT_ID();
END //
CREATE PROCEDURE PermitRequestFormRecipientCustomField_Temp_ReadByListRecipientId(IN p_ListRecipientId INT)
BEGIN
    SELECT * FROM PermitRequestFormRecipientCustomField_Temp WHERE ListRecipientId = p_ListRecipientId ORDER BY IdenticalId;
END //
-- PermitRequestFormRecipientCustomField_Temp_DeleteByListRecipientId (shortened as stubs/SqlClient does)
CREATE PROCEDURE PermitRequestFormRecipientCustomField_Temp_DeleteByList_d3061b92(IN p_ListRecipientId INT)
BEGIN
    DELETE FROM PermitRequestFormRecipientCustomField_Temp WHERE ListRecipientId = p_ListRecipientId;
END //
CREATE PROCEDURE PermitRequestFormRecipientContact_Temp_Create(OUT p_Id INT, IN p_ListRecipientId INT, IN p_CityId INT, IN p_DistrictId INT, IN p_FullAddress VARCHAR(1000))
BEGIN
    INSERT INTO PermitRequestFormRecipientContact_Temp (ListRecipientId, CityId, DistrictId, FullAddress) VALUES (p_ListRecipientId, p_CityId, p_DistrictId, p_FullAddress);
    SET p_Id = LAST_INSERT_ID();
END //
CREATE PROCEDURE PermitRequestFormRecipientContact_Temp_ReadByListRecipientId(IN p_ListRecipientId INT)
BEGIN
    SELECT * FROM PermitRequestFormRecipientContact_Temp WHERE ListRecipientId = p_ListRecipientId ORDER BY Id;
END //
CREATE PROCEDURE PermitRequestFormRecipientContact_Temp_DeleteByListRecipientId(IN p_ListRecipientId INT)
BEGIN
    DELETE FROM PermitRequestFormRecipientContact_Temp WHERE ListRecipientId = p_ListRecipientId;
END //
DELIMITER ;

CREATE TABLE IF NOT EXISTS AgreementRequestFormRecipient_Temp (
    ListRecipientId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NULL,
    AgreementRequestFormId INT NULL,
    ListId INT NULL,
    Name VARCHAR(255) NULL,
    Surname VARCHAR(255) NULL,
    FixedMobilePhone VARCHAR(50) NULL,
    Email VARCHAR(255) NULL,
    TcKimlik VARCHAR(20) NULL,
    Gender VARCHAR(10) NULL,
    IsActiveSms TINYINT(1) NULL,
    IsActiveMail TINYINT(1) NULL,
    IsActiveMms TINYINT(1) NULL,
    IsActiveIvr TINYINT(1) NULL,
    IsActivePush TINYINT(1) NULL,
    IsActiveWhatsapp TINYINT(1) NULL,
    IsActiveCallCenter TINYINT(1) NULL,
    PermissionStatus TINYINT UNSIGNED NULL,
    PermissionDescription VARCHAR(1000) NULL,
    KVKKPermissionStatus TINYINT UNSIGNED NULL,
    KVKKPermissionDescription VARCHAR(1000) NULL,
    CreatedBy INT NULL,
    CreateDate DATETIME NOT NULL DEFAULT UTC_TIMESTAMP(),
    KEY IX_AgreementRequestFormRecipient_Temp_Form (AgreementRequestFormId, ListId),
    KEY IX_AgreementRequestFormRecipient_Temp_Phone (FixedMobilePhone)
);
CREATE TABLE IF NOT EXISTS AgreementRequestFormRecipientCustomField_Temp (
    IdenticalId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    CustomFieldId INT NULL,
    ListRecipientId INT NOT NULL,
    ListId INT NULL,
    CustomFieldValue VARCHAR(1000) NULL,
    KEY IX_AgreementRequestFormRecipientCustomField_Temp (ListRecipientId)
);
CREATE TABLE IF NOT EXISTS AgreementRequestFormRecipientContact_Temp (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ListRecipientId INT NOT NULL,
    CityId INT NULL,
    DistrictId INT NULL,
    FullAddress VARCHAR(1000) NULL,
    KEY IX_AgreementRequestFormRecipientContact_Temp (ListRecipientId)
);
DROP PROCEDURE IF EXISTS AgreementRequestFormRecipient_Temp_Create;
DROP PROCEDURE IF EXISTS AgreementRequestFormRecipient_Temp_Update;
DROP PROCEDURE IF EXISTS AgreementRequestFormRecipient_Temp_ReadByFixedMobilePho_331a0783;
DROP PROCEDURE IF EXISTS AgreementRequestFormRecipient_Temp_ReadByFixedMobilePho_39885f51;
DROP PROCEDURE IF EXISTS AgreementRequestFormRecipient_Temp_ReadByPermitRequestF_3ad93cba;
DROP PROCEDURE IF EXISTS AgreementRequestFormRecipient_Temp_ReadByPermitRequestF_edf8eaf0;
DROP PROCEDURE IF EXISTS AgreementRequestFormRecipientCustomField_Temp_Create;
DROP PROCEDURE IF EXISTS AgreementRequestFormRecipientCustomField_Temp_ReadByLis_c744e210;
DROP PROCEDURE IF EXISTS AgreementRequestFormRecipientCustomField_Temp_DeleteByL_651ce711;
DROP PROCEDURE IF EXISTS AgreementRequestFormRecipientContact_Temp_Create;
DROP PROCEDURE IF EXISTS AgreementRequestFormRecipientContact_Temp_ReadByListRecipientId;
DROP PROCEDURE IF EXISTS AgreementRequestFormRecipientContact_Temp_DeleteByListR_ff67f819;
DELIMITER //
CREATE PROCEDURE AgreementRequestFormRecipient_Temp_Create(OUT p_ListRecipientId INT, IN p_UserId INT, IN p_AgreementRequestFormId INT, IN p_ListId INT, IN p_Name VARCHAR(255), IN p_Surname VARCHAR(255), IN p_FixedMobilePhone VARCHAR(50), IN p_Email VARCHAR(255), IN p_TcKimlik VARCHAR(20), IN p_Gender VARCHAR(10), IN p_IsActiveSms TINYINT(1), IN p_IsActiveMail TINYINT(1), IN p_IsActiveMms TINYINT(1), IN p_IsActiveIvr TINYINT(1), IN p_IsActivePush TINYINT(1), IN p_IsActiveWhatsapp TINYINT(1), IN p_IsActiveCallCenter TINYINT(1), IN p_PermissionStatus TINYINT UNSIGNED, IN p_PermissionDescription VARCHAR(1000), IN p_KVKKPermissionStatus TINYINT UNSIGNED, IN p_KVKKPermissionDescription VARCHAR(1000), IN p_CreatedBy INT)
BEGIN
    INSERT INTO AgreementRequestFormRecipient_Temp (UserId, AgreementRequestFormId, ListId, Name, Surname, FixedMobilePhone, Email, TcKimlik, Gender, IsActiveSms, IsActiveMail, IsActiveMms, IsActiveIvr, IsActivePush, IsActiveWhatsapp, IsActiveCallCenter, PermissionStatus, PermissionDescription, KVKKPermissionStatus, KVKKPermissionDescription, CreatedBy)
    VALUES (p_UserId, p_AgreementRequestFormId, p_ListId, p_Name, p_Surname, p_FixedMobilePhone, p_Email, p_TcKimlik, p_Gender, p_IsActiveSms, p_IsActiveMail, p_IsActiveMms, p_IsActiveIvr, p_IsActivePush, p_IsActiveWhatsapp, p_IsActiveCallCenter, p_PermissionStatus, p_PermissionDescription, p_KVKKPermissionStatus, p_KVKKPermissionDescription, p_CreatedBy);
    SET p_ListRecipientId = LAST_INSERT_ID();
END //
CREATE PROCEDURE AgreementRequestFormRecipient_Temp_Update(IN p_ListRecipientId INT, IN p_UserId INT, IN p_AgreementRequestFormId INT, IN p_ListId INT, IN p_Name VARCHAR(255), IN p_Surname VARCHAR(255), IN p_FixedMobilePhone VARCHAR(50), IN p_Email VARCHAR(255), IN p_TcKimlik VARCHAR(20), IN p_Gender VARCHAR(10), IN p_IsActiveSms TINYINT(1), IN p_IsActiveMail TINYINT(1), IN p_IsActiveMms TINYINT(1), IN p_IsActiveIvr TINYINT(1), IN p_IsActivePush TINYINT(1), IN p_IsActiveWhatsapp TINYINT(1), IN p_IsActiveCallCenter TINYINT(1), IN p_PermissionStatus TINYINT UNSIGNED, IN p_PermissionDescription VARCHAR(1000), IN p_KVKKPermissionStatus TINYINT UNSIGNED, IN p_KVKKPermissionDescription VARCHAR(1000), IN p_CreatedBy INT)
BEGIN
    UPDATE AgreementRequestFormRecipient_Temp SET UserId = p_UserId, AgreementRequestFormId = p_AgreementRequestFormId, ListId = p_ListId, Name = p_Name, Surname = p_Surname, FixedMobilePhone = p_FixedMobilePhone, Email = p_Email, TcKimlik = p_TcKimlik, Gender = p_Gender, IsActiveSms = p_IsActiveSms, IsActiveMail = p_IsActiveMail, IsActiveMms = p_IsActiveMms, IsActiveIvr = p_IsActiveIvr, IsActivePush = p_IsActivePush, IsActiveWhatsapp = p_IsActiveWhatsapp, IsActiveCallCenter = p_IsActiveCallCenter, PermissionStatus = p_PermissionStatus, PermissionDescription = p_PermissionDescription, KVKKPermissionStatus = p_KVKKPermissionStatus, KVKKPermissionDescription = p_KVKKPermissionDescription, CreatedBy = p_CreatedBy
     WHERE ListRecipientId = p_ListRecipientId;
END //
-- AgreementRequestFormRecipient_Temp_ReadByFixedMobilePhoneAndPermitRequestFormId (shortened as stubs/SqlClient does)
CREATE PROCEDURE AgreementRequestFormRecipient_Temp_ReadByFixedMobilePho_331a0783(IN p_AgreementRequestFormId INT, IN p_FixedMobilePhone VARCHAR(50))
BEGIN
    SELECT * FROM AgreementRequestFormRecipient_Temp WHERE AgreementRequestFormId = p_AgreementRequestFormId AND FixedMobilePhone = p_FixedMobilePhone ORDER BY ListRecipientId DESC LIMIT 1;
END //
-- AgreementRequestFormRecipient_Temp_ReadByFixedMobilePhoneAndPermitRequestFormIdAndListId (shortened as stubs/SqlClient does)
CREATE PROCEDURE AgreementRequestFormRecipient_Temp_ReadByFixedMobilePho_39885f51(IN p_AgreementRequestFormId INT, IN p_FixedMobilePhone VARCHAR(50), IN p_ListId INT)
BEGIN
    SELECT * FROM AgreementRequestFormRecipient_Temp WHERE AgreementRequestFormId = p_AgreementRequestFormId AND FixedMobilePhone = p_FixedMobilePhone AND ListId = p_ListId ORDER BY ListRecipientId DESC LIMIT 1;
END //
-- AgreementRequestFormRecipient_Temp_ReadByPermitRequestFormIdAndListId (shortened as stubs/SqlClient does)
CREATE PROCEDURE AgreementRequestFormRecipient_Temp_ReadByPermitRequestF_3ad93cba(IN p_AgreementRequestFormId INT, IN p_ListId INT)
BEGIN
    SELECT * FROM AgreementRequestFormRecipient_Temp WHERE AgreementRequestFormId = p_AgreementRequestFormId AND ListId = p_ListId ORDER BY ListRecipientId DESC LIMIT 1;
END //
-- AgreementRequestFormRecipient_Temp_ReadByPermitRequestFormIdAndListIdAndListRecipientId (shortened as stubs/SqlClient does)
CREATE PROCEDURE AgreementRequestFormRecipient_Temp_ReadByPermitRequestF_edf8eaf0(IN p_AgreementRequestFormId INT, IN p_ListId INT, IN p_ListRecipientId INT)
BEGIN
    SELECT * FROM AgreementRequestFormRecipient_Temp WHERE AgreementRequestFormId = p_AgreementRequestFormId AND ListId = p_ListId AND ListRecipientId = p_ListRecipientId;
END //
CREATE PROCEDURE AgreementRequestFormRecipientCustomField_Temp_Create(OUT p_IdenticalId INT, IN p_CustomFieldId INT, IN p_ListRecipientId INT, IN p_ListId INT,
    IN p_CustomFieldValue VARCHAR(1000))
BEGIN
    INSERT INTO AgreementRequestFormRecipientCustomField_Temp (CustomFieldId, ListRecipientId, ListId, CustomFieldValue)
    VALUES (p_CustomFieldId, p_ListRecipientId, p_ListId, p_CustomFieldValue);
    SET p_IdenticalId = LAST_INSERT_ID();
END //
-- AgreementRequestFormRecipientCustomField_Temp_ReadByListRecipientId (shortened as stubs/SqlClient does)
CREATE PROCEDURE AgreementRequestFormRecipientCustomField_Temp_ReadByLis_c744e210(IN p_ListRecipientId INT)
BEGIN
    SELECT * FROM AgreementRequestFormRecipientCustomField_Temp WHERE ListRecipientId = p_ListRecipientId ORDER BY IdenticalId;
END //
-- AgreementRequestFormRecipientCustomField_Temp_DeleteByListRecipientId (shortened as stubs/SqlClient does)
CREATE PROCEDURE AgreementRequestFormRecipientCustomField_Temp_DeleteByL_651ce711(IN p_ListRecipientId INT)
BEGIN
    DELETE FROM AgreementRequestFormRecipientCustomField_Temp WHERE ListRecipientId = p_ListRecipientId;
END //
CREATE PROCEDURE AgreementRequestFormRecipientContact_Temp_Create(OUT p_Id INT, IN p_ListRecipientId INT, IN p_CityId INT, IN p_DistrictId INT, IN p_FullAddress VARCHAR(1000))
BEGIN
    INSERT INTO AgreementRequestFormRecipientContact_Temp (ListRecipientId, CityId, DistrictId, FullAddress) VALUES (p_ListRecipientId, p_CityId, p_DistrictId, p_FullAddress);
    SET p_Id = LAST_INSERT_ID();
END //
CREATE PROCEDURE AgreementRequestFormRecipientContact_Temp_ReadByListRecipientId(IN p_ListRecipientId INT)
BEGIN
    SELECT * FROM AgreementRequestFormRecipientContact_Temp WHERE ListRecipientId = p_ListRecipientId ORDER BY Id;
END //
-- AgreementRequestFormRecipientContact_Temp_DeleteByListRecipientId (shortened as stubs/SqlClient does)
CREATE PROCEDURE AgreementRequestFormRecipientContact_Temp_DeleteByListR_ff67f819(IN p_ListRecipientId INT)
BEGIN
    DELETE FROM AgreementRequestFormRecipientContact_Temp WHERE ListRecipientId = p_ListRecipientId;
END //
DELIMITER ;

CREATE TABLE IF NOT EXISTS AgreementRequestFormAgreements (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    FormId INT NOT NULL,
    AgreementName VARCHAR(255) NULL,
    AgreementDesc VARCHAR(1000) NULL,
    AgreementContent MEDIUMTEXT NULL,
    CreateDate DATETIME NULL,
    KEY IX_AgreementRequestFormAgreements_FormId (FormId)
);
DROP PROCEDURE IF EXISTS AgreementRequestForm_Agreement_Create;
DROP PROCEDURE IF EXISTS AgreementRequestForm_Agreement_Delete;
DROP PROCEDURE IF EXISTS AgreementRequestForm_Agreements_GetByFormId;
DELIMITER //
CREATE PROCEDURE AgreementRequestForm_Agreement_Create(IN p_FormId INT, IN p_AgreementName VARCHAR(255), IN p_AgreementDesc VARCHAR(1000),
    IN p_AgreementContent MEDIUMTEXT, IN p_CreateDate DATETIME)
BEGIN
    INSERT INTO AgreementRequestFormAgreements (FormId, AgreementName, AgreementDesc, AgreementContent, CreateDate)
    VALUES (p_FormId, p_AgreementName, p_AgreementDesc, p_AgreementContent, p_CreateDate);
END //
-- Every agreement of the form.
CREATE PROCEDURE AgreementRequestForm_Agreement_Delete(IN p_FormId INT)
BEGIN
    DELETE FROM AgreementRequestFormAgreements WHERE FormId = p_FormId;
END //
CREATE PROCEDURE AgreementRequestForm_Agreements_GetByFormId(IN p_formId INT)
BEGIN
    SELECT * FROM AgreementRequestFormAgreements WHERE FormId = p_formId ORDER BY Id;
END //
DELIMITER ;

-- Moving a submitted recipient into the form's list (the address-list area's tables): it gets a new recipient id, joins
-- p_ListId, its custom field values and contact go with it, and it leaves the *_Temp tables; its consent comes from a
-- permit request form (PermissionSource 17). p_NewId is the new id, 0 when no such submission of the form waits.
DROP PROCEDURE IF EXISTS PermitRequestForm_MoveTempRecipient;
DROP PROCEDURE IF EXISTS PermitRequestForm_MoveTempRecipientForMobileSignature;
DELIMITER //
CREATE PROCEDURE PermitRequestForm_MoveTempRecipient(IN p_ListRecipientId INT, IN p_PermitRequestFormId INT, IN p_ListId INT, IN p_FormType TINYINT UNSIGNED,
    OUT p_NewId INT)
BEGIN
    SET p_NewId = 0;
    IF EXISTS (SELECT 1 FROM PermitRequestFormRecipient_Temp WHERE ListRecipientId = p_ListRecipientId AND PermitRequestFormId = p_PermitRequestFormId) THEN
        CALL AddressListRecipient_GetPrimaryKey(1, p_NewId);
        INSERT INTO AddressListRecipient (ListRecipientId, UserId, Name, Surname, MobilePhone, FixedMobilePhone, Email, TcKimlik, Gender,
            CreateDate, IsActiveSms, IsActiveMail, IsActiveMms, IsActiveIvr, IsActivePush, IsActiveWhatsapp, IsActiveCallCenter,
            PermissionStatus, KVKKPermissionStatus, CreatedBy, PermissionSource, PermissionProcessDate, PermissionDescription,
            KVKKPermissionSource, KVKKPermissionProcessDate, KVKKPermissionDescription)
        SELECT p_NewId, UserId, Name, Surname, FixedMobilePhone, FixedMobilePhone, Email, TcKimlik, Gender, UTC_TIMESTAMP(), IsActiveSms,
            IsActiveMail, IsActiveMms, IsActiveIvr, IsActivePush, IsActiveWhatsapp, IsActiveCallCenter, IFNULL(PermissionStatus, 0),
            IFNULL(KVKKPermissionStatus, 0), CreatedBy, 17, UTC_TIMESTAMP(), PermissionDescription, 17, UTC_TIMESTAMP(), KVKKPermissionDescription
          FROM PermitRequestFormRecipient_Temp WHERE ListRecipientId = p_ListRecipientId;
        INSERT INTO AddressListRecipientCustomField (IdenticalId, CustomFieldId, ListId, CustomFieldValue)
        SELECT p_NewId, CustomFieldId, p_ListId, CustomFieldValue FROM PermitRequestFormRecipientCustomField_Temp WHERE ListRecipientId = p_ListRecipientId;
        INSERT INTO AddressListRecipientContact (ListRecipientId, CityId, DistrictId, FullAddress)
        SELECT p_NewId, CityId, DistrictId, FullAddress FROM PermitRequestFormRecipientContact_Temp WHERE ListRecipientId = p_ListRecipientId;
        DELETE FROM PermitRequestFormRecipientCustomField_Temp WHERE ListRecipientId = p_ListRecipientId;
        DELETE FROM PermitRequestFormRecipientContact_Temp WHERE ListRecipientId = p_ListRecipientId;
        DELETE FROM PermitRequestFormRecipient_Temp WHERE ListRecipientId = p_ListRecipientId;
        CALL AddressListRecipient_AddRecipientToList(p_NewId, p_ListId, UTC_TIMESTAMP());
    END IF;
END //
CREATE PROCEDURE PermitRequestForm_MoveTempRecipientForMobileSignature(IN p_ListRecipientId INT, IN p_PermitRequestFormId INT, IN p_ListId INT,
    IN p_FormType TINYINT UNSIGNED, OUT p_NewId INT)
BEGIN
    CALL PermitRequestForm_MoveTempRecipient(p_ListRecipientId, p_PermitRequestFormId, p_ListId, p_FormType, p_NewId);
END //
DELIMITER ;
DROP PROCEDURE IF EXISTS AgreementRequestForm_MoveTempRecipient;
DROP PROCEDURE IF EXISTS AgreementRequestForm_MoveTempRecipientForMobileSignature;
DELIMITER //
CREATE PROCEDURE AgreementRequestForm_MoveTempRecipient(IN p_ListRecipientId INT, IN p_AgreementRequestFormId INT, IN p_ListId INT, IN p_FormType TINYINT UNSIGNED,
    OUT p_NewId INT)
BEGIN
    SET p_NewId = 0;
    IF EXISTS (SELECT 1 FROM AgreementRequestFormRecipient_Temp WHERE ListRecipientId = p_ListRecipientId AND AgreementRequestFormId = p_AgreementRequestFormId) THEN
        CALL AddressListRecipient_GetPrimaryKey(1, p_NewId);
        INSERT INTO AddressListRecipient (ListRecipientId, UserId, Name, Surname, MobilePhone, FixedMobilePhone, Email, TcKimlik, Gender,
            CreateDate, IsActiveSms, IsActiveMail, IsActiveMms, IsActiveIvr, IsActivePush, IsActiveWhatsapp, IsActiveCallCenter,
            PermissionStatus, KVKKPermissionStatus, CreatedBy, PermissionSource, PermissionProcessDate, PermissionDescription,
            KVKKPermissionSource, KVKKPermissionProcessDate, KVKKPermissionDescription)
        SELECT p_NewId, UserId, Name, Surname, FixedMobilePhone, FixedMobilePhone, Email, TcKimlik, Gender, UTC_TIMESTAMP(), IsActiveSms,
            IsActiveMail, IsActiveMms, IsActiveIvr, IsActivePush, IsActiveWhatsapp, IsActiveCallCenter, IFNULL(PermissionStatus, 0),
            IFNULL(KVKKPermissionStatus, 0), CreatedBy, 17, UTC_TIMESTAMP(), PermissionDescription, 17, UTC_TIMESTAMP(), KVKKPermissionDescription
          FROM AgreementRequestFormRecipient_Temp WHERE ListRecipientId = p_ListRecipientId;
        INSERT INTO AddressListRecipientCustomField (IdenticalId, CustomFieldId, ListId, CustomFieldValue)
        SELECT p_NewId, CustomFieldId, p_ListId, CustomFieldValue FROM AgreementRequestFormRecipientCustomField_Temp WHERE ListRecipientId = p_ListRecipientId;
        INSERT INTO AddressListRecipientContact (ListRecipientId, CityId, DistrictId, FullAddress)
        SELECT p_NewId, CityId, DistrictId, FullAddress FROM AgreementRequestFormRecipientContact_Temp WHERE ListRecipientId = p_ListRecipientId;
        DELETE FROM AgreementRequestFormRecipientCustomField_Temp WHERE ListRecipientId = p_ListRecipientId;
        DELETE FROM AgreementRequestFormRecipientContact_Temp WHERE ListRecipientId = p_ListRecipientId;
        DELETE FROM AgreementRequestFormRecipient_Temp WHERE ListRecipientId = p_ListRecipientId;
        CALL AddressListRecipient_AddRecipientToList(p_NewId, p_ListId, UTC_TIMESTAMP());
    END IF;
END //
CREATE PROCEDURE AgreementRequestForm_MoveTempRecipientForMobileSignature(IN p_ListRecipientId INT, IN p_AgreementRequestFormId INT, IN p_ListId INT,
    IN p_FormType TINYINT UNSIGNED, OUT p_NewId INT)
BEGIN
    CALL AgreementRequestForm_MoveTempRecipient(p_ListRecipientId, p_AgreementRequestFormId, p_ListId, p_FormType, p_NewId);
END //
DELIMITER ;
