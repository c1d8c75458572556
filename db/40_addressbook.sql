USE smscenter_addressbook;
-- (Procedure names longer than MariaDB's 64 characters are cut to 64 here; the SqlClient stand-in cuts the callers'.)
-- AddressBook database: address lists, their recipients, sharing, custom fields, consent (ETK/KVKK) histories and
-- activations, the push queues and PDF permission details. Called by src/SystemClasses/Address/** and
-- src/SystemClasses/PermissionPDF (AddressBook handle), derived from the parameters the callers send and the columns
-- they read. A recipient belongs to lists through RecipientList; its id (ListRecipientId, also called IdenticalId)
-- comes from AddressListRecipient_GetPrimaryKey. Types follow the readers' casts: (int) INT, (byte) TINYINT UNSIGNED,
-- (bool) TINYINT(1), (DateTime) DATETIME, strings VARCHAR. The System-database parts (routing, fixed numbers,
-- unsubscribe, the legacy address book) follow at the end of the file.

-- ---------------------------------------------------------------------------------------------
-- Tables
-- ---------------------------------------------------------------------------------------------

-- A list; ParentId 0 is a root list, a list with HasSubList is a group of sub lists. The counters are kept by
-- AddressList_Recount (called by every procedure that changes a list's members).
CREATE TABLE IF NOT EXISTS AddressList (
    ListId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL,
    ListName VARCHAR(255) NOT NULL,
    ListComment VARCHAR(1000) NULL,
    ActiveRecipientCount INT NOT NULL DEFAULT 0,
    PermittedRecipientCount INT NOT NULL DEFAULT 0,
    CreateDate DATETIME NULL,
    UpdateDate DATETIME NULL,
    ImportLock TINYINT(1) NOT NULL DEFAULT 0,
    ImportRatio VARCHAR(50) NULL,
    NotPermittedCount INT NOT NULL DEFAULT 0,
    UnknownCount INT NOT NULL DEFAULT 0,
    BlackListCount INT NOT NULL DEFAULT 0,
    KVKKPermittedRecipientCount INT NOT NULL DEFAULT 0,
    KVKKNotPermittedCount INT NOT NULL DEFAULT 0,
    KVKKUnknownCount INT NOT NULL DEFAULT 0,
    InShare TINYINT(1) NOT NULL DEFAULT 0,
    ParentId INT NOT NULL DEFAULT 0,
    HasSubList TINYINT(1) NOT NULL DEFAULT 0,
    DataSource INT NULL,
    TimeToLive INT NULL,
    KEY IX_AddressList_User (UserId, ParentId)
);

-- The recipient row (ListRecipientId is not an identity: ids come from AddressListRecipientKey). The first 24
-- columns are the ones AddressListRecipient.ReadParametersFromReader reads, then the İYS dates it reads when
-- FieldCount > 25, then the consent details an import or a form writes, and the push flag.
CREATE TABLE IF NOT EXISTS AddressListRecipient (
    ListRecipientId INT NOT NULL PRIMARY KEY,
    UserId INT NOT NULL,
    Name VARCHAR(100) NULL,
    Surname VARCHAR(100) NULL,
    MobilePhone VARCHAR(50) NULL,
    FixedMobilePhone VARCHAR(50) NULL,
    Email VARCHAR(255) NULL,
    TcKimlik VARCHAR(11) NULL,
    VergiNo VARCHAR(10) NULL,
    Gender VARCHAR(10) NULL,
    Birthdate DATETIME NULL,
    CreateDate DATETIME NULL,
    UpdateDate DATETIME NULL,
    IsActiveSms TINYINT(1) NULL,
    IsActiveMail TINYINT(1) NULL,
    IsActiveMms TINYINT(1) NULL,
    IsActiveIvr TINYINT(1) NULL,
    IsActivePush TINYINT(1) NULL,
    IsActiveWhatsapp TINYINT(1) NULL,
    IsActiveCallCenter TINYINT(1) NULL,
    PermissionStatus TINYINT UNSIGNED NOT NULL DEFAULT 0,
    KVKKPermissionStatus TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Description VARCHAR(250) NULL,
    CreatedBy INT NULL,
    IysMsgCreationDate DATETIME NULL,
    IysEmailCreationDate DATETIME NULL,
    IysCallCreationDate DATETIME NULL,
    PermissionSource TINYINT UNSIGNED NULL,
    PermissionProcessDate DATETIME NULL,
    PermissionDescription VARCHAR(250) NULL,
    KVKKPermissionSource TINYINT UNSIGNED NULL,
    KVKKPermissionProcessDate DATETIME NULL,
    KVKKPermissionDescription VARCHAR(250) NULL,
    IsPushed TINYINT(1) NOT NULL DEFAULT 0,
    KEY IX_AddressListRecipient_UserPhone (UserId, FixedMobilePhone),
    KEY IX_AddressListRecipient_UserEmail (UserId, Email)
);

-- Last id handed out by AddressListRecipient_GetPrimaryKey.
CREATE TABLE IF NOT EXISTS AddressListRecipientKey (
    KeyId TINYINT UNSIGNED NOT NULL PRIMARY KEY,
    LastId INT NOT NULL
);
INSERT IGNORE INTO AddressListRecipientKey (KeyId, LastId) VALUES (1, 0);

-- List membership.
CREATE TABLE IF NOT EXISTS RecipientList (
    ListId INT NOT NULL,
    ListRecipientId INT NOT NULL,
    CreateDate DATETIME NULL,
    PRIMARY KEY (ListId, ListRecipientId),
    KEY IX_RecipientList_Recipient (ListRecipientId)
);

-- Import staging (DBJobProvider bulk-copies the file's rows here; the names are AddressListRecipientImportMap's keys).
CREATE TABLE IF NOT EXISTS AddressListRecipient_Temp (
    ListRecipientId INT NOT NULL PRIMARY KEY,
    UserId INT NULL,
    CreateDate DATETIME NULL,
    Name VARCHAR(100) NULL,
    Surname VARCHAR(100) NULL,
    MobilePhone VARCHAR(50) NULL,
    FixedMobilePhone VARCHAR(50) NULL,
    Email VARCHAR(255) NULL,
    TcKimlik VARCHAR(11) NULL,
    VergiNo VARCHAR(10) NULL,
    Birthdate DATETIME NULL,
    Gender VARCHAR(10) NULL,
    PermissionStatus TINYINT UNSIGNED NULL,
    PermissionSource TINYINT UNSIGNED NULL,
    PermissionProcessDate DATETIME NULL,
    PermissionDescription VARCHAR(250) NULL,
    KVKKPermissionStatus TINYINT UNSIGNED NULL,
    KVKKPermissionSource TINYINT UNSIGNED NULL,
    KVKKPermissionProcessDate DATETIME NULL,
    KVKKPermissionDescription VARCHAR(250) NULL,
    IsActiveSms TINYINT(1) NULL,
    IsActiveMail TINYINT(1) NULL,
    IsActiveMms TINYINT(1) NULL,
    IsActiveCallCenter TINYINT(1) NULL,
    IsActiveIvr TINYINT(1) NULL,
    IsActivePush TINYINT(1) NULL,
    IsActiveWhatsapp TINYINT(1) NULL,
    Description VARCHAR(250) NULL
);

CREATE TABLE IF NOT EXISTS AddressListCustomField (
    CustomFieldId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ListId INT NOT NULL,
    FieldName VARCHAR(100) NOT NULL,
    FieldType TINYINT UNSIGNED NOT NULL DEFAULT 1,
    IsMandatory TINYINT(1) NOT NULL DEFAULT 0,
    CreateDate DATETIME NULL,
    UpdateDate DATETIME NULL,
    KEY IX_AddressListCustomField_List (ListId)
);

-- A recipient's value of a list's custom field (IdenticalId = ListRecipientId).
CREATE TABLE IF NOT EXISTS AddressListRecipientCustomField (
    IdenticalId INT NOT NULL,
    CustomFieldId INT NOT NULL,
    ListId INT NOT NULL,
    CustomFieldValue VARCHAR(250) NULL,
    PRIMARY KEY (IdenticalId, CustomFieldId),
    KEY IX_AddressListRecipientCustomField_Field (CustomFieldId)
);

CREATE TABLE IF NOT EXISTS AddressListRecipientCustomField_Temp (
    IdenticalId INT NOT NULL,
    CustomFieldId INT NOT NULL,
    ListId INT NOT NULL,
    CustomFieldValue VARCHAR(250) NULL
);

-- Which columns a user sees for a list.
CREATE TABLE IF NOT EXISTS AddressListRecipientConfig (
    AddressListRecipientConfigID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL,
    ListId INT NOT NULL,
    Name TINYINT(1) NOT NULL DEFAULT 1,
    Surname TINYINT(1) NOT NULL DEFAULT 1,
    FixedMobilePhone TINYINT(1) NOT NULL DEFAULT 1,
    Email TINYINT(1) NOT NULL DEFAULT 1,
    TcKimlik TINYINT(1) NOT NULL DEFAULT 1,
    VergiNo TINYINT(1) NOT NULL DEFAULT 1,
    Birthdate TINYINT(1) NOT NULL DEFAULT 1,
    CustomFieldIds VARCHAR(1000) NULL,
    CustomFieldIdsHidden VARCHAR(1000) NULL,
    KEY IX_AddressListRecipientConfig_UserList (UserId, ListId)
);

-- A recipient's postal address.
CREATE TABLE IF NOT EXISTS AddressListRecipientContact (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ListRecipientId INT NOT NULL,
    CityId INT NULL,
    DistrictId INT NULL,
    FullAddress VARCHAR(1000) NULL,
    KEY IX_AddressListRecipientContact_Recipient (ListRecipientId)
);

-- One list shared with one user, and all of an owner's lists shared with one user.
CREATE TABLE IF NOT EXISTS AddressShareList (
    ListId INT NOT NULL,
    OwnerUserId INT NOT NULL,
    SharedUserId INT NOT NULL,
    ShareDate DATETIME NULL,
    SharingLevel TINYINT UNSIGNED NOT NULL DEFAULT 0,
    PRIMARY KEY (ListId, SharedUserId),
    KEY IX_AddressShareList_Owner (OwnerUserId)
);

CREATE TABLE IF NOT EXISTS UserShareList (
    OwnerUserId INT NOT NULL,
    SharedUserId INT NOT NULL,
    ShareDate DATETIME NULL,
    SharingLevel TINYINT UNSIGNED NOT NULL DEFAULT 0,
    PRIMARY KEY (OwnerUserId, SharedUserId)
);

-- ETK (commercial message) and KVKK (data protection) consent histories of a recipient.
CREATE TABLE IF NOT EXISTS RecipientPermissionHistory (
    PermissionId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    IdenticalId INT NOT NULL,
    UserId INT NOT NULL,
    MobileNumber VARCHAR(50) NULL,
    PermissionStatus TINYINT UNSIGNED NOT NULL DEFAULT 0,
    PermissionSource TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Description VARCHAR(250) NULL,
    ResponseText VARCHAR(1000) NULL,
    ProcessDate DATETIME NULL,
    IsUpdate TINYINT(1) NOT NULL DEFAULT 0,
    ReferenceTableId INT NULL,
    ReferenceTableName VARCHAR(100) NULL,
    Email VARCHAR(255) NULL,
    KEY IX_RecipientPermissionHistory_Recipient (IdenticalId),
    KEY IX_RecipientPermissionHistory_User (UserId, ProcessDate)
);

CREATE TABLE IF NOT EXISTS RecipientKVKKPermissionHistory (
    PermissionId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    IdenticalId INT NOT NULL,
    UserId INT NOT NULL,
    MobileNumber VARCHAR(50) NULL,
    KVKKPermissionStatus TINYINT UNSIGNED NOT NULL DEFAULT 0,
    KVKKPermissionSource TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Description VARCHAR(250) NULL,
    ResponseText VARCHAR(1000) NULL,
    ProcessDate DATETIME NULL,
    ReferenceTableId INT NULL,
    ReferenceTableName VARCHAR(100) NULL,
    KEY IX_RecipientKVKKPermissionHistory_Recipient (IdenticalId),
    KEY IX_RecipientKVKKPermissionHistory_User (UserId, ProcessDate)
);

-- Consent given to whole lists at once.
CREATE TABLE IF NOT EXISTS AddressListPermissionActivationHistory (
    ActivationId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ListId INT NOT NULL,
    UserId INT NOT NULL,
    PermissionStatus TINYINT UNSIGNED NOT NULL DEFAULT 0,
    PermissionSource TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Description VARCHAR(250) NULL,
    ProcessDate DATETIME NULL,
    JobId INT NULL,
    KEY IX_AddressListPermissionActivationHistory_List (ListId)
);

CREATE TABLE IF NOT EXISTS AddressListKVKKPermissionActivationHistory (
    ActivationId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ListId INT NOT NULL,
    UserId INT NOT NULL,
    KVKKPermissionStatus TINYINT UNSIGNED NOT NULL DEFAULT 0,
    KVKKPermissionSource TINYINT UNSIGNED NOT NULL DEFAULT 0,
    Description VARCHAR(250) NULL,
    ProcessDate DATETIME NULL,
    JobId INT NULL,
    KEY IX_AddressListKVKKPermissionActivationHistory_List (ListId)
);

-- Channel consent changes waiting to be pushed to the user's own address-book service (PushAddressListUpdates).
CREATE TABLE IF NOT EXISTS AddressListRecipient_SMSChannelChangesForPush (
    ChangeId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ListRecipientId INT NOT NULL,
    UserId INT NOT NULL,
    MobilePhone VARCHAR(50) NULL,
    IsActiveSms TINYINT(1) NULL,
    PermissionSource TINYINT UNSIGNED NULL,
    ProcessDate DATETIME NULL,
    ChangeIsPushed TINYINT(1) NOT NULL DEFAULT 0,
    KEY IX_SMSChannelChangesForPush_Recipient (ListRecipientId)
);

CREATE TABLE IF NOT EXISTS AddressListRecipient_EmailChannelChangesForPush (
    ChangeId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ListRecipientId INT NOT NULL,
    UserId INT NOT NULL,
    Email VARCHAR(255) NULL,
    IsActiveMail TINYINT(1) NULL,
    PermissionSource TINYINT UNSIGNED NULL,
    ProcessDate DATETIME NULL,
    ChangeIsPushed TINYINT(1) NOT NULL DEFAULT 0,
    KEY IX_EmailChannelChangesForPush_Recipient (ListRecipientId)
);

CREATE TABLE IF NOT EXISTS AddressListRecipient_CallCenterChannelChangesForPush (
    ChangeId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ListRecipientId INT NOT NULL,
    UserId INT NOT NULL,
    MobilePhone VARCHAR(50) NULL,
    IsActiveCallCenter TINYINT(1) NULL,
    PermissionSource TINYINT UNSIGNED NULL,
    ProcessDate DATETIME NULL,
    ChangeIsPushed TINYINT(1) NOT NULL DEFAULT 0,
    KEY IX_CallCenterChannelChangesForPush_Recipient (ListRecipientId)
);

-- Signed permission PDFs of a mobile number (SystemClasses/PermissionPDF).
CREATE TABLE IF NOT EXISTS AddressListRecipientPermissionPDFActivationDetails (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL,
    MobilePhone VARCHAR(50) NOT NULL,
    ProcessDate DATETIME NULL,
    Description VARCHAR(250) NULL,
    AgentId INT NULL,
    PDFPath VARCHAR(500) NULL,
    PDFUrlPath VARCHAR(500) NULL,
    PDFName VARCHAR(255) NULL,
    KEY IX_PermissionPDF_UserPhone (UserId, MobilePhone)
);

-- ---------------------------------------------------------------------------------------------
-- Helpers
-- ---------------------------------------------------------------------------------------------

-- What a user may do with a list: 2 owner or read-write share, 1 read-only share, 0 nothing.
DROP FUNCTION IF EXISTS ListAccess;
DELIMITER //
CREATE FUNCTION ListAccess(p_ListId INT, p_UserId INT) RETURNS INT READS SQL DATA
BEGIN
    DECLARE v_Owner INT;
    DECLARE v_Level INT;
    SELECT UserId INTO v_Owner FROM AddressList WHERE ListId = p_ListId;
    IF v_Owner IS NULL THEN RETURN 0; END IF;
    IF v_Owner = p_UserId THEN RETURN 2; END IF;
    SELECT MAX(SharingLevel) INTO v_Level FROM (
        SELECT SharingLevel FROM AddressShareList WHERE ListId = p_ListId AND SharedUserId = p_UserId
        UNION ALL
        SELECT SharingLevel FROM UserShareList WHERE OwnerUserId = v_Owner AND SharedUserId = p_UserId) s;
    RETURN IFNULL(v_Level, 0);
END //
DELIMITER ;

-- Does a stored status match a filter status (EPermissionStatus / EKVKKPermissionStatus): the combined values
-- 5 (OnlyNotBlackList), 6 (UnknownAndNotPermitted), 7 (PermittedAndNotPermitted) and NULL or 8 (Free) or above
-- (no filter) included.
DROP FUNCTION IF EXISTS PermissionMatch;
DELIMITER //
CREATE FUNCTION PermissionMatch(p_Status INT, p_Filter INT) RETURNS TINYINT(1) DETERMINISTIC
BEGIN
    RETURN CASE
        WHEN p_Filter IS NULL OR p_Filter >= 8 THEN 1
        WHEN p_Filter = 5 THEN p_Status <> 3
        WHEN p_Filter = 6 THEN p_Status IN (0, 2)
        WHEN p_Filter = 7 THEN p_Status IN (1, 2)
        ELSE p_Status = p_Filter END;
END //
DELIMITER ;

-- ORDER BY clause for a caller's order column: only a column of the given table, else the default column.
DROP FUNCTION IF EXISTS OrderClause;
DELIMITER //
CREATE FUNCTION OrderClause(p_Table VARCHAR(64), p_Column VARCHAR(64), p_Default VARCHAR(64), p_Ascending TINYINT(1))
RETURNS VARCHAR(200) READS SQL DATA
BEGIN
    DECLARE v_Column VARCHAR(64);
    SELECT COLUMN_NAME INTO v_Column FROM information_schema.COLUMNS
    WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = p_Table AND COLUMN_NAME = p_Column LIMIT 1;
    RETURN CONCAT(' ORDER BY `', IFNULL(v_Column, p_Default), '`', IF(IFNULL(p_Ascending, 1), ' ASC', ' DESC'));
END //
DELIMITER ;

-- Recounts a list's counters from its members (ActiveRecipientCount counts the members).
DROP PROCEDURE IF EXISTS AddressList_Recount;
DELIMITER //
CREATE PROCEDURE AddressList_Recount(IN p_ListId INT, IN p_UpdateDate DATETIME)
BEGIN
    DECLARE v_HasSub TINYINT(1) DEFAULT EXISTS (SELECT 1 FROM AddressList WHERE ParentId = p_ListId);
    UPDATE AddressList L
    LEFT JOIN (SELECT RL.ListId, COUNT(*) AS Total,
            SUM(R.PermissionStatus = 1) AS P, SUM(R.PermissionStatus = 2) AS NP, SUM(R.PermissionStatus = 0) AS U,
            SUM(R.PermissionStatus = 3) AS B, SUM(R.KVKKPermissionStatus = 1) AS KP,
            SUM(R.KVKKPermissionStatus = 2) AS KNP, SUM(R.KVKKPermissionStatus = 0) AS KU
        FROM RecipientList RL JOIN AddressListRecipient R ON R.ListRecipientId = RL.ListRecipientId
        WHERE RL.ListId = p_ListId GROUP BY RL.ListId) C ON C.ListId = L.ListId
    SET L.ActiveRecipientCount = IFNULL(C.Total, 0), L.PermittedRecipientCount = IFNULL(C.P, 0),
        L.NotPermittedCount = IFNULL(C.NP, 0), L.UnknownCount = IFNULL(C.U, 0), L.BlackListCount = IFNULL(C.B, 0),
        L.KVKKPermittedRecipientCount = IFNULL(C.KP, 0), L.KVKKNotPermittedCount = IFNULL(C.KNP, 0),
        L.KVKKUnknownCount = IFNULL(C.KU, 0),
        L.HasSubList = v_HasSub,
        L.UpdateDate = IFNULL(p_UpdateDate, L.UpdateDate)
    WHERE L.ListId = p_ListId;
END //
DELIMITER ;

-- Recounts every list a recipient belongs to.
DROP PROCEDURE IF EXISTS AddressList_RecountRecipientLists;
DELIMITER //
CREATE PROCEDURE AddressList_RecountRecipientLists(IN p_ListRecipientId INT)
BEGIN
    DECLARE v_Done INT DEFAULT 0;
    DECLARE v_ListId INT;
    DECLARE c CURSOR FOR SELECT ListId FROM RecipientList WHERE ListRecipientId = p_ListRecipientId;
    DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_Done = 1;
    OPEN c;
    l: LOOP
        FETCH c INTO v_ListId;
        IF v_Done THEN LEAVE l; END IF;
        CALL AddressList_Recount(v_ListId, NULL);
    END LOOP;
    CLOSE c;
END //
DELIMITER ;

-- Removes a user's recipients that no longer belong to any list, with their custom values and contacts.
DROP PROCEDURE IF EXISTS AddressListRecipient_DeleteOrphans;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_DeleteOrphans(IN p_UserId INT)
BEGIN
    DELETE R, CF, C FROM AddressListRecipient R
        LEFT JOIN RecipientList RL ON RL.ListRecipientId = R.ListRecipientId
        LEFT JOIN AddressListRecipientCustomField CF ON CF.IdenticalId = R.ListRecipientId
        LEFT JOIN AddressListRecipientContact C ON C.ListRecipientId = R.ListRecipientId
    WHERE R.UserId = p_UserId AND RL.ListId IS NULL;
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Address lists (AddressList.cs)
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS AddressList_Create;
DELIMITER //
CREATE PROCEDURE AddressList_Create(INOUT p_ListId INT, IN p_UserId INT, IN p_ListName VARCHAR(255),
    IN p_ListComment VARCHAR(1000), IN p_ActiveRecipientCount INT, IN p_PermittedRecipientCount INT,
    IN p_CreateDate DATETIME, IN p_UpdateDate DATETIME, IN p_ImportLock TINYINT(1), IN p_ImportRatio VARCHAR(50),
    IN p_NotPermittedCount INT, IN p_UnknownCount INT, IN p_BlackListCount INT, IN p_KVKKPermittedRecipientCount INT,
    IN p_KVKKNotPermittedCount INT, IN p_KVKKUnknownCount INT, IN p_InShare TINYINT(1), IN p_ParentId INT,
    IN p_HasSubList TINYINT(1), IN p_DataSource INT, IN p_TimeToLive INT)
BEGIN
    INSERT INTO AddressList (UserId, ListName, ListComment, ActiveRecipientCount, PermittedRecipientCount, CreateDate,
        UpdateDate, ImportLock, ImportRatio, NotPermittedCount, UnknownCount, BlackListCount,
        KVKKPermittedRecipientCount, KVKKNotPermittedCount, KVKKUnknownCount, InShare, ParentId, HasSubList,
        DataSource, TimeToLive)
    VALUES (p_UserId, p_ListName, p_ListComment, IFNULL(p_ActiveRecipientCount, 0), IFNULL(p_PermittedRecipientCount, 0),
        p_CreateDate, p_UpdateDate, IFNULL(p_ImportLock, 0), p_ImportRatio, IFNULL(p_NotPermittedCount, 0),
        IFNULL(p_UnknownCount, 0), IFNULL(p_BlackListCount, 0), IFNULL(p_KVKKPermittedRecipientCount, 0),
        IFNULL(p_KVKKNotPermittedCount, 0), IFNULL(p_KVKKUnknownCount, 0), IFNULL(p_InShare, 0),
        IFNULL(p_ParentId, 0), IFNULL(p_HasSubList, 0), p_DataSource, p_TimeToLive);
    SET p_ListId = LAST_INSERT_ID();
    IF IFNULL(p_ParentId, 0) <> 0 THEN
        UPDATE AddressList SET HasSubList = 1 WHERE ListId = p_ParentId;
    END IF;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressList_Read;
DELIMITER //
CREATE PROCEDURE AddressList_Read(IN p_ListId INT)
BEGIN
    SELECT * FROM AddressList WHERE ListId = p_ListId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressList_ReadByName;
DELIMITER //
CREATE PROCEDURE AddressList_ReadByName(IN p_Name VARCHAR(255), IN p_UserId INT)
BEGIN
    SELECT * FROM AddressList WHERE UserId = p_UserId AND ListName = p_Name ORDER BY ListId LIMIT 1;
END //
DELIMITER ;

-- The list, when the user owns it or it is shared with the user.
DROP PROCEDURE IF EXISTS AddressList_ReadByUserId;
DELIMITER //
CREATE PROCEDURE AddressList_ReadByUserId(IN p_ListId INT, IN p_UserId INT)
BEGIN
    SELECT * FROM AddressList WHERE ListId = p_ListId AND ListAccess(ListId, p_UserId) > 0;
END //
DELIMITER ;

-- Deletes the list, its sub-list links, members, custom fields, configs and shares; recipients left in no list go too.
DROP PROCEDURE IF EXISTS AddressList_Delete;
DELIMITER //
CREATE PROCEDURE AddressList_Delete(IN p_ListId INT)
BEGIN
    DECLARE v_UserId INT;
    DECLARE v_ParentId INT;
    SELECT UserId, ParentId INTO v_UserId, v_ParentId FROM AddressList WHERE ListId = p_ListId;
    DELETE FROM RecipientList WHERE ListId = p_ListId;
    DELETE FROM AddressListRecipientCustomField WHERE ListId = p_ListId;
    DELETE FROM AddressListCustomField WHERE ListId = p_ListId;
    DELETE FROM AddressListRecipientConfig WHERE ListId = p_ListId;
    DELETE FROM AddressShareList WHERE ListId = p_ListId;
    UPDATE AddressList SET ParentId = 0 WHERE ParentId = p_ListId;
    DELETE FROM AddressList WHERE ListId = p_ListId;
    IF v_UserId IS NOT NULL THEN
        CALL AddressListRecipient_DeleteOrphans(v_UserId);
        IF v_ParentId <> 0 THEN CALL AddressList_Recount(v_ParentId, NULL); END IF;
    END IF;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressList_DeleteAllRecipients;
DELIMITER //
CREATE PROCEDURE AddressList_DeleteAllRecipients(IN p_ListId INT)
BEGIN
    DECLARE v_UserId INT;
    SELECT UserId INTO v_UserId FROM AddressList WHERE ListId = p_ListId;
    DELETE FROM RecipientList WHERE ListId = p_ListId;
    DELETE FROM AddressListRecipientCustomField WHERE ListId = p_ListId;
    IF v_UserId IS NOT NULL THEN CALL AddressListRecipient_DeleteOrphans(v_UserId); END IF;
    CALL AddressList_Recount(p_ListId, NOW());
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressList_UpdateNameComment;
DELIMITER //
CREATE PROCEDURE AddressList_UpdateNameComment(IN p_ListId INT, IN p_ListName VARCHAR(255), IN p_ListComment VARCHAR(1000),
    IN p_UpdateDate DATETIME, IN p_DataSource INT)
BEGIN
    UPDATE AddressList SET ListName = p_ListName, ListComment = p_ListComment, UpdateDate = p_UpdateDate,
        DataSource = p_DataSource
    WHERE ListId = p_ListId;
END //
DELIMITER ;

-- Moves the list under p_ParentId (0: root) and keeps both parents' HasSubList.
DROP PROCEDURE IF EXISTS AddressList_UpdateParentId;
DELIMITER //
CREATE PROCEDURE AddressList_UpdateParentId(IN p_ListId INT, IN p_ParentId INT, IN p_UpdateDate DATETIME)
BEGIN
    DECLARE v_OldParent INT;
    SELECT ParentId INTO v_OldParent FROM AddressList WHERE ListId = p_ListId;
    UPDATE AddressList SET ParentId = IFNULL(p_ParentId, 0), UpdateDate = p_UpdateDate WHERE ListId = p_ListId;
    IF v_OldParent <> 0 THEN CALL AddressList_Recount(v_OldParent, NULL); END IF;
    IF IFNULL(p_ParentId, 0) <> 0 THEN CALL AddressList_Recount(p_ParentId, NULL); END IF;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressList_UpdateNameCommentParentId;
DELIMITER //
CREATE PROCEDURE AddressList_UpdateNameCommentParentId(IN p_ListId INT, IN p_ListName VARCHAR(255),
    IN p_ListComment VARCHAR(1000), IN p_ParentId INT, IN p_UpdateDate DATETIME, IN p_DataSource INT)
BEGIN
    CALL AddressList_UpdateNameComment(p_ListId, p_ListName, p_ListComment, p_UpdateDate, p_DataSource);
    CALL AddressList_UpdateParentId(p_ListId, p_ParentId, p_UpdateDate);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressList_UpdateNameCommentParentIdDataSourceTimeToLive;
DELIMITER //
CREATE PROCEDURE AddressList_UpdateNameCommentParentIdDataSourceTimeToLive(IN p_ListId INT, IN p_ListName VARCHAR(255),
    IN p_ListComment VARCHAR(1000), IN p_ParentId INT, IN p_UpdateDate DATETIME, IN p_DataSource INT, IN p_TimeToLive INT)
BEGIN
    CALL AddressList_UpdateNameCommentParentId(p_ListId, p_ListName, p_ListComment, p_ParentId, p_UpdateDate, p_DataSource);
    UPDATE AddressList SET TimeToLive = p_TimeToLive WHERE ListId = p_ListId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressList_UpdateActiveRecipientCount;
DELIMITER //
CREATE PROCEDURE AddressList_UpdateActiveRecipientCount(IN p_ListId INT, IN p_UpdateDate DATETIME)
BEGIN
    CALL AddressList_Recount(p_ListId, p_UpdateDate);
END //
DELIMITER ;

-- p_ListIds: comma-separated list ids.
DROP PROCEDURE IF EXISTS AddressList_UpdateActiveRecipientCount_List;
DELIMITER //
CREATE PROCEDURE AddressList_UpdateActiveRecipientCount_List(IN p_ListIds TEXT, IN p_UpdateDate DATETIME)
BEGIN
    DECLARE v_Rest TEXT DEFAULT CONCAT(IFNULL(p_ListIds, ''), ',');
    DECLARE v_Item VARCHAR(20);
    WHILE LOCATE(',', v_Rest) > 0 DO
        SET v_Item = TRIM(SUBSTRING_INDEX(v_Rest, ',', 1));
        SET v_Rest = SUBSTRING(v_Rest, LOCATE(',', v_Rest) + 1);
        IF v_Item <> '' THEN CALL AddressList_Recount(CAST(v_Item AS SIGNED), p_UpdateDate); END IF;
    END WHILE;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressList_UpdateImportLock;
DELIMITER //
CREATE PROCEDURE AddressList_UpdateImportLock(IN p_ListId INT, IN p_ImportLock TINYINT(1), IN p_ImportRatio VARCHAR(50))
BEGIN
    UPDATE AddressList SET ImportLock = IFNULL(p_ImportLock, 0), ImportRatio = p_ImportRatio WHERE ListId = p_ListId;
END //
DELIMITER ;

-- Lists a user sees: own lists and lists shared with the user (one list, or all of an owner's lists).
DROP PROCEDURE IF EXISTS AddressList_GetAllList_ByUser;
DELIMITER //
CREATE PROCEDURE AddressList_GetAllList_ByUser(IN p_UserId INT)
BEGIN
    SELECT * FROM AddressList WHERE ListAccess(ListId, p_UserId) > 0 ORDER BY ListName, ListId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressList_GetAllList_ByUserAndSource;
DELIMITER //
CREATE PROCEDURE AddressList_GetAllList_ByUserAndSource(IN p_UserId INT, IN p_Source INT)
BEGIN
    SELECT * FROM AddressList WHERE ListAccess(ListId, p_UserId) > 0
        AND (p_Source IS NULL OR IFNULL(DataSource, 0) = p_Source) ORDER BY ListName, ListId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressList_GetRootList_ByUser;
DELIMITER //
CREATE PROCEDURE AddressList_GetRootList_ByUser(IN p_UserId INT)
BEGIN
    SELECT * FROM AddressList WHERE ParentId = 0 AND ListAccess(ListId, p_UserId) > 0 ORDER BY ListName, ListId;
END //
DELIMITER ;

-- Groups: lists that hold sub lists.
DROP PROCEDURE IF EXISTS AddressList_GetGroupList_ByUser;
DELIMITER //
CREATE PROCEDURE AddressList_GetGroupList_ByUser(IN p_UserId INT)
BEGIN
    SELECT * FROM AddressList WHERE HasSubList = 1 AND ListAccess(ListId, p_UserId) > 0 ORDER BY ListName, ListId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressList_GetGroupList_ByUserAndSource;
DELIMITER //
CREATE PROCEDURE AddressList_GetGroupList_ByUserAndSource(IN p_UserId INT, IN p_Source INT)
BEGIN
    SELECT * FROM AddressList WHERE HasSubList = 1 AND ListAccess(ListId, p_UserId) > 0
        AND (p_Source IS NULL OR IFNULL(DataSource, 0) = p_Source) ORDER BY ListName, ListId;
END //
DELIMITER ;

-- Leaves: lists that hold recipients (no sub lists).
DROP PROCEDURE IF EXISTS AddressList_GetLeafList_ByUser;
DELIMITER //
CREATE PROCEDURE AddressList_GetLeafList_ByUser(IN p_UserId INT)
BEGIN
    SELECT * FROM AddressList WHERE HasSubList = 0 AND ListAccess(ListId, p_UserId) > 0 ORDER BY ListName, ListId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressList_GetWritableLeafList_ByUser;
DELIMITER //
CREATE PROCEDURE AddressList_GetWritableLeafList_ByUser(IN p_UserId INT, IN p_DataSource INT)
BEGIN
    SELECT * FROM AddressList WHERE HasSubList = 0 AND ImportLock = 0 AND ListAccess(ListId, p_UserId) = 2
        AND (p_DataSource IS NULL OR IFNULL(DataSource, 0) = p_DataSource) ORDER BY ListName, ListId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressList_GetSubLists;
DELIMITER //
CREATE PROCEDURE AddressList_GetSubLists(IN p_ListId INT, IN p_UserId INT, IN p_OrderColumnName VARCHAR(64),
    IN p_OrderAscending TINYINT(1))
BEGIN
    SET @al_sql = CONCAT('SELECT * FROM AddressList WHERE ParentId = ? AND ListAccess(ListId, ?) > 0',
        OrderClause('AddressList', p_OrderColumnName, 'ListName', p_OrderAscending));
    SET @al_p1 = p_ListId, @al_p2 = p_UserId;
    PREPARE al_stmt FROM @al_sql;
    EXECUTE al_stmt USING @al_p1, @al_p2;
    DEALLOCATE PREPARE al_stmt;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressList_GetRecipientLists;
DELIMITER //
CREATE PROCEDURE AddressList_GetRecipientLists(IN p_ListRecipientId INT)
BEGIN
    SELECT L.* FROM AddressList L JOIN RecipientList RL ON RL.ListId = L.ListId
    WHERE RL.ListRecipientId = p_ListRecipientId ORDER BY L.ListName, L.ListId;
END //
DELIMITER ;

-- The user's writable leaf lists the recipient is not in (where it can be added).
DROP PROCEDURE IF EXISTS AddressList_GetRecipientExcludedLeafLists;
DELIMITER //
CREATE PROCEDURE AddressList_GetRecipientExcludedLeafLists(IN p_ListRecipientId INT, IN p_UserId INT)
BEGIN
    SELECT L.* FROM AddressList L WHERE L.HasSubList = 0 AND ListAccess(L.ListId, p_UserId) = 2
        AND NOT EXISTS (SELECT 1 FROM RecipientList RL WHERE RL.ListId = L.ListId AND RL.ListRecipientId = p_ListRecipientId)
    ORDER BY L.ListName, L.ListId;
END //
DELIMITER ;

-- Root lists, a page at a time (p_Offset rows skipped), with the total.
DROP PROCEDURE IF EXISTS AddressList_GetRootListPageable;
DELIMITER //
CREATE PROCEDURE AddressList_GetRootListPageable(IN p_UserId INT, IN p_Offset INT, IN p_PageSize INT, OUT p_TotalCount INT)
BEGIN
    DECLARE v_Offset INT DEFAULT GREATEST(IFNULL(p_Offset, 0), 0);
    DECLARE v_Size INT DEFAULT IFNULL(p_PageSize, 0);
    SELECT COUNT(*) INTO p_TotalCount FROM AddressList WHERE ParentId = 0 AND ListAccess(ListId, p_UserId) > 0;
    SELECT * FROM AddressList WHERE ParentId = 0 AND ListAccess(ListId, p_UserId) > 0
    ORDER BY ListName, ListId LIMIT v_Offset, v_Size;
END //
DELIMITER ;

-- p_SearchStr matches the list name or comment.
DROP PROCEDURE IF EXISTS AddressList_GetRootListPageableWithOrderAndFilter;
DELIMITER //
CREATE PROCEDURE AddressList_GetRootListPageableWithOrderAndFilter(IN p_UserId INT, IN p_Offset INT, IN p_PageSize INT,
    IN p_OrderColumnName VARCHAR(64), IN p_OrderAscending TINYINT(1), IN p_SearchStr VARCHAR(255), OUT p_TotalCount INT)
BEGIN
    SET @al_user = p_UserId, @al_like = CONCAT('%', IFNULL(p_SearchStr, ''), '%');
    SELECT COUNT(*) INTO p_TotalCount FROM AddressList WHERE ParentId = 0 AND ListAccess(ListId, p_UserId) > 0
        AND (ListName LIKE @al_like OR IFNULL(ListComment, '') LIKE @al_like);
    SET @al_sql = CONCAT('SELECT * FROM AddressList WHERE ParentId = 0 AND ListAccess(ListId, ?) > 0 ',
        'AND (ListName LIKE ? OR IFNULL(ListComment, '''') LIKE ?)',
        OrderClause('AddressList', p_OrderColumnName, 'ListName', p_OrderAscending),
        ' LIMIT ', GREATEST(IFNULL(p_Offset, 0), 0), ', ', IFNULL(p_PageSize, 0));
    PREPARE al_stmt FROM @al_sql;
    EXECUTE al_stmt USING @al_user, @al_like, @al_like;
    DEALLOCATE PREPARE al_stmt;
END //
DELIMITER ;

-- Sub lists of a group (p_GroupId; 0: the root lists), a page at a time.
DROP PROCEDURE IF EXISTS AddressList_GetRootGroupSubListsPageableWithOrderAndFilter;
DELIMITER //
CREATE PROCEDURE AddressList_GetRootGroupSubListsPageableWithOrderAndFilter(IN p_UserId INT, IN p_GroupId INT,
    IN p_Offset INT, IN p_PageSize INT, IN p_OrderColumnName VARCHAR(64), IN p_OrderAscending TINYINT(1),
    IN p_SearchStr VARCHAR(255), IN p_DataSource INT, OUT p_TotalCount INT)
BEGIN
    SET @al_user = p_UserId, @al_group = IFNULL(p_GroupId, 0), @al_like = CONCAT('%', IFNULL(p_SearchStr, ''), '%'),
        @al_source = p_DataSource;
    SELECT COUNT(*) INTO p_TotalCount FROM AddressList WHERE ParentId = @al_group AND ListAccess(ListId, p_UserId) > 0
        AND (ListName LIKE @al_like OR IFNULL(ListComment, '') LIKE @al_like)
        AND (p_DataSource IS NULL OR IFNULL(DataSource, 0) = p_DataSource);
    SET @al_sql = CONCAT('SELECT * FROM AddressList WHERE ParentId = ? AND ListAccess(ListId, ?) > 0 ',
        'AND (ListName LIKE ? OR IFNULL(ListComment, '''') LIKE ?) AND (? IS NULL OR IFNULL(DataSource, 0) = ?)',
        OrderClause('AddressList', p_OrderColumnName, 'ListName', p_OrderAscending),
        ' LIMIT ', GREATEST(IFNULL(p_Offset, 0), 0), ', ', IFNULL(p_PageSize, 0));
    PREPARE al_stmt FROM @al_sql;
    EXECUTE al_stmt USING @al_group, @al_user, @al_like, @al_like, @al_source, @al_source;
    DEALLOCATE PREPARE al_stmt;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressList_TotalActiveCount_ByUser;
DELIMITER //
CREATE PROCEDURE AddressList_TotalActiveCount_ByUser(IN p_UserId INT)
BEGIN
    SELECT CAST(IFNULL(SUM(ActiveRecipientCount), 0) AS SIGNED) AS TotalCount FROM AddressList WHERE UserId = p_UserId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressList_GetNameCount_ByUser;
DELIMITER //
CREATE PROCEDURE AddressList_GetNameCount_ByUser(IN p_UserId INT, IN p_Name VARCHAR(255))
BEGIN
    SELECT COUNT(*) FROM AddressList WHERE UserId = p_UserId AND ListName = p_Name;
END //
DELIMITER ;

-- Members of the list whose ETK status matches p_PermissionStatus.
DROP PROCEDURE IF EXISTS AddressList_TotalPermissionCount;
DELIMITER //
CREATE PROCEDURE AddressList_TotalPermissionCount(IN p_ListId INT, IN p_PermissionStatus INT)
BEGIN
    SELECT COUNT(*) FROM RecipientList RL JOIN AddressListRecipient R ON R.ListRecipientId = RL.ListRecipientId
    WHERE RL.ListId = p_ListId AND PermissionMatch(R.PermissionStatus, p_PermissionStatus);
END //
DELIMITER ;

-- The legacy zip export's rows of one list: the list name, then the recipient columns (AddressbookManager).
DROP PROCEDURE IF EXISTS GetAdressList;
DELIMITER //
CREATE PROCEDURE GetAdressList(IN p_UserId INT, IN p_ListId INT)
BEGIN
    SELECT L.ListName, R.ListRecipientId, R.Name, R.Surname, R.MobilePhone, R.FixedMobilePhone, R.Email, R.TcKimlik,
        R.VergiNo, R.Gender, R.Birthdate, R.PermissionStatus, R.KVKKPermissionStatus, R.Description, R.CreateDate
    FROM AddressList L JOIN RecipientList RL ON RL.ListId = L.ListId
    JOIN AddressListRecipient R ON R.ListRecipientId = RL.ListRecipientId
    WHERE L.ListId = p_ListId AND ListAccess(L.ListId, p_UserId) > 0 ORDER BY R.ListRecipientId;
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Recipients (AddressListRecipient.cs)
-- ---------------------------------------------------------------------------------------------

-- Reserves p_Range ids; p_PrimaryKey is the last of them (GetPrimaryKeyRange: start = end - range + 1).
DROP PROCEDURE IF EXISTS AddressListRecipient_GetPrimaryKey;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetPrimaryKey(IN p_Range INT, OUT p_PrimaryKey INT)
BEGIN
    UPDATE AddressListRecipientKey SET LastId = LAST_INSERT_ID(LastId + GREATEST(IFNULL(p_Range, 1), 1)) WHERE KeyId = 1;
    SET p_PrimaryKey = LAST_INSERT_ID();
END //
DELIMITER ;

-- Stores the recipient under the id the caller reserved and sends (p_ListRecipientId) and adds it to p_ListId. The caller
-- checks nothing for a number already in the list, so a second create of the same number is a second recipient.
DROP PROCEDURE IF EXISTS AddressListRecipient_Create;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_Create(IN p_ListRecipientId INT, IN p_UserId INT, IN p_Name VARCHAR(100), IN p_Surname VARCHAR(100),
    IN p_MobilePhone VARCHAR(50), IN p_FixedMobilePhone VARCHAR(50), IN p_Email VARCHAR(255), IN p_TcKimlik VARCHAR(11),
    IN p_VergiNo VARCHAR(10), IN p_Birthdate DATETIME, IN p_Gender VARCHAR(10), IN p_CreateDate DATETIME,
    IN p_UpdateDate DATETIME, IN p_IsActiveSms TINYINT(1), IN p_IsActiveMail TINYINT(1), IN p_IsActiveMms TINYINT(1),
    IN p_IsActiveIvr TINYINT(1), IN p_IsActivePush TINYINT(1), IN p_IsActiveWhatsapp TINYINT(1),
    IN p_IsActiveCallCenter TINYINT(1), IN p_PermissionStatus TINYINT UNSIGNED, IN p_KVKKPermissionStatus TINYINT UNSIGNED,
    IN p_Description VARCHAR(250), IN p_CreatedBy INT, IN p_ListId INT)
BEGIN
    INSERT INTO AddressListRecipient (ListRecipientId, UserId, Name, Surname, MobilePhone, FixedMobilePhone, Email,
        TcKimlik, VergiNo, Gender, Birthdate, CreateDate, UpdateDate, IsActiveSms, IsActiveMail, IsActiveMms, IsActiveIvr,
        IsActivePush, IsActiveWhatsapp, IsActiveCallCenter, PermissionStatus, KVKKPermissionStatus, Description, CreatedBy)
    VALUES (p_ListRecipientId, p_UserId, p_Name, p_Surname, p_MobilePhone, p_FixedMobilePhone, p_Email, p_TcKimlik, p_VergiNo,
        p_Gender, p_Birthdate, IFNULL(p_CreateDate, NOW()), p_UpdateDate, p_IsActiveSms, p_IsActiveMail, p_IsActiveMms,
        p_IsActiveIvr, p_IsActivePush, p_IsActiveWhatsapp, p_IsActiveCallCenter, IFNULL(p_PermissionStatus, 0),
        IFNULL(p_KVKKPermissionStatus, 0), p_Description, p_CreatedBy);
    IF p_ListId IS NOT NULL AND p_ListId <> 0 THEN
        INSERT IGNORE INTO RecipientList (ListId, ListRecipientId, CreateDate) VALUES (p_ListId, p_ListRecipientId, NOW());
        CALL AddressList_Recount(p_ListId, NOW());
    END IF;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_Read;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_Read(IN p_ListRecipientId INT)
BEGIN
    SELECT * FROM AddressListRecipient WHERE ListRecipientId = p_ListRecipientId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_ReadByUser;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_ReadByUser(IN p_ListRecipientId INT, IN p_UserId INT)
BEGIN
    SELECT * FROM AddressListRecipient WHERE ListRecipientId = p_ListRecipientId AND UserId = p_UserId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_ReadByMobileNumber;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_ReadByMobileNumber(IN p_UserId INT, IN p_MobileNumber VARCHAR(50))
BEGIN
    SELECT * FROM AddressListRecipient WHERE UserId = p_UserId AND p_MobileNumber IN (MobilePhone, FixedMobilePhone)
    ORDER BY ListRecipientId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_ReadByEmail;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_ReadByEmail(IN p_UserId INT, IN p_Email VARCHAR(255))
BEGIN
    SELECT * FROM AddressListRecipient WHERE UserId = p_UserId AND Email = p_Email ORDER BY ListRecipientId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetRecipientByPhoneNumber;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetRecipientByPhoneNumber(IN p_UserId INT, IN p_PhoneNumber VARCHAR(50))
BEGIN
    SELECT * FROM AddressListRecipient WHERE UserId = p_UserId AND p_PhoneNumber IN (MobilePhone, FixedMobilePhone)
    ORDER BY ListRecipientId LIMIT 1;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipients_GetRecipientByPhoneNumber;
DELIMITER //
CREATE PROCEDURE AddressListRecipients_GetRecipientByPhoneNumber(IN p_UserId INT, IN p_PhoneNumber VARCHAR(50))
BEGIN
    SELECT * FROM AddressListRecipient WHERE UserId = p_UserId AND p_PhoneNumber IN (MobilePhone, FixedMobilePhone)
    ORDER BY ListRecipientId;
END //
DELIMITER ;

-- Deletes the user's recipient from every list; p_Deleted is the number of recipients deleted.
DROP PROCEDURE IF EXISTS AddressListRecipient_Delete;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_Delete(OUT p_Deleted INT, IN p_ListRecipientId INT, IN p_UserId INT)
BEGIN
    DECLARE v_Done INT DEFAULT 0;
    DECLARE v_ListId INT;
    DECLARE c CURSOR FOR SELECT ListId FROM AddressListRecipient_DeletedLists;
    DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_Done = 1;
    DELETE FROM AddressListRecipient WHERE ListRecipientId = p_ListRecipientId AND UserId = p_UserId;
    SET p_Deleted = ROW_COUNT();
    IF p_Deleted > 0 THEN
        CREATE TEMPORARY TABLE IF NOT EXISTS AddressListRecipient_DeletedLists (ListId INT);
        DELETE FROM AddressListRecipient_DeletedLists;
        INSERT INTO AddressListRecipient_DeletedLists SELECT ListId FROM RecipientList WHERE ListRecipientId = p_ListRecipientId;
        DELETE FROM RecipientList WHERE ListRecipientId = p_ListRecipientId;
        DELETE FROM AddressListRecipientCustomField WHERE IdenticalId = p_ListRecipientId;
        DELETE FROM AddressListRecipientContact WHERE ListRecipientId = p_ListRecipientId;
        OPEN c;
        l: LOOP
            FETCH c INTO v_ListId;
            IF v_Done THEN LEAVE l; END IF;
            CALL AddressList_Recount(v_ListId, NOW());
        END LOOP;
        CLOSE c;
        DROP TEMPORARY TABLE AddressListRecipient_DeletedLists;
    END IF;
END //
DELIMITER ;

-- Rolls back an import's reserved id range.
DROP PROCEDURE IF EXISTS AddressListRecipient_DeleteRange;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_DeleteRange(IN p_StartId INT, IN p_EndId INT)
BEGIN
    DELETE FROM RecipientList WHERE ListRecipientId BETWEEN p_StartId AND p_EndId;
    DELETE FROM AddressListRecipientCustomField WHERE IdenticalId BETWEEN p_StartId AND p_EndId;
    DELETE FROM AddressListRecipient WHERE ListRecipientId BETWEEN p_StartId AND p_EndId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_UpdateProperties;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_UpdateProperties(IN p_ListRecipientId INT, IN p_Name VARCHAR(100),
    IN p_Surname VARCHAR(100), IN p_MobilePhone VARCHAR(50), IN p_FixedMobilePhone VARCHAR(50), IN p_Email VARCHAR(255),
    IN p_TcKimlik VARCHAR(11), IN p_VergiNo VARCHAR(10), IN p_Birthdate DATETIME, IN p_Gender VARCHAR(10),
    IN p_PermissionStatus TINYINT UNSIGNED, IN p_KVKKPermissionStatus TINYINT UNSIGNED, IN p_Description VARCHAR(250),
    IN p_UpdateDate DATETIME, IN p_CreatedBy INT, IN p_IsActiveSms TINYINT(1), IN p_IsActiveMail TINYINT(1),
    IN p_IsActiveMms TINYINT(1), IN p_IsActiveIvr TINYINT(1), IN p_IsActivePush TINYINT(1),
    IN p_IsActiveWhatsapp TINYINT(1), IN p_IsActiveCallCenter TINYINT(1))
BEGIN
    UPDATE AddressListRecipient SET Name = p_Name, Surname = p_Surname, MobilePhone = p_MobilePhone,
        FixedMobilePhone = p_FixedMobilePhone, Email = p_Email, TcKimlik = p_TcKimlik, VergiNo = p_VergiNo,
        Birthdate = p_Birthdate, Gender = p_Gender, PermissionStatus = IFNULL(p_PermissionStatus, 0),
        KVKKPermissionStatus = IFNULL(p_KVKKPermissionStatus, 0), Description = p_Description, UpdateDate = p_UpdateDate,
        CreatedBy = p_CreatedBy, IsActiveSms = p_IsActiveSms, IsActiveMail = p_IsActiveMail, IsActiveMms = p_IsActiveMms,
        IsActiveIvr = p_IsActiveIvr, IsActivePush = p_IsActivePush, IsActiveWhatsapp = p_IsActiveWhatsapp,
        IsActiveCallCenter = p_IsActiveCallCenter
    WHERE ListRecipientId = p_ListRecipientId;
    CALL AddressList_RecountRecipientLists(p_ListRecipientId);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_UpdateMobilePhone;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_UpdateMobilePhone(IN p_ListRecipientId INT, IN p_MobilePhone VARCHAR(50),
    IN p_FixedMobilePhone VARCHAR(50), IN p_UpdateDate DATETIME)
BEGIN
    UPDATE AddressListRecipient SET MobilePhone = p_MobilePhone, FixedMobilePhone = p_FixedMobilePhone,
        UpdateDate = p_UpdateDate
    WHERE ListRecipientId = p_ListRecipientId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_UpdatePermissionStatus;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_UpdatePermissionStatus(IN p_ListRecipientId INT,
    IN p_PermissionStatus TINYINT UNSIGNED, IN p_UpdateDate DATETIME)
BEGIN
    UPDATE AddressListRecipient SET PermissionStatus = p_PermissionStatus, UpdateDate = p_UpdateDate
    WHERE ListRecipientId = p_ListRecipientId;
    CALL AddressList_RecountRecipientLists(p_ListRecipientId);
END //
DELIMITER ;

-- Channel flags; a change of the SMS, e-mail or call-centre flag is queued for the user's address-book service.
DROP PROCEDURE IF EXISTS AddressListRecipient_UpdateIsActiveAddress;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_UpdateIsActiveAddress(IN p_ListRecipientId INT, IN p_IsActiveSms TINYINT(1),
    IN p_IsActiveMail TINYINT(1), IN p_IsActiveMms TINYINT(1), IN p_IsActiveIvr TINYINT(1), IN p_IsActivePush TINYINT(1),
    IN p_IsActiveWhatsapp TINYINT(1), IN p_IsActiveCallCenter TINYINT(1))
BEGIN
    CALL AddressListRecipient_QueueChannelChanges(p_ListRecipientId, p_IsActiveSms, p_IsActiveMail, p_IsActiveCallCenter,
        NULL, NOW());
    UPDATE AddressListRecipient SET IsActiveSms = p_IsActiveSms, IsActiveMail = p_IsActiveMail, IsActiveMms = p_IsActiveMms,
        IsActiveIvr = p_IsActiveIvr, IsActivePush = p_IsActivePush, IsActiveWhatsapp = p_IsActiveWhatsapp,
        IsActiveCallCenter = p_IsActiveCallCenter, UpdateDate = NOW()
    WHERE ListRecipientId = p_ListRecipientId;
END //
DELIMITER ;

-- Queues the channel flags that differ from the stored ones (a NULL new flag is no change); called before the update.
DROP PROCEDURE IF EXISTS AddressListRecipient_QueueChannelChanges;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_QueueChannelChanges(IN p_ListRecipientId INT, IN p_Sms TINYINT(1),
    IN p_Mail TINYINT(1), IN p_CallCenter TINYINT(1), IN p_Source TINYINT UNSIGNED, IN p_Date DATETIME)
BEGIN
    INSERT INTO AddressListRecipient_SMSChannelChangesForPush (ListRecipientId, UserId, MobilePhone, IsActiveSms,
        PermissionSource, ProcessDate)
    SELECT ListRecipientId, UserId, FixedMobilePhone, p_Sms, p_Source, p_Date FROM AddressListRecipient
    WHERE ListRecipientId = p_ListRecipientId AND p_Sms IS NOT NULL AND NOT (IFNULL(IsActiveSms, 0) <=> p_Sms);
    INSERT INTO AddressListRecipient_EmailChannelChangesForPush (ListRecipientId, UserId, Email, IsActiveMail,
        PermissionSource, ProcessDate)
    SELECT ListRecipientId, UserId, Email, p_Mail, p_Source, p_Date FROM AddressListRecipient
    WHERE ListRecipientId = p_ListRecipientId AND p_Mail IS NOT NULL AND NOT (IFNULL(IsActiveMail, 0) <=> p_Mail);
    INSERT INTO AddressListRecipient_CallCenterChannelChangesForPush (ListRecipientId, UserId, MobilePhone,
        IsActiveCallCenter, PermissionSource, ProcessDate)
    SELECT ListRecipientId, UserId, FixedMobilePhone, p_CallCenter, p_Source, p_Date FROM AddressListRecipient
    WHERE ListRecipientId = p_ListRecipientId AND p_CallCenter IS NOT NULL
        AND NOT (IFNULL(IsActiveCallCenter, 0) <=> p_CallCenter);
END //
DELIMITER ;

-- FixedMobilePhone = the mobile number in international form for the user's country (p_CountryCode), for one
-- recipient, a list's members or all the user's recipients (the ones sent).
DROP PROCEDURE IF EXISTS AddressListRecipient_UpdateFixedAddress;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_UpdateFixedAddress(IN p_UserId INT, IN p_ListRecipientId INT, IN p_ListId INT,
    IN p_CountryCode VARCHAR(10))
BEGIN
    UPDATE AddressListRecipient R SET R.FixedMobilePhone = smscenter.FixMobilePhone(R.MobilePhone, p_CountryCode)
    WHERE (p_UserId IS NULL OR R.UserId = p_UserId)
        AND (p_ListRecipientId IS NULL OR R.ListRecipientId = p_ListRecipientId)
        AND (p_ListId IS NULL OR EXISTS (SELECT 1 FROM RecipientList RL WHERE RL.ListRecipientId = R.ListRecipientId
            AND RL.ListId = p_ListId))
        AND (p_UserId IS NOT NULL OR p_ListRecipientId IS NOT NULL OR p_ListId IS NOT NULL);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_AddRecipientToList;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_AddRecipientToList(IN p_ListRecipientId INT, IN p_AddListId INT, IN p_CreateDate DATETIME)
BEGIN
    INSERT IGNORE INTO RecipientList (ListId, ListRecipientId, CreateDate) VALUES (p_AddListId, p_ListRecipientId, p_CreateDate);
    CALL AddressList_Recount(p_AddListId, p_CreateDate);
END //
DELIMITER ;

-- The recipient leaves every list it is in and joins p_AddListId.
DROP PROCEDURE IF EXISTS AddressListRecipient_MoveRecipientToList;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_MoveRecipientToList(IN p_ListRecipientId INT, IN p_AddListId INT, IN p_CreateDate DATETIME)
BEGIN
    CREATE TEMPORARY TABLE IF NOT EXISTS AddressListRecipient_MovedLists (ListId INT);
    DELETE FROM AddressListRecipient_MovedLists;
    INSERT INTO AddressListRecipient_MovedLists SELECT ListId FROM RecipientList WHERE ListRecipientId = p_ListRecipientId;
    DELETE FROM RecipientList WHERE ListRecipientId = p_ListRecipientId;
    INSERT INTO RecipientList (ListId, ListRecipientId, CreateDate) VALUES (p_AddListId, p_ListRecipientId, p_CreateDate);
    UPDATE AddressListRecipientCustomField SET ListId = p_AddListId WHERE IdenticalId = p_ListRecipientId;
    BEGIN
        DECLARE v_Done INT DEFAULT 0;
        DECLARE v_ListId INT;
        DECLARE c CURSOR FOR SELECT ListId FROM AddressListRecipient_MovedLists;
        DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_Done = 1;
        OPEN c;
        l: LOOP
            FETCH c INTO v_ListId;
            IF v_Done THEN LEAVE l; END IF;
            CALL AddressList_Recount(v_ListId, p_CreateDate);
        END LOOP;
        CLOSE c;
    END;
    DROP TEMPORARY TABLE AddressListRecipient_MovedLists;
    CALL AddressList_Recount(p_AddListId, p_CreateDate);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_RemoveRecipientFromList;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_RemoveRecipientFromList(IN p_IdenticalId INT, IN p_RemoveListId INT, IN p_UpdateDate DATETIME)
BEGIN
    DELETE FROM RecipientList WHERE ListRecipientId = p_IdenticalId AND ListId = p_RemoveListId;
    CALL AddressList_Recount(p_RemoveListId, p_UpdateDate);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS RecipientListByRecipientId_Read;
DELIMITER //
CREATE PROCEDURE RecipientListByRecipientId_Read(IN p_ListRecipientId INT)
BEGIN
    SELECT ListId FROM RecipientList WHERE ListRecipientId = p_ListRecipientId ORDER BY ListId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetPhoneNumberByListRecipientId;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetPhoneNumberByListRecipientId(IN p_UserId INT, IN p_ListRecipientId INT)
BEGIN
    SELECT FixedMobilePhone FROM AddressListRecipient WHERE ListRecipientId = p_ListRecipientId AND UserId = p_UserId;
END //
DELIMITER ;

-- ---- Filtered, ordered pages of recipients. Every page procedure goes through AddressListRecipient_Select: a list
-- (or, with no list, all the user's recipients), the field filters (LIKE), status filters (PermissionMatch), a free
-- text searched in the columns chosen, a 1-based page and the total.
DROP PROCEDURE IF EXISTS AddressListRecipient_Select;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_Select(IN p_ListId INT, IN p_UserId INT, IN p_Offset INT, IN p_PageSize INT,
    IN p_OrderColumnName VARCHAR(64), IN p_OrderAscending TINYINT(1), IN p_Name VARCHAR(100), IN p_Surname VARCHAR(100),
    IN p_Phone VARCHAR(50), IN p_Email VARCHAR(255), IN p_TcKimlik VARCHAR(11), IN p_VergiNo VARCHAR(10),
    IN p_Birthdate DATETIME, IN p_CreateDate DATETIME, IN p_PermissionStatus INT, IN p_KVKKPermissionStatus INT,
    IN p_IsActive TINYINT(1), IN p_FilterText VARCHAR(255), IN p_SearchIn VARCHAR(100), IN p_WithRows TINYINT(1),
    OUT p_TotalCount INT)
BEGIN
    SET @r_list = NULLIF(p_ListId, 0), @r_user = NULLIF(p_UserId, 0), @r_name = p_Name, @r_surname = p_Surname,
        @r_phone = p_Phone, @r_email = p_Email, @r_tc = p_TcKimlik, @r_vergi = p_VergiNo, @r_birth = p_Birthdate,
        @r_create = p_CreateDate, @r_perm = p_PermissionStatus, @r_kvkk = p_KVKKPermissionStatus, @r_active = p_IsActive,
        @r_like = IF(IFNULL(p_FilterText, '') = '', NULL, CONCAT('%', p_FilterText, '%')), @r_in = CONCAT(',', IFNULL(p_SearchIn, ''), ',');
    SET @r_where = ' FROM AddressListRecipient R WHERE (@r_list IS NOT NULL OR R.UserId = @r_user)
        AND (@r_list IS NULL OR EXISTS (SELECT 1 FROM RecipientList RL WHERE RL.ListRecipientId = R.ListRecipientId AND RL.ListId = @r_list))
        AND (@r_list IS NULL OR @r_user IS NULL OR ListAccess(@r_list, @r_user) > 0)
        AND (@r_name IS NULL OR R.Name LIKE CONCAT(''%'', @r_name, ''%''))
        AND (@r_surname IS NULL OR R.Surname LIKE CONCAT(''%'', @r_surname, ''%''))
        AND (@r_phone IS NULL OR R.FixedMobilePhone LIKE CONCAT(''%'', @r_phone, ''%'') OR R.MobilePhone LIKE CONCAT(''%'', @r_phone, ''%''))
        AND (@r_email IS NULL OR R.Email LIKE CONCAT(''%'', @r_email, ''%''))
        AND (@r_tc IS NULL OR R.TcKimlik LIKE CONCAT(''%'', @r_tc, ''%''))
        AND (@r_vergi IS NULL OR R.VergiNo LIKE CONCAT(''%'', @r_vergi, ''%''))
        AND (@r_birth IS NULL OR DATE(R.Birthdate) = DATE(@r_birth))
        AND (@r_create IS NULL OR DATE(R.CreateDate) = DATE(@r_create))
        AND PermissionMatch(R.PermissionStatus, @r_perm) AND PermissionMatch(R.KVKKPermissionStatus, @r_kvkk)
        AND (@r_active IS NULL OR IFNULL(R.IsActiveSms, 0) = @r_active)
        AND (@r_like IS NULL
            OR ((@r_in LIKE ''%,all,%'' OR @r_in LIKE ''%,Name,%'') AND R.Name LIKE @r_like)
            OR ((@r_in LIKE ''%,all,%'' OR @r_in LIKE ''%,Surname,%'') AND R.Surname LIKE @r_like)
            OR ((@r_in LIKE ''%,all,%'' OR @r_in LIKE ''%,MobilePhone,%'' OR @r_in LIKE ''%,FixedMobilePhone,%'') AND (R.MobilePhone LIKE @r_like OR R.FixedMobilePhone LIKE @r_like))
            OR ((@r_in LIKE ''%,all,%'' OR @r_in LIKE ''%,Email,%'') AND R.Email LIKE @r_like)
            OR ((@r_in LIKE ''%,all,%'' OR @r_in LIKE ''%,TcKimlik,%'') AND R.TcKimlik LIKE @r_like)
            OR ((@r_in LIKE ''%,all,%'' OR @r_in LIKE ''%,VergiNo,%'') AND R.VergiNo LIKE @r_like)
            OR (@r_in LIKE ''%,Birthdate,%'' AND CAST(R.Birthdate AS CHAR) LIKE @r_like))';
    SET @r_sql = CONCAT('SELECT COUNT(*) INTO @r_total', @r_where);
    PREPARE r_stmt FROM @r_sql;
    EXECUTE r_stmt;
    DEALLOCATE PREPARE r_stmt;
    SET p_TotalCount = @r_total;
    IF IFNULL(p_WithRows, 1) THEN
        SET @r_sql = CONCAT('SELECT R.*', @r_where,
            OrderClause('AddressListRecipient', p_OrderColumnName, 'ListRecipientId', p_OrderAscending),
            ' LIMIT ', GREATEST(IFNULL(p_Offset, 0), 0), ', ', GREATEST(IFNULL(p_PageSize, 0), 0));
        PREPARE r_stmt FROM @r_sql;
        EXECUTE r_stmt;
        DEALLOCATE PREPARE r_stmt;
    END IF;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetListPageable;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetListPageable(IN p_ListId INT, IN p_UserId INT, IN p_PageIndex INT,
    IN p_PageSize INT, OUT p_TotalCount INT)
BEGIN
    CALL AddressListRecipient_Select(p_ListId, p_UserId, (p_PageIndex - 1) * p_PageSize, p_PageSize, NULL, 1, NULL, NULL,
        NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1, p_TotalCount);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetListPageableWithOrder;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetListPageableWithOrder(IN p_ListId INT, IN p_UserId INT, IN p_PageIndex INT,
    IN p_PageSize INT, IN p_OrderColumnName VARCHAR(64), IN p_OrderAscending TINYINT(1), OUT p_TotalCount INT)
BEGIN
    CALL AddressListRecipient_Select(p_ListId, p_UserId, (p_PageIndex - 1) * p_PageSize, p_PageSize, p_OrderColumnName,
        p_OrderAscending, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1, p_TotalCount);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetListPageableWithFilter;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetListPageableWithFilter(IN p_ListId INT, IN p_UserId INT, IN p_PageIndex INT,
    IN p_PageSize INT, IN p_OrderColumnName VARCHAR(64), IN p_OrderAscending TINYINT(1), IN p_Name VARCHAR(100),
    IN p_Surname VARCHAR(100), IN p_FixedMobilePhone VARCHAR(50), IN p_Email VARCHAR(255), IN p_TcKimlik VARCHAR(11),
    IN p_VergiNo VARCHAR(10), IN p_Birthdate DATETIME, IN p_PermissionStatus INT, IN p_KVKKPermissionStatus INT,
    IN p_CreateDate DATETIME, OUT p_TotalCount INT, IN p_IsActive TINYINT(1))
BEGIN
    CALL AddressListRecipient_Select(p_ListId, p_UserId, (p_PageIndex - 1) * p_PageSize, p_PageSize, p_OrderColumnName,
        p_OrderAscending, p_Name, p_Surname, p_FixedMobilePhone, p_Email, p_TcKimlik, p_VergiNo, p_Birthdate, p_CreateDate,
        p_PermissionStatus, p_KVKKPermissionStatus, p_IsActive, NULL, NULL, 1, p_TotalCount);
END //
DELIMITER ;

-- p_SearchColumnName: the column p_SearchStr is searched in (all of them when NULL).
DROP PROCEDURE IF EXISTS AddressListRecipient_GetListPageableWithOrderAndFilter;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetListPageableWithOrderAndFilter(IN p_UserId INT, IN p_ListId INT,
    IN p_Birthdate DATETIME, IN p_CreateDate DATETIME, IN p_PermissionStatus INT, IN p_KVKKPermissionStatus INT,
    IN p_Offset INT, IN p_PageSize INT, IN p_SearchColumnName VARCHAR(64), IN p_OrderColumnName VARCHAR(64),
    IN p_OrderAscending TINYINT(1), IN p_SearchStr VARCHAR(255))
BEGIN
    DECLARE v_Total INT;
    CALL AddressListRecipient_Select(p_ListId, p_UserId, p_Offset, p_PageSize, p_OrderColumnName, p_OrderAscending, NULL,
        NULL, NULL, NULL, NULL, NULL, p_Birthdate, p_CreateDate, p_PermissionStatus, p_KVKKPermissionStatus, NULL,
        p_SearchStr, IFNULL(p_SearchColumnName, 'all'), 1, v_Total);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetListPageableWithOrderAndFilter_TotalCoun;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetListPageableWithOrderAndFilter_TotalCoun(IN p_UserId INT, IN p_ListId INT,
    IN p_Birthdate DATETIME, IN p_CreateDate DATETIME, IN p_PermissionStatus INT, IN p_KVKKPermissionStatus INT,
    IN p_SearchColumnName VARCHAR(64), IN p_SearchStr VARCHAR(255), OUT p_TotalCount INT)
BEGIN
    CALL AddressListRecipient_Select(p_ListId, p_UserId, 0, 0, NULL, 1, NULL, NULL, NULL, NULL, NULL, NULL, p_Birthdate,
        p_CreateDate, p_PermissionStatus, p_KVKKPermissionStatus, NULL, p_SearchStr, IFNULL(p_SearchColumnName, 'all'), 0,
        p_TotalCount);
END //
DELIMITER ;

-- p_FilterText is searched in the columns whose In* flag is set (all of them with p_InAll).
DROP PROCEDURE IF EXISTS AddressListRecipient_GetSearchPageableList;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetSearchPageableList(IN p_ListId INT, IN p_PageIndex INT, IN p_PageSize INT,
    IN p_InAll TINYINT(1), IN p_InName TINYINT(1), IN p_InSurname TINYINT(1), IN p_InPhone TINYINT(1),
    IN p_InEmail TINYINT(1), IN p_InTcKimlik TINYINT(1), IN p_InVergiNo TINYINT(1), IN p_PermissionStatus INT,
    IN p_FilterText VARCHAR(255), OUT p_TotalCount INT, IN p_UserId INT, IN p_IsActive TINYINT(1),
    IN p_OrderColumnName VARCHAR(64), IN p_OrderAscending TINYINT(1))
BEGIN
    CALL AddressListRecipient_Select(p_ListId, p_UserId, (p_PageIndex - 1) * p_PageSize, p_PageSize, p_OrderColumnName,
        IFNULL(p_OrderAscending, 1), NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, p_PermissionStatus, NULL, p_IsActive,
        p_FilterText, CONCAT_WS(',', IF(p_InAll, 'all', NULL), IF(p_InName, 'Name', NULL), IF(p_InSurname, 'Surname', NULL),
            IF(p_InPhone, 'MobilePhone', NULL), IF(p_InEmail, 'Email', NULL), IF(p_InTcKimlik, 'TcKimlik', NULL),
            IF(p_InVergiNo, 'VergiNo', NULL)), 1, p_TotalCount);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetIYSListPageable;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetIYSListPageable(IN p_UserId INT, IN p_PermissionStatus INT, IN p_PageIndex INT,
    IN p_PageSize INT, OUT p_TotalCount INT)
BEGIN
    CALL AddressListRecipient_Select(NULL, p_UserId, (p_PageIndex - 1) * p_PageSize, p_PageSize, NULL, 1, NULL, NULL, NULL,
        NULL, NULL, NULL, NULL, NULL, p_PermissionStatus, NULL, NULL, NULL, NULL, 1, p_TotalCount);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetIYSListPageableWithOrder;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetIYSListPageableWithOrder(IN p_UserId INT, IN p_PermissionStatus INT,
    IN p_PageIndex INT, IN p_PageSize INT, IN p_OrderColumnName VARCHAR(64), IN p_OrderAscending TINYINT(1),
    OUT p_TotalCount INT)
BEGIN
    CALL AddressListRecipient_Select(NULL, p_UserId, (p_PageIndex - 1) * p_PageSize, p_PageSize, p_OrderColumnName,
        p_OrderAscending, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, p_PermissionStatus, NULL, NULL, NULL, NULL, 1,
        p_TotalCount);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetKVKKListPageable;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetKVKKListPageable(IN p_UserId INT, IN p_KVKKPermissionStatus INT,
    IN p_PageIndex INT, IN p_PageSize INT, OUT p_TotalCount INT)
BEGIN
    CALL AddressListRecipient_Select(NULL, p_UserId, (p_PageIndex - 1) * p_PageSize, p_PageSize, NULL, 1, NULL, NULL, NULL,
        NULL, NULL, NULL, NULL, NULL, NULL, p_KVKKPermissionStatus, NULL, NULL, NULL, 1, p_TotalCount);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetKVKKListPageableWithOrder;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetKVKKListPageableWithOrder(IN p_UserId INT, IN p_KVKKPermissionStatus INT,
    IN p_PageIndex INT, IN p_PageSize INT, IN p_OrderColumnName VARCHAR(64), IN p_OrderAscending TINYINT(1),
    OUT p_TotalCount INT)
BEGIN
    CALL AddressListRecipient_Select(NULL, p_UserId, (p_PageIndex - 1) * p_PageSize, p_PageSize, p_OrderColumnName,
        p_OrderAscending, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, p_KVKKPermissionStatus, NULL, NULL, NULL, 1,
        p_TotalCount);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetListByListId;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetListByListId(IN p_ListId INT, IN p_UserId INT)
BEGIN
    SELECT R.* FROM AddressListRecipient R JOIN RecipientList RL ON RL.ListRecipientId = R.ListRecipientId
    WHERE RL.ListId = p_ListId AND (p_UserId IS NULL OR ListAccess(p_ListId, p_UserId) > 0) ORDER BY R.ListRecipientId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetListIsActiveSmsNull;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetListIsActiveSmsNull(IN p_ListId INT, IN p_UserId INT)
BEGIN
    SELECT R.* FROM AddressListRecipient R JOIN RecipientList RL ON RL.ListRecipientId = R.ListRecipientId
    WHERE RL.ListId = p_ListId AND R.IsActiveSms IS NULL AND (p_UserId IS NULL OR ListAccess(p_ListId, p_UserId) > 0)
    ORDER BY R.ListRecipientId;
END //
DELIMITER ;

-- p_CityIdList: comma-separated city ids of the recipients' postal contacts.
DROP PROCEDURE IF EXISTS GetAddressListRecipientsByUserAndCities;
DELIMITER //
CREATE PROCEDURE GetAddressListRecipientsByUserAndCities(IN p_CityIdList TEXT, IN p_UserId INT)
BEGIN
    SELECT R.* FROM AddressListRecipient R
    WHERE R.UserId = p_UserId AND EXISTS (SELECT 1 FROM AddressListRecipientContact C
        WHERE C.ListRecipientId = R.ListRecipientId AND FIND_IN_SET(C.CityId, REPLACE(p_CityIdList, ' ', '')) > 0)
    ORDER BY R.ListRecipientId;
END //
DELIMITER ;

-- Recipients whose birthday (month and day) is p_ScheduleDate's.
DROP PROCEDURE IF EXISTS AddressListRecipient_GetBirthDatesInList;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetBirthDatesInList(IN p_ListId INT, IN p_ScheduleDate DATETIME)
BEGIN
    SELECT R.* FROM AddressListRecipient R JOIN RecipientList RL ON RL.ListRecipientId = R.ListRecipientId
    WHERE RL.ListId = p_ListId AND MONTH(R.Birthdate) = MONTH(p_ScheduleDate) AND DAY(R.Birthdate) = DAY(p_ScheduleDate)
    ORDER BY R.ListRecipientId;
END //
DELIMITER ;

-- Recipients whose date custom field (dd/MM/yyyy, as the scheduler parses it) falls on p_ScheduleDate's month and
-- day; the rows carry the field value as CustomFieldValue.
DROP PROCEDURE IF EXISTS AddressListRecipient_GetCustomDatesInList;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetCustomDatesInList(IN p_ListId INT, IN p_CustomFieldId INT, IN p_ScheduleDate DATETIME)
BEGIN
    SELECT R.*, CF.CustomFieldValue FROM AddressListRecipient R
    JOIN RecipientList RL ON RL.ListRecipientId = R.ListRecipientId
    JOIN AddressListRecipientCustomField CF ON CF.IdenticalId = R.ListRecipientId AND CF.CustomFieldId = p_CustomFieldId
    WHERE RL.ListId = p_ListId AND DATE_FORMAT(STR_TO_DATE(CF.CustomFieldValue, '%d/%m/%Y'), '%m%d') = DATE_FORMAT(p_ScheduleDate, '%m%d')
    ORDER BY R.ListRecipientId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetPhoneNumberCount;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetPhoneNumberCount(IN p_UserId INT, IN p_PhoneNumber VARCHAR(50))
BEGIN
    SELECT COUNT(*) FROM AddressListRecipient WHERE UserId = p_UserId AND p_PhoneNumber IN (MobilePhone, FixedMobilePhone);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetPhoneNumberRecipientId;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetPhoneNumberRecipientId(IN p_UserId INT, IN p_PhoneNumber VARCHAR(50))
BEGIN
    SELECT ListRecipientId FROM AddressListRecipient WHERE UserId = p_UserId AND p_PhoneNumber IN (MobilePhone, FixedMobilePhone)
    ORDER BY ListRecipientId LIMIT 1;
END //
DELIMITER ;

-- The recipient of the number in one of the user's lists of source p_DataSource.
DROP PROCEDURE IF EXISTS AddressListRecipient_GetPhoneNumberRecipientIdBySource;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetPhoneNumberRecipientIdBySource(IN p_UserId INT, IN p_PhoneNumber VARCHAR(50), IN p_DataSource INT)
BEGIN
    SELECT R.ListRecipientId FROM AddressListRecipient R
    JOIN RecipientList RL ON RL.ListRecipientId = R.ListRecipientId JOIN AddressList L ON L.ListId = RL.ListId
    WHERE R.UserId = p_UserId AND p_PhoneNumber IN (R.MobilePhone, R.FixedMobilePhone) AND IFNULL(L.DataSource, 0) = p_DataSource
    ORDER BY R.ListRecipientId LIMIT 1;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetEmailCount;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetEmailCount(IN p_UserId INT, IN p_Email VARCHAR(255))
BEGIN
    SELECT COUNT(*) FROM AddressListRecipient WHERE UserId = p_UserId AND Email = p_Email;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetEmailRecipientId;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetEmailRecipientId(IN p_UserId INT, IN p_Email VARCHAR(255))
BEGIN
    SELECT ListRecipientId FROM AddressListRecipient WHERE UserId = p_UserId AND Email = p_Email
    ORDER BY ListRecipientId LIMIT 1;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetIdenticalIdListByPhoneNumber;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetIdenticalIdListByPhoneNumber(IN p_PhoneNumber VARCHAR(50), IN p_UserId INT)
BEGIN
    SELECT CAST(ListRecipientId AS CHAR) AS ListRecipientId FROM AddressListRecipient
    WHERE UserId = p_UserId AND p_PhoneNumber IN (MobilePhone, FixedMobilePhone) ORDER BY ListRecipientId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetActiveRecipientCount_ByUserId;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetActiveRecipientCount_ByUserId(IN p_UserId INT, IN p_PermissionStatus INT)
BEGIN
    SELECT COUNT(*) FROM AddressListRecipient WHERE UserId = p_UserId AND PermissionMatch(PermissionStatus, p_PermissionStatus);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetActiveKVKKPermittedRecipientCount_ByUser;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetActiveKVKKPermittedRecipientCount_ByUser(IN p_UserId INT, IN p_KVKKPermissionStatus INT)
BEGIN
    SELECT COUNT(*) FROM AddressListRecipient WHERE UserId = p_UserId
        AND PermissionMatch(KVKKPermissionStatus, p_KVKKPermissionStatus);
END //
DELIMITER ;

-- Recipients with an SMS approval (the SMS channel on and ETK permitted).
DROP PROCEDURE IF EXISTS AddressListRecipient_GetSmsApprovalRecipientCount_ByUserId;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetSmsApprovalRecipientCount_ByUserId(IN p_UserId INT)
BEGIN
    SELECT COUNT(*) FROM AddressListRecipient WHERE UserId = p_UserId AND IsActiveSms = 1 AND PermissionStatus = 1;
END //
DELIMITER ;

-- The number's ETK / KVKK status (the latest recipient of it; 0 Unknown when none).
DROP PROCEDURE IF EXISTS AddressListRecipient_GetIysStatusByMobileNumber;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetIysStatusByMobileNumber(IN p_UserId INT, IN p_MobileNumber VARCHAR(50))
BEGIN
    SELECT CAST(IFNULL((SELECT PermissionStatus FROM AddressListRecipient
        WHERE UserId = p_UserId AND p_MobileNumber IN (MobilePhone, FixedMobilePhone)
        ORDER BY IFNULL(UpdateDate, CreateDate) DESC, ListRecipientId DESC LIMIT 1), 0) AS SIGNED);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetKVKKStatusByMobileNumber;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetKVKKStatusByMobileNumber(IN p_UserId INT, IN p_MobileNumber VARCHAR(50))
BEGIN
    SELECT CAST(IFNULL((SELECT KVKKPermissionStatus FROM AddressListRecipient
        WHERE UserId = p_UserId AND p_MobileNumber IN (MobilePhone, FixedMobilePhone)
        ORDER BY IFNULL(UpdateDate, CreateDate) DESC, ListRecipientId DESC LIMIT 1), 0) AS SIGNED);
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Custom fields, recipient values, column config (AddressListCustomField.cs, AddressListRecipientCustomField.cs,
-- AddressListRecipientConfig.cs); the postal contact is inline SQL on AddressListRecipientContact.
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS AddressListCustomField_Create;
DELIMITER //
CREATE PROCEDURE AddressListCustomField_Create(INOUT p_CustomFieldId INT, IN p_ListId INT, IN p_FieldName VARCHAR(100),
    IN p_FieldType TINYINT UNSIGNED, IN p_IsMandatory TINYINT(1), IN p_CreateDate DATETIME, IN p_UpdateDate DATETIME)
BEGIN
    INSERT INTO AddressListCustomField (ListId, FieldName, FieldType, IsMandatory, CreateDate, UpdateDate)
    VALUES (p_ListId, p_FieldName, IFNULL(p_FieldType, 1), IFNULL(p_IsMandatory, 0), IFNULL(p_CreateDate, NOW()), p_UpdateDate);
    SET p_CustomFieldId = LAST_INSERT_ID();
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListCustomField_Read;
DELIMITER //
CREATE PROCEDURE AddressListCustomField_Read(IN p_CustomFieldId INT)
BEGIN
    SELECT * FROM AddressListCustomField WHERE CustomFieldId = p_CustomFieldId;
END //
DELIMITER ;

-- The field and its values.
DROP PROCEDURE IF EXISTS AddressListCustomField_Delete;
DELIMITER //
CREATE PROCEDURE AddressListCustomField_Delete(IN p_CustomFieldId INT)
BEGIN
    DELETE FROM AddressListRecipientCustomField WHERE CustomFieldId = p_CustomFieldId;
    DELETE FROM AddressListCustomField WHERE CustomFieldId = p_CustomFieldId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListCustomField_UpdateName;
DELIMITER //
CREATE PROCEDURE AddressListCustomField_UpdateName(IN p_CustomFieldId INT, IN p_FieldName VARCHAR(100))
BEGIN
    UPDATE AddressListCustomField SET FieldName = p_FieldName, UpdateDate = NOW() WHERE CustomFieldId = p_CustomFieldId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListCustomField_UpdateNameIsMandatory;
DELIMITER //
CREATE PROCEDURE AddressListCustomField_UpdateNameIsMandatory(IN p_CustomFieldId INT, IN p_FieldName VARCHAR(100),
    IN p_FieldType TINYINT UNSIGNED, IN p_IsMandatory TINYINT(1), IN p_UpdateDate DATETIME)
BEGIN
    UPDATE AddressListCustomField SET FieldName = p_FieldName, FieldType = p_FieldType, IsMandatory = p_IsMandatory,
        UpdateDate = p_UpdateDate
    WHERE CustomFieldId = p_CustomFieldId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListCustomField_GetList_ByAddressList;
DELIMITER //
CREATE PROCEDURE AddressListCustomField_GetList_ByAddressList(IN p_ListId INT, OUT p_TotalCount INT)
BEGIN
    SELECT COUNT(*) INTO p_TotalCount FROM AddressListCustomField WHERE ListId = p_ListId;
    SELECT * FROM AddressListCustomField WHERE ListId = p_ListId ORDER BY CustomFieldId;
END //
DELIMITER ;

-- The fields of the recipient's lists, with the recipient's value (NULL when none).
DROP PROCEDURE IF EXISTS AddressListCustomField_GetList_ByListRecipientId;
DELIMITER //
CREATE PROCEDURE AddressListCustomField_GetList_ByListRecipientId(IN p_ListRecipientId INT)
BEGIN
    SELECT F.*, V.CustomFieldValue FROM AddressListCustomField F
    JOIN RecipientList RL ON RL.ListId = F.ListId AND RL.ListRecipientId = p_ListRecipientId
    LEFT JOIN AddressListRecipientCustomField V ON V.CustomFieldId = F.CustomFieldId AND V.IdenticalId = p_ListRecipientId
    ORDER BY F.ListId, F.CustomFieldId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListCustomField_GetFieldUsedCount;
DELIMITER //
CREATE PROCEDURE AddressListCustomField_GetFieldUsedCount(IN p_CustomFieldId INT)
BEGIN
    SELECT COUNT(*) FROM AddressListRecipientCustomField WHERE CustomFieldId = p_CustomFieldId
        AND IFNULL(CustomFieldValue, '') <> '';
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListCustomField_ContainsByListIdAndFieldName;
DELIMITER //
CREATE PROCEDURE AddressListCustomField_ContainsByListIdAndFieldName(IN p_ListId INT, IN p_FieldName VARCHAR(100))
BEGIN
    SELECT COUNT(*) FROM AddressListCustomField WHERE ListId = p_ListId AND FieldName = p_FieldName;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListCustomField_RecipientCustomFileds;
DELIMITER //
CREATE PROCEDURE AddressListCustomField_RecipientCustomFileds(IN p_IdenticalId INT)
BEGIN
    SELECT V.CustomFieldId, F.FieldName, V.CustomFieldValue FROM AddressListRecipientCustomField V
    JOIN AddressListCustomField F ON F.CustomFieldId = V.CustomFieldId
    WHERE V.IdenticalId = p_IdenticalId ORDER BY V.CustomFieldId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipientCustomField_Create;
DELIMITER //
CREATE PROCEDURE AddressListRecipientCustomField_Create(IN p_IdenticalId INT, IN p_CustomFieldId INT, IN p_ListId INT,
    IN p_CustomFieldValue VARCHAR(250))
BEGIN
    REPLACE INTO AddressListRecipientCustomField (IdenticalId, CustomFieldId, ListId, CustomFieldValue)
    VALUES (p_IdenticalId, p_CustomFieldId,
        IFNULL(NULLIF(p_ListId, 0), (SELECT ListId FROM AddressListCustomField WHERE CustomFieldId = p_CustomFieldId)),
        p_CustomFieldValue);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipientCustomField_Read;
DELIMITER //
CREATE PROCEDURE AddressListRecipientCustomField_Read(IN p_IdenticalId INT, IN p_CustomFieldId INT)
BEGIN
    SELECT * FROM AddressListRecipientCustomField WHERE IdenticalId = p_IdenticalId AND CustomFieldId = p_CustomFieldId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipientCustomField_Delete;
DELIMITER //
CREATE PROCEDURE AddressListRecipientCustomField_Delete(IN p_IdenticalId INT, IN p_CustomFieldId INT)
BEGIN
    DELETE FROM AddressListRecipientCustomField WHERE IdenticalId = p_IdenticalId AND CustomFieldId = p_CustomFieldId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipientCustomField_DeleteByListId;
DELIMITER //
CREATE PROCEDURE AddressListRecipientCustomField_DeleteByListId(IN p_ListId INT, IN p_CustomFieldId INT)
BEGIN
    DELETE FROM AddressListRecipientCustomField WHERE ListId = p_ListId AND CustomFieldId = p_CustomFieldId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipientCustomField_DeleteByIdenticalId;
DELIMITER //
CREATE PROCEDURE AddressListRecipientCustomField_DeleteByIdenticalId(IN p_IdenticalId INT)
BEGIN
    DELETE FROM AddressListRecipientCustomField WHERE IdenticalId = p_IdenticalId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipientCustomField_DeleteByIdenticalIdAndListId;
DELIMITER //
CREATE PROCEDURE AddressListRecipientCustomField_DeleteByIdenticalIdAndListId(IN p_IdenticalId INT, IN p_ListId INT)
BEGIN
    DELETE FROM AddressListRecipientCustomField WHERE IdenticalId = p_IdenticalId AND ListId = p_ListId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipientCustomField_UpdateValue;
DELIMITER //
CREATE PROCEDURE AddressListRecipientCustomField_UpdateValue(IN p_IdenticalId INT, IN p_CustomFieldId INT,
    IN p_CustomFieldValue VARCHAR(250))
BEGIN
    UPDATE AddressListRecipientCustomField SET CustomFieldValue = p_CustomFieldValue
    WHERE IdenticalId = p_IdenticalId AND CustomFieldId = p_CustomFieldId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipientCustomField_GetListByIdenticalId;
DELIMITER //
CREATE PROCEDURE AddressListRecipientCustomField_GetListByIdenticalId(IN p_IdenticalId INT)
BEGIN
    SELECT V.*, F.FieldName FROM AddressListRecipientCustomField V
    LEFT JOIN AddressListCustomField F ON F.CustomFieldId = V.CustomFieldId
    WHERE V.IdenticalId = p_IdenticalId ORDER BY V.CustomFieldId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipientCustomField_GetCountByCustomFieldId;
DELIMITER //
CREATE PROCEDURE AddressListRecipientCustomField_GetCountByCustomFieldId(IN p_customFieldId INT)
BEGIN
    SELECT COUNT(*) FROM AddressListRecipientCustomField WHERE CustomFieldId = p_customFieldId;
END //
DELIMITER ;

-- The list's fields with the recipient's values.
DROP PROCEDURE IF EXISTS AddressListRecipientCustomField_GetListByListId;
DELIMITER //
CREATE PROCEDURE AddressListRecipientCustomField_GetListByListId(IN p_IdenticalId INT, IN p_ListId INT)
BEGIN
    SELECT p_IdenticalId AS IdenticalId, F.CustomFieldId, F.ListId, F.FieldName, F.FieldType, F.IsMandatory,
        V.CustomFieldValue
    FROM AddressListCustomField F
    LEFT JOIN AddressListRecipientCustomField V ON V.CustomFieldId = F.CustomFieldId AND V.IdenticalId = p_IdenticalId
    WHERE F.ListId = p_ListId ORDER BY F.CustomFieldId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipientConfig_Update;
DELIMITER //
CREATE PROCEDURE AddressListRecipientConfig_Update(IN p_AddressListRecipientConfigID INT, IN p_UserId INT, IN p_ListId INT,
    IN p_Name TINYINT(1), IN p_Surname TINYINT(1), IN p_FixedMobilePhone TINYINT(1), IN p_Email TINYINT(1),
    IN p_TcKimlik TINYINT(1), IN p_VergiNo TINYINT(1), IN p_Birthdate TINYINT(1), IN p_CustomFieldIds VARCHAR(1000),
    IN p_CustomFieldIdsHidden VARCHAR(1000))
BEGIN
    UPDATE AddressListRecipientConfig SET UserId = p_UserId, ListId = p_ListId, Name = p_Name, Surname = p_Surname,
        FixedMobilePhone = p_FixedMobilePhone, Email = p_Email, TcKimlik = p_TcKimlik, VergiNo = p_VergiNo,
        Birthdate = p_Birthdate, CustomFieldIds = p_CustomFieldIds, CustomFieldIdsHidden = p_CustomFieldIdsHidden
    WHERE AddressListRecipientConfigID = p_AddressListRecipientConfigID;
END //
DELIMITER ;

-- One config per user and list: a second create replaces the first.
DROP PROCEDURE IF EXISTS AddressListRecipientConfig_Create;
DELIMITER //
CREATE PROCEDURE AddressListRecipientConfig_Create(IN p_AddressListRecipientConfigID INT, IN p_UserId INT, IN p_ListId INT,
    IN p_Name TINYINT(1), IN p_Surname TINYINT(1), IN p_FixedMobilePhone TINYINT(1), IN p_Email TINYINT(1),
    IN p_TcKimlik TINYINT(1), IN p_VergiNo TINYINT(1), IN p_Birthdate TINYINT(1), IN p_CustomFieldIds VARCHAR(1000),
    IN p_CustomFieldIdsHidden VARCHAR(1000))
BEGIN
    DELETE FROM AddressListRecipientConfig WHERE UserId = p_UserId AND ListId = p_ListId;
    INSERT INTO AddressListRecipientConfig (UserId, ListId, Name, Surname, FixedMobilePhone, Email, TcKimlik, VergiNo,
        Birthdate, CustomFieldIds, CustomFieldIdsHidden)
    VALUES (p_UserId, p_ListId, IFNULL(p_Name, 1), IFNULL(p_Surname, 1), IFNULL(p_FixedMobilePhone, 1), IFNULL(p_Email, 1),
        IFNULL(p_TcKimlik, 1), IFNULL(p_VergiNo, 1), IFNULL(p_Birthdate, 1), p_CustomFieldIds, p_CustomFieldIdsHidden);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipientConfig_Read;
DELIMITER //
CREATE PROCEDURE AddressListRecipientConfig_Read(IN p_AddressListRecipientConfigID INT)
BEGIN
    SELECT * FROM AddressListRecipientConfig WHERE AddressListRecipientConfigID = p_AddressListRecipientConfigID;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipientConfig_ReadByUserId;
DELIMITER //
CREATE PROCEDURE AddressListRecipientConfig_ReadByUserId(IN p_UserId INT, IN p_ListId INT)
BEGIN
    SELECT * FROM AddressListRecipientConfig WHERE UserId = p_UserId AND ListId = p_ListId
    ORDER BY AddressListRecipientConfigID DESC LIMIT 1;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipientConfig_Delete;
DELIMITER //
CREATE PROCEDURE AddressListRecipientConfig_Delete(IN p_AddressListRecipientConfigID INT)
BEGIN
    DELETE FROM AddressListRecipientConfig WHERE AddressListRecipientConfigID = p_AddressListRecipientConfigID;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipientConfig_DeleteByUser;
DELIMITER //
CREATE PROCEDURE AddressListRecipientConfig_DeleteByUser(IN p_UserId INT, IN p_ListId INT)
BEGIN
    DELETE FROM AddressListRecipientConfig WHERE UserId = p_UserId AND ListId = p_ListId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipientConfig_GetList;
DELIMITER //
CREATE PROCEDURE AddressListRecipientConfig_GetList(IN p_UserId INT, IN p_ListId INT)
BEGIN
    SELECT * FROM AddressListRecipientConfig WHERE UserId = p_UserId AND (p_ListId IS NULL OR ListId = p_ListId)
    ORDER BY AddressListRecipientConfigID;
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Sharing (AddressShareList.cs, UserShareList.cs); ListAccess reads both.
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS AddressShareList_Create;
DELIMITER //
CREATE PROCEDURE AddressShareList_Create(IN p_ListId INT, IN p_OwnerUserId INT, IN p_SharedUserId INT,
    IN p_ShareDate DATETIME, IN p_SharingLevel TINYINT UNSIGNED)
BEGIN
    REPLACE INTO AddressShareList (ListId, OwnerUserId, SharedUserId, ShareDate, SharingLevel)
    SELECT p_ListId, p_OwnerUserId, p_SharedUserId, p_ShareDate, IFNULL(p_SharingLevel, 0) FROM AddressList
    WHERE ListId = p_ListId AND UserId = p_OwnerUserId;
    UPDATE AddressList SET InShare = EXISTS (SELECT 1 FROM AddressShareList WHERE ListId = p_ListId) WHERE ListId = p_ListId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressShareList_Delete;
DELIMITER //
CREATE PROCEDURE AddressShareList_Delete(IN p_ListId INT, IN p_OwnerUserId INT, IN p_SharedUserId INT)
BEGIN
    DELETE FROM AddressShareList WHERE ListId = p_ListId AND OwnerUserId = p_OwnerUserId AND SharedUserId = p_SharedUserId;
    UPDATE AddressList SET InShare = EXISTS (SELECT 1 FROM AddressShareList WHERE ListId = p_ListId) WHERE ListId = p_ListId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressShareList_DeleteUserAllSharing;
DELIMITER //
CREATE PROCEDURE AddressShareList_DeleteUserAllSharing(IN p_OwnerUserId INT)
BEGIN
    DELETE FROM AddressShareList WHERE OwnerUserId = p_OwnerUserId;
    UPDATE AddressList SET InShare = 0 WHERE UserId = p_OwnerUserId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressShareList_ReadBySharedUserId;
DELIMITER //
CREATE PROCEDURE AddressShareList_ReadBySharedUserId(IN p_ListId INT, IN p_SharedUserId INT)
BEGIN
    SELECT * FROM AddressShareList WHERE ListId = p_ListId AND SharedUserId = p_SharedUserId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressShareList_ReadByOwnerUserId;
DELIMITER //
CREATE PROCEDURE AddressShareList_ReadByOwnerUserId(IN p_ListId INT, IN p_OwnerUserID INT)
BEGIN
    SELECT * FROM AddressShareList WHERE ListId = p_ListId AND OwnerUserId = p_OwnerUserID ORDER BY SharedUserId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS UserShareList_Create;
DELIMITER //
CREATE PROCEDURE UserShareList_Create(IN p_OwnerUserId INT, IN p_SharedUserId INT, IN p_ShareDate DATETIME,
    IN p_SharingLevel TINYINT UNSIGNED)
BEGIN
    REPLACE INTO UserShareList (OwnerUserId, SharedUserId, ShareDate, SharingLevel)
    VALUES (p_OwnerUserId, p_SharedUserId, p_ShareDate, IFNULL(p_SharingLevel, 0));
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS UserShareList_Delete;
DELIMITER //
CREATE PROCEDURE UserShareList_Delete(IN p_OwnerUserId INT, IN p_SharedUserId INT)
BEGIN
    DELETE FROM UserShareList WHERE OwnerUserId = p_OwnerUserId AND SharedUserId = p_SharedUserId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS UserShareList_DeleteUserAllSharing;
DELIMITER //
CREATE PROCEDURE UserShareList_DeleteUserAllSharing(IN p_OwnerUserId INT)
BEGIN
    DELETE FROM UserShareList WHERE OwnerUserId = p_OwnerUserId;
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Consent: ETK and KVKK histories (RecipientPermissionHistory.cs, RecipientKVKKPermissionHistory.cs). A history row
-- is the recipient's new status: it is applied to the recipient, whose row goes back on the push queue.
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS RecipientPermissionHistory_Create;
DELIMITER //
CREATE PROCEDURE RecipientPermissionHistory_Create(INOUT p_PermissionId INT, IN p_IdenticalId INT, IN p_UserId INT,
    IN p_MobileNumber VARCHAR(50), IN p_PermissionStatus TINYINT UNSIGNED, IN p_PermissionSource TINYINT UNSIGNED,
    IN p_Description VARCHAR(250), IN p_ResponseText VARCHAR(1000), IN p_ProcessDate DATETIME, IN p_IsUpdate TINYINT(1),
    IN p_ReferenceTableId INT, IN p_ReferenceTableName VARCHAR(100), IN p_Email VARCHAR(255))
BEGIN
    INSERT INTO RecipientPermissionHistory (IdenticalId, UserId, MobileNumber, PermissionStatus, PermissionSource,
        Description, ResponseText, ProcessDate, IsUpdate, ReferenceTableId, ReferenceTableName, Email)
    VALUES (p_IdenticalId, p_UserId, p_MobileNumber, IFNULL(p_PermissionStatus, 0), IFNULL(p_PermissionSource, 0),
        p_Description, p_ResponseText, IFNULL(p_ProcessDate, NOW()), IFNULL(p_IsUpdate, 0), p_ReferenceTableId,
        p_ReferenceTableName, p_Email);
    SET p_PermissionId = LAST_INSERT_ID();
    UPDATE AddressListRecipient SET PermissionStatus = IFNULL(p_PermissionStatus, 0), PermissionSource = p_PermissionSource,
        PermissionProcessDate = IFNULL(p_ProcessDate, NOW()), PermissionDescription = p_Description, UpdateDate = NOW(),
        IsPushed = 0
    WHERE ListRecipientId = p_IdenticalId AND UserId = p_UserId;
    CALL AddressList_RecountRecipientLists(p_IdenticalId);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS RecipientPermissionHistory_Create_v2;
DELIMITER //
CREATE PROCEDURE RecipientPermissionHistory_Create_v2(INOUT p_PermissionId INT, IN p_IdenticalId INT, IN p_UserId INT,
    IN p_MobileNumber VARCHAR(50), IN p_PermissionStatus TINYINT UNSIGNED, IN p_PermissionSource TINYINT UNSIGNED,
    IN p_Description VARCHAR(250), IN p_ResponseText VARCHAR(1000), IN p_ProcessDate DATETIME, IN p_IsUpdate TINYINT(1),
    IN p_ReferenceTableId INT, IN p_ReferenceTableName VARCHAR(100), IN p_Email VARCHAR(255))
BEGIN
    CALL RecipientPermissionHistory_Create(p_PermissionId, p_IdenticalId, p_UserId, p_MobileNumber, p_PermissionStatus,
        p_PermissionSource, p_Description, p_ResponseText, p_ProcessDate, p_IsUpdate, p_ReferenceTableId,
        p_ReferenceTableName, p_Email);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS RecipientPermissionHistory_Read;
DELIMITER //
CREATE PROCEDURE RecipientPermissionHistory_Read(IN p_PermissionId INT)
BEGIN
    SELECT * FROM RecipientPermissionHistory WHERE PermissionId = p_PermissionId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS RecipientPermissionHistory_GetListByIdenticalId;
DELIMITER //
CREATE PROCEDURE RecipientPermissionHistory_GetListByIdenticalId(IN p_IdenticalId INT, IN p_UserId INT)
BEGIN
    SELECT * FROM RecipientPermissionHistory WHERE IdenticalId = p_IdenticalId AND UserId = p_UserId
    ORDER BY ProcessDate DESC, PermissionId DESC;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetLastPermissionActivity;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetLastPermissionActivity(IN p_ListRecipientId INT)
BEGIN
    SELECT * FROM RecipientPermissionHistory WHERE IdenticalId = p_ListRecipientId
    ORDER BY ProcessDate DESC, PermissionId DESC LIMIT 1;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS RecipientPermissionHistory_GetPermissionHistoryByUserId;
DELIMITER //
CREATE PROCEDURE RecipientPermissionHistory_GetPermissionHistoryByUserId(IN p_UserId INT, IN p_PageIndex INT,
    IN p_PageSize INT, OUT p_TotalCount INT)
BEGIN
    DECLARE v_Offset INT DEFAULT GREATEST((IFNULL(p_PageIndex, 1) - 1) * IFNULL(p_PageSize, 0), 0);
    DECLARE v_Size INT DEFAULT GREATEST(IFNULL(p_PageSize, 0), 0);
    SELECT COUNT(*) INTO p_TotalCount FROM RecipientPermissionHistory WHERE UserId = p_UserId;
    SELECT * FROM RecipientPermissionHistory WHERE UserId = p_UserId ORDER BY ProcessDate DESC, PermissionId DESC
    LIMIT v_Offset, v_Size;
END //
DELIMITER ;

-- Changes per status and source in the period.
DROP PROCEDURE IF EXISTS RecipientPermissionHistory_GetStatisticsReport_ByUserId;
DELIMITER //
CREATE PROCEDURE RecipientPermissionHistory_GetStatisticsReport_ByUserId(IN p_UserId INT, IN p_DateFrom DATETIME, IN p_DateTo DATETIME)
BEGIN
    SELECT PermissionStatus, PermissionSource, COUNT(*) AS TotalCount FROM RecipientPermissionHistory
    WHERE UserId = p_UserId AND ProcessDate BETWEEN p_DateFrom AND p_DateTo
    GROUP BY PermissionStatus, PermissionSource ORDER BY PermissionStatus, PermissionSource;
END //
DELIMITER ;

-- Each recipient's latest change when it is an opt-out (NotPermitted).
DROP PROCEDURE IF EXISTS RecipientPermissionHistory_GetLastOptOutActivityListByUserId;
DELIMITER //
CREATE PROCEDURE RecipientPermissionHistory_GetLastOptOutActivityListByUserId(IN p_UserId INT)
BEGIN
    SELECT H.* FROM RecipientPermissionHistory H
    WHERE H.UserId = p_UserId AND H.PermissionStatus = 2 AND H.PermissionId = (SELECT MAX(H2.PermissionId)
        FROM RecipientPermissionHistory H2 WHERE H2.IdenticalId = H.IdenticalId)
    ORDER BY H.ProcessDate DESC;
END //
DELIMITER ;

-- Changes this calendar month.
DROP PROCEDURE IF EXISTS RecipientPermissionHistory_GetCountMontly;
DELIMITER //
CREATE PROCEDURE RecipientPermissionHistory_GetCountMontly(IN p_UserId INT)
BEGIN
    SELECT COUNT(*) FROM RecipientPermissionHistory WHERE UserId = p_UserId
        AND ProcessDate >= DATE_FORMAT(NOW(), '%Y-%m-01');
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS RecipientKVKKPermissionHistory_Create;
DELIMITER //
CREATE PROCEDURE RecipientKVKKPermissionHistory_Create(INOUT p_PermissionId INT, IN p_IdenticalId INT, IN p_UserId INT,
    IN p_MobileNumber VARCHAR(50), IN p_KVKKPermissionStatus TINYINT UNSIGNED, IN p_KVKKPermissionSource TINYINT UNSIGNED,
    IN p_Description VARCHAR(250), IN p_ResponseText VARCHAR(1000), IN p_ProcessDate DATETIME, IN p_ReferenceTableId INT,
    IN p_ReferenceTableName VARCHAR(100))
BEGIN
    INSERT INTO RecipientKVKKPermissionHistory (IdenticalId, UserId, MobileNumber, KVKKPermissionStatus,
        KVKKPermissionSource, Description, ResponseText, ProcessDate, ReferenceTableId, ReferenceTableName)
    VALUES (p_IdenticalId, p_UserId, p_MobileNumber, IFNULL(p_KVKKPermissionStatus, 0), IFNULL(p_KVKKPermissionSource, 0),
        p_Description, p_ResponseText, IFNULL(p_ProcessDate, NOW()), p_ReferenceTableId, p_ReferenceTableName);
    SET p_PermissionId = LAST_INSERT_ID();
    UPDATE AddressListRecipient SET KVKKPermissionStatus = IFNULL(p_KVKKPermissionStatus, 0),
        KVKKPermissionSource = p_KVKKPermissionSource, KVKKPermissionProcessDate = IFNULL(p_ProcessDate, NOW()),
        KVKKPermissionDescription = p_Description, UpdateDate = NOW(), IsPushed = 0
    WHERE ListRecipientId = p_IdenticalId AND UserId = p_UserId;
    CALL AddressList_RecountRecipientLists(p_IdenticalId);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS RecipientKVKKPermissionHistory_Read;
DELIMITER //
CREATE PROCEDURE RecipientKVKKPermissionHistory_Read(IN p_PermissionId INT)
BEGIN
    SELECT * FROM RecipientKVKKPermissionHistory WHERE PermissionId = p_PermissionId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS RecipientKVKKPermissionHistory_GetListByIdenticalId;
DELIMITER //
CREATE PROCEDURE RecipientKVKKPermissionHistory_GetListByIdenticalId(IN p_IdenticalId INT, IN p_UserId INT)
BEGIN
    SELECT * FROM RecipientKVKKPermissionHistory WHERE IdenticalId = p_IdenticalId AND UserId = p_UserId
    ORDER BY ProcessDate DESC, PermissionId DESC;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetLastKVKKPermissionActivity;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetLastKVKKPermissionActivity(IN p_ListRecipientId INT)
BEGIN
    SELECT * FROM RecipientKVKKPermissionHistory WHERE IdenticalId = p_ListRecipientId
    ORDER BY ProcessDate DESC, PermissionId DESC LIMIT 1;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS RecipientKVKKPermissionHistory_GetPermissionHistoryByUserId;
DELIMITER //
CREATE PROCEDURE RecipientKVKKPermissionHistory_GetPermissionHistoryByUserId(IN p_UserId INT, IN p_PageIndex INT,
    IN p_PageSize INT, OUT p_TotalCount INT)
BEGIN
    DECLARE v_Offset INT DEFAULT GREATEST((IFNULL(p_PageIndex, 1) - 1) * IFNULL(p_PageSize, 0), 0);
    DECLARE v_Size INT DEFAULT GREATEST(IFNULL(p_PageSize, 0), 0);
    SELECT COUNT(*) INTO p_TotalCount FROM RecipientKVKKPermissionHistory WHERE UserId = p_UserId;
    SELECT * FROM RecipientKVKKPermissionHistory WHERE UserId = p_UserId ORDER BY ProcessDate DESC, PermissionId DESC
    LIMIT v_Offset, v_Size;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS RecipientKVKKPermissionHistory_GetStatisticsReport_ByUserId;
DELIMITER //
CREATE PROCEDURE RecipientKVKKPermissionHistory_GetStatisticsReport_ByUserId(IN p_UserId INT, IN p_DateFrom DATETIME, IN p_DateTo DATETIME)
BEGIN
    SELECT KVKKPermissionStatus, KVKKPermissionSource, COUNT(*) AS TotalCount FROM RecipientKVKKPermissionHistory
    WHERE UserId = p_UserId AND ProcessDate BETWEEN p_DateFrom AND p_DateTo
    GROUP BY KVKKPermissionStatus, KVKKPermissionSource ORDER BY KVKKPermissionStatus, KVKKPermissionSource;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS RecipientKVKKPermissionHistory_GetLastOptOutActivityListByUserId;
DELIMITER //
CREATE PROCEDURE RecipientKVKKPermissionHistory_GetLastOptOutActivityListByUserId(IN p_UserId INT)
BEGIN
    SELECT H.* FROM RecipientKVKKPermissionHistory H
    WHERE H.UserId = p_UserId AND H.KVKKPermissionStatus = 2 AND H.PermissionId = (SELECT MAX(H2.PermissionId)
        FROM RecipientKVKKPermissionHistory H2 WHERE H2.IdenticalId = H.IdenticalId)
    ORDER BY H.ProcessDate DESC;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS RecipientKVKKPermissionHistory_GetCountMontly;
DELIMITER //
CREATE PROCEDURE RecipientKVKKPermissionHistory_GetCountMontly(IN p_UserId INT)
BEGIN
    SELECT COUNT(*) FROM RecipientKVKKPermissionHistory WHERE UserId = p_UserId
        AND ProcessDate >= DATE_FORMAT(NOW(), '%Y-%m-01');
END //
DELIMITER ;

-- ---- Consent given to whole lists (AddressList[KVKK]PermissionActivationHistory.cs).

DROP PROCEDURE IF EXISTS AddressListPermissionActivationHistory_Create;
DELIMITER //
CREATE PROCEDURE AddressListPermissionActivationHistory_Create(INOUT p_ActivationId INT, IN p_ListId INT, IN p_UserId INT,
    IN p_PermissionStatus TINYINT UNSIGNED, IN p_PermissionSource TINYINT UNSIGNED, IN p_Description VARCHAR(250),
    IN p_ProcessDate DATETIME)
BEGIN
    INSERT INTO AddressListPermissionActivationHistory (ListId, UserId, PermissionStatus, PermissionSource, Description, ProcessDate)
    VALUES (p_ListId, p_UserId, IFNULL(p_PermissionStatus, 0), IFNULL(p_PermissionSource, 0), p_Description, IFNULL(p_ProcessDate, NOW()));
    SET p_ActivationId = LAST_INSERT_ID();
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListPermissionActivationHistory_Read;
DELIMITER //
CREATE PROCEDURE AddressListPermissionActivationHistory_Read(IN p_ActivationId INT)
BEGIN
    SELECT * FROM AddressListPermissionActivationHistory WHERE ActivationId = p_ActivationId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListPermissionActivationHistory_GetListByListId;
DELIMITER //
CREATE PROCEDURE AddressListPermissionActivationHistory_GetListByListId(IN p_ListId INT)
BEGIN
    SELECT * FROM AddressListPermissionActivationHistory WHERE ListId = p_ListId ORDER BY ProcessDate DESC, ActivationId DESC;
END //
DELIMITER ;

-- Gives every member of the lists (p_ListIdStr, comma-separated; the user's own lists) the status: one activation
-- row per list, one history row per recipient changed; p_TotalInserted counts the history rows.
DROP PROCEDURE IF EXISTS AddressListPermissionActivationHistory_ActivateAddressList;
DELIMITER //
CREATE PROCEDURE AddressListPermissionActivationHistory_ActivateAddressList(IN p_JobId INT, IN p_ListIdStr TEXT,
    IN p_UserId INT, IN p_PermissionStatus TINYINT UNSIGNED, IN p_PermissionSource TINYINT UNSIGNED,
    IN p_Description VARCHAR(250), IN p_ProcessDate DATETIME, OUT p_TotalInserted INT)
BEGIN
    DECLARE v_Date DATETIME DEFAULT IFNULL(p_ProcessDate, NOW());
    DECLARE v_Lists TEXT DEFAULT REPLACE(IFNULL(p_ListIdStr, ''), ' ', '');
    INSERT INTO AddressListPermissionActivationHistory (ListId, UserId, PermissionStatus, PermissionSource, Description,
        ProcessDate, JobId)
    SELECT ListId, p_UserId, p_PermissionStatus, p_PermissionSource, p_Description, v_Date, p_JobId FROM AddressList
    WHERE UserId = p_UserId AND FIND_IN_SET(ListId, v_Lists) > 0;
    INSERT INTO RecipientPermissionHistory (IdenticalId, UserId, MobileNumber, PermissionStatus, PermissionSource,
        Description, ProcessDate, IsUpdate, ReferenceTableId, ReferenceTableName, Email)
    SELECT R.ListRecipientId, R.UserId, R.FixedMobilePhone, p_PermissionStatus, p_PermissionSource, p_Description, v_Date,
        1, p_JobId, 'DBJob', R.Email
    FROM AddressListRecipient R WHERE R.UserId = p_UserId AND R.PermissionStatus <> p_PermissionStatus
        AND EXISTS (SELECT 1 FROM RecipientList RL JOIN AddressList L ON L.ListId = RL.ListId
            WHERE RL.ListRecipientId = R.ListRecipientId AND L.UserId = p_UserId AND FIND_IN_SET(RL.ListId, v_Lists) > 0);
    SET p_TotalInserted = ROW_COUNT();
    UPDATE AddressListRecipient R SET R.PermissionStatus = p_PermissionStatus, R.PermissionSource = p_PermissionSource,
        R.PermissionProcessDate = v_Date, R.UpdateDate = NOW(), R.IsPushed = 0
    WHERE R.UserId = p_UserId AND R.PermissionStatus <> p_PermissionStatus
        AND EXISTS (SELECT 1 FROM RecipientList RL WHERE RL.ListRecipientId = R.ListRecipientId AND FIND_IN_SET(RL.ListId, v_Lists) > 0);
    CALL AddressList_UpdateActiveRecipientCount_List(v_Lists, NOW());
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListPermissionActivationHistory_ActivateAddressListFromRe;
DELIMITER //
CREATE PROCEDURE AddressListPermissionActivationHistory_ActivateAddressListFromRe(IN p_UserId INT,
    IN p_InputStr TEXT, IN p_Splitter VARCHAR(5), IN p_PermissionStatus TINYINT UNSIGNED,
    IN p_PermissionSource TINYINT UNSIGNED, IN p_Description VARCHAR(250), IN p_ProcessDate DATETIME, OUT p_TotalInserted INT)
BEGIN
    DECLARE v_Date DATETIME DEFAULT IFNULL(p_ProcessDate, NOW());
    DECLARE v_Ids TEXT DEFAULT REPLACE(REPLACE(IFNULL(p_InputStr, ''), IFNULL(p_Splitter, ','), ','), ' ', '');
    INSERT INTO RecipientPermissionHistory (IdenticalId, UserId, MobileNumber, PermissionStatus, PermissionSource,
        Description, ProcessDate, IsUpdate, Email)
    SELECT ListRecipientId, UserId, FixedMobilePhone, p_PermissionStatus, p_PermissionSource, p_Description, v_Date, 1, Email
    FROM AddressListRecipient WHERE UserId = p_UserId AND FIND_IN_SET(ListRecipientId, v_Ids) > 0;
    SET p_TotalInserted = ROW_COUNT();
    UPDATE AddressListRecipient SET PermissionStatus = p_PermissionStatus, PermissionSource = p_PermissionSource,
        PermissionProcessDate = v_Date, UpdateDate = NOW(), IsPushed = 0
    WHERE UserId = p_UserId AND FIND_IN_SET(ListRecipientId, v_Ids) > 0;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListKVKKPermissionActivationHistory_Create;
DELIMITER //
CREATE PROCEDURE AddressListKVKKPermissionActivationHistory_Create(INOUT p_ActivationId INT, IN p_ListId INT, IN p_UserId INT,
    IN p_KVKKPermissionStatus TINYINT UNSIGNED, IN p_KVKKPermissionSource TINYINT UNSIGNED, IN p_Description VARCHAR(250),
    IN p_ProcessDate DATETIME)
BEGIN
    INSERT INTO AddressListKVKKPermissionActivationHistory (ListId, UserId, KVKKPermissionStatus, KVKKPermissionSource,
        Description, ProcessDate)
    VALUES (p_ListId, p_UserId, IFNULL(p_KVKKPermissionStatus, 0), IFNULL(p_KVKKPermissionSource, 0), p_Description,
        IFNULL(p_ProcessDate, NOW()));
    SET p_ActivationId = LAST_INSERT_ID();
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListKVKKPermissionActivationHistory_Read;
DELIMITER //
CREATE PROCEDURE AddressListKVKKPermissionActivationHistory_Read(IN p_ActivationId INT)
BEGIN
    SELECT * FROM AddressListKVKKPermissionActivationHistory WHERE ActivationId = p_ActivationId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListKVKKPermissionActivationHistory_GetListByListId;
DELIMITER //
CREATE PROCEDURE AddressListKVKKPermissionActivationHistory_GetListByListId(IN p_ListId INT)
BEGIN
    SELECT * FROM AddressListKVKKPermissionActivationHistory WHERE ListId = p_ListId ORDER BY ProcessDate DESC, ActivationId DESC;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListKVKKPermissionActivationHistory_ActivateAddressList;
DELIMITER //
CREATE PROCEDURE AddressListKVKKPermissionActivationHistory_ActivateAddressList(IN p_JobId INT, IN p_ListIdStr TEXT,
    IN p_UserId INT, IN p_KVKKPermissionStatus TINYINT UNSIGNED, IN p_KVKKPermissionSource TINYINT UNSIGNED,
    IN p_Description VARCHAR(250), IN p_ProcessDate DATETIME, OUT p_TotalInserted INT)
BEGIN
    DECLARE v_Date DATETIME DEFAULT IFNULL(p_ProcessDate, NOW());
    DECLARE v_Lists TEXT DEFAULT REPLACE(IFNULL(p_ListIdStr, ''), ' ', '');
    INSERT INTO AddressListKVKKPermissionActivationHistory (ListId, UserId, KVKKPermissionStatus, KVKKPermissionSource,
        Description, ProcessDate, JobId)
    SELECT ListId, p_UserId, p_KVKKPermissionStatus, p_KVKKPermissionSource, p_Description, v_Date, p_JobId FROM AddressList
    WHERE UserId = p_UserId AND FIND_IN_SET(ListId, v_Lists) > 0;
    INSERT INTO RecipientKVKKPermissionHistory (IdenticalId, UserId, MobileNumber, KVKKPermissionStatus,
        KVKKPermissionSource, Description, ProcessDate, ReferenceTableId, ReferenceTableName)
    SELECT R.ListRecipientId, R.UserId, R.FixedMobilePhone, p_KVKKPermissionStatus, p_KVKKPermissionSource, p_Description,
        v_Date, p_JobId, 'DBJob'
    FROM AddressListRecipient R WHERE R.UserId = p_UserId AND R.KVKKPermissionStatus <> p_KVKKPermissionStatus
        AND EXISTS (SELECT 1 FROM RecipientList RL WHERE RL.ListRecipientId = R.ListRecipientId AND FIND_IN_SET(RL.ListId, v_Lists) > 0);
    SET p_TotalInserted = ROW_COUNT();
    UPDATE AddressListRecipient R SET R.KVKKPermissionStatus = p_KVKKPermissionStatus,
        R.KVKKPermissionSource = p_KVKKPermissionSource, R.KVKKPermissionProcessDate = v_Date, R.UpdateDate = NOW(),
        R.IsPushed = 0
    WHERE R.UserId = p_UserId AND R.KVKKPermissionStatus <> p_KVKKPermissionStatus
        AND EXISTS (SELECT 1 FROM RecipientList RL WHERE RL.ListRecipientId = R.ListRecipientId AND FIND_IN_SET(RL.ListId, v_Lists) > 0);
    CALL AddressList_UpdateActiveRecipientCount_List(v_Lists, NOW());
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListKVKKPermissionActivationHistory_ActivateAddressListFr;
DELIMITER //
CREATE PROCEDURE AddressListKVKKPermissionActivationHistory_ActivateAddressListFr(IN p_UserId INT,
    IN p_InputStr TEXT, IN p_Splitter VARCHAR(5), IN p_KVKKPermissionStatus TINYINT UNSIGNED,
    IN p_KVKKPermissionSource TINYINT UNSIGNED, IN p_Description VARCHAR(250), IN p_ProcessDate DATETIME,
    OUT p_TotalInserted INT)
BEGIN
    DECLARE v_Date DATETIME DEFAULT IFNULL(p_ProcessDate, NOW());
    DECLARE v_Ids TEXT DEFAULT REPLACE(REPLACE(IFNULL(p_InputStr, ''), IFNULL(p_Splitter, ','), ','), ' ', '');
    INSERT INTO RecipientKVKKPermissionHistory (IdenticalId, UserId, MobileNumber, KVKKPermissionStatus,
        KVKKPermissionSource, Description, ProcessDate)
    SELECT ListRecipientId, UserId, FixedMobilePhone, p_KVKKPermissionStatus, p_KVKKPermissionSource, p_Description, v_Date
    FROM AddressListRecipient WHERE UserId = p_UserId AND FIND_IN_SET(ListRecipientId, v_Ids) > 0;
    SET p_TotalInserted = ROW_COUNT();
    UPDATE AddressListRecipient SET KVKKPermissionStatus = p_KVKKPermissionStatus, KVKKPermissionSource = p_KVKKPermissionSource,
        KVKKPermissionProcessDate = v_Date, UpdateDate = NOW(), IsPushed = 0
    WHERE UserId = p_UserId AND FIND_IN_SET(ListRecipientId, v_Ids) > 0;
END //
DELIMITER ;

-- ---- Opt-in / opt-out of a number or an e-mail address (AddressListRecipient.cs statics). Every recipient of the
-- user with that number (address) gets the channels marked Update (SESetStatus 1) switched off (on), its ETK status
-- NotPermitted (Permitted), an ETK history row and its channel changes queued; p_AffectedCount counts the recipients.

DROP PROCEDURE IF EXISTS AddressListRecipient_SetChannels;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_SetChannels(IN p_UserId INT, IN p_MobileNumber VARCHAR(50), IN p_Email VARCHAR(255),
    IN p_On TINYINT(1), IN p_PermissionDate DATETIME, IN p_PermissionSource TINYINT UNSIGNED, IN p_PermSMS TINYINT UNSIGNED,
    IN p_PermIvr TINYINT UNSIGNED, IN p_PermPush TINYINT UNSIGNED, IN p_PermWhatsapp TINYINT UNSIGNED,
    IN p_PermCallCenter TINYINT UNSIGNED, IN p_PermEmail TINYINT UNSIGNED, IN p_ResponseText VARCHAR(1000),
    IN p_ReferenceTableId INT, IN p_ReferenceTableName VARCHAR(100), OUT p_AffectedCount INT)
BEGIN
    DECLARE v_Done INT DEFAULT 0;
    DECLARE v_Id INT;
    DECLARE v_Date DATETIME DEFAULT IFNULL(p_PermissionDate, NOW());
    DECLARE v_Status TINYINT UNSIGNED DEFAULT IF(p_On, 1, 2);
    DECLARE c CURSOR FOR SELECT ListRecipientId FROM AddressListRecipient WHERE UserId = p_UserId
        AND ((p_MobileNumber IS NOT NULL AND p_MobileNumber IN (MobilePhone, FixedMobilePhone))
            OR (p_Email IS NOT NULL AND Email = p_Email));
    DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_Done = 1;
    SET p_AffectedCount = 0;
    OPEN c;
    l: LOOP
        FETCH c INTO v_Id;
        IF v_Done THEN LEAVE l; END IF;
        CALL AddressListRecipient_QueueChannelChanges(v_Id, IF(p_PermSMS = 1, p_On, NULL), IF(p_PermEmail = 1, p_On, NULL),
            IF(p_PermCallCenter = 1, p_On, NULL), p_PermissionSource, v_Date);
        UPDATE AddressListRecipient SET IsActiveSms = IF(p_PermSMS = 1, p_On, IsActiveSms),
            IsActiveIvr = IF(p_PermIvr = 1, p_On, IsActiveIvr), IsActivePush = IF(p_PermPush = 1, p_On, IsActivePush),
            IsActiveWhatsapp = IF(p_PermWhatsapp = 1, p_On, IsActiveWhatsapp),
            IsActiveCallCenter = IF(p_PermCallCenter = 1, p_On, IsActiveCallCenter),
            IsActiveMail = IF(p_PermEmail = 1, p_On, IsActiveMail), PermissionStatus = v_Status,
            PermissionSource = p_PermissionSource, PermissionProcessDate = v_Date, UpdateDate = NOW()
        WHERE ListRecipientId = v_Id;
        INSERT INTO RecipientPermissionHistory (IdenticalId, UserId, MobileNumber, PermissionStatus, PermissionSource,
            ResponseText, ProcessDate, IsUpdate, ReferenceTableId, ReferenceTableName, Email)
        SELECT ListRecipientId, UserId, FixedMobilePhone, v_Status, IFNULL(p_PermissionSource, 0), p_ResponseText, v_Date, 1,
            p_ReferenceTableId, p_ReferenceTableName, Email FROM AddressListRecipient WHERE ListRecipientId = v_Id;
        CALL AddressList_RecountRecipientLists(v_Id);
        SET p_AffectedCount = p_AffectedCount + 1;
    END LOOP;
    CLOSE c;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_MobileOptOut;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_MobileOptOut(OUT p_AffectedCount INT, IN p_UserId INT, IN p_MobileNumber VARCHAR(50),
    IN p_PermissionDate DATETIME, IN p_PermissionSource TINYINT UNSIGNED, IN p_PermSMS TINYINT UNSIGNED,
    IN p_PermIvr TINYINT UNSIGNED, IN p_PermPush TINYINT UNSIGNED, IN p_PermWhatsapp TINYINT UNSIGNED,
    IN p_PermCallCenter TINYINT UNSIGNED, IN p_PermEmail TINYINT UNSIGNED, IN p_ResponseText VARCHAR(1000),
    IN p_ReferenceTableId INT, IN p_ReferenceTableName VARCHAR(100))
BEGIN
    CALL AddressListRecipient_SetChannels(p_UserId, p_MobileNumber, NULL, 0, p_PermissionDate, p_PermissionSource, p_PermSMS,
        p_PermIvr, p_PermPush, p_PermWhatsapp, p_PermCallCenter, p_PermEmail, p_ResponseText, p_ReferenceTableId,
        p_ReferenceTableName, p_AffectedCount);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_MobileOptIn;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_MobileOptIn(OUT p_AffectedCount INT, IN p_UserId INT, IN p_MobileNumber VARCHAR(50),
    IN p_PermissionDate DATETIME, IN p_PermissionSource TINYINT UNSIGNED, IN p_PermSMS TINYINT UNSIGNED,
    IN p_PermIvr TINYINT UNSIGNED, IN p_PermPush TINYINT UNSIGNED, IN p_PermWhatsapp TINYINT UNSIGNED,
    IN p_PermCallCenter TINYINT UNSIGNED, IN p_PermEmail TINYINT UNSIGNED, IN p_ResponseText VARCHAR(1000),
    IN p_ReferenceTableId INT, IN p_ReferenceTableName VARCHAR(100))
BEGIN
    CALL AddressListRecipient_SetChannels(p_UserId, p_MobileNumber, NULL, 1, p_PermissionDate, p_PermissionSource, p_PermSMS,
        p_PermIvr, p_PermPush, p_PermWhatsapp, p_PermCallCenter, p_PermEmail, p_ResponseText, p_ReferenceTableId,
        p_ReferenceTableName, p_AffectedCount);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_EmailOptOut;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_EmailOptOut(OUT p_AffectedCount INT, IN p_UserId INT, IN p_Email VARCHAR(255),
    IN p_PermissionDate DATETIME, IN p_PermissionSource TINYINT UNSIGNED, IN p_PermEmail TINYINT UNSIGNED,
    IN p_ResponseText VARCHAR(1000), IN p_ReferenceTableId INT, IN p_ReferenceTableName VARCHAR(100))
BEGIN
    CALL AddressListRecipient_SetChannels(p_UserId, NULL, p_Email, 0, p_PermissionDate, p_PermissionSource, 0, 0, 0, 0, 0,
        p_PermEmail, p_ResponseText, p_ReferenceTableId, p_ReferenceTableName, p_AffectedCount);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_EmailOptIn;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_EmailOptIn(OUT p_AffectedCount INT, IN p_UserId INT, IN p_Email VARCHAR(255),
    IN p_PermissionDate DATETIME, IN p_PermissionSource TINYINT UNSIGNED, IN p_PermEmail TINYINT UNSIGNED,
    IN p_ResponseText VARCHAR(1000), IN p_ReferenceTableId INT, IN p_ReferenceTableName VARCHAR(100))
BEGIN
    CALL AddressListRecipient_SetChannels(p_UserId, NULL, p_Email, 1, p_PermissionDate, p_PermissionSource, 0, 0, 0, 0, 0,
        p_PermEmail, p_ResponseText, p_ReferenceTableId, p_ReferenceTableName, p_AffectedCount);
END //
DELIMITER ;

-- Sets the ETK status of every recipient of the number, with a history row each.
DROP PROCEDURE IF EXISTS AddressListRecipient_OptOutByMobileNumber;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_OptOutByMobileNumber(IN p_UserId INT, IN p_MobileNumber VARCHAR(50),
    IN p_PermissionStatus TINYINT UNSIGNED, IN p_PermissionSource TINYINT UNSIGNED, IN p_ResponseText VARCHAR(1000),
    IN p_UpdateDate DATETIME, IN p_ReferenceTableId INT, IN p_ReferenceTableName VARCHAR(100))
BEGIN
    INSERT INTO RecipientPermissionHistory (IdenticalId, UserId, MobileNumber, PermissionStatus, PermissionSource,
        ResponseText, ProcessDate, IsUpdate, ReferenceTableId, ReferenceTableName, Email)
    SELECT ListRecipientId, UserId, FixedMobilePhone, p_PermissionStatus, IFNULL(p_PermissionSource, 0), p_ResponseText,
        IFNULL(p_UpdateDate, NOW()), 1, p_ReferenceTableId, p_ReferenceTableName, Email
    FROM AddressListRecipient WHERE UserId = p_UserId AND p_MobileNumber IN (MobilePhone, FixedMobilePhone);
    UPDATE AddressListRecipient SET PermissionStatus = p_PermissionStatus, PermissionSource = p_PermissionSource,
        PermissionProcessDate = IFNULL(p_UpdateDate, NOW()), UpdateDate = NOW(), IsPushed = 0
    WHERE UserId = p_UserId AND p_MobileNumber IN (MobilePhone, FixedMobilePhone);
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Push queues (read by NotificationManager/PushAddressListUpdates for users with an AddressBookServiceUrl): a
-- recipient row is queued while IsPushed = 0 (new, re-queued by AddPushQueue or a consent change), a channel change
-- while ChangeIsPushed = 0; the ListId is the recipient's latest list.
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS AddressListRecipient_AddPushQueue;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_AddPushQueue(IN p_UserId INT, IN p_ListRecipientId INT, IN p_ListId INT)
BEGIN
    IF p_ListId IS NOT NULL AND p_ListId <> 0 THEN
        INSERT IGNORE INTO RecipientList (ListId, ListRecipientId, CreateDate) VALUES (p_ListId, p_ListRecipientId, NOW());
    END IF;
    UPDATE AddressListRecipient SET IsPushed = 0 WHERE ListRecipientId = p_ListRecipientId AND UserId = p_UserId;
END //
DELIMITER ;

DROP FUNCTION IF EXISTS RecipientLastListId;
DELIMITER //
CREATE FUNCTION RecipientLastListId(p_ListRecipientId INT) RETURNS INT READS SQL DATA
BEGIN
    RETURN (SELECT ListId FROM RecipientList WHERE ListRecipientId = p_ListRecipientId
        ORDER BY CreateDate DESC, ListId DESC LIMIT 1);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetPushQueue;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetPushQueue()
BEGIN
    SELECT RecipientLastListId(R.ListRecipientId) AS ListId, R.* FROM AddressListRecipient R
    JOIN smscenter.UserSettings S ON S.UserId = R.UserId
    WHERE R.IsPushed = 0 AND IFNULL(S.AddressBookServiceUrl, '') <> '' AND RecipientLastListId(R.ListRecipientId) IS NOT NULL
    ORDER BY R.ListRecipientId LIMIT 1000;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS RecipientSmsChannelChange_GetPushQueue;
DELIMITER //
CREATE PROCEDURE RecipientSmsChannelChange_GetPushQueue()
BEGIN
    SELECT C.ListRecipientId, C.UserId, C.MobilePhone, C.IsActiveSms, IFNULL(RecipientLastListId(C.ListRecipientId), 0) AS ListId,
        C.PermissionSource, C.ProcessDate
    FROM AddressListRecipient_SMSChannelChangesForPush C JOIN smscenter.UserSettings S ON S.UserId = C.UserId
    WHERE C.ChangeIsPushed = 0 AND IFNULL(S.AddressBookServiceUrl, '') <> '' ORDER BY C.ChangeId LIMIT 1000;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS RecipientEmailChannelChange_GetPushQueue;
DELIMITER //
CREATE PROCEDURE RecipientEmailChannelChange_GetPushQueue()
BEGIN
    SELECT C.ListRecipientId, C.UserId, C.Email, C.IsActiveMail, IFNULL(RecipientLastListId(C.ListRecipientId), 0) AS ListId,
        C.PermissionSource, C.ProcessDate
    FROM AddressListRecipient_EmailChannelChangesForPush C JOIN smscenter.UserSettings S ON S.UserId = C.UserId
    WHERE C.ChangeIsPushed = 0 AND IFNULL(S.AddressBookServiceUrl, '') <> '' ORDER BY C.ChangeId LIMIT 1000;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS RecipientCallcenterChannelChange_GetPushQueue;
DELIMITER //
CREATE PROCEDURE RecipientCallcenterChannelChange_GetPushQueue()
BEGIN
    SELECT C.ListRecipientId, C.UserId, C.MobilePhone, C.IsActiveCallCenter,
        IFNULL(RecipientLastListId(C.ListRecipientId), 0) AS ListId, C.PermissionSource, C.ProcessDate
    FROM AddressListRecipient_CallCenterChannelChangesForPush C JOIN smscenter.UserSettings S ON S.UserId = C.UserId
    WHERE C.ChangeIsPushed = 0 AND IFNULL(S.AddressBookServiceUrl, '') <> '' ORDER BY C.ChangeId LIMIT 1000;
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Consent reports (AddressListRecipientCustom, _V2, CustomForKVKKList): history rows with the recipient's channels.
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS AddressListRecipient_GetHistoryBetweenDate;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetHistoryBetweenDate(IN p_UserId INT, IN p_StartDate DATETIME, IN p_EndDate DATETIME)
BEGIN
    SELECT H.UserId, H.IdenticalId AS ListRecipientId, IFNULL(RecipientLastListId(H.IdenticalId), 0) AS ListId,
        IFNULL(R.FixedMobilePhone, H.MobileNumber) AS MobilePhone, IFNULL(R.Email, H.Email) AS Email, R.CreateDate,
        H.ProcessDate, R.IsActiveSms, R.IsActiveMail, R.IsActiveCallCenter, H.PermissionStatus, H.PermissionSource,
        CAST(H.UserId AS CHAR) AS CustomerId
    FROM RecipientPermissionHistory H LEFT JOIN AddressListRecipient R ON R.ListRecipientId = H.IdenticalId
    WHERE H.UserId = p_UserId AND H.ProcessDate BETWEEN p_StartDate AND p_EndDate ORDER BY H.ProcessDate, H.PermissionId;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetHistoryBetweenDatePaging;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetHistoryBetweenDatePaging(IN p_UserId INT, IN p_StartDate DATETIME,
    IN p_EndDate DATETIME, IN p_PageIndex INT, IN p_PageSize INT, OUT p_TotalCount INT)
BEGIN
    DECLARE v_Offset INT DEFAULT GREATEST((IFNULL(p_PageIndex, 1) - 1) * IFNULL(p_PageSize, 0), 0);
    DECLARE v_Size INT DEFAULT GREATEST(IFNULL(p_PageSize, 0), 0);
    SELECT COUNT(*) INTO p_TotalCount FROM RecipientPermissionHistory
    WHERE UserId = p_UserId AND ProcessDate BETWEEN p_StartDate AND p_EndDate;
    SELECT H.UserId, H.IdenticalId AS ListRecipientId, IFNULL(RecipientLastListId(H.IdenticalId), 0) AS ListId,
        IFNULL(R.FixedMobilePhone, H.MobileNumber) AS MobilePhone, IFNULL(R.Email, H.Email) AS Email, R.CreateDate,
        H.ProcessDate, R.IsActiveSms, R.IsActiveMail, R.IsActiveCallCenter, H.PermissionStatus, H.PermissionSource,
        CAST(H.UserId AS CHAR) AS CustomerId
    FROM RecipientPermissionHistory H LEFT JOIN AddressListRecipient R ON R.ListRecipientId = H.IdenticalId
    WHERE H.UserId = p_UserId AND H.ProcessDate BETWEEN p_StartDate AND p_EndDate ORDER BY H.ProcessDate, H.PermissionId
    LIMIT v_Offset, v_Size;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetHistoryByMobileNumber;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetHistoryByMobileNumber(IN p_UserId INT, IN p_MobileNumber VARCHAR(50))
BEGIN
    SELECT H.UserId, H.IdenticalId AS ListRecipientId, IFNULL(RecipientLastListId(H.IdenticalId), 0) AS ListId,
        IFNULL(R.FixedMobilePhone, H.MobileNumber) AS MobilePhone, IFNULL(R.Email, H.Email) AS Email, R.CreateDate,
        H.ProcessDate, R.IsActiveSms, R.IsActiveMail, R.IsActiveCallCenter, H.PermissionStatus, H.PermissionSource,
        CAST(H.UserId AS CHAR) AS CustomerId
    FROM RecipientPermissionHistory H LEFT JOIN AddressListRecipient R ON R.ListRecipientId = H.IdenticalId
    WHERE H.UserId = p_UserId AND (H.MobileNumber = p_MobileNumber OR p_MobileNumber IN (R.MobilePhone, R.FixedMobilePhone))
    ORDER BY H.ProcessDate, H.PermissionId;
END //
DELIMITER ;

-- p_KVKKStatus: the status number as text (the caller maps the names); '' or NULL for all.
DROP PROCEDURE IF EXISTS AddressListRecipient_GetKVKKBetweenDateWithPaging;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetKVKKBetweenDateWithPaging(IN p_UserId INT, IN p_KVKKStatus VARCHAR(20),
    IN p_StartDate DATETIME, IN p_EndDate DATETIME, IN p_PageIndex INT, IN p_PageSize INT, OUT p_TotalCount INT)
BEGIN
    DECLARE v_Offset INT DEFAULT GREATEST((IFNULL(p_PageIndex, 1) - 1) * IFNULL(p_PageSize, 0), 0);
    DECLARE v_Size INT DEFAULT GREATEST(IFNULL(p_PageSize, 0), 0);
    DECLARE v_Status INT DEFAULT IF(IFNULL(p_KVKKStatus, '') REGEXP '^[0-9]+$', CAST(p_KVKKStatus AS SIGNED), NULL);
    SELECT COUNT(*) INTO p_TotalCount FROM RecipientKVKKPermissionHistory H
    WHERE H.UserId = p_UserId AND H.ProcessDate BETWEEN p_StartDate AND p_EndDate
        AND PermissionMatch(H.KVKKPermissionStatus, v_Status);
    SELECT H.IdenticalId AS ListRecipientId, IFNULL(R.FixedMobilePhone, H.MobileNumber) AS FixedMobilePhone, R.Name,
        R.Surname, R.Email, R.CreateDate, H.Description, R.IsActiveSms, R.IsActiveMail, R.IsActiveCallCenter,
        H.KVKKPermissionSource, H.KVKKPermissionStatus, H.ProcessDate
    FROM RecipientKVKKPermissionHistory H LEFT JOIN AddressListRecipient R ON R.ListRecipientId = H.IdenticalId
    WHERE H.UserId = p_UserId AND H.ProcessDate BETWEEN p_StartDate AND p_EndDate
        AND PermissionMatch(H.KVKKPermissionStatus, v_Status)
    ORDER BY H.ProcessDate, H.PermissionId LIMIT v_Offset, v_Size;
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- PDF permission activation (SystemClasses/PermissionPDF)
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS AddressListRecipient_PermissionPDFActivationDetailsCreate;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_PermissionPDFActivationDetailsCreate(IN p_UserId INT, IN p_MobilePhone VARCHAR(50),
    IN p_ProcessDate DATETIME, IN p_Description VARCHAR(250), IN p_AgentId INT, IN p_PdfPath VARCHAR(500),
    IN p_PdfUrlPath VARCHAR(500), IN p_PdfName VARCHAR(255))
BEGIN
    INSERT INTO AddressListRecipientPermissionPDFActivationDetails (UserId, MobilePhone, ProcessDate, Description, AgentId,
        PDFPath, PDFUrlPath, PDFName)
    VALUES (p_UserId, p_MobilePhone, IFNULL(p_ProcessDate, NOW()), p_Description, p_AgentId, p_PdfPath, p_PdfUrlPath, p_PdfName);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipient_GetPermissionPDFActivationDetailsByListReci;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_GetPermissionPDFActivationDetailsByListReci(IN p_UserId INT, IN p_MobilePhone VARCHAR(50))
BEGIN
    SELECT * FROM AddressListRecipientPermissionPDFActivationDetails WHERE UserId = p_UserId AND MobilePhone = p_MobilePhone
    ORDER BY ProcessDate DESC, Id DESC;
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Import support (DBJobProvider.ImportAddressList): the file's rows are bulk-copied into AddressListRecipient_Temp
-- under reserved ids, duplicates removed, then upserted into the lists.
-- ---------------------------------------------------------------------------------------------

-- Keeps the first row of each number (or, without a number, e-mail address) in the id range.
DROP PROCEDURE IF EXISTS AddressListRecipient_Temp_EliminateDup;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_Temp_EliminateDup(IN p_StartId INT, IN p_EndId INT)
BEGIN
    DELETE T FROM AddressListRecipient_Temp T JOIN AddressListRecipient_Temp F
        ON F.ListRecipientId BETWEEN p_StartId AND p_EndId AND F.ListRecipientId < T.ListRecipientId
        AND F.UserId <=> T.UserId
        AND IF(IFNULL(T.FixedMobilePhone, IFNULL(T.MobilePhone, '')) <> '',
            IFNULL(F.FixedMobilePhone, F.MobilePhone) = IFNULL(T.FixedMobilePhone, T.MobilePhone),
            IFNULL(T.Email, '') <> '' AND F.Email = T.Email)
    WHERE T.ListRecipientId BETWEEN p_StartId AND p_EndId;
END //
DELIMITER ;

-- p_ImportType (EDbJobDetailImportType): 1/11/13 only create new numbers, 2/12/14 also update existing ones, 3 only
-- update, 10 create every row; 11-14 look for existing numbers only in the target lists. New and updated recipients
-- join every list of p_ListIds; the temp rows in the range are removed.
DROP PROCEDURE IF EXISTS AddressListRecipient_ImportUpsert;
DELIMITER //
CREATE PROCEDURE AddressListRecipient_ImportUpsert(IN p_ListIds TEXT, IN p_UserId INT, IN p_StartIdx INT, IN p_EndIdx INT,
    IN p_ImportType TINYINT UNSIGNED, IN p_DbJobId INT)
BEGIN
    DECLARE v_Lists TEXT DEFAULT REPLACE(IFNULL(p_ListIds, ''), ' ', '');
    DECLARE v_InList TINYINT(1) DEFAULT p_ImportType >= 11;
    CREATE TEMPORARY TABLE IF NOT EXISTS AddressListRecipient_ImportMatch (TempId INT PRIMARY KEY, RecipientId INT);
    DELETE FROM AddressListRecipient_ImportMatch;
    INSERT INTO AddressListRecipient_ImportMatch (TempId, RecipientId)
    SELECT T.ListRecipientId, (SELECT MIN(R.ListRecipientId) FROM AddressListRecipient R WHERE R.UserId = p_UserId
            AND p_ImportType <> 10
            AND IF(IFNULL(T.FixedMobilePhone, IFNULL(T.MobilePhone, '')) <> '',
                IFNULL(T.FixedMobilePhone, T.MobilePhone) IN (R.MobilePhone, R.FixedMobilePhone), R.Email = T.Email)
            AND (NOT v_InList OR EXISTS (SELECT 1 FROM RecipientList RL WHERE RL.ListRecipientId = R.ListRecipientId
                AND FIND_IN_SET(RL.ListId, v_Lists) > 0)))
    FROM AddressListRecipient_Temp T WHERE T.ListRecipientId BETWEEN p_StartIdx AND p_EndIdx;
    IF p_ImportType IN (2, 3, 12, 14) THEN
        UPDATE AddressListRecipient R JOIN AddressListRecipient_ImportMatch M ON M.RecipientId = R.ListRecipientId
        JOIN AddressListRecipient_Temp T ON T.ListRecipientId = M.TempId
        SET R.Name = IFNULL(T.Name, R.Name), R.Surname = IFNULL(T.Surname, R.Surname), R.Email = IFNULL(T.Email, R.Email),
            R.TcKimlik = IFNULL(T.TcKimlik, R.TcKimlik), R.VergiNo = IFNULL(T.VergiNo, R.VergiNo),
            R.Birthdate = IFNULL(T.Birthdate, R.Birthdate), R.Gender = IFNULL(T.Gender, R.Gender),
            R.PermissionStatus = IFNULL(T.PermissionStatus, R.PermissionStatus),
            R.KVKKPermissionStatus = IFNULL(T.KVKKPermissionStatus, R.KVKKPermissionStatus),
            R.Description = IFNULL(T.Description, R.Description), R.UpdateDate = NOW(), R.IsPushed = 0;
        INSERT IGNORE INTO RecipientList (ListId, ListRecipientId, CreateDate)
        SELECT L.ListId, M.RecipientId, NOW() FROM AddressListRecipient_ImportMatch M JOIN AddressList L
            ON FIND_IN_SET(L.ListId, v_Lists) > 0 WHERE M.RecipientId IS NOT NULL;
    END IF;
    IF p_ImportType <> 3 THEN
        INSERT INTO AddressListRecipient (ListRecipientId, UserId, Name, Surname, MobilePhone, FixedMobilePhone, Email,
            TcKimlik, VergiNo, Gender, Birthdate, CreateDate, IsActiveSms, IsActiveMail, IsActiveMms, IsActiveIvr,
            IsActivePush, IsActiveWhatsapp, IsActiveCallCenter, PermissionStatus, KVKKPermissionStatus, Description,
            PermissionSource, PermissionProcessDate, PermissionDescription, KVKKPermissionSource, KVKKPermissionProcessDate,
            KVKKPermissionDescription)
        SELECT T.ListRecipientId, p_UserId, T.Name, T.Surname, T.MobilePhone, T.FixedMobilePhone, T.Email, T.TcKimlik,
            T.VergiNo, T.Gender, T.Birthdate, IFNULL(T.CreateDate, NOW()), T.IsActiveSms, T.IsActiveMail, T.IsActiveMms,
            T.IsActiveIvr, T.IsActivePush, T.IsActiveWhatsapp, T.IsActiveCallCenter, IFNULL(T.PermissionStatus, 0),
            IFNULL(T.KVKKPermissionStatus, 0), T.Description, T.PermissionSource, T.PermissionProcessDate,
            T.PermissionDescription, T.KVKKPermissionSource, T.KVKKPermissionProcessDate, T.KVKKPermissionDescription
        FROM AddressListRecipient_Temp T JOIN AddressListRecipient_ImportMatch M ON M.TempId = T.ListRecipientId
        WHERE M.RecipientId IS NULL;
        INSERT IGNORE INTO RecipientList (ListId, ListRecipientId, CreateDate)
        SELECT L.ListId, M.TempId, NOW() FROM AddressListRecipient_ImportMatch M JOIN AddressList L
            ON FIND_IN_SET(L.ListId, v_Lists) > 0 WHERE M.RecipientId IS NULL;
        INSERT IGNORE INTO AddressListRecipientCustomField (IdenticalId, CustomFieldId, ListId, CustomFieldValue)
        SELECT CT.IdenticalId, CT.CustomFieldId, CT.ListId, CT.CustomFieldValue FROM AddressListRecipientCustomField_Temp CT
        JOIN AddressListRecipient_ImportMatch M ON M.TempId = CT.IdenticalId WHERE M.RecipientId IS NULL;
    END IF;
    DELETE FROM AddressListRecipientCustomField_Temp WHERE IdenticalId BETWEEN p_StartIdx AND p_EndIdx;
    DELETE FROM AddressListRecipient_Temp WHERE ListRecipientId BETWEEN p_StartIdx AND p_EndIdx;
    DROP TEMPORARY TABLE AddressListRecipient_ImportMatch;
    CALL AddressList_UpdateActiveRecipientCount_List(v_Lists, NOW());
END //
DELIMITER ;

-- =============================================================================================
-- System database: what the address lists reach there
-- =============================================================================================
USE smscenter;

-- A mobile number in international form without '+' or '00' for a user's country (Countrys.CountryCode):
-- "+90532..." and "0090532..." lose the prefix; otherwise only the digits are kept and a national number (shorter
-- than the country code plus 10 digits) gets the country's dial code in place of its leading 0.
DROP FUNCTION IF EXISTS FixMobilePhone;
DELIMITER //
CREATE FUNCTION FixMobilePhone(p_Phone VARCHAR(50), p_CountryCode VARCHAR(10)) RETURNS VARCHAR(50) READS SQL DATA
BEGIN
    DECLARE v_Digits VARCHAR(50);
    DECLARE v_Tel VARCHAR(10);
    IF p_Phone IS NULL THEN RETURN NULL; END IF;
    IF p_Phone LIKE '+%' THEN RETURN SUBSTRING(p_Phone, 2); END IF;
    IF p_Phone LIKE '00%' THEN RETURN SUBSTRING(p_Phone, 3); END IF;
    SET v_Digits = REGEXP_REPLACE(p_Phone, '[^0-9]', '');
    SELECT TelephoneCode INTO v_Tel FROM Countrys WHERE CountryCode = p_CountryCode LIMIT 1;
    IF v_Tel IS NULL OR v_Digits = '' OR CHAR_LENGTH(v_Digits) >= CHAR_LENGTH(v_Tel) + 10 THEN RETURN v_Digits; END IF;
    RETURN CONCAT(v_Tel, IF(v_Digits LIKE '0%', SUBSTRING(v_Digits, 2), v_Digits));
END //
DELIMITER ;

-- AddressListRecipient.GetUserFixedMobilePhone: the number fixed for the user's country.
DROP PROCEDURE IF EXISTS User_GetMobilePhoneFixAddress;
DELIMITER //
CREATE PROCEDURE User_GetMobilePhoneFixAddress(IN p_UserId INT, IN p_MobilePhone VARCHAR(50))
BEGIN
    SELECT FixMobilePhone(p_MobilePhone, U.CountryCode) AS FixedMobileNumber FROM Users U WHERE U.UserId = p_UserId;
END //
DELIMITER ;

-- The route of a fixed number: the active route with the longest prefix (route.Routes.RouteKey) that takes the
-- number's length, and the country whose dial code
-- starts the number.
DROP PROCEDURE IF EXISTS Route_ReadMobilePhoneRoute;
DELIMITER //
CREATE PROCEDURE Route_ReadMobilePhoneRoute(IN p_MobilePhone VARCHAR(50))
BEGIN
    SELECT R.RoutePath, R.RouteKey, C.CountryCode, C.TelephoneCode AS CountryTelCode, R.MinLength, R.MaxLength,
        '' AS Registrar, C.CountryName AS Location, R.RouteKey AS Destination, R.IsChached, R.IsActive
    FROM route.Routes R
    LEFT JOIN Countrys C ON p_MobilePhone LIKE CONCAT(C.TelephoneCode, '%')
    WHERE R.IsActive = 1 AND p_MobilePhone LIKE CONCAT(R.RouteKey, '%')
        AND CHAR_LENGTH(p_MobilePhone) BETWEEN R.MinLength AND R.MaxLength
    ORDER BY CHAR_LENGTH(R.RouteKey) DESC, CHAR_LENGTH(C.TelephoneCode) DESC LIMIT 1;
END //
DELIMITER ;

-- The route of a country (Countrys.CountryCode): its dial code with the route under it, if any.
DROP PROCEDURE IF EXISTS Route_ReadCountryCodeRoute;
DELIMITER //
CREATE PROCEDURE Route_ReadCountryCodeRoute(IN p_CountryCode VARCHAR(10))
BEGIN
    SELECT R.RoutePath, R.RouteKey, C.CountryCode, C.TelephoneCode AS CountryTelCode, R.MinLength, R.MaxLength,
        '' AS Registrar, C.CountryName AS Location, R.RouteKey AS Destination, R.IsChached, R.IsActive
    FROM Countrys C LEFT JOIN route.Routes R ON R.RouteKey LIKE CONCAT(C.TelephoneCode, '%') AND R.IsActive = 1
        AND R.MaxLength > 0
    WHERE C.CountryCode = p_CountryCode ORDER BY CHAR_LENGTH(R.RouteKey) LIMIT 1;
END //
DELIMITER ;

-- E-mail unsubscribes of a message (AddressList.Unsubscribe_Insert / HasBefore_Unsubscribe).
CREATE TABLE IF NOT EXISTS Unsubscribe (
    UnsubscribeId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    MessageId INT NOT NULL,
    UserId INT NOT NULL,
    Email VARCHAR(255) NOT NULL,
    CreateDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    KEY IX_Unsubscribe_MessageEmail (MessageId, Email)
);

-- The opt-out procedures the code calls on the System handle ("linked" to the AddressBook database).
DROP PROCEDURE IF EXISTS Linked_AddressListRecipient_OptOutByMobileNumber;
DELIMITER //
CREATE PROCEDURE Linked_AddressListRecipient_OptOutByMobileNumber(IN p_UserId INT, IN p_MobileNumber VARCHAR(50),
    IN p_PermissionStatus TINYINT UNSIGNED, IN p_PermissionSource TINYINT UNSIGNED, IN p_ResponseText VARCHAR(1000),
    IN p_UpdateDate DATETIME, IN p_ReferenceTableId INT, IN p_ReferenceTableName VARCHAR(100))
BEGIN
    CALL smscenter_addressbook.AddressListRecipient_OptOutByMobileNumber(p_UserId, p_MobileNumber, p_PermissionStatus,
        p_PermissionSource, p_ResponseText, p_UpdateDate, p_ReferenceTableId, p_ReferenceTableName);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS Linked_AddressListRecipient_KVKKOptOutByMobileNumber;
DELIMITER //
CREATE PROCEDURE Linked_AddressListRecipient_KVKKOptOutByMobileNumber(IN p_UserId INT, IN p_MobileNumber VARCHAR(50),
    IN p_KVKKPermissionStatus TINYINT UNSIGNED, IN p_KVKKPermissionSource TINYINT UNSIGNED, IN p_ResponseText VARCHAR(1000),
    IN p_UpdateDate DATETIME, IN p_ReferenceTableId INT, IN p_ReferenceTableName VARCHAR(100))
BEGIN
    INSERT INTO smscenter_addressbook.RecipientKVKKPermissionHistory (IdenticalId, UserId, MobileNumber, KVKKPermissionStatus,
        KVKKPermissionSource, ResponseText, ProcessDate, ReferenceTableId, ReferenceTableName)
    SELECT ListRecipientId, UserId, FixedMobilePhone, p_KVKKPermissionStatus, IFNULL(p_KVKKPermissionSource, 0),
        p_ResponseText, IFNULL(p_UpdateDate, NOW()), p_ReferenceTableId, p_ReferenceTableName
    FROM smscenter_addressbook.AddressListRecipient WHERE UserId = p_UserId AND p_MobileNumber IN (MobilePhone, FixedMobilePhone);
    UPDATE smscenter_addressbook.AddressListRecipient SET KVKKPermissionStatus = p_KVKKPermissionStatus,
        KVKKPermissionSource = p_KVKKPermissionSource, KVKKPermissionProcessDate = IFNULL(p_UpdateDate, NOW()),
        UpdateDate = NOW(), IsPushed = 0
    WHERE UserId = p_UserId AND p_MobileNumber IN (MobilePhone, FixedMobilePhone);
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS AddressListRecipientSetBlackList;
DELIMITER //
CREATE PROCEDURE AddressListRecipientSetBlackList(IN p_UserId INT, IN p_MobileNumber VARCHAR(50),
    IN p_PermissionStatus TINYINT UNSIGNED, IN p_ResponseText VARCHAR(1000), IN p_UpdateDate DATETIME)
BEGIN
    CALL smscenter_addressbook.AddressListRecipient_OptOutByMobileNumber(p_UserId, p_MobileNumber, p_PermissionStatus,
        0, p_ResponseText, p_UpdateDate, NULL, NULL);
END //
DELIMITER ;

-- ---- The legacy address book (SystemClasses/AddressBook/AddressbookManager): groups, recipients, members.
CREATE TABLE IF NOT EXISTS AddressbookGroups (
    GroupId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL,
    GroupName VARCHAR(255) NOT NULL,
    GroupComment VARCHAR(1000) NOT NULL DEFAULT '',
    CreateDate DATETIME NULL DEFAULT CURRENT_TIMESTAMP,
    UpdateDate DATETIME NULL,
    DynamicSqlXml TEXT NULL,
    UNIQUE KEY UX_AddressbookGroups_UserName (UserId, GroupName)
);

-- Text columns default to '' (the reader casts them without a NULL check).
CREATE TABLE IF NOT EXISTS AddressbookRecipients (
    RecipientId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL,
    Name VARCHAR(100) NOT NULL DEFAULT '',
    Surname VARCHAR(100) NOT NULL DEFAULT '',
    Company VARCHAR(255) NOT NULL DEFAULT '',
    GsmNumber VARCHAR(50) NOT NULL DEFAULT '',
    GsmNumber2 VARCHAR(50) NOT NULL DEFAULT '',
    GsmNumber3 VARCHAR(50) NOT NULL DEFAULT '',
    Email VARCHAR(255) NOT NULL DEFAULT '',
    Telephone VARCHAR(50) NOT NULL DEFAULT '',
    Gender INT NOT NULL DEFAULT 0,
    BirthDate DATETIME NULL,
    MarriedDate DATETIME NULL,
    Country VARCHAR(100) NOT NULL DEFAULT '',
    City VARCHAR(100) NOT NULL DEFAULT '',
    Area VARCHAR(100) NOT NULL DEFAULT '',
    Address VARCHAR(1000) NOT NULL DEFAULT '',
    Notice VARCHAR(1000) NOT NULL DEFAULT '',
    IsQuick TINYINT(1) NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    Custom1 VARCHAR(255) NOT NULL DEFAULT '',
    Custom2 VARCHAR(255) NOT NULL DEFAULT '',
    Custom3 VARCHAR(255) NOT NULL DEFAULT '',
    Custom4 VARCHAR(255) NOT NULL DEFAULT '',
    Custom5 VARCHAR(255) NOT NULL DEFAULT '',
    Custom6 VARCHAR(255) NOT NULL DEFAULT '',
    Custom7 VARCHAR(255) NOT NULL DEFAULT '',
    Custom8 VARCHAR(255) NOT NULL DEFAULT '',
    Custom9 VARCHAR(255) NOT NULL DEFAULT '',
    Custom10 VARCHAR(255) NOT NULL DEFAULT '',
    CreateDate DATETIME NULL DEFAULT CURRENT_TIMESTAMP,
    UpdateDate DATETIME NULL,
    KEY IX_AddressbookRecipients_User (UserId)
);

-- A member row goes with its group or recipient (DeleteGroup / DeleteRecipient then drop recipients left in no group).
CREATE TABLE IF NOT EXISTS AddressbookMembers (
    GroupId INT NOT NULL,
    RecipientId INT NOT NULL,
    PRIMARY KEY (GroupId, RecipientId),
    KEY IX_AddressbookMembers_Recipient (RecipientId),
    FOREIGN KEY (GroupId) REFERENCES AddressbookGroups (GroupId) ON DELETE CASCADE,
    FOREIGN KEY (RecipientId) REFERENCES AddressbookRecipients (RecipientId) ON DELETE CASCADE
);

-- The legacy book as the names some of its queries use (IsGroupExist, GetGroups and the first zip export read
-- "AddressList"/"AddressListRecipient" on the System database): a group is a list, a member row a list recipient.
CREATE OR REPLACE VIEW AddressList AS
    SELECT GroupId AS ListId, UserId, GroupName AS ListName, GroupComment AS ListComment FROM AddressbookGroups;
CREATE OR REPLACE VIEW AddressListRecipient AS
    SELECT M.GroupId AS ListId, R.* FROM AddressbookMembers M JOIN AddressbookRecipients R ON R.RecipientId = M.RecipientId;
