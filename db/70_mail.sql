USE smscenter_mail;
-- Bulk e-mail (SMSCenter.Mail, SMSCenter.BulkMailGateway): mail accounts, messages, recipients and their packs.
-- Recipient statuses are RecipientStatus': 100 Wait, 101 WaitSending (a pack being sent), 104 Expired,
-- 107 duplicate address, 200 OnRemote (bulk-loaded into the mail provider's outbox).
-- Recipients that are neither waiting nor in a pack (100, 101, 199) move to BulkMailRecipientReport.

CREATE TABLE IF NOT EXISTS BulkMailUser (
  MailUserId INT AUTO_INCREMENT PRIMARY KEY,
  MainUserId INT NULL, RemoteAccountId INT NOT NULL DEFAULT 0, RemoteUserId INT NOT NULL DEFAULT 0,
  SmscUserId INT NOT NULL,
  AccountName VARCHAR(255), SmtpServer VARCHAR(255), Pop3Server VARCHAR(255), MailAddress VARCHAR(255),
  ReplyToAddress VARCHAR(255), Name VARCHAR(255), LastName VARCHAR(255), Email VARCHAR(255), Tel VARCHAR(50),
  Company VARCHAR(255), Url VARCHAR(255),
  DailyQuota INT, MonthlyQuota INT, DailySentCount INT, MonthlySentCount INT, LastSendDate DATETIME,
  MailGatewayName VARCHAR(100) NOT NULL DEFAULT '', TestAddresses TEXT,
  CreateDate DATETIME NOT NULL, UpdateDate DATETIME, IsActive TINYINT(1) NOT NULL DEFAULT 1,
  KEY ix_bmu_smsc (SmscUserId)
);

CREATE TABLE IF NOT EXISTS BulkMailMessage (
  MailMessageId INT AUTO_INCREMENT PRIMARY KEY,
  MailUserId INT NOT NULL DEFAULT 0, SmscUserId INT NOT NULL DEFAULT 0, RemoteMessageId INT NOT NULL DEFAULT 0,
  Title VARCHAR(255), Subject VARCHAR(1000), SubjectIsPersonalized TINYINT(1) NOT NULL DEFAULT 0,
  SenderAddress VARCHAR(255), MessageIsCustomized TINYINT(1) NOT NULL DEFAULT 0, CustomizedColumnNames TEXT,
  MailPath VARCHAR(1000), MailLink VARCHAR(1000),
  MessageCategory TINYINT UNSIGNED NOT NULL DEFAULT 0,
  TotalRecipient INT NOT NULL DEFAULT 0, SuccessCount INT NOT NULL DEFAULT 0, FailCount INT NOT NULL DEFAULT 0,
  GatewayName VARCHAR(100), Priority TINYINT UNSIGNED NOT NULL DEFAULT 3,
  LastProcessDate DATETIME, CreateDate DATETIME NOT NULL, SendDate DATETIME, ExpireDate DATETIME, UpdateDate DATETIME,
  TestAddresses TEXT, IsTest TINYINT(1) NOT NULL DEFAULT 0, IsTestSent TINYINT(1) NOT NULL DEFAULT 0,
  KEY ix_bmm_active (MessageCategory, GatewayName)
);

CREATE TABLE IF NOT EXISTS BulkMailRecipient (
  MailRecipientId INT AUTO_INCREMENT PRIMARY KEY,
  MailMessageId INT NOT NULL, MailUserId INT NOT NULL DEFAULT 0, SmscUserId INT NOT NULL DEFAULT 0,
  AddressListRecipientId INT NULL, StatusId INT NOT NULL, StatusDate DATETIME, OutDate DATETIME,
  RemoteId VARCHAR(100), Email VARCHAR(255), CustomizedText TEXT, PackGuid VARCHAR(36) NULL,
  KEY ix_bmr_message (MailMessageId, StatusId), KEY ix_bmr_pack (PackGuid), KEY ix_bmr_status (StatusId)
);

CREATE TABLE IF NOT EXISTS BulkMailRecipientReport LIKE BulkMailRecipient;

DROP PROCEDURE IF EXISTS BulkMailUser_Create;
DROP PROCEDURE IF EXISTS BulkMailUser_Update;
DROP PROCEDURE IF EXISTS BulkMailUser_Read;
DROP PROCEDURE IF EXISTS BulkMailUser_GetBulkMailUserId;
DROP PROCEDURE IF EXISTS BulkMailUser_UpdateSentTotals;
DROP PROCEDURE IF EXISTS BulkMailMessage_Create;
DROP PROCEDURE IF EXISTS BulkMailMessage_Update;
DROP PROCEDURE IF EXISTS BulkMailMessage_Read;
DROP PROCEDURE IF EXISTS BulkMailMessage_PublishDraftMail;
DROP PROCEDURE IF EXISTS BulkMailMessage_UpdateMessageCategory;
DROP PROCEDURE IF EXISTS BulkMailMessage_UpdateLastProcessDate;
DROP PROCEDURE IF EXISTS BulkMailMessage_UpdateIsTestSent;
DROP PROCEDURE IF EXISTS BulkMailMessage_UpdateRemoteMessageId;
DROP PROCEDURE IF EXISTS BulkMailRecipient_Create;
DROP PROCEDURE IF EXISTS BulkMailRecipient_Update;
DROP PROCEDURE IF EXISTS BulkMailRecipient_Read;
DROP PROCEDURE IF EXISTS BulkMailRecipient_GetListForJob;
DROP PROCEDURE IF EXISTS BulkMailRecipient_CreatePackOnQueu;
DROP PROCEDURE IF EXISTS BulkMailRecipient_CreatePackFile;
DROP PROCEDURE IF EXISTS BulkMailRecipient_UpdateRecipientStatusAsSent;
DROP PROCEDURE IF EXISTS BulkMailRecipient_RequeuProcessingRecipients;
DROP PROCEDURE IF EXISTS BulkMailRecipient_UpdateRecipientsAsExpired;
DROP PROCEDURE IF EXISTS MailJob_GetActiveJobs;
DROP PROCEDURE IF EXISTS GlobalMailGatewayJob_RollbackPendingMessages;
DROP PROCEDURE IF EXISTS GlobalMailGatewayJob_UpdateNoGateways;
DROP PROCEDURE IF EXISTS GlobalMailGatewayJob_MoveToRecipientReportJob;
DROP PROCEDURE IF EXISTS DBJobProvider_InsertMailMessageRecipientsFromInputStr;
DROP PROCEDURE IF EXISTS DBJobProvider_InsertMailMessageRecipientsFromAddressList;
DROP PROCEDURE IF EXISTS DBJobProvider_InsertMailMessageRecipientsFromRecipientIdString;
DROP PROCEDURE IF EXISTS DBJobProvider_EliminateDuplicateAddress;
DROP PROCEDURE IF EXISTS DBJobProvider_UpdateMessageTotalRecipient;

DELIMITER //

-- ------------------------------------------------------------------ accounts (BulkMailUser)
CREATE PROCEDURE BulkMailUser_Create(INOUT p_MailUserId INT, p_MainUserId INT, p_RemoteAccountId INT, p_RemoteUserId INT,
  p_SmscUserId INT, p_AccountName VARCHAR(255), p_SmtpServer VARCHAR(255), p_Pop3Server VARCHAR(255),
  p_MailAddress VARCHAR(255), p_ReplyToAddress VARCHAR(255), p_Name VARCHAR(255), p_LastName VARCHAR(255),
  p_Email VARCHAR(255), p_Tel VARCHAR(50), p_Company VARCHAR(255), p_Url VARCHAR(255), p_DailyQuota INT,
  p_MonthlyQuota INT, p_DailySentCount INT, p_MonthlySentCount INT, p_LastSendDate DATETIME,
  p_MailGatewayName VARCHAR(100), p_TestAddresses TEXT, p_CreateDate DATETIME, p_UpdateDate DATETIME, p_IsActive TINYINT(1))
BEGIN
  INSERT INTO BulkMailUser (MainUserId, RemoteAccountId, RemoteUserId, SmscUserId, AccountName, SmtpServer, Pop3Server,
    MailAddress, ReplyToAddress, Name, LastName, Email, Tel, Company, Url, DailyQuota, MonthlyQuota, DailySentCount,
    MonthlySentCount, LastSendDate, MailGatewayName, TestAddresses, CreateDate, UpdateDate, IsActive)
  VALUES (p_MainUserId, p_RemoteAccountId, p_RemoteUserId, p_SmscUserId, p_AccountName, p_SmtpServer, p_Pop3Server,
    p_MailAddress, p_ReplyToAddress, p_Name, p_LastName, p_Email, p_Tel, p_Company, p_Url, p_DailyQuota, p_MonthlyQuota,
    p_DailySentCount, p_MonthlySentCount, p_LastSendDate, IFNULL(p_MailGatewayName, ''), p_TestAddresses, p_CreateDate,
    p_UpdateDate, p_IsActive);
  SET p_MailUserId = LAST_INSERT_ID();
END//

CREATE PROCEDURE BulkMailUser_Update(p_MailUserId INT, p_MainUserId INT, p_RemoteAccountId INT, p_RemoteUserId INT,
  p_SmscUserId INT, p_AccountName VARCHAR(255), p_SmtpServer VARCHAR(255), p_Pop3Server VARCHAR(255),
  p_MailAddress VARCHAR(255), p_ReplyToAddress VARCHAR(255), p_Name VARCHAR(255), p_LastName VARCHAR(255),
  p_Email VARCHAR(255), p_Tel VARCHAR(50), p_Company VARCHAR(255), p_Url VARCHAR(255), p_DailyQuota INT,
  p_MonthlyQuota INT, p_DailySentCount INT, p_MonthlySentCount INT, p_LastSendDate DATETIME,
  p_MailGatewayName VARCHAR(100), p_TestAddresses TEXT, p_CreateDate DATETIME, p_UpdateDate DATETIME, p_IsActive TINYINT(1))
BEGIN
  UPDATE BulkMailUser SET MainUserId = p_MainUserId, RemoteAccountId = p_RemoteAccountId, RemoteUserId = p_RemoteUserId,
    SmscUserId = p_SmscUserId, AccountName = p_AccountName, SmtpServer = p_SmtpServer, Pop3Server = p_Pop3Server,
    MailAddress = p_MailAddress, ReplyToAddress = p_ReplyToAddress, Name = p_Name, LastName = p_LastName, Email = p_Email,
    Tel = p_Tel, Company = p_Company, Url = p_Url, DailyQuota = p_DailyQuota, MonthlyQuota = p_MonthlyQuota,
    DailySentCount = p_DailySentCount, MonthlySentCount = p_MonthlySentCount, LastSendDate = p_LastSendDate,
    MailGatewayName = IFNULL(p_MailGatewayName, ''), TestAddresses = p_TestAddresses, CreateDate = p_CreateDate,
    UpdateDate = p_UpdateDate, IsActive = p_IsActive
  WHERE MailUserId = p_MailUserId;
END//

CREATE PROCEDURE BulkMailUser_Read(p_MailUserId INT)
BEGIN
  SELECT * FROM BulkMailUser WHERE MailUserId = p_MailUserId;
END//

-- The SMSC user's first mail account.
CREATE PROCEDURE BulkMailUser_GetBulkMailUserId(p_SmscUserId INT)
BEGIN
  SELECT MailUserId FROM BulkMailUser WHERE SmscUserId = p_SmscUserId ORDER BY MailUserId LIMIT 1;
END//

CREATE PROCEDURE BulkMailUser_UpdateSentTotals(p_MailUserId INT, p_DailySentCount INT, p_MonthlySentCount INT,
  p_LastSendDate DATETIME)
BEGIN
  UPDATE BulkMailUser SET DailySentCount = p_DailySentCount, MonthlySentCount = p_MonthlySentCount,
    LastSendDate = p_LastSendDate
  WHERE MailUserId = p_MailUserId;
END//

-- ------------------------------------------------------------------ messages (BulkMailMessage)
CREATE PROCEDURE BulkMailMessage_Create(INOUT p_MailMessageId INT, p_MailUserId INT, p_SmscUserId INT,
  p_RemoteMessageId INT, p_Title VARCHAR(255), p_Subject VARCHAR(1000), p_SubjectIsPersonalized TINYINT(1),
  p_SenderAddress VARCHAR(255), p_MessageIsCustomized TINYINT(1), p_CustomizedColumnNames TEXT, p_MailPath VARCHAR(1000),
  p_MailLink VARCHAR(1000), p_MessageCategory TINYINT UNSIGNED, p_TotalRecipient INT, p_SuccessCount INT, p_FailCount INT,
  p_GatewayName VARCHAR(100), p_Priority TINYINT UNSIGNED, p_LastProcessDate DATETIME, p_CreateDate DATETIME,
  p_SendDate DATETIME, p_ExpireDate DATETIME, p_UpdateDate DATETIME, p_TestAddresses TEXT, p_IsTest TINYINT(1),
  p_IsTestSent TINYINT(1))
BEGIN
  INSERT INTO BulkMailMessage (MailUserId, SmscUserId, RemoteMessageId, Title, Subject, SubjectIsPersonalized,
    SenderAddress, MessageIsCustomized, CustomizedColumnNames, MailPath, MailLink, MessageCategory, TotalRecipient,
    SuccessCount, FailCount, GatewayName, Priority, LastProcessDate, CreateDate, SendDate, ExpireDate, UpdateDate,
    TestAddresses, IsTest, IsTestSent)
  VALUES (p_MailUserId, p_SmscUserId, p_RemoteMessageId, p_Title, p_Subject, p_SubjectIsPersonalized, p_SenderAddress,
    p_MessageIsCustomized, p_CustomizedColumnNames, p_MailPath, p_MailLink, p_MessageCategory, p_TotalRecipient,
    p_SuccessCount, p_FailCount, p_GatewayName, p_Priority, p_LastProcessDate, p_CreateDate, p_SendDate, p_ExpireDate,
    p_UpdateDate, p_TestAddresses, p_IsTest, p_IsTestSent);
  SET p_MailMessageId = LAST_INSERT_ID();
END//

CREATE PROCEDURE BulkMailMessage_Update(p_MailMessageId INT, p_MailUserId INT, p_SmscUserId INT,
  p_RemoteMessageId INT, p_Title VARCHAR(255), p_Subject VARCHAR(1000), p_SubjectIsPersonalized TINYINT(1),
  p_SenderAddress VARCHAR(255), p_MessageIsCustomized TINYINT(1), p_CustomizedColumnNames TEXT, p_MailPath VARCHAR(1000),
  p_MailLink VARCHAR(1000), p_MessageCategory TINYINT UNSIGNED, p_TotalRecipient INT, p_SuccessCount INT, p_FailCount INT,
  p_GatewayName VARCHAR(100), p_Priority TINYINT UNSIGNED, p_LastProcessDate DATETIME, p_CreateDate DATETIME,
  p_SendDate DATETIME, p_ExpireDate DATETIME, p_UpdateDate DATETIME, p_TestAddresses TEXT, p_IsTest TINYINT(1),
  p_IsTestSent TINYINT(1))
BEGIN
  UPDATE BulkMailMessage SET MailUserId = p_MailUserId, SmscUserId = p_SmscUserId, RemoteMessageId = p_RemoteMessageId,
    Title = p_Title, Subject = p_Subject, SubjectIsPersonalized = p_SubjectIsPersonalized, SenderAddress = p_SenderAddress,
    MessageIsCustomized = p_MessageIsCustomized, CustomizedColumnNames = p_CustomizedColumnNames, MailPath = p_MailPath,
    MailLink = p_MailLink, MessageCategory = p_MessageCategory, TotalRecipient = p_TotalRecipient,
    SuccessCount = p_SuccessCount, FailCount = p_FailCount, GatewayName = p_GatewayName, Priority = p_Priority,
    LastProcessDate = p_LastProcessDate, CreateDate = p_CreateDate, SendDate = p_SendDate, ExpireDate = p_ExpireDate,
    UpdateDate = p_UpdateDate, TestAddresses = p_TestAddresses, IsTest = p_IsTest, IsTestSent = p_IsTestSent
  WHERE MailMessageId = p_MailMessageId;
END//

CREATE PROCEDURE BulkMailMessage_Read(p_MailMessageId INT)
BEGIN
  SELECT * FROM BulkMailMessage WHERE MailMessageId = p_MailMessageId;
END//

CREATE PROCEDURE BulkMailMessage_PublishDraftMail(p_MailMessageId INT, p_MessageCategory TINYINT UNSIGNED)
BEGIN
  UPDATE BulkMailMessage SET MessageCategory = p_MessageCategory, UpdateDate = NOW() WHERE MailMessageId = p_MailMessageId;
END//

CREATE PROCEDURE BulkMailMessage_UpdateMessageCategory(p_MailMessageId INT, p_MessageCategory TINYINT UNSIGNED)
BEGIN
  UPDATE BulkMailMessage SET MessageCategory = p_MessageCategory, UpdateDate = NOW() WHERE MailMessageId = p_MailMessageId;
END//

CREATE PROCEDURE BulkMailMessage_UpdateLastProcessDate(p_MailMessageId INT, p_LastProcessDate DATETIME)
BEGIN
  UPDATE BulkMailMessage SET LastProcessDate = p_LastProcessDate WHERE MailMessageId = p_MailMessageId;
END//

CREATE PROCEDURE BulkMailMessage_UpdateIsTestSent(p_MailMessageId INT, p_IsTestSent TINYINT(1))
BEGIN
  UPDATE BulkMailMessage SET IsTestSent = p_IsTestSent WHERE MailMessageId = p_MailMessageId;
END//

CREATE PROCEDURE BulkMailMessage_UpdateRemoteMessageId(p_MailMessageId INT, p_RemoteMessageId INT)
BEGIN
  UPDATE BulkMailMessage SET RemoteMessageId = p_RemoteMessageId WHERE MailMessageId = p_MailMessageId;
END//

-- ------------------------------------------------------------------ recipients (BulkMailRecipient)
CREATE PROCEDURE BulkMailRecipient_Create(INOUT p_MailRecipientId INT, p_MailMessageId INT, p_MailUserId INT,
  p_SmscUserId INT, p_AddressListRecipientId INT, p_StatusId INT, p_StatusDate DATETIME, p_OutDate DATETIME,
  p_RemoteId VARCHAR(100), p_Email VARCHAR(255), p_CustomizedText TEXT)
BEGIN
  INSERT INTO BulkMailRecipient (MailMessageId, MailUserId, SmscUserId, AddressListRecipientId, StatusId, StatusDate,
    OutDate, RemoteId, Email, CustomizedText)
  VALUES (p_MailMessageId, p_MailUserId, p_SmscUserId, p_AddressListRecipientId, p_StatusId, p_StatusDate, p_OutDate,
    p_RemoteId, p_Email, p_CustomizedText);
  SET p_MailRecipientId = LAST_INSERT_ID();
END//

CREATE PROCEDURE BulkMailRecipient_Update(p_MailRecipientId INT, p_MailMessageId INT, p_MailUserId INT,
  p_SmscUserId INT, p_AddressListRecipientId INT, p_StatusId INT, p_StatusDate DATETIME, p_OutDate DATETIME,
  p_RemoteId VARCHAR(100), p_Email VARCHAR(255), p_CustomizedText TEXT)
BEGIN
  UPDATE BulkMailRecipient SET MailMessageId = p_MailMessageId, MailUserId = p_MailUserId, SmscUserId = p_SmscUserId,
    AddressListRecipientId = p_AddressListRecipientId, StatusId = p_StatusId, StatusDate = p_StatusDate,
    OutDate = p_OutDate, RemoteId = p_RemoteId, Email = p_Email, CustomizedText = p_CustomizedText
  WHERE MailRecipientId = p_MailRecipientId;
END//

CREATE PROCEDURE BulkMailRecipient_Read(p_MailRecipientId INT)
BEGIN
  SELECT * FROM BulkMailRecipient WHERE MailRecipientId = p_MailRecipientId;
END//

CREATE PROCEDURE BulkMailRecipient_GetListForJob(p_MailMessageId INT, p_From INT, p_To INT, p_Limit INT)
BEGIN
  SELECT * FROM BulkMailRecipient WHERE MailMessageId = p_MailMessageId AND StatusId BETWEEN p_From AND p_To
  ORDER BY MailRecipientId LIMIT p_Limit;
END//

-- Claims up to p_Limit waiting recipients as one pack: status p_From -> p_To, tagged with p_PackGuid.
CREATE PROCEDURE BulkMailRecipient_CreatePackOnQueu(p_MailMessageId INT, p_From INT, p_To INT, p_Limit INT,
  p_PackGuid VARCHAR(36), p_IsTest TINYINT(1))
BEGIN
  UPDATE BulkMailRecipient SET StatusId = p_To, StatusDate = UTC_TIMESTAMP(), PackGuid = p_PackGuid
  WHERE MailMessageId = p_MailMessageId AND StatusId = p_From
  ORDER BY MailRecipientId LIMIT p_Limit;
END//

-- Writes the pack's recipients in status p_Status to p_FullFilePath, in the layout the gateway bulk-loads into the
-- provider's outbox: test packs MessageId, Email, ThisIsATest, JobTypeIndex, Parameters, UniqueID (tab, \n); live
-- packs MessageId, Email, Parameters, UniqueID, JobTime (';', \r\n). UniqueID is the local MailRecipientId.
CREATE PROCEDURE BulkMailRecipient_CreatePackFile(p_RemoteMailMessageId INT, p_Status INT, p_FullFilePath VARCHAR(1000),
  p_PackGuid VARCHAR(36), p_IsTest TINYINT(1))
BEGIN
  SET @bm_message = p_RemoteMailMessageId, @bm_pack = p_PackGuid, @bm_status = p_Status;
  SET @bm_sql = CONCAT(IF(p_IsTest,
      'SELECT ?, Email, ''ON'', 0, IFNULL(CustomizedText, ''''), MailRecipientId',
      'SELECT ?, Email, IFNULL(CustomizedText, ''''), MailRecipientId, NOW()'),
    ' FROM BulkMailRecipient WHERE PackGuid = ? AND StatusId = ? ORDER BY MailRecipientId INTO OUTFILE ',
    QUOTE(p_FullFilePath), IF(p_IsTest, '', ' FIELDS TERMINATED BY '';'' LINES TERMINATED BY ''\r\n'''));
  PREPARE bm_stmt FROM @bm_sql;
  EXECUTE bm_stmt USING @bm_message, @bm_pack, @bm_status;
  DEALLOCATE PREPARE bm_stmt;
END//

CREATE PROCEDURE BulkMailRecipient_UpdateRecipientStatusAsSent(p_From INT, p_To INT, p_PackGuid VARCHAR(36))
BEGIN
  UPDATE BulkMailRecipient SET StatusId = p_To, StatusDate = UTC_TIMESTAMP(), OutDate = UTC_TIMESTAMP()
  WHERE PackGuid = p_PackGuid AND StatusId = p_From;
END//

CREATE PROCEDURE BulkMailRecipient_RequeuProcessingRecipients(p_PackGuid VARCHAR(36), p_From INT, p_To INT,
  p_StatusDate DATETIME)
BEGIN
  UPDATE BulkMailRecipient SET StatusId = p_To, StatusDate = p_StatusDate
  WHERE PackGuid = p_PackGuid AND StatusId = p_From;
END//

-- The message's recipients that are still waiting.
CREATE PROCEDURE BulkMailRecipient_UpdateRecipientsAsExpired(p_StatusId INT, p_StatusDate DATETIME, p_MailMessageId INT)
BEGIN
  UPDATE BulkMailRecipient SET StatusId = p_StatusId, StatusDate = p_StatusDate
  WHERE MailMessageId = p_MailMessageId AND StatusId = 100;
END//

-- ------------------------------------------------------------------ gateway jobs
-- The gateway's active (published, due) messages that have work: waiting recipients (Sendings), or an expiry
-- that passed while recipients wait (Expired), or nothing left in a pack (Processing = 0).
CREATE PROCEDURE MailJob_GetActiveJobs(p_GatewayName VARCHAR(100), p_Count INT)
BEGIN
  SELECT m.MailMessageId, m.GatewayName, m.Priority, m.LastProcessDate, m.TotalRecipient,
    CAST(COUNT(CASE WHEN r.StatusId = 100 THEN 1 END) AS SIGNED) AS Sendings,
    CAST(COUNT(CASE WHEN r.StatusId NOT IN (100, 101, 199) THEN 1 END) AS SIGNED) AS Reportings,
    CAST(COUNT(CASE WHEN r.StatusId IN (101, 199) THEN 1 END) AS SIGNED) AS Processing,
    CAST(IF(m.ExpireDate < NOW(), COUNT(CASE WHEN r.StatusId = 100 THEN 1 END), 0) AS SIGNED) AS Expired
  FROM BulkMailMessage m LEFT JOIN BulkMailRecipient r ON r.MailMessageId = m.MailMessageId
  WHERE m.MessageCategory = 1 AND m.GatewayName = p_GatewayName AND (m.SendDate IS NULL OR m.SendDate <= NOW())
  GROUP BY m.MailMessageId
  HAVING Sendings > 0 OR Processing = 0
  ORDER BY m.Priority DESC, m.LastProcessDate
  LIMIT p_Count;
END//

-- On start: packs a previous run left half-sent go back to waiting.
CREATE PROCEDURE GlobalMailGatewayJob_RollbackPendingMessages()
BEGIN
  DROP TEMPORARY TABLE IF EXISTS bm_pending;
  CREATE TEMPORARY TABLE bm_pending AS SELECT MailMessageId, MailRecipientId FROM BulkMailRecipient WHERE StatusId = 101;
  UPDATE BulkMailRecipient r JOIN bm_pending p ON p.MailRecipientId = r.MailRecipientId
  SET r.StatusId = 100, r.StatusDate = UTC_TIMESTAMP(), r.PackGuid = NULL;
  SELECT MailMessageId, MailRecipientId FROM bm_pending;
  DROP TEMPORARY TABLE bm_pending;
END//

-- Waiting recipients (p_From) of active messages whose gateway is none of the registered ones get p_StatusId.
CREATE PROCEDURE GlobalMailGatewayJob_UpdateNoGateways(p_RegisteredMailGateways TEXT, p_Splitter VARCHAR(5), p_From INT,
  p_StatusId INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS bm_nogateway;
  CREATE TEMPORARY TABLE bm_nogateway AS
    SELECT r.MailRecipientId FROM BulkMailRecipient r JOIN BulkMailMessage m ON m.MailMessageId = r.MailMessageId
    WHERE m.MessageCategory = 1 AND r.StatusId = p_From
      AND FIND_IN_SET(IFNULL(m.GatewayName, ''), REPLACE(IFNULL(p_RegisteredMailGateways, ''), p_Splitter, ',')) = 0;
  UPDATE BulkMailRecipient r JOIN bm_nogateway n ON n.MailRecipientId = r.MailRecipientId
  SET r.StatusId = p_StatusId, r.StatusDate = UTC_TIMESTAMP();
  SELECT MailRecipientId FROM bm_nogateway;
  DROP TEMPORARY TABLE bm_nogateway;
END//

-- Recipients that are neither waiting nor in a pack (100, 101, 199) move to BulkMailRecipientReport.
CREATE PROCEDURE GlobalMailGatewayJob_MoveToRecipientReportJob()
BEGIN
  DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; RESIGNAL; END;
  DROP TEMPORARY TABLE IF EXISTS bm_done;
  START TRANSACTION;
  CREATE TEMPORARY TABLE bm_done AS
    SELECT MailRecipientId, MailMessageId FROM BulkMailRecipient WHERE StatusId NOT IN (100, 101, 199) FOR UPDATE;
  INSERT INTO BulkMailRecipientReport SELECT r.* FROM BulkMailRecipient r JOIN bm_done d ON d.MailRecipientId = r.MailRecipientId;
  DELETE r FROM BulkMailRecipient r JOIN bm_done d ON d.MailRecipientId = r.MailRecipientId;
  COMMIT;
  SELECT DISTINCT MailMessageId FROM bm_done;
  DROP TEMPORARY TABLE bm_done;
END//

-- ------------------------------------------------------------------ recipients of a DB job's bulk e-mail (DBJobProvider)
-- Addresses split on p_Splitter (smscenter.DBJob_SplitJson).
CREATE PROCEDURE DBJobProvider_InsertMailMessageRecipientsFromInputStr(p_MailMessageId INT, p_MailUserId INT,
  p_SmscUserId INT, p_StatusId INT, p_InputStr MEDIUMTEXT, p_Splitter VARCHAR(5))
BEGIN
  INSERT INTO BulkMailRecipient (MailMessageId, MailUserId, SmscUserId, StatusId, StatusDate, Email)
  SELECT p_MailMessageId, p_MailUserId, p_SmscUserId, p_StatusId, UTC_TIMESTAMP(), TRIM(a.Email)
  FROM JSON_TABLE(smscenter.DBJob_SplitJson(p_InputStr, p_Splitter), '$[*]' COLUMNS (Email VARCHAR(255) PATH '$')) a
  WHERE TRIM(a.Email) <> '';
END//

-- The lists' (comma-separated ids) members that have an e-mail address and take e-mail.
CREATE PROCEDURE DBJobProvider_InsertMailMessageRecipientsFromAddressList(p_MailMessageId INT, p_MailUserId INT,
  p_SmscUserId INT, p_StatusId INT, p_IsPersonalized TINYINT(1), p_AddressListIdStr TEXT, OUT p_TotalInserted INT)
BEGIN
  INSERT INTO BulkMailRecipient (MailMessageId, MailUserId, SmscUserId, AddressListRecipientId, StatusId, StatusDate, Email)
  SELECT DISTINCT p_MailMessageId, p_MailUserId, p_SmscUserId, r.ListRecipientId, p_StatusId, UTC_TIMESTAMP(), r.Email
  FROM smscenter_addressbook.RecipientList l
  JOIN smscenter_addressbook.AddressListRecipient r ON r.ListRecipientId = l.ListRecipientId
  WHERE FIND_IN_SET(l.ListId, p_AddressListIdStr) > 0 AND IFNULL(r.Email, '') <> '' AND IFNULL(r.IsActiveMail, 1) = 1;
  SET p_TotalInserted = ROW_COUNT();
END//

CREATE PROCEDURE DBJobProvider_InsertMailMessageRecipientsFromRecipientIdString(p_MailMessageId INT, p_MailUserId INT,
  p_SmscUserId INT, p_StatusId INT, p_InputStr MEDIUMTEXT, p_Splitter VARCHAR(5))
BEGIN
  INSERT INTO BulkMailRecipient (MailMessageId, MailUserId, SmscUserId, AddressListRecipientId, StatusId, StatusDate, Email)
  SELECT p_MailMessageId, p_MailUserId, p_SmscUserId, r.ListRecipientId, p_StatusId, UTC_TIMESTAMP(), r.Email
  FROM smscenter_addressbook.AddressListRecipient r
  WHERE FIND_IN_SET(r.ListRecipientId, REPLACE(p_InputStr, p_Splitter, ',')) > 0 AND IFNULL(r.Email, '') <> '';
END//

-- Every waiting recipient but the first of each address gets 107 (DuplicateAddressInAMessage).
CREATE PROCEDURE DBJobProvider_EliminateDuplicateAddress(p_MailMessageId INT)
BEGIN
  UPDATE BulkMailRecipient r
  JOIN (SELECT Email, MIN(MailRecipientId) AS FirstId FROM BulkMailRecipient
        WHERE MailMessageId = p_MailMessageId AND StatusId = 100 GROUP BY Email) f ON f.Email = r.Email
  SET r.StatusId = 107, r.StatusDate = UTC_TIMESTAMP()
  WHERE r.MailMessageId = p_MailMessageId AND r.StatusId = 100 AND r.MailRecipientId > f.FirstId;
END//

CREATE PROCEDURE DBJobProvider_UpdateMessageTotalRecipient(p_MailMessageId INT)
BEGIN
  UPDATE BulkMailMessage SET TotalRecipient =
    (SELECT COUNT(*) FROM BulkMailRecipient WHERE MailMessageId = p_MailMessageId AND StatusId = 100)
  WHERE MailMessageId = p_MailMessageId;
END//

DELIMITER ;
