USE smscenter;
-- Message store of the gateway (SMSCenter.Gateway.Messages.MessageProvider). Dates are UTC.
-- Status rows are passed as JSON arrays (Newtonsoft), read with JSON_TABLE.

CREATE TABLE IF NOT EXISTS Messages (
  MessageId INT AUTO_INCREMENT PRIMARY KEY,
  UserId INT NOT NULL,
  MessageTypeId TINYINT UNSIGNED NOT NULL,
  MessageTypeKey VARCHAR(50) NOT NULL,
  FromName VARCHAR(255), Subject VARCHAR(1000), Text MEDIUMTEXT,
  SendDate DATETIME NOT NULL, ExpireDate DATETIME NULL, CreateDate DATETIME NOT NULL,
  Header MEDIUMTEXT,
  IsPersonalized BOOL NOT NULL DEFAULT 0, IsNotification VARCHAR(50), IsCommercial VARCHAR(50),
  BrandCode VARCHAR(100), RecipientType VARCHAR(100),
  IsPriceless BOOL NOT NULL DEFAULT 0, IsAutomated BOOL NOT NULL DEFAULT 0,
  MessageCategory TINYINT UNSIGNED NOT NULL DEFAULT 0,
  Priority TINYINT UNSIGNED NOT NULL DEFAULT 3,
  UtilName VARCHAR(255), GatewayName VARCHAR(100),
  KEY ix_messages_active (MessageCategory, SendDate)
);

-- One row per part; the parts of one address share PackId.
CREATE TABLE IF NOT EXISTS MessageRecipients (
  MessageId INT NOT NULL, OrderId INT NOT NULL,
  PackId INT NOT NULL, PartId INT NOT NULL, PartCount INT NOT NULL,
  Address VARCHAR(255), FixedAddress VARCHAR(255), FriendlyName VARCHAR(255),
  Text MEDIUMTEXT, PartText MEDIUMTEXT,
  StatusId INT NOT NULL, StatusDate DATETIME,
  GatewayName VARCHAR(100), RemoteMsgId VARCHAR(100), RemoteStatus VARCHAR(255),
  SequenceId VARCHAR(50), ConnectionId INT, ReportStep TINYINT UNSIGNED NOT NULL DEFAULT 0,
  OutDate DATETIME, OutRequestDate DATETIME, DeliveryDate DATETIME, RequestReportDate DATETIME,
  ClaimId VARCHAR(40),
  PRIMARY KEY (MessageId, OrderId),
  KEY ix_mr_status (StatusId), KEY ix_mr_remote (RemoteMsgId), KEY ix_mr_seq (SequenceId), KEY ix_mr_claim (ClaimId)
);

CREATE TABLE IF NOT EXISTS SmppConnectionLog (
  ConnectionId INT AUTO_INCREMENT PRIMARY KEY,
  GatewayName VARCHAR(100), BindType TINYINT UNSIGNED,
  OpenDate DATETIME NOT NULL, CloseDate DATETIME, CloseReason VARCHAR(255)
);

-- Delivery reports that arrived before the submit answer that carries their RemoteMsgId.
CREATE TABLE IF NOT EXISTS RecipientPendingReports (
  RemoteMsgId VARCHAR(100) NOT NULL, GatewayName VARCHAR(100), StatusId INT NOT NULL,
  StatusDate DATETIME, RemoteStatus VARCHAR(255), KEY ix_rpr_remote (RemoteMsgId)
);

-- Answers to asynchronous submits that arrived before the parts they answer were stored as OnAsychRemote.
CREATE TABLE IF NOT EXISTS RecipientPendingSequenceReports (
  SequenceId VARCHAR(50) NOT NULL, GatewayName VARCHAR(100), ConnectionId INT, StatusId INT NOT NULL,
  StatusDate DATETIME, RemoteMsgId VARCHAR(100), RemoteStatus VARCHAR(255), KEY ix_rpsr_seq (SequenceId)
);

DROP PROCEDURE IF EXISTS Message_Save;
DROP PROCEDURE IF EXISTS Message_Get;
DROP PROCEDURE IF EXISTS Message_Update;
DROP PROCEDURE IF EXISTS Message_GetActiveJobs;
DROP PROCEDURE IF EXISTS Message_SetGateway;
DROP PROCEDURE IF EXISTS Message_Expire;
DROP PROCEDURE IF EXISTS Recipient_Take;
DROP PROCEDURE IF EXISTS Recipient_TakeForReport;
DROP PROCEDURE IF EXISTS Recipient_SetStatuses;
DROP PROCEDURE IF EXISTS Recipient_ApplyPendingReports;
DROP PROCEDURE IF EXISTS Recipient_SequenceReport;
DROP PROCEDURE IF EXISTS Recipient_Report;
DROP PROCEDURE IF EXISTS Recipient_TcpDisconnected;
DROP PROCEDURE IF EXISTS Recipient_RollbackOnStart;
DROP PROCEDURE IF EXISTS SmppConnectionLog_Open;
DROP PROCEDURE IF EXISTS SmppConnectionLog_Close;

DELIMITER //

-- p_Recipients: [{OrderId, PackId, PartId, PartCount, Address, FixedAddress, FriendlyName, Text, PartText}]
CREATE PROCEDURE Message_Save(p_UserId INT, p_MessageTypeId TINYINT UNSIGNED, p_MessageTypeKey VARCHAR(50),
  p_FromName VARCHAR(255), p_Subject VARCHAR(1000), p_Text MEDIUMTEXT, p_SendDate DATETIME, p_ExpireDate DATETIME,
  p_CreateDate DATETIME, p_Header MEDIUMTEXT, p_IsPersonalized BOOL, p_IsNotification VARCHAR(50),
  p_IsCommercial VARCHAR(50), p_BrandCode VARCHAR(100), p_RecipientType VARCHAR(100), p_IsPriceless BOOL,
  p_IsAutomated BOOL, p_MessageCategory TINYINT UNSIGNED, p_Priority TINYINT UNSIGNED, p_UtilName VARCHAR(255),
  p_Recipients LONGTEXT)
BEGIN
  DECLARE v_id INT;
  DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; RESIGNAL; END;
  START TRANSACTION;
  INSERT INTO Messages (UserId, MessageTypeId, MessageTypeKey, FromName, Subject, Text, SendDate, ExpireDate, CreateDate,
    Header, IsPersonalized, IsNotification, IsCommercial, BrandCode, RecipientType, IsPriceless, IsAutomated,
    MessageCategory, Priority, UtilName)
  VALUES (p_UserId, p_MessageTypeId, p_MessageTypeKey, p_FromName, p_Subject, p_Text,
    COALESCE(p_SendDate, UTC_TIMESTAMP()), p_ExpireDate, COALESCE(p_CreateDate, UTC_TIMESTAMP()), p_Header,
    COALESCE(p_IsPersonalized, 0), p_IsNotification, p_IsCommercial, p_BrandCode, p_RecipientType,
    COALESCE(p_IsPriceless, 0), COALESCE(p_IsAutomated, 0), COALESCE(p_MessageCategory, 0), COALESCE(p_Priority, 3), p_UtilName);
  SET v_id = LAST_INSERT_ID();
  INSERT INTO MessageRecipients (MessageId, OrderId, PackId, PartId, PartCount, Address, FixedAddress, FriendlyName,
    Text, PartText, StatusId, StatusDate)
  SELECT v_id, j.OrderId, j.PackId, j.PartId, j.PartCount, j.Address, j.FixedAddress, j.FriendlyName, j.Text, j.PartText,
    100, UTC_TIMESTAMP()
  FROM JSON_TABLE(p_Recipients, '$[*]' COLUMNS (OrderId INT PATH '$.OrderId', PackId INT PATH '$.PackId',
    PartId INT PATH '$.PartId', PartCount INT PATH '$.PartCount', Address VARCHAR(255) PATH '$.Address',
    FixedAddress VARCHAR(255) PATH '$.FixedAddress', FriendlyName VARCHAR(255) PATH '$.FriendlyName',
    Text MEDIUMTEXT PATH '$.Text', PartText MEDIUMTEXT PATH '$.PartText')) j;
  COMMIT;
  SELECT v_id AS MessageId;
END //

CREATE PROCEDURE Message_Get(p_MessageId INT)
BEGIN
  SELECT * FROM Messages WHERE MessageId = p_MessageId;
END //

-- Sets whichever of category, send date, header is given.
CREATE PROCEDURE Message_Update(p_MessageId INT, p_MessageCategory TINYINT UNSIGNED, p_SendDate DATETIME, p_Header MEDIUMTEXT)
BEGIN
  UPDATE Messages SET MessageCategory = COALESCE(p_MessageCategory, MessageCategory),
    SendDate = COALESCE(p_SendDate, SendDate), Header = COALESCE(p_Header, Header)
  WHERE MessageId = p_MessageId;
END //

-- Active messages due to send; Address (first recipient) lets the caller route an unrouted one.
CREATE PROCEDURE Message_GetActiveJobs(p_Count INT)
BEGIN
  SELECT m.MessageId, m.GatewayName, m.Priority, m.UserId, m.MessageTypeKey,
    (SELECT COUNT(*) FROM MessageRecipients r WHERE r.MessageId = m.MessageId AND r.StatusId = 100) AS Sendings,
    IF(m.ExpireDate IS NOT NULL AND m.ExpireDate < UTC_TIMESTAMP(), 1, 0) AS Expired,
    (SELECT r.Address FROM MessageRecipients r WHERE r.MessageId = m.MessageId ORDER BY r.OrderId LIMIT 1) AS Address
  FROM Messages m
  WHERE m.MessageCategory = 1 AND m.SendDate <= UTC_TIMESTAMP()
  ORDER BY m.Priority DESC, m.SendDate, m.MessageId
  LIMIT p_Count;
END //

-- Routes a message (p_PackId NULL) or moves one pack being sent (101) back to Wait on another gateway (reroute).
-- NULL gateway: no valid gateway; those recipients get NoGateway (106) and an unrouted message is archived.
CREATE PROCEDURE Message_SetGateway(p_MessageId INT, p_GatewayName VARCHAR(100), p_PackId INT)
BEGIN
  UPDATE MessageRecipients SET StatusId = IF(p_GatewayName IS NULL, 106, 100), StatusDate = UTC_TIMESTAMP(),
    GatewayName = COALESCE(p_GatewayName, GatewayName)
  WHERE MessageId = p_MessageId AND IF(p_PackId IS NULL, p_GatewayName IS NULL AND StatusId = 100, PackId = p_PackId AND StatusId = 101);
  UPDATE Messages SET GatewayName = COALESCE(p_GatewayName, GatewayName),
    MessageCategory = IF(p_GatewayName IS NULL AND p_PackId IS NULL, 2, IF(p_PackId IS NOT NULL AND MessageCategory = 2, 1, MessageCategory))
  WHERE MessageId = p_MessageId;
END //

CREATE PROCEDURE Message_Expire(p_MessageId INT)
BEGIN
  UPDATE MessageRecipients SET StatusId = 104, StatusDate = UTC_TIMESTAMP()
  WHERE MessageId = p_MessageId AND StatusId IN (100, 101);
  UPDATE Messages SET MessageCategory = 7 WHERE MessageId = p_MessageId;
END //

-- Takes up to p_Count recipients of a message in p_FromStatus (whole packs), moves them to p_ToStatus.
CREATE PROCEDURE Recipient_Take(p_MessageId INT, p_GatewayName VARCHAR(100), p_FromStatus INT, p_ToStatus INT, p_Count INT)
BEGIN
  DECLARE v_claim VARCHAR(40) DEFAULT UUID();
  DECLARE v_skip INT DEFAULT GREATEST(COALESCE(p_Count, 1), 1) - 1;
  DECLARE v_order INT DEFAULT (SELECT OrderId FROM MessageRecipients WHERE MessageId = p_MessageId AND StatusId = p_FromStatus
    ORDER BY OrderId LIMIT v_skip, 1);
  DECLARE v_pack INT DEFAULT (SELECT PackId FROM MessageRecipients WHERE MessageId = p_MessageId AND OrderId = v_order);
  UPDATE MessageRecipients SET StatusId = p_ToStatus, StatusDate = UTC_TIMESTAMP(), ClaimId = v_claim,
    GatewayName = COALESCE(p_GatewayName, GatewayName)
  WHERE MessageId = p_MessageId AND StatusId = p_FromStatus AND (v_order IS NULL OR OrderId <= v_order OR PackId = v_pack);
  SELECT r.*, COALESCE(r.Text, m.Text) AS WholeText FROM MessageRecipients r JOIN Messages m ON m.MessageId = r.MessageId
  WHERE r.ClaimId = v_claim ORDER BY r.OrderId;
END //

-- Takes recipients of a gateway whose report is due (statuses and message type ids as "1,2,3"), moves them to
-- p_ToStatus and puts the next due time 10 minutes on. p_Grouped: one row per remote job instead of per recipient.
CREATE PROCEDURE Recipient_TakeForReport(p_GatewayName VARCHAR(100), p_Statuses VARCHAR(200), p_ToStatus INT,
  p_MessageTypeIds VARCHAR(200), p_Count INT, p_Grouped BOOL)
BEGIN
  DECLARE v_claim VARCHAR(40) DEFAULT UUID();
  UPDATE MessageRecipients SET StatusId = p_ToStatus, ClaimId = v_claim
  WHERE GatewayName = p_GatewayName AND FIND_IN_SET(StatusId, p_Statuses) AND COALESCE(RemoteMsgId, '') <> ''
    AND (RequestReportDate IS NULL OR RequestReportDate <= UTC_TIMESTAMP())
    AND MessageId IN (SELECT MessageId FROM Messages WHERE FIND_IN_SET(MessageTypeId, p_MessageTypeIds))
  ORDER BY MessageId, OrderId LIMIT p_Count;
  IF p_Grouped THEN
    SELECT r.MessageId, m.UserId, CAST(m.MessageTypeId AS SIGNED) AS MessageType, r.RemoteMsgId,
      MIN(COALESCE(r.OutDate, r.StatusDate)) AS StatusDate, MIN(COALESCE(r.RequestReportDate, r.StatusDate)) AS RequestReportDate
    FROM MessageRecipients r JOIN Messages m ON m.MessageId = r.MessageId
    WHERE r.ClaimId = v_claim GROUP BY r.MessageId, m.UserId, m.MessageTypeId, r.RemoteMsgId;
  ELSE
    SELECT r.*, COALESCE(r.Text, m.Text) AS WholeText FROM MessageRecipients r JOIN Messages m ON m.MessageId = r.MessageId
    WHERE r.ClaimId = v_claim ORDER BY r.MessageId, r.OrderId;
  END IF;
  UPDATE MessageRecipients SET RequestReportDate = UTC_TIMESTAMP() + INTERVAL 10 MINUTE WHERE ClaimId = v_claim;
END //

-- p_Rows: MessageStatus objects or DataTable rows as JSON. Each row is matched by its UpdateType: 2 PackId,
-- 3 RemoteMsgId (+ gateway), 5 RemoteMsgId + FixedAddress, else MessageId + OrderId (or each of OrderIds).
-- p_UpdateType: for rows without one; p_RemoteMsgId replaces the rows' RemoteMsgId for matching;
-- p_FromStatus limits to recipients in that status.
-- Absent fields keep the stored value.
CREATE PROCEDURE Recipient_SetStatuses(p_Rows LONGTEXT, p_GatewayName VARCHAR(100), p_FromStatus INT, p_RemoteMsgId VARCHAR(100),
  p_UpdateType INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmp_status, tmp_target;
  CREATE TEMPORARY TABLE tmp_status AS
  SELECT n, COALESCE(UpdateType, p_UpdateType, 1) AS UpdateType, MessageId, COALESCE(OrderIdN, OrderId) AS OrderId, PackId,
    COALESCE(StatusId, Status) AS StatusId, StatusDate, RemoteStatus, COALESCE(p_RemoteMsgId, RemoteMsgId) AS RemoteMsgId,
    GatewayName, SequenceId, ConnectionId, ReportStep, OutDate, OutRequestDate, DeliveryDate, RequestReportDate, FixedAddress
  FROM JSON_TABLE(p_Rows, '$[*]' COLUMNS (n FOR ORDINALITY, UpdateType INT PATH '$.UpdateType',
    MessageId INT PATH '$.MessageId', OrderId INT PATH '$.OrderId', PackId INT PATH '$.PackId',
    Status INT PATH '$.Status', StatusId INT PATH '$.StatusId', StatusDate DATETIME PATH '$.StatusDate',
    RemoteStatus VARCHAR(2000) PATH '$.RemoteStatus', RemoteMsgId VARCHAR(100) PATH '$.RemoteMsgId',
    GatewayName VARCHAR(100) PATH '$.GatewayName', SequenceId VARCHAR(50) PATH '$.SequenceId',
    ConnectionId INT PATH '$.ConnectionId', ReportStep INT PATH '$.ReportStep', OutDate DATETIME PATH '$.OutDate',
    OutRequestDate DATETIME PATH '$.OutRequestDate', DeliveryDate DATETIME PATH '$.DeliveryDate',
    RequestReportDate DATETIME PATH '$.RequestReportDate', FixedAddress VARCHAR(255) PATH '$.FixedAddress',
    NESTED PATH '$.OrderIds[*]' COLUMNS (OrderIdN INT PATH '$'))) j;
  CREATE TEMPORARY TABLE tmp_target AS
    SELECT j.n, r.MessageId, r.OrderId FROM tmp_status j JOIN MessageRecipients r ON r.MessageId = j.MessageId AND r.OrderId = j.OrderId
    WHERE j.UpdateType NOT IN (2, 3, 5)
    UNION ALL SELECT j.n, r.MessageId, r.OrderId FROM tmp_status j JOIN MessageRecipients r ON r.MessageId = j.MessageId AND r.PackId = j.PackId
    WHERE j.UpdateType = 2
    UNION ALL SELECT j.n, r.MessageId, r.OrderId FROM tmp_status j JOIN MessageRecipients r ON r.RemoteMsgId = j.RemoteMsgId
    WHERE j.UpdateType = 3 AND r.GatewayName = COALESCE(p_GatewayName, r.GatewayName)
    UNION ALL SELECT j.n, r.MessageId, r.OrderId FROM tmp_status j JOIN MessageRecipients r ON r.RemoteMsgId = j.RemoteMsgId
    AND r.FixedAddress = j.FixedAddress WHERE j.UpdateType = 5;
  UPDATE MessageRecipients r JOIN tmp_target t ON r.MessageId = t.MessageId AND r.OrderId = t.OrderId
    JOIN tmp_status j ON j.n = t.n
  SET r.StatusId = COALESCE(j.StatusId, r.StatusId), r.StatusDate = COALESCE(j.StatusDate, UTC_TIMESTAMP()),
    r.RemoteStatus = COALESCE(LEFT(j.RemoteStatus, 255), r.RemoteStatus), r.RemoteMsgId = COALESCE(j.RemoteMsgId, r.RemoteMsgId),
    r.GatewayName = COALESCE(j.GatewayName, p_GatewayName, r.GatewayName), r.SequenceId = COALESCE(j.SequenceId, r.SequenceId),
    r.ConnectionId = COALESCE(j.ConnectionId, r.ConnectionId), r.ReportStep = COALESCE(j.ReportStep, r.ReportStep),
    r.OutDate = COALESCE(j.OutDate, r.OutDate), r.OutRequestDate = COALESCE(j.OutRequestDate, r.OutRequestDate),
    r.DeliveryDate = COALESCE(j.DeliveryDate, r.DeliveryDate), r.RequestReportDate = COALESCE(j.RequestReportDate, r.RequestReportDate)
  WHERE p_FromStatus IS NULL OR r.StatusId = p_FromStatus;
  -- recipients put back to Wait revive a message that was archived meanwhile
  UPDATE Messages SET MessageCategory = 1 WHERE MessageCategory = 2
    AND MessageId IN (SELECT r.MessageId FROM tmp_target t JOIN MessageRecipients r ON r.MessageId = t.MessageId AND r.OrderId = t.OrderId WHERE r.StatusId = 100);
  DROP TEMPORARY TABLE tmp_status, tmp_target;
  CALL Recipient_ApplyPendingReports();
END //

CREATE PROCEDURE Recipient_ApplyPendingReports()
BEGIN
  IF EXISTS (SELECT 1 FROM RecipientPendingSequenceReports) THEN
    UPDATE MessageRecipients r JOIN RecipientPendingSequenceReports p ON p.SequenceId = r.SequenceId
      AND p.GatewayName = r.GatewayName AND p.ConnectionId = r.ConnectionId
    SET r.StatusId = p.StatusId, r.StatusDate = p.StatusDate, r.RemoteMsgId = p.RemoteMsgId, r.RemoteStatus = p.RemoteStatus
    WHERE r.StatusId = 199;
    UPDATE Messages SET MessageCategory = 1 WHERE MessageCategory = 2 AND MessageId IN (SELECT r.MessageId FROM MessageRecipients r
      JOIN RecipientPendingSequenceReports p ON p.SequenceId = r.SequenceId AND p.GatewayName = r.GatewayName
      AND p.ConnectionId = r.ConnectionId WHERE r.StatusId = 100);
    DELETE p FROM RecipientPendingSequenceReports p JOIN MessageRecipients r ON p.SequenceId = r.SequenceId
      AND p.GatewayName = r.GatewayName AND p.ConnectionId = r.ConnectionId WHERE r.StatusId <> 199;
    DELETE FROM RecipientPendingSequenceReports WHERE StatusDate < UTC_TIMESTAMP() - INTERVAL 3 DAY;
  END IF;
  IF EXISTS (SELECT 1 FROM RecipientPendingReports) THEN
    UPDATE MessageRecipients r JOIN RecipientPendingReports p ON p.RemoteMsgId = r.RemoteMsgId AND p.GatewayName = r.GatewayName
    SET r.StatusId = p.StatusId, r.StatusDate = p.StatusDate, r.DeliveryDate = p.StatusDate, r.RemoteStatus = p.RemoteStatus
    WHERE r.StatusId IN (199, 200, 201, 202);
    -- only the applied ones: a part that got its remote id after the update above keeps its report for the next call
    DELETE p FROM RecipientPendingReports p JOIN MessageRecipients r ON p.RemoteMsgId = r.RemoteMsgId AND p.GatewayName = r.GatewayName
    WHERE r.StatusId = p.StatusId OR r.StatusId NOT IN (199, 200, 201, 202);
    DELETE FROM RecipientPendingReports WHERE StatusDate < UTC_TIMESTAMP() - INTERVAL 3 DAY;
  END IF;
END //

-- Answer to an asynchronous submit: the parts sent with that sequence on that connection (OnAsychRemote, 199);
-- kept aside when they are not stored as sent yet.
CREATE PROCEDURE Recipient_SequenceReport(p_Date DATETIME, p_RemoteMsgId VARCHAR(100), p_SequenceId VARCHAR(50),
  p_RemoteStatus VARCHAR(2000), p_StatusId INT, p_GatewayName VARCHAR(100), p_ConnectionId INT)
BEGIN
  UPDATE MessageRecipients SET StatusId = p_StatusId, StatusDate = p_Date, RemoteMsgId = p_RemoteMsgId,
    RemoteStatus = LEFT(p_RemoteStatus, 255)
  WHERE SequenceId = p_SequenceId AND GatewayName = p_GatewayName AND ConnectionId = p_ConnectionId AND StatusId = 199;
  IF ROW_COUNT() = 0 THEN
    INSERT INTO RecipientPendingSequenceReports (SequenceId, GatewayName, ConnectionId, StatusId, StatusDate, RemoteMsgId, RemoteStatus)
    VALUES (p_SequenceId, p_GatewayName, p_ConnectionId, p_StatusId, p_Date, p_RemoteMsgId, LEFT(p_RemoteStatus, 255));
  END IF;
  IF p_StatusId = 100 THEN
    UPDATE Messages SET MessageCategory = 1 WHERE MessageCategory = 2 AND MessageId IN
      (SELECT MessageId FROM MessageRecipients WHERE SequenceId = p_SequenceId AND GatewayName = p_GatewayName
       AND ConnectionId = p_ConnectionId AND StatusId = 100);
  END IF;
  CALL Recipient_ApplyPendingReports();
END //

-- Delivery report by remote id; kept aside when the remote id is not known yet.
CREATE PROCEDURE Recipient_Report(p_StatusId INT, p_Date DATETIME, p_RemoteMsgId VARCHAR(100), p_RemoteStatus VARCHAR(2000),
  p_GatewayName VARCHAR(100), p_SourceAddress VARCHAR(255))
BEGIN
  UPDATE MessageRecipients SET StatusId = p_StatusId, StatusDate = p_Date, DeliveryDate = p_Date, RemoteStatus = LEFT(p_RemoteStatus, 255)
  WHERE RemoteMsgId = p_RemoteMsgId AND GatewayName = p_GatewayName;
  IF ROW_COUNT() = 0 THEN
    INSERT INTO RecipientPendingReports (RemoteMsgId, GatewayName, StatusId, StatusDate, RemoteStatus)
    VALUES (p_RemoteMsgId, p_GatewayName, p_StatusId, p_Date, LEFT(p_RemoteStatus, 255));
  END IF;
END //

-- The connection dropped: submits still waiting for their answer will get none.
CREATE PROCEDURE Recipient_TcpDisconnected(p_GatewayName VARCHAR(100), p_ConnectionId INT)
BEGIN
  UPDATE MessageRecipients SET StatusId = 210, StatusDate = UTC_TIMESTAMP()
  WHERE GatewayName = p_GatewayName AND ConnectionId = p_ConnectionId AND StatusId = 199;
END //

-- After a crash: recipients being sent go back to Wait, those being queried back to waiting for a report.
CREATE PROCEDURE Recipient_RollbackOnStart()
BEGIN
  UPDATE MessageRecipients SET StatusId = 100 WHERE StatusId = 101;
  UPDATE MessageRecipients SET StatusId = 200 WHERE StatusId = 201;
END //

CREATE PROCEDURE SmppConnectionLog_Open(p_GatewayName VARCHAR(100), p_BindType TINYINT UNSIGNED)
BEGIN
  INSERT INTO SmppConnectionLog (GatewayName, BindType, OpenDate) VALUES (p_GatewayName, p_BindType, UTC_TIMESTAMP());
  SELECT LAST_INSERT_ID() AS ConnectionId;
END //

CREATE PROCEDURE SmppConnectionLog_Close(p_ConnectionId INT, p_Reason VARCHAR(255))
BEGIN
  UPDATE SmppConnectionLog SET CloseDate = UTC_TIMESTAMP(), CloseReason = p_Reason WHERE ConnectionId = p_ConnectionId;
END //

DELIMITER ;
