USE smscenter;
-- DB jobs (System database): the job queue that DBJobCommander polls, job details, the staged
-- message and recipients of bulk sends (DbJobMessageTemp), large-recipient rows, job keywords and
-- the voice-project rows the voice job reads. Called by src/DbJobCommander/** and src/DBJob/**,
-- derived from the parameters the callers send and the columns they read. Job dates are the
-- callers' local DateTime.Now; the staged message keeps the job's send/expire dates as given.

CREATE TABLE IF NOT EXISTS DBJob (
    JobId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL,
    JobType TINYINT UNSIGNED NOT NULL,
    JobStatus TINYINT UNSIGNED NOT NULL,
    JobStatusDescription TEXT NULL,
    Priority TINYINT UNSIGNED NOT NULL DEFAULT 3,
    UserIp VARCHAR(50) NOT NULL DEFAULT '',
    UtilName VARCHAR(100) NULL,
    JobStartDate DATETIME NULL, JobEndDate DATETIME NULL,
    CreateDate DATETIME NOT NULL, UpdateDate DATETIME NULL, ExpireDate DATETIME NOT NULL,
    ClaimId VARCHAR(40) NULL,
    KEY IX_DBJob_Status (JobStatus, Priority),
    KEY IX_DBJob_User (UserId, JobType, JobStatus)
);

CREATE TABLE IF NOT EXISTS DBJobDetail (
    JobId INT NOT NULL PRIMARY KEY,
    JobDetailType TINYINT UNSIGNED NOT NULL DEFAULT 0,
    JobDetailStatus TINYINT UNSIGNED NOT NULL DEFAULT 0,
    FromName VARCHAR(255) NULL, Text MEDIUMTEXT NULL, Subject VARCHAR(1000) NULL,
    SendDate DATETIME NULL, ExpireDate DATETIME NULL,
    IsPersonalized TINYINT(1) NOT NULL DEFAULT 0,
    PermissionStatus TINYINT UNSIGNED NOT NULL DEFAULT 0,
    KVKKPermissionStatus TINYINT UNSIGNED NOT NULL DEFAULT 0,
    AddresslistImportType TINYINT UNSIGNED NOT NULL DEFAULT 0,
    AddresslistImportFromType TINYINT UNSIGNED NOT NULL DEFAULT 0,
    RecipientType TINYINT UNSIGNED NOT NULL DEFAULT 0,
    RecipientFromInput MEDIUMTEXT NULL, RecipientFromInputCustomized MEDIUMTEXT NULL,
    RecipientFromList TEXT NULL, RecipientFromListRecipient MEDIUMTEXT NULL,
    RecipientFromFilePath VARCHAR(1000) NULL, RecipientFromFileMap TEXT NULL, RecipientFromFileDefiner TEXT NULL,
    ReportMessageId INT NULL, VoiceProjectId INT NULL, InteractiveMessageId INT NULL, LocationSmsId INT NULL,
    UpdateDate DATETIME NULL,
    DiscardBulkAnnoySettings TINYINT(1) NOT NULL DEFAULT 0,
    BulkAnnoyPeriod TINYINT UNSIGNED NOT NULL DEFAULT 0
);

-- The staged message of a bulk job or schedule; JobId is set when its recipient settings are applied.
CREATE TABLE IF NOT EXISTS DBJobMessageTemp (
    MessageId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    JobId INT NULL,
    UserId INT NOT NULL,
    MessageTypeKey VARCHAR(50) NOT NULL,
    SenderHost VARCHAR(100) NULL, UtilName VARCHAR(100) NULL, FromName VARCHAR(255) NULL,
    Text MEDIUMTEXT NULL, Subject VARCHAR(1000) NULL,
    SendDate DATETIME NULL, ExpireDate DATETIME NULL, CreateDate DATETIME NULL,
    Priority TINYINT UNSIGNED NOT NULL DEFAULT 3,
    MessageCategory TINYINT UNSIGNED NOT NULL DEFAULT 0,
    IsPersonalized TINYINT(1) NOT NULL DEFAULT 0,
    Header MEDIUMTEXT NULL
);

-- The staged recipients (one row per address; text parts as the job gave them).
CREATE TABLE IF NOT EXISTS DBJobRecipientTemp (
    RecipientId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    MessageId INT NOT NULL,
    Address VARCHAR(255) NULL, FixedAddress VARCHAR(255) NULL, FriendlyName VARCHAR(255) NULL,
    RoutePath VARCHAR(100) NULL, GatewayName VARCHAR(100) NULL,
    StatusId INT NOT NULL DEFAULT 100, RemoteStatus VARCHAR(255) NULL, Amount DECIMAL(18,4) NULL,
    Text MEDIUMTEXT NULL,
    TextPart1 TEXT NULL, TextPart2 TEXT NULL, TextPart3 TEXT NULL, TextPart4 TEXT NULL, TextPart5 TEXT NULL,
    TextPart6 TEXT NULL, TextPart7 TEXT NULL, TextPart8 TEXT NULL, TextPart9 TEXT NULL,
    PartCount INT NULL, PackId INT NULL,
    IsReady TINYINT(1) NULL,
    AddressListRecipientId INT NULL,
    PermDbLink VARCHAR(500) NULL,
    KEY IX_DBJobRecipientTemp_Message (MessageId, Address)
);

CREATE TABLE IF NOT EXISTS DBJobLargeRecipient (
    JobId INT NOT NULL, UserId INT NOT NULL,
    Address VARCHAR(255) NULL, FriendlyName VARCHAR(255) NULL, Text MEDIUMTEXT NULL,
    KEY IX_DBJobLargeRecipient_Job (JobId)
);

-- MessageId is the job's gateway message, set with it (DBJobDetail_UpdateRelatedMessageId).
CREATE TABLE IF NOT EXISTS DBJobMessageKeywords (
    JobId INT NOT NULL, MessageId INT NULL,
    Keyword VARCHAR(255) NULL, AutoReply TINYINT(1) NOT NULL DEFAULT 0, Message TEXT NULL,
    CreateDate DATETIME NULL, MatchCount INT NULL,
    KEY IX_DBJobMessageKeywords_Job (JobId), KEY IX_DBJobMessageKeywords_Message (MessageId)
);

CREATE TABLE IF NOT EXISTS TcellVoiceMessage (
    ProjectId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    TurkcellId INT NULL, Name VARCHAR(255) NULL, Method INT NULL,
    StartDate DATETIME NULL, EndDate DATETIME NULL, StartHour TIME NULL, EndHour TIME NULL,
    ForbiddenDays VARCHAR(50) NULL, RetryCount INT NULL, RetryMinute INT NULL, ContentPath VARCHAR(1000) NULL
);

CREATE TABLE IF NOT EXISTS TcellVoiceMessageRecipient (
    ProjectId INT NOT NULL, MSISDN VARCHAR(20) NOT NULL, CreateDate DATETIME NOT NULL,
    KEY IX_TcellVoiceMessageRecipient_Project (ProjectId)
);

DROP FUNCTION IF EXISTS DBJob_SplitJson;
DROP PROCEDURE IF EXISTS DBJob_Create;
DROP PROCEDURE IF EXISTS DBJob_Read;
DROP PROCEDURE IF EXISTS DBJob_Update;
DROP PROCEDURE IF EXISTS DBJob_UpdateStatus;
DROP PROCEDURE IF EXISTS DBJob_UpdateJobStartStatus;
DROP PROCEDURE IF EXISTS DBJob_UpdateJobCompletedStatus;
DROP PROCEDURE IF EXISTS smscJob_GetDbActiveQueue;
DROP PROCEDURE IF EXISTS smscDbJob_RollbackPendingDbJobs;
DROP PROCEDURE IF EXISTS DbJob_CheckDuplicateId;
DROP PROCEDURE IF EXISTS DBJob_GetMessagePrepJobList;
DROP PROCEDURE IF EXISTS DBJob_GetAllMessagePrepJobList;
DROP PROCEDURE IF EXISTS DBJob_GetMessageErrorJobList;
DROP PROCEDURE IF EXISTS DBJob_GetAllErrorJobList;
DROP PROCEDURE IF EXISTS DBJob_GetUserAddressListImportStatus;
DROP PROCEDURE IF EXISTS DBJob_GetWaitToApproveList;
DROP PROCEDURE IF EXISTS DBJobDetail_Create;
DROP PROCEDURE IF EXISTS DBJobDetail_Read;
DROP PROCEDURE IF EXISTS DBJobDetail_Update;
DROP PROCEDURE IF EXISTS DBJobDetail_UpdateDetailStatus;
DROP PROCEDURE IF EXISTS DBJobDetail_UpdateRelatedMessageId;
DROP PROCEDURE IF EXISTS DBJobDetail_UpdateInteractiveMessageId;
DROP PROCEDURE IF EXISTS DBJobMessageTemp_Create;
DROP PROCEDURE IF EXISTS DBJobMessageTemp_Read;
DROP PROCEDURE IF EXISTS DBJobMessageTemp_Delete;
DROP PROCEDURE IF EXISTS DBJobMessageTemp_UpdateRecipientSettings;
DROP PROCEDURE IF EXISTS DBJobRecipientTemp_Insert;
DROP PROCEDURE IF EXISTS DBJobRecipientTemp_BulkInsertFromInputStr;
DROP PROCEDURE IF EXISTS DBJobRecipientTemp_BulkInsertFromInputStr_ForEmailProject;
DROP PROCEDURE IF EXISTS DBJobRecipientTemp_BulkInsertFromRecipientIdString;
DROP PROCEDURE IF EXISTS DBJobRecipientTemp_BulkInsertFromAddressList;
DROP PROCEDURE IF EXISTS DBJobRecipientTemp_BulkInsertFromAddressList_ForEmail;
DROP PROCEDURE IF EXISTS DBJobRecipientTemp_BulkInsertFromLargeRecipients;
DROP PROCEDURE IF EXISTS DBJobRecipientTemp_SplitText;
DROP PROCEDURE IF EXISTS DBJobRecipientTemp_UpdateIsReadyToNull;
DROP PROCEDURE IF EXISTS DBJobRecipientTemp_GetReady;
DROP PROCEDURE IF EXISTS DBJobRecipientTemp_PredictCredit;
DROP PROCEDURE IF EXISTS DBJobRecipientTemp_ListActiveCount;
DROP PROCEDURE IF EXISTS TcellVoiceMessage_Read;
DROP PROCEDURE IF EXISTS TcellVoiceMessageRecipient_Create;

DELIMITER //

-- "a;b;c" split on p_Splitter as a JSON array of strings, for JSON_TABLE.
CREATE FUNCTION DBJob_SplitJson(p_Str MEDIUMTEXT, p_Splitter VARCHAR(5)) RETURNS MEDIUMTEXT DETERMINISTIC
  RETURN CONCAT('["', REPLACE(REPLACE(REPLACE(COALESCE(p_Str, ''), '\\', '\\\\'), '"', '\\"'), p_Splitter, '","'), '"]')//

CREATE PROCEDURE DBJob_Create(INOUT p_JobId INT, p_UserId INT, p_JobType TINYINT UNSIGNED, p_JobStatus TINYINT UNSIGNED,
  p_JobStatusDescription TEXT, p_Priority TINYINT UNSIGNED, p_UserIp VARCHAR(50), p_UtilName VARCHAR(100),
  p_JobStartDate DATETIME, p_JobEndDate DATETIME, p_CreateDate DATETIME, p_UpdateDate DATETIME, p_ExpireDate DATETIME)
BEGIN
  INSERT INTO DBJob (UserId, JobType, JobStatus, JobStatusDescription, Priority, UserIp, UtilName, JobStartDate, JobEndDate,
    CreateDate, UpdateDate, ExpireDate)
  VALUES (p_UserId, p_JobType, p_JobStatus, p_JobStatusDescription, p_Priority, COALESCE(p_UserIp, ''), p_UtilName,
    p_JobStartDate, p_JobEndDate, p_CreateDate, p_UpdateDate, p_ExpireDate);
  SET p_JobId = LAST_INSERT_ID();
END//

CREATE PROCEDURE DBJob_Read(p_JobId INT)
BEGIN
  SELECT * FROM DBJob WHERE JobId = p_JobId;
END//

CREATE PROCEDURE DBJob_Update(p_JobId INT, p_UserId INT, p_JobType TINYINT UNSIGNED, p_JobStatus TINYINT UNSIGNED,
  p_JobStatusDescription TEXT, p_Priority TINYINT UNSIGNED, p_UserIp VARCHAR(50), p_UtilName VARCHAR(100),
  p_JobStartDate DATETIME, p_JobEndDate DATETIME, p_CreateDate DATETIME, p_UpdateDate DATETIME, p_ExpireDate DATETIME)
BEGIN
  UPDATE DBJob SET UserId = p_UserId, JobType = p_JobType, JobStatus = p_JobStatus, JobStatusDescription = p_JobStatusDescription,
    Priority = p_Priority, UserIp = COALESCE(p_UserIp, ''), UtilName = p_UtilName, JobStartDate = p_JobStartDate,
    JobEndDate = p_JobEndDate, CreateDate = COALESCE(p_CreateDate, CreateDate), UpdateDate = p_UpdateDate, ExpireDate = p_ExpireDate
  WHERE JobId = p_JobId;
END//

CREATE PROCEDURE DBJob_UpdateStatus(p_JobId INT, p_JobStatus TINYINT UNSIGNED, p_JobStatusDescription TEXT, p_UpdateDate DATETIME)
BEGIN
  UPDATE DBJob SET JobStatus = p_JobStatus, JobStatusDescription = p_JobStatusDescription, UpdateDate = p_UpdateDate
  WHERE JobId = p_JobId;
END//

CREATE PROCEDURE DBJob_UpdateJobStartStatus(p_JobId INT, p_JobStatus TINYINT UNSIGNED, p_JobStatusDescription TEXT,
  p_UpdateDate DATETIME, p_JobStartDate DATETIME)
BEGIN
  UPDATE DBJob SET JobStatus = p_JobStatus, JobStatusDescription = p_JobStatusDescription, UpdateDate = p_UpdateDate,
    JobStartDate = p_JobStartDate
  WHERE JobId = p_JobId;
END//

CREATE PROCEDURE DBJob_UpdateJobCompletedStatus(p_JobId INT, p_JobStatus TINYINT UNSIGNED, p_JobStatusDescription TEXT,
  p_UpdateDate DATETIME, p_JobEndDate DATETIME)
BEGIN
  UPDATE DBJob SET JobStatus = p_JobStatus, JobStatusDescription = COALESCE(p_JobStatusDescription, JobStatusDescription),
    UpdateDate = p_UpdateDate, JobEndDate = p_JobEndDate
  WHERE JobId = p_JobId;
END//

-- Takes up to p_Limit jobs waiting in p_FromStatus (most urgent first) whose detail is written (the job row is
-- created first), moves them to p_ToStatus and returns them.
CREATE PROCEDURE smscJob_GetDbActiveQueue(p_Limit INT, p_FromStatus TINYINT UNSIGNED, p_ToStatus TINYINT UNSIGNED)
BEGIN
  DECLARE v_claim VARCHAR(40) DEFAULT UUID();
  UPDATE DBJob SET JobStatus = p_ToStatus, ClaimId = v_claim
  WHERE JobStatus = p_FromStatus AND JobId IN (SELECT JobId FROM DBJobDetail) ORDER BY Priority DESC, JobId LIMIT p_Limit;
  SELECT * FROM DBJob WHERE ClaimId = v_claim ORDER BY Priority DESC, JobId;
END//

-- Jobs taken from the queue but not started when the program stopped wait again.
CREATE PROCEDURE smscDbJob_RollbackPendingDbJobs()
BEGIN
  SELECT JobId, JobType FROM DBJob WHERE JobStatus = 101;
  UPDATE DBJob SET JobStatus = 100, ClaimId = NULL WHERE JobStatus = 101;
END//

-- A job with the same sender, text and recipients created within the last p_DuplicateMinute minutes.
CREATE PROCEDURE DbJob_CheckDuplicateId(p_FromName VARCHAR(255), p_Text MEDIUMTEXT, p_RecipientType TINYINT UNSIGNED,
  p_RecipientFromInput MEDIUMTEXT, p_RecipientFromList TEXT, p_RecipientFromListRecipient MEDIUMTEXT, p_DuplicateMinute INT)
BEGIN
  SELECT j.JobId FROM DBJob j JOIN DBJobDetail d ON d.JobId = j.JobId
  WHERE j.CreateDate >= NOW() - INTERVAL p_DuplicateMinute MINUTE
    AND d.FromName <=> p_FromName AND d.Text <=> p_Text AND d.RecipientType = p_RecipientType
    AND d.RecipientFromInput <=> p_RecipientFromInput AND d.RecipientFromList <=> p_RecipientFromList
    AND d.RecipientFromListRecipient <=> p_RecipientFromListRecipient
  ORDER BY j.JobId DESC LIMIT 1;
END//

CREATE PROCEDURE DBJob_GetMessagePrepJobList(p_UserId INT, p_JobStatus TINYINT UNSIGNED, p_JobType TINYINT UNSIGNED)
BEGIN
  SELECT j.*, d.FromName, d.Text, d.Subject, d.SendDate FROM DBJob j JOIN DBJobDetail d ON d.JobId = j.JobId
  WHERE j.UserId = p_UserId AND j.JobStatus = p_JobStatus AND j.JobType = p_JobType ORDER BY j.JobId DESC;
END//

CREATE PROCEDURE DBJob_GetAllMessagePrepJobList(p_UserId INT, p_JobStatus TINYINT UNSIGNED)
BEGIN
  SELECT j.*, d.FromName, d.Text, d.Subject, d.SendDate FROM DBJob j JOIN DBJobDetail d ON d.JobId = j.JobId
  WHERE j.UserId = p_UserId AND j.JobStatus = p_JobStatus ORDER BY j.JobId DESC;
END//

CREATE PROCEDURE DBJob_GetMessageErrorJobList(p_UserId INT, p_JobStatus TINYINT UNSIGNED, p_JobType TINYINT UNSIGNED)
BEGIN
  SELECT j.*, d.FromName, d.Text, d.Subject, d.SendDate FROM DBJob j JOIN DBJobDetail d ON d.JobId = j.JobId
  WHERE j.UserId = p_UserId AND j.JobStatus = p_JobStatus AND j.JobType = p_JobType ORDER BY j.JobId DESC;
END//

CREATE PROCEDURE DBJob_GetAllErrorJobList(p_UserId INT, p_JobStatus TINYINT UNSIGNED)
BEGIN
  SELECT j.*, d.FromName, d.Text, d.Subject, d.SendDate FROM DBJob j JOIN DBJobDetail d ON d.JobId = j.JobId
  WHERE j.UserId = p_UserId AND j.JobStatus = p_JobStatus ORDER BY j.JobId DESC;
END//

-- The user's list imports still waiting or running, with their lists and progress text.
CREATE PROCEDURE DBJob_GetUserAddressListImportStatus(p_UserId INT, p_JobType TINYINT UNSIGNED)
BEGIN
  SELECT j.JobId, j.JobStatus, j.JobStatusDescription, d.RecipientFromList FROM DBJob j JOIN DBJobDetail d ON d.JobId = j.JobId
  WHERE j.UserId = p_UserId AND j.JobType = p_JobType AND j.JobStatus IN (100, 101, 200) ORDER BY j.JobId;
END//

CREATE PROCEDURE DBJob_GetWaitToApproveList(p_UserId INT)
BEGIN
  SELECT j.*, d.FromName, d.Text, d.Subject, d.SendDate FROM DBJob j JOIN DBJobDetail d ON d.JobId = j.JobId
  WHERE j.UserId = p_UserId AND j.JobStatus = 120 ORDER BY j.JobId DESC;
END//

CREATE PROCEDURE DBJobDetail_Create(p_JobId INT, p_JobDetailType TINYINT UNSIGNED, p_JobDetailStatus TINYINT UNSIGNED,
  p_FromName VARCHAR(255), p_Text MEDIUMTEXT, p_Subject VARCHAR(1000), p_SendDate DATETIME, p_ExpireDate DATETIME,
  p_IsPersonalized TINYINT(1), p_PermissionStatus TINYINT UNSIGNED, p_KVKKPermissionStatus TINYINT UNSIGNED,
  p_AddresslistImportType TINYINT UNSIGNED, p_AddresslistImportFromType TINYINT UNSIGNED, p_RecipientType TINYINT UNSIGNED,
  p_RecipientFromInput MEDIUMTEXT, p_RecipientFromInputCustomized MEDIUMTEXT, p_RecipientFromList TEXT,
  p_RecipientFromListRecipient MEDIUMTEXT, p_RecipientFromFilePath VARCHAR(1000), p_RecipientFromFileMap TEXT,
  p_RecipientFromFileDefiner TEXT, p_ReportMessageId INT, p_VoiceProjectId INT, p_InteractiveMessageId INT,
  p_LocationSmsId INT, p_UpdateDate DATETIME, p_DiscardBulkAnnoySettings TINYINT(1), p_BulkAnnoyPeriod TINYINT UNSIGNED)
BEGIN
  INSERT INTO DBJobDetail (JobId, JobDetailType, JobDetailStatus, FromName, Text, Subject, SendDate, ExpireDate, IsPersonalized,
    PermissionStatus, KVKKPermissionStatus, AddresslistImportType, AddresslistImportFromType, RecipientType, RecipientFromInput,
    RecipientFromInputCustomized, RecipientFromList, RecipientFromListRecipient, RecipientFromFilePath, RecipientFromFileMap,
    RecipientFromFileDefiner, ReportMessageId, VoiceProjectId, InteractiveMessageId, LocationSmsId, UpdateDate,
    DiscardBulkAnnoySettings, BulkAnnoyPeriod)
  VALUES (p_JobId, p_JobDetailType, p_JobDetailStatus, p_FromName, p_Text, p_Subject, p_SendDate, p_ExpireDate,
    COALESCE(p_IsPersonalized, 0), COALESCE(p_PermissionStatus, 0), COALESCE(p_KVKKPermissionStatus, 0),
    COALESCE(p_AddresslistImportType, 0), COALESCE(p_AddresslistImportFromType, 0), COALESCE(p_RecipientType, 0),
    p_RecipientFromInput, p_RecipientFromInputCustomized, p_RecipientFromList, p_RecipientFromListRecipient,
    p_RecipientFromFilePath, p_RecipientFromFileMap, p_RecipientFromFileDefiner, p_ReportMessageId, p_VoiceProjectId,
    p_InteractiveMessageId, p_LocationSmsId, p_UpdateDate, COALESCE(p_DiscardBulkAnnoySettings, 0), COALESCE(p_BulkAnnoyPeriod, 0));
END//

CREATE PROCEDURE DBJobDetail_Read(p_JobId INT)
BEGIN
  SELECT * FROM DBJobDetail WHERE JobId = p_JobId;
END//

CREATE PROCEDURE DBJobDetail_Update(p_JobId INT, p_JobDetailType TINYINT UNSIGNED, p_JobDetailStatus TINYINT UNSIGNED,
  p_FromName VARCHAR(255), p_Text MEDIUMTEXT, p_Subject VARCHAR(1000), p_SendDate DATETIME, p_ExpireDate DATETIME,
  p_IsPersonalized TINYINT(1), p_PermissionStatus TINYINT UNSIGNED, p_KVKKPermissionStatus TINYINT UNSIGNED,
  p_AddresslistImportType TINYINT UNSIGNED, p_AddresslistImportFromType TINYINT UNSIGNED, p_RecipientType TINYINT UNSIGNED,
  p_RecipientFromInput MEDIUMTEXT, p_RecipientFromInputCustomized MEDIUMTEXT, p_RecipientFromList TEXT,
  p_RecipientFromListRecipient MEDIUMTEXT, p_RecipientFromFilePath VARCHAR(1000), p_RecipientFromFileMap TEXT,
  p_RecipientFromFileDefiner TEXT, p_ReportMessageId INT, p_VoiceProjectId INT, p_InteractiveMessageId INT,
  p_LocationSmsId INT, p_UpdateDate DATETIME, p_DiscardBulkAnnoySettings TINYINT(1), p_BulkAnnoyPeriod TINYINT UNSIGNED)
BEGIN
  UPDATE DBJobDetail SET JobDetailType = p_JobDetailType, JobDetailStatus = p_JobDetailStatus, FromName = p_FromName,
    Text = p_Text, Subject = p_Subject, SendDate = p_SendDate, ExpireDate = p_ExpireDate, IsPersonalized = COALESCE(p_IsPersonalized, 0),
    PermissionStatus = COALESCE(p_PermissionStatus, 0), KVKKPermissionStatus = COALESCE(p_KVKKPermissionStatus, 0),
    AddresslistImportType = COALESCE(p_AddresslistImportType, 0), AddresslistImportFromType = COALESCE(p_AddresslistImportFromType, 0),
    RecipientType = COALESCE(p_RecipientType, 0), RecipientFromInput = p_RecipientFromInput,
    RecipientFromInputCustomized = p_RecipientFromInputCustomized, RecipientFromList = p_RecipientFromList,
    RecipientFromListRecipient = p_RecipientFromListRecipient, RecipientFromFilePath = p_RecipientFromFilePath,
    RecipientFromFileMap = p_RecipientFromFileMap, RecipientFromFileDefiner = p_RecipientFromFileDefiner,
    ReportMessageId = p_ReportMessageId, VoiceProjectId = p_VoiceProjectId, InteractiveMessageId = p_InteractiveMessageId,
    LocationSmsId = p_LocationSmsId, UpdateDate = p_UpdateDate, DiscardBulkAnnoySettings = COALESCE(p_DiscardBulkAnnoySettings, 0),
    BulkAnnoyPeriod = COALESCE(p_BulkAnnoyPeriod, 0)
  WHERE JobId = p_JobId;
END//

CREATE PROCEDURE DBJobDetail_UpdateDetailStatus(p_JobId INT, p_JobDetailStatus TINYINT UNSIGNED, p_UpdateDate DATETIME)
BEGIN
  UPDATE DBJobDetail SET JobDetailStatus = p_JobDetailStatus, UpdateDate = p_UpdateDate WHERE JobId = p_JobId;
END//

-- The job's gateway message; the job's keywords are matched by it.
CREATE PROCEDURE DBJobDetail_UpdateRelatedMessageId(p_JobId INT, p_ReportMessageId INT, p_UpdateDate DATETIME)
BEGIN
  UPDATE DBJobDetail SET ReportMessageId = p_ReportMessageId, UpdateDate = p_UpdateDate WHERE JobId = p_JobId;
  UPDATE DBJobMessageKeywords SET MessageId = p_ReportMessageId WHERE JobId = p_JobId;
END//

CREATE PROCEDURE DBJobDetail_UpdateInteractiveMessageId(p_JobId INT, p_interactiveMessageId INT, p_UpdateDate DATETIME)
BEGIN
  UPDATE DBJobDetail SET InteractiveMessageId = p_interactiveMessageId, UpdateDate = p_UpdateDate WHERE JobId = p_JobId;
END//

CREATE PROCEDURE DBJobMessageTemp_Create(p_UserId INT, p_MessageTypeKey VARCHAR(50), p_SenderHost VARCHAR(100),
  p_UtilName VARCHAR(100), p_FromName VARCHAR(255), p_Text MEDIUMTEXT, p_Subject VARCHAR(1000), p_SendDate DATETIME,
  p_ExpireDate DATETIME, p_CreateDate DATETIME, p_Priority TINYINT UNSIGNED, p_MessageCategory TINYINT UNSIGNED,
  p_IsPersonalized TINYINT(1), p_Header MEDIUMTEXT)
BEGIN
  INSERT INTO DBJobMessageTemp (UserId, MessageTypeKey, SenderHost, UtilName, FromName, Text, Subject, SendDate, ExpireDate,
    CreateDate, Priority, MessageCategory, IsPersonalized, Header)
  VALUES (p_UserId, p_MessageTypeKey, p_SenderHost, p_UtilName, p_FromName, p_Text, p_Subject, p_SendDate, p_ExpireDate,
    p_CreateDate, p_Priority, p_MessageCategory, COALESCE(p_IsPersonalized, 0), p_Header);
  SELECT LAST_INSERT_ID() AS MessageId;
END//

CREATE PROCEDURE DBJobMessageTemp_Read(p_MessageId INT)
BEGIN
  SELECT * FROM DBJobMessageTemp WHERE MessageId = p_MessageId;
END//

CREATE PROCEDURE DBJobMessageTemp_Delete(p_JobId INT, p_MessageId INT)
BEGIN
  DELETE FROM DBJobRecipientTemp WHERE MessageId = p_MessageId;
  DELETE FROM DBJobMessageTemp WHERE MessageId = p_MessageId;
  DELETE FROM DBJobLargeRecipient WHERE p_JobId > 0 AND JobId = p_JobId;
END//

-- A staged recipient is sent when it has an address (not "" or "0"), once per address.
CREATE PROCEDURE DBJobMessageTemp_UpdateRecipientSettings(p_JobId INT, p_UserId INT, p_MessageId INT,
  p_MessageTypeKey VARCHAR(50), p_MessageTypeId TINYINT UNSIGNED, p_Priority TINYINT UNSIGNED,
  p_PermissionStatus TINYINT UNSIGNED, p_KVKKPermissionStatus TINYINT UNSIGNED, p_DiscardBulkAnnoySettings TINYINT(1),
  p_BulkAnnoyPeriod TINYINT UNSIGNED)
BEGIN
  UPDATE DBJobMessageTemp SET JobId = p_JobId WHERE MessageId = p_MessageId;
  UPDATE DBJobRecipientTemp SET Address = TRIM(Address), FixedAddress = TRIM(Address) WHERE MessageId = p_MessageId;
  UPDATE DBJobRecipientTemp SET IsReady = (Address IS NOT NULL AND Address NOT IN ('', '0')) WHERE MessageId = p_MessageId;
  UPDATE DBJobRecipientTemp t
    JOIN (SELECT Address, MIN(RecipientId) AS FirstId FROM DBJobRecipientTemp
          WHERE MessageId = p_MessageId AND IsReady = 1 GROUP BY Address) f ON f.Address = t.Address
  SET t.IsReady = 0
  WHERE t.MessageId = p_MessageId AND t.IsReady = 1 AND t.RecipientId <> f.FirstId;
END//

-- Ready: kept by the settings (1), or kept and reset for a schedule's next copy (NULL, UpdateIsReadyToNull).
CREATE PROCEDURE DBJobRecipientTemp_GetReady(p_MessageId INT)
BEGIN
  SELECT RecipientId, Address, FriendlyName, Text, PackId FROM DBJobRecipientTemp
  WHERE MessageId = p_MessageId AND (IsReady = 1 OR IsReady IS NULL) ORDER BY PackId, RecipientId;
END//

-- Typed input: one row per non-empty entry, with the job's text and parts.
CREATE PROCEDURE DBJobRecipientTemp_BulkInsertFromInputStr(p_MessageId INT, p_InputStr MEDIUMTEXT, p_Splitter VARCHAR(5),
  p_Text MEDIUMTEXT, p_Part1 TEXT, p_Part2 TEXT, p_Part3 TEXT, p_Part4 TEXT, p_Part5 TEXT, p_Part6 TEXT, p_Part7 TEXT,
  p_Part8 TEXT, p_Part9 TEXT)
BEGIN
  DECLARE v_pack INT;
  SELECT COALESCE(MAX(PackId), 0) INTO v_pack FROM DBJobRecipientTemp WHERE MessageId = p_MessageId;
  INSERT INTO DBJobRecipientTemp (MessageId, Address, FixedAddress, StatusId, Text, TextPart1, TextPart2, TextPart3, TextPart4,
    TextPart5, TextPart6, TextPart7, TextPart8, TextPart9, PartCount, PackId)
  SELECT p_MessageId, TRIM(a.Address), TRIM(a.Address), 100, p_Text, p_Part1, p_Part2, p_Part3, p_Part4, p_Part5, p_Part6,
    p_Part7, p_Part8, p_Part9,
    GREATEST(1, (p_Part1 IS NOT NULL) + (p_Part2 IS NOT NULL) + (p_Part3 IS NOT NULL) + (p_Part4 IS NOT NULL) + (p_Part5 IS NOT NULL)
      + (p_Part6 IS NOT NULL) + (p_Part7 IS NOT NULL) + (p_Part8 IS NOT NULL) + (p_Part9 IS NOT NULL)),
    v_pack + a.n
  FROM JSON_TABLE(DBJob_SplitJson(p_InputStr, p_Splitter), '$[*]' COLUMNS (n FOR ORDINALITY, Address VARCHAR(255) PATH '$')) a
  WHERE TRIM(a.Address) <> '';
END//

CREATE PROCEDURE DBJobRecipientTemp_BulkInsertFromInputStr_ForEmailProject(p_MessageId INT, p_InputStr MEDIUMTEXT,
  p_Splitter VARCHAR(5), p_Text MEDIUMTEXT, p_Part1 TEXT, p_Part2 TEXT, p_Part3 TEXT, p_Part4 TEXT, p_Part5 TEXT,
  p_Part6 TEXT, p_Part7 TEXT, p_Part8 TEXT, p_Part9 TEXT)
BEGIN
  CALL DBJobRecipientTemp_BulkInsertFromInputStr(p_MessageId, p_InputStr, p_Splitter, p_Text, p_Part1, p_Part2, p_Part3,
    p_Part4, p_Part5, p_Part6, p_Part7, p_Part8, p_Part9);
END//

-- Address-book recipients (by list or by id): their mobile (or, for e-mail, their address); a personalized
-- text gets their fields for {Name}, {Surname}, {MobilePhone}, {Email}, {TcKimlik}, {VergiNo}, {Description}.
CREATE PROCEDURE DBJobRecipientTemp_Insert(p_MessageId INT, p_ListIds TEXT, p_RecipientIds MEDIUMTEXT, p_ForEmail TINYINT(1),
  p_IsPersonalized TINYINT(1), p_Text MEDIUMTEXT, p_Part1 TEXT, p_Part2 TEXT, p_Part3 TEXT, p_Part4 TEXT, p_Part5 TEXT,
  p_Part6 TEXT, p_Part7 TEXT, p_Part8 TEXT, p_Part9 TEXT, p_PermDbLink VARCHAR(500), OUT p_TotalInserted INT)
BEGIN
  DECLARE v_pack INT;
  SELECT COALESCE(MAX(PackId), 0) INTO v_pack FROM DBJobRecipientTemp WHERE MessageId = p_MessageId;
  INSERT INTO DBJobRecipientTemp (MessageId, Address, FixedAddress, FriendlyName, StatusId, Text, TextPart1, TextPart2, TextPart3,
    TextPart4, TextPart5, TextPart6, TextPart7, TextPart8, TextPart9, PartCount, PackId, AddressListRecipientId, PermDbLink)
  SELECT p_MessageId, x.Address, x.Address, x.FriendlyName, 100, x.Text,
    IF(p_IsPersonalized, NULL, p_Part1), IF(p_IsPersonalized, NULL, p_Part2), IF(p_IsPersonalized, NULL, p_Part3),
    IF(p_IsPersonalized, NULL, p_Part4), IF(p_IsPersonalized, NULL, p_Part5), IF(p_IsPersonalized, NULL, p_Part6),
    IF(p_IsPersonalized, NULL, p_Part7), IF(p_IsPersonalized, NULL, p_Part8), IF(p_IsPersonalized, NULL, p_Part9),
    IF(p_IsPersonalized, NULL, GREATEST(1, (p_Part1 IS NOT NULL) + (p_Part2 IS NOT NULL) + (p_Part3 IS NOT NULL)
      + (p_Part4 IS NOT NULL) + (p_Part5 IS NOT NULL) + (p_Part6 IS NOT NULL) + (p_Part7 IS NOT NULL) + (p_Part8 IS NOT NULL)
      + (p_Part9 IS NOT NULL))),
    v_pack + ROW_NUMBER() OVER (ORDER BY x.ListRecipientId), x.ListRecipientId, p_PermDbLink
  FROM (
    SELECT r.ListRecipientId, IF(p_ForEmail, r.Email, r.MobilePhone) AS Address,
      TRIM(CONCAT(COALESCE(r.Name, ''), ' ', COALESCE(r.Surname, ''))) AS FriendlyName,
      IF(p_IsPersonalized,
        REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(p_Text,
          '{Name}', COALESCE(r.Name, '')), '{Surname}', COALESCE(r.Surname, '')), '{MobilePhone}', COALESCE(r.MobilePhone, '')),
          '{Email}', COALESCE(r.Email, '')), '{TcKimlik}', COALESCE(r.TcKimlik, '')), '{VergiNo}', COALESCE(r.VergiNo, '')),
          '{Description}', COALESCE(r.Description, '')),
        p_Text) AS Text
    FROM smscenter_addressbook.AddressListRecipient r
    WHERE r.ListRecipientId IN (
      SELECT l.ListRecipientId FROM smscenter_addressbook.RecipientList l
      WHERE FIND_IN_SET(l.ListId, p_ListIds) > 0
      UNION
      SELECT CAST(i.Id AS SIGNED) FROM JSON_TABLE(DBJob_SplitJson(p_RecipientIds, ','), '$[*]' COLUMNS (Id VARCHAR(20) PATH '$')) i
      WHERE TRIM(i.Id) <> '')
  ) x;
  SET p_TotalInserted = ROW_COUNT();
END//

CREATE PROCEDURE DBJobRecipientTemp_BulkInsertFromRecipientIdString(p_MessageId INT, p_InputStr MEDIUMTEXT, p_Splitter VARCHAR(5),
  p_IsPersonalized TINYINT(1), p_Text MEDIUMTEXT, p_Part1 TEXT, p_Part2 TEXT, p_Part3 TEXT, p_Part4 TEXT, p_Part5 TEXT,
  p_Part6 TEXT, p_Part7 TEXT, p_Part8 TEXT, p_Part9 TEXT, p_PermDbLink VARCHAR(500))
BEGIN
  DECLARE v_total INT;
  CALL DBJobRecipientTemp_Insert(p_MessageId, '', REPLACE(p_InputStr, p_Splitter, ','), 0, p_IsPersonalized, p_Text,
    p_Part1, p_Part2, p_Part3, p_Part4, p_Part5, p_Part6, p_Part7, p_Part8, p_Part9, p_PermDbLink, v_total);
END//

CREATE PROCEDURE DBJobRecipientTemp_BulkInsertFromAddressList(p_JobId INT, p_MessageId INT, p_AddressListIdStr TEXT,
  p_IsPersonalized TINYINT(1), p_Text MEDIUMTEXT, p_Part1 TEXT, p_Part2 TEXT, p_Part3 TEXT, p_Part4 TEXT, p_Part5 TEXT,
  p_Part6 TEXT, p_Part7 TEXT, p_Part8 TEXT, p_Part9 TEXT, p_PermDbLink VARCHAR(500), OUT p_TotalInserted INT)
BEGIN
  CALL DBJobRecipientTemp_Insert(p_MessageId, p_AddressListIdStr, NULL, 0, p_IsPersonalized, p_Text,
    p_Part1, p_Part2, p_Part3, p_Part4, p_Part5, p_Part6, p_Part7, p_Part8, p_Part9, p_PermDbLink, p_TotalInserted);
END//

CREATE PROCEDURE DBJobRecipientTemp_BulkInsertFromAddressList_ForEmail(p_JobId INT, p_MessageId INT, p_AddressListIdStr TEXT,
  p_IsPersonalized TINYINT(1), p_Text MEDIUMTEXT, p_Part1 TEXT, p_Part2 TEXT, p_Part3 TEXT, p_Part4 TEXT, p_Part5 TEXT,
  p_Part6 TEXT, p_Part7 TEXT, p_Part8 TEXT, p_Part9 TEXT, p_PermDbLink VARCHAR(500), OUT p_TotalInserted INT)
BEGIN
  CALL DBJobRecipientTemp_Insert(p_MessageId, p_AddressListIdStr, NULL, 1, p_IsPersonalized, p_Text,
    p_Part1, p_Part2, p_Part3, p_Part4, p_Part5, p_Part6, p_Part7, p_Part8, p_Part9, p_PermDbLink, p_TotalInserted);
END//

-- The job's large-recipient rows; a personalized job sends each row's own text.
CREATE PROCEDURE DBJobRecipientTemp_BulkInsertFromLargeRecipients(p_MessageId INT, p_JobId INT, p_UserId INT,
  p_IsPersonalized TINYINT(1), p_Text MEDIUMTEXT, p_Part1 TEXT, p_Part2 TEXT, p_Part3 TEXT, p_Part4 TEXT, p_Part5 TEXT,
  p_Part6 TEXT, p_Part7 TEXT, p_Part8 TEXT, p_Part9 TEXT, p_PermDbLink VARCHAR(500), OUT p_TotalInserted INT)
BEGIN
  DECLARE v_pack INT;
  SELECT COALESCE(MAX(PackId), 0) INTO v_pack FROM DBJobRecipientTemp WHERE MessageId = p_MessageId;
  INSERT INTO DBJobRecipientTemp (MessageId, Address, FixedAddress, FriendlyName, StatusId, Text, TextPart1, TextPart2, TextPart3,
    TextPart4, TextPart5, TextPart6, TextPart7, TextPart8, TextPart9, PartCount, PackId, PermDbLink)
  SELECT p_MessageId, l.Address, l.Address, l.FriendlyName, 100, IF(p_IsPersonalized, l.Text, p_Text),
    IF(p_IsPersonalized, NULL, p_Part1), IF(p_IsPersonalized, NULL, p_Part2), IF(p_IsPersonalized, NULL, p_Part3),
    IF(p_IsPersonalized, NULL, p_Part4), IF(p_IsPersonalized, NULL, p_Part5), IF(p_IsPersonalized, NULL, p_Part6),
    IF(p_IsPersonalized, NULL, p_Part7), IF(p_IsPersonalized, NULL, p_Part8), IF(p_IsPersonalized, NULL, p_Part9),
    NULL, v_pack + ROW_NUMBER() OVER (), p_PermDbLink
  FROM DBJobLargeRecipient l WHERE l.JobId = p_JobId AND l.UserId = p_UserId;
  SET p_TotalInserted = ROW_COUNT();
END//

-- Personalized texts are split into parts by the message type when the gateway message is made
-- (DBJobMessageTemp.CreateGatewayMessage); here each gets its part count for the credit prediction.
CREATE PROCEDURE DBJobRecipientTemp_SplitText(p_MessageId INT)
BEGIN
  UPDATE DBJobRecipientTemp
  SET PartCount = IF(CHAR_LENGTH(COALESCE(Text, '')) <= 160, 1, CEIL(CHAR_LENGTH(Text) / 153))
  WHERE MessageId = p_MessageId;
END//

CREATE PROCEDURE DBJobRecipientTemp_UpdateIsReadyToNull(p_MessageId INT)
BEGIN
  UPDATE DBJobRecipientTemp SET IsReady = NULL WHERE MessageId = p_MessageId AND IsReady = 1;
END//

-- Parts to be sent for the job's staged recipients.
CREATE PROCEDURE DBJobRecipientTemp_PredictCredit(INOUT p_RecipientCount INT, p_UserId INT, p_JobId INT)
BEGIN
  SELECT COALESCE(SUM(COALESCE(r.PartCount, 1)), 0) INTO p_RecipientCount
  FROM DBJobRecipientTemp r JOIN DBJobMessageTemp m ON m.MessageId = r.MessageId
  WHERE m.JobId = p_JobId AND m.UserId = p_UserId AND r.IsReady = 1;
END//

CREATE PROCEDURE DBJobRecipientTemp_ListActiveCount(INOUT p_RecipientCount INT, p_UserId INT, p_JobId INT)
BEGIN
  SELECT COUNT(*) INTO p_RecipientCount
  FROM DBJobRecipientTemp r JOIN DBJobMessageTemp m ON m.MessageId = r.MessageId
  WHERE m.JobId = p_JobId AND m.UserId = p_UserId AND r.IsReady = 1;
END//

CREATE PROCEDURE TcellVoiceMessage_Read(p_ProjectId INT)
BEGIN
  SELECT * FROM TcellVoiceMessage WHERE ProjectId = p_ProjectId;
END//

CREATE PROCEDURE TcellVoiceMessageRecipient_Create(p_ProjectId INT, p_MSISDN VARCHAR(20))
BEGIN
  INSERT INTO TcellVoiceMessageRecipient (ProjectId, MSISDN, CreateDate) VALUES (p_ProjectId, p_MSISDN, NOW());
END//

DELIMITER ;

-- TCKN inquiry / confirmation jobs (SmartCapabilities): one query per job, one item per TCKN
-- (ServiceType and QueryCategory are read back as the enums' int).
CREATE TABLE IF NOT EXISTS TcellSmartTcknQuery (
    QueryId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL, ServiceType INT NOT NULL, QueryDate DATETIME NOT NULL, QueryCategory INT NOT NULL,
    SuccessCount INT NOT NULL DEFAULT 0, FailCount INT NOT NULL DEFAULT 0, TotalCount INT NOT NULL DEFAULT 0,
    KEY IX_TcellSmartTcknQuery_User (UserId, QueryDate)
);

CREATE TABLE IF NOT EXISTS TcellSmartTcknQueryItem (
    ItemId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    QueryId INT NOT NULL, TCKN VARCHAR(20) NULL, MSISDN TEXT NULL,
    ErrorCode INT NULL, ErrorDescription TEXT NULL, ResultCode BIGINT NULL,
    KEY IX_TcellSmartTcknQueryItem_Query (QueryId)
);

DROP PROCEDURE IF EXISTS TcellSmartTcknQuery_Create;
DROP PROCEDURE IF EXISTS TcellSmartTcknQuery_Read;
DROP PROCEDURE IF EXISTS TcellSmartTcknQuery_Update;
DROP PROCEDURE IF EXISTS TcellSmartTcknQuery_GetList;
DROP PROCEDURE IF EXISTS TcellSmartTcknQueryItem_Create;
DROP PROCEDURE IF EXISTS TcellSmartTcknQueryItem_Read;
DROP PROCEDURE IF EXISTS TcellSmartTcknQueryItem_Update;
DROP PROCEDURE IF EXISTS TcellSmartTcknQueryItem_GetListByQueryId;
DROP PROCEDURE IF EXISTS TcellSmartTcknQueryItem_GetListByQueryId_Pageable;
DROP PROCEDURE IF EXISTS TcellSmartTcknQueryItem_Insert;
DROP PROCEDURE IF EXISTS TcellSmartTcknQueryItem_BulkInsertFromAddressList;
DROP PROCEDURE IF EXISTS TcellSmartTcknQueryItem_BulkInsertFromRecipientIdString;
DROP PROCEDURE IF EXISTS TcellSmartTcknQueryItem_BulkInsertFromInputStr;
DROP PROCEDURE IF EXISTS TcellSmartTcknConfirmItem_BulkInsertFromAddressList;
DROP PROCEDURE IF EXISTS TcellSmartTcknConfirmItem_BulkInsertFromRecipientIdString;

DELIMITER //

CREATE PROCEDURE TcellSmartTcknQuery_Create(INOUT p_QueryId INT, p_UserId INT, p_ServiceType TINYINT UNSIGNED,
  p_QueryDate DATETIME, p_QueryCategory TINYINT UNSIGNED, p_SuccessCount INT, p_FailCount INT, p_TotalCount INT)
BEGIN
  INSERT INTO TcellSmartTcknQuery (UserId, ServiceType, QueryDate, QueryCategory, SuccessCount, FailCount, TotalCount)
  VALUES (p_UserId, p_ServiceType, p_QueryDate, p_QueryCategory, p_SuccessCount, p_FailCount, p_TotalCount);
  SET p_QueryId = LAST_INSERT_ID();
END//

CREATE PROCEDURE TcellSmartTcknQuery_Read(p_QueryId INT)
BEGIN
  SELECT * FROM TcellSmartTcknQuery WHERE QueryId = p_QueryId;
END//

CREATE PROCEDURE TcellSmartTcknQuery_Update(p_QueryId INT, p_UserId INT, p_ServiceType TINYINT UNSIGNED, p_QueryDate DATETIME,
  p_QueryCategory TINYINT UNSIGNED, p_SuccessCount INT, p_FailCount INT, p_TotalCount INT)
BEGIN
  UPDATE TcellSmartTcknQuery SET UserId = p_UserId, ServiceType = p_ServiceType, QueryDate = p_QueryDate,
    QueryCategory = p_QueryCategory, SuccessCount = p_SuccessCount, FailCount = p_FailCount, TotalCount = p_TotalCount
  WHERE QueryId = p_QueryId;
END//

-- A page (1-based) of the user's queries of the service type between the dates, newest first.
CREATE PROCEDURE TcellSmartTcknQuery_GetList(p_UserId INT, p_PageIndex INT, p_PageSize INT, p_DateFrom DATETIME,
  p_DateTo DATETIME, p_ServiceType INT, OUT p_TotalCount INT)
BEGIN
  DECLARE v_skip INT DEFAULT GREATEST(COALESCE(p_PageIndex, 1) - 1, 0) * COALESCE(p_PageSize, 10);
  SELECT COUNT(*) INTO p_TotalCount FROM TcellSmartTcknQuery
  WHERE UserId = p_UserId AND ServiceType = p_ServiceType AND QueryDate BETWEEN p_DateFrom AND p_DateTo;
  SELECT * FROM TcellSmartTcknQuery
  WHERE UserId = p_UserId AND ServiceType = p_ServiceType AND QueryDate BETWEEN p_DateFrom AND p_DateTo
  ORDER BY QueryId DESC LIMIT v_skip, p_PageSize;
END//

CREATE PROCEDURE TcellSmartTcknQueryItem_Create(INOUT p_ItemId INT, p_QueryId INT, p_TCKN VARCHAR(20), p_MSISDN TEXT,
  p_ErrorCode INT, p_ErrorDescription TEXT, p_ResultCode BIGINT)
BEGIN
  INSERT INTO TcellSmartTcknQueryItem (QueryId, TCKN, MSISDN, ErrorCode, ErrorDescription, ResultCode)
  VALUES (p_QueryId, p_TCKN, p_MSISDN, p_ErrorCode, p_ErrorDescription, p_ResultCode);
  SET p_ItemId = LAST_INSERT_ID();
END//

CREATE PROCEDURE TcellSmartTcknQueryItem_Read(p_ItemId INT)
BEGIN
  SELECT * FROM TcellSmartTcknQueryItem WHERE ItemId = p_ItemId;
END//

CREATE PROCEDURE TcellSmartTcknQueryItem_Update(p_ItemId INT, p_QueryId INT, p_TCKN VARCHAR(20), p_MSISDN TEXT,
  p_ErrorCode INT, p_ErrorDescription TEXT, p_ResultCode BIGINT)
BEGIN
  UPDATE TcellSmartTcknQueryItem SET QueryId = p_QueryId, TCKN = p_TCKN, MSISDN = p_MSISDN, ErrorCode = p_ErrorCode,
    ErrorDescription = p_ErrorDescription, ResultCode = p_ResultCode
  WHERE ItemId = p_ItemId;
END//

CREATE PROCEDURE TcellSmartTcknQueryItem_GetListByQueryId(p_QueryId INT)
BEGIN
  SELECT * FROM TcellSmartTcknQueryItem WHERE QueryId = p_QueryId ORDER BY ItemId;
END//

CREATE PROCEDURE TcellSmartTcknQueryItem_GetListByQueryId_Pageable(p_QueryId INT, p_PageIndex INT, p_PageSize INT, OUT p_TotalCount INT)
BEGIN
  DECLARE v_skip INT DEFAULT GREATEST(COALESCE(p_PageIndex, 1) - 1, 0) * COALESCE(p_PageSize, 10);
  SELECT COUNT(*) INTO p_TotalCount FROM TcellSmartTcknQueryItem WHERE QueryId = p_QueryId;
  SELECT * FROM TcellSmartTcknQueryItem WHERE QueryId = p_QueryId ORDER BY ItemId LIMIT v_skip, p_PageSize;
END//

-- Items from address-book recipients (by list or by ids) that have a TCKN; a confirmation also takes their mobile.
CREATE PROCEDURE TcellSmartTcknQueryItem_Insert(p_QueryId INT, p_ListId INT, p_RecipientIds MEDIUMTEXT, p_WithMsisdn TINYINT(1))
BEGIN
  INSERT INTO TcellSmartTcknQueryItem (QueryId, TCKN, MSISDN)
  SELECT p_QueryId, r.TcKimlik, IF(p_WithMsisdn, COALESCE(NULLIF(r.FixedMobilePhone, ''), r.MobilePhone), NULL)
  FROM smscenter_addressbook.AddressListRecipient r
  WHERE COALESCE(r.TcKimlik, '') <> '' AND r.ListRecipientId IN (
    SELECT l.ListRecipientId FROM smscenter_addressbook.RecipientList l WHERE l.ListId = p_ListId
    UNION
    SELECT CAST(i.Id AS SIGNED) FROM JSON_TABLE(DBJob_SplitJson(p_RecipientIds, ','), '$[*]' COLUMNS (Id VARCHAR(20) PATH '$')) i
    WHERE TRIM(i.Id) <> '')
  ORDER BY r.ListRecipientId;
END//

CREATE PROCEDURE TcellSmartTcknQueryItem_BulkInsertFromAddressList(p_QueryId INT, p_AddressListId INT)
BEGIN
  CALL TcellSmartTcknQueryItem_Insert(p_QueryId, p_AddressListId, NULL, 0);
END//

CREATE PROCEDURE TcellSmartTcknQueryItem_BulkInsertFromRecipientIdString(p_QueryId INT, p_InputStr MEDIUMTEXT, p_Splitter VARCHAR(5))
BEGIN
  CALL TcellSmartTcknQueryItem_Insert(p_QueryId, NULL, REPLACE(p_InputStr, p_Splitter, ','), 0);
END//

CREATE PROCEDURE TcellSmartTcknConfirmItem_BulkInsertFromAddressList(p_QueryId INT, p_AddressListId INT)
BEGIN
  CALL TcellSmartTcknQueryItem_Insert(p_QueryId, p_AddressListId, NULL, 1);
END//

CREATE PROCEDURE TcellSmartTcknConfirmItem_BulkInsertFromRecipientIdString(p_QueryId INT, p_InputStr MEDIUMTEXT, p_Splitter VARCHAR(5))
BEGIN
  CALL TcellSmartTcknQueryItem_Insert(p_QueryId, NULL, REPLACE(p_InputStr, p_Splitter, ','), 1);
END//

-- Typed TCKNs, one item each.
CREATE PROCEDURE TcellSmartTcknQueryItem_BulkInsertFromInputStr(p_QueryId INT, p_InputStr MEDIUMTEXT, p_Splitter VARCHAR(5))
BEGIN
  INSERT INTO TcellSmartTcknQueryItem (QueryId, TCKN)
  SELECT p_QueryId, TRIM(a.Tckn)
  FROM JSON_TABLE(DBJob_SplitJson(p_InputStr, p_Splitter), '$[*]' COLUMNS (n FOR ORDINALITY, Tckn VARCHAR(20) PATH '$')) a
  WHERE TRIM(a.Tckn) <> '' ORDER BY a.n;
END//

DELIMITER ;
