USE smscenter;
-- Scheduled messages (System database): the schedules ScheduleManager turns into messages each minute
-- (src/SystemClasses/Schedule/ScheduleMessage.cs) and the message each run made (ScheduleMessageItem.cs).
-- List fields are comma strings; the file definer and map are XML; dates are the callers' local DateTime.Now.

CREATE TABLE IF NOT EXISTS ScheduleMessage (
    ScheduleId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL,
    ScheduleName VARCHAR(255) NOT NULL,
    ScheduleType TINYINT UNSIGNED NOT NULL,
    CustomFieldIds TEXT NULL,
    FromName VARCHAR(255) NULL, Text MEDIUMTEXT NULL, Subject VARCHAR(500) NULL,
    MessageType TINYINT UNSIGNED NOT NULL,
    IsPersonalized TINYINT(1) NOT NULL DEFAULT 0,
    PermissionStatus TINYINT UNSIGNED NULL, KVKKPermissionStatus TINYINT UNSIGNED NULL,
    RecipientFromInput MEDIUMTEXT NULL, RecipientFromList TEXT NULL, RecipientFromListRecipient MEDIUMTEXT NULL,
    RecipientFromFilePath VARCHAR(1000) NULL, RecipientFromFileMap MEDIUMTEXT NULL, RecipientFromFileDefiner TEXT NULL,
    PeriodType TINYINT UNSIGNED NOT NULL DEFAULT 0,
    HoursOfDay VARCHAR(255) NULL, DayOfWeek VARCHAR(50) NULL, DayOfMonth VARCHAR(255) NULL, MonthOfYear VARCHAR(100) NULL,
    ReferenceId INT NULL, ReferenceTable VARCHAR(100) NULL,
    CreateDate DATETIME NOT NULL, UpdateDate DATETIME NULL, ExpireDate DATETIME NULL,
    LastProcessDate DATETIME NULL, NextProcessDate DATETIME NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1, IsDraft TINYINT(1) NOT NULL DEFAULT 1,
    KEY IX_ScheduleMessage_User (UserId),
    KEY IX_ScheduleMessage_Next (IsActive, NextProcessDate)
);

CREATE TABLE IF NOT EXISTS ScheduleMessageItem (
    ItemId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ScheduleMessageId INT NOT NULL,
    MessageType TINYINT UNSIGNED NOT NULL,
    ReferenceId INT NOT NULL,
    ReferenceTable VARCHAR(100) NOT NULL,
    KEY IX_ScheduleMessageItem_Schedule (ScheduleMessageId)
);

DROP PROCEDURE IF EXISTS ScheduleMessage_Create;
DROP PROCEDURE IF EXISTS ScheduleMessage_Read;
DROP PROCEDURE IF EXISTS ScheduleMessage_Update;
DROP PROCEDURE IF EXISTS ScheduleMessage_Delete;
DROP PROCEDURE IF EXISTS ScheduleMessage_GetListByUserId;
DROP PROCEDURE IF EXISTS ScheduleMessage_GetListByUserIdPageable;
DROP PROCEDURE IF EXISTS ScheduleMessage_GetUsingAddressLists;
DROP PROCEDURE IF EXISTS ScheduleMessage_GetListUsingAddressList;
DROP PROCEDURE IF EXISTS ScheduleMessage_GetUsingCustomFields;
DROP PROCEDURE IF EXISTS ScheduleMessage_GetListUsingCustomFields;
DROP PROCEDURE IF EXISTS ScheduleMessage_GetScheduleList;
DROP PROCEDURE IF EXISTS ScheduleMessageItem_Create;
DROP PROCEDURE IF EXISTS ScheduleMessageItem_Read;
DROP PROCEDURE IF EXISTS ScheduleMessageItem_GetListByScheduleMessageId;

DELIMITER //

CREATE PROCEDURE ScheduleMessage_Create(INOUT p_ScheduleId INT, p_UserId INT, p_ScheduleName VARCHAR(255),
  p_ScheduleType TINYINT UNSIGNED, p_CustomFieldIds TEXT, p_FromName VARCHAR(255), p_Text MEDIUMTEXT, p_Subject VARCHAR(500),
  p_MessageType TINYINT UNSIGNED, p_IsPersonalized TINYINT(1), p_PermissionStatus TINYINT UNSIGNED,
  p_KvkkPermissionStatus TINYINT UNSIGNED, p_RecipientFromInput MEDIUMTEXT, p_RecipientFromList TEXT,
  p_RecipientFromListRecipient MEDIUMTEXT, p_RecipientFromFilePath VARCHAR(1000), p_RecipientFromFileMap MEDIUMTEXT,
  p_RecipientFromFileDefiner TEXT, p_PeriodType TINYINT UNSIGNED, p_HoursOfDay VARCHAR(255), p_DayOfWeek VARCHAR(50),
  p_DayOfMonth VARCHAR(255), p_MonthOfYear VARCHAR(100), p_ReferenceId INT, p_ReferenceTable VARCHAR(100),
  p_CreateDate DATETIME, p_UpdateDate DATETIME, p_ExpireDate DATETIME, p_LastProcessDate DATETIME,
  p_NextProcessDate DATETIME, p_IsActive TINYINT(1), p_IsDraft TINYINT(1))
BEGIN
  INSERT INTO ScheduleMessage (UserId, ScheduleName, ScheduleType, CustomFieldIds, FromName, Text, Subject, MessageType,
    IsPersonalized, PermissionStatus, KVKKPermissionStatus, RecipientFromInput, RecipientFromList, RecipientFromListRecipient,
    RecipientFromFilePath, RecipientFromFileMap, RecipientFromFileDefiner, PeriodType, HoursOfDay, DayOfWeek, DayOfMonth,
    MonthOfYear, ReferenceId, ReferenceTable, CreateDate, UpdateDate, ExpireDate, LastProcessDate, NextProcessDate, IsActive, IsDraft)
  VALUES (p_UserId, p_ScheduleName, p_ScheduleType, p_CustomFieldIds, p_FromName, p_Text, p_Subject, p_MessageType,
    p_IsPersonalized, p_PermissionStatus, p_KvkkPermissionStatus, p_RecipientFromInput, p_RecipientFromList,
    p_RecipientFromListRecipient, p_RecipientFromFilePath, p_RecipientFromFileMap, p_RecipientFromFileDefiner, p_PeriodType,
    p_HoursOfDay, p_DayOfWeek, p_DayOfMonth, p_MonthOfYear, p_ReferenceId, p_ReferenceTable, p_CreateDate, p_UpdateDate,
    p_ExpireDate, p_LastProcessDate, p_NextProcessDate, p_IsActive, p_IsDraft);
  SET p_ScheduleId = LAST_INSERT_ID();
END//

CREATE PROCEDURE ScheduleMessage_Read(p_ScheduleId INT)
BEGIN
  SELECT * FROM ScheduleMessage WHERE ScheduleId = p_ScheduleId;
END//

CREATE PROCEDURE ScheduleMessage_Update(p_ScheduleId INT, p_UserId INT, p_ScheduleName VARCHAR(255),
  p_ScheduleType TINYINT UNSIGNED, p_CustomFieldIds TEXT, p_FromName VARCHAR(255), p_Text MEDIUMTEXT, p_Subject VARCHAR(500),
  p_MessageType TINYINT UNSIGNED, p_IsPersonalized TINYINT(1), p_PermissionStatus TINYINT UNSIGNED,
  p_KvkkPermissionStatus TINYINT UNSIGNED, p_RecipientFromInput MEDIUMTEXT, p_RecipientFromList TEXT,
  p_RecipientFromListRecipient MEDIUMTEXT, p_RecipientFromFilePath VARCHAR(1000), p_RecipientFromFileMap MEDIUMTEXT,
  p_RecipientFromFileDefiner TEXT, p_PeriodType TINYINT UNSIGNED, p_HoursOfDay VARCHAR(255), p_DayOfWeek VARCHAR(50),
  p_DayOfMonth VARCHAR(255), p_MonthOfYear VARCHAR(100), p_ReferenceId INT, p_ReferenceTable VARCHAR(100),
  p_CreateDate DATETIME, p_UpdateDate DATETIME, p_ExpireDate DATETIME, p_LastProcessDate DATETIME,
  p_NextProcessDate DATETIME, p_IsActive TINYINT(1), p_IsDraft TINYINT(1))
BEGIN
  UPDATE ScheduleMessage SET UserId = p_UserId, ScheduleName = p_ScheduleName, ScheduleType = p_ScheduleType,
    CustomFieldIds = p_CustomFieldIds, FromName = p_FromName, Text = p_Text, Subject = p_Subject, MessageType = p_MessageType,
    IsPersonalized = p_IsPersonalized, PermissionStatus = p_PermissionStatus, KVKKPermissionStatus = p_KvkkPermissionStatus,
    RecipientFromInput = p_RecipientFromInput, RecipientFromList = p_RecipientFromList,
    RecipientFromListRecipient = p_RecipientFromListRecipient, RecipientFromFilePath = p_RecipientFromFilePath,
    RecipientFromFileMap = p_RecipientFromFileMap, RecipientFromFileDefiner = p_RecipientFromFileDefiner,
    PeriodType = p_PeriodType, HoursOfDay = p_HoursOfDay, DayOfWeek = p_DayOfWeek, DayOfMonth = p_DayOfMonth,
    MonthOfYear = p_MonthOfYear, ReferenceId = p_ReferenceId, ReferenceTable = p_ReferenceTable,
    CreateDate = p_CreateDate, UpdateDate = p_UpdateDate,
    ExpireDate = p_ExpireDate, LastProcessDate = p_LastProcessDate, NextProcessDate = p_NextProcessDate,
    IsActive = p_IsActive, IsDraft = p_IsDraft
  WHERE ScheduleId = p_ScheduleId;
END//

CREATE PROCEDURE ScheduleMessage_Delete(p_ScheduleId INT)
BEGIN
  DELETE FROM ScheduleMessageItem WHERE ScheduleMessageId = p_ScheduleId;
  DELETE FROM ScheduleMessage WHERE ScheduleId = p_ScheduleId;
END//

CREATE PROCEDURE ScheduleMessage_GetListByUserId(p_UserId INT)
BEGIN
  SELECT * FROM ScheduleMessage WHERE UserId = p_UserId ORDER BY ScheduleId DESC;
END//

-- Page p_PageIndex (from 1) of the user's schedules created between the dates.
CREATE PROCEDURE ScheduleMessage_GetListByUserIdPageable(p_UserId INT, p_PageIndex INT, p_PageSize INT,
  p_DateFrom DATETIME, p_DateTo DATETIME, OUT p_TotalCount INT)
BEGIN
  DECLARE v_skip INT DEFAULT GREATEST(COALESCE(p_PageIndex, 1) - 1, 0) * p_PageSize;
  SELECT COUNT(*) INTO p_TotalCount FROM ScheduleMessage
  WHERE UserId = p_UserId AND CreateDate BETWEEN p_DateFrom AND p_DateTo;
  SELECT * FROM ScheduleMessage WHERE UserId = p_UserId AND CreateDate BETWEEN p_DateFrom AND p_DateTo
  ORDER BY ScheduleId DESC LIMIT v_skip, p_PageSize;
END//

-- Schedules of the user that send to the list (RecipientFromList holds it).
CREATE PROCEDURE ScheduleMessage_GetUsingAddressLists(p_UserId INT, p_ListId INT)
BEGIN
  SELECT COUNT(*) FROM ScheduleMessage
  WHERE UserId = p_UserId AND FIND_IN_SET(p_ListId, REPLACE(RecipientFromList, ' ', '')) > 0;
END//

CREATE PROCEDURE ScheduleMessage_GetListUsingAddressList(p_UserId INT, p_ListId INT)
BEGIN
  SELECT * FROM ScheduleMessage
  WHERE UserId = p_UserId AND FIND_IN_SET(p_ListId, REPLACE(RecipientFromList, ' ', '')) > 0 ORDER BY ScheduleId;
END//

CREATE PROCEDURE ScheduleMessage_GetUsingCustomFields(p_UserId INT, p_CustomFieldId INT)
BEGIN
  SELECT COUNT(*) FROM ScheduleMessage
  WHERE UserId = p_UserId AND FIND_IN_SET(p_CustomFieldId, REPLACE(CustomFieldIds, ' ', '')) > 0;
END//

CREATE PROCEDURE ScheduleMessage_GetListUsingCustomFields(p_UserId INT, p_CustomFieldId INT)
BEGIN
  SELECT * FROM ScheduleMessage
  WHERE UserId = p_UserId AND FIND_IN_SET(p_CustomFieldId, REPLACE(CustomFieldIds, ' ', '')) > 0 ORDER BY ScheduleId;
END//

-- Due schedules: active, saved (not a draft), not expired, and never run or whose next process date has come.
CREATE PROCEDURE ScheduleMessage_GetScheduleList(p_NextProcessDate DATETIME)
BEGIN
  SELECT * FROM ScheduleMessage
  WHERE IsActive = 1 AND IsDraft = 0 AND (ExpireDate IS NULL OR ExpireDate > p_NextProcessDate)
    AND (NextProcessDate IS NULL OR NextProcessDate <= p_NextProcessDate)
  ORDER BY NextProcessDate, ScheduleId;
END//

CREATE PROCEDURE ScheduleMessageItem_Create(INOUT p_ItemId INT, p_ScheduleMessageId INT, p_MessageType TINYINT UNSIGNED,
  p_ReferenceId INT, p_ReferenceTable VARCHAR(100))
BEGIN
  INSERT INTO ScheduleMessageItem (ScheduleMessageId, MessageType, ReferenceId, ReferenceTable)
  VALUES (p_ScheduleMessageId, p_MessageType, p_ReferenceId, p_ReferenceTable);
  SET p_ItemId = LAST_INSERT_ID();
END//

CREATE PROCEDURE ScheduleMessageItem_Read(p_ItemId INT)
BEGIN
  SELECT * FROM ScheduleMessageItem WHERE ItemId = p_ItemId;
END//

CREATE PROCEDURE ScheduleMessageItem_GetListByScheduleMessageId(p_ScheduleMessageId INT)
BEGIN
  SELECT * FROM ScheduleMessageItem WHERE ScheduleMessageId = p_ScheduleMessageId ORDER BY ItemId;
END//

DELIMITER ;
