USE smscenter;
-- Incoming messages (Gateway.Incoming.IncomingProvider), System database: the messages routed to users by
-- config/IncomingRoute.xml, their listing, and the RalveTia campaign passwords of the auto-reply.

CREATE TABLE IF NOT EXISTS IncomingMessages (
    MessageId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NULL,
    Channel VARCHAR(50) NULL,
    RouteKey VARCHAR(50) NULL,
    RemoteMsgId VARCHAR(50) NULL,
    CreateDate DATETIME NOT NULL,
    ReciveDate DATETIME NULL,
    SendDate DATETIME NULL,
    ReadDate DATETIME NULL,
    PushDate DATETIME NULL,
    SenderAddress VARCHAR(50) NULL,
    RecipientAddress VARCHAR(50) NULL,
    MessageType TINYINT UNSIGNED NOT NULL,
    Subject VARCHAR(255) NULL,
    Content VARCHAR(2048) NULL,
    KEY IX_IncomingMessages_UserId (UserId, PushDate)
);

-- Campaign passwords: Kind '' for the discount password, else the hotel code the sender asked for (3GDOM, ...).
CREATE TABLE IF NOT EXISTS RALVETIASIFRE (
    Sifre VARCHAR(50) NOT NULL PRIMARY KEY,
    Kind VARCHAR(20) NOT NULL DEFAULT '',
    MobilePhone VARCHAR(50) NULL,
    AssignDate DATETIME NULL,
    KEY IX_RALVETIASIFRE_MobilePhone (MobilePhone)
);

DROP PROCEDURE IF EXISTS IncomingMessagesList;
DROP PROCEDURE IF EXISTS RALVETIA_GetSifre;
DROP PROCEDURE IF EXISTS RALVETIA_GetOtelSifre;
DELIMITER //
-- A page (PageIndex from 1) of the user's incoming messages, newest first, and how many there are.
CREATE PROCEDURE IncomingMessagesList(IN p_UserId INT, IN p_PageIndex INT, IN p_PageSize INT, OUT p_TotalCount INT)
BEGIN
    DECLARE v_offset INT DEFAULT (GREATEST(p_PageIndex, 1) - 1) * p_PageSize;
    SELECT COUNT(*) INTO p_TotalCount FROM IncomingMessages WHERE UserId = p_UserId;
    SELECT * FROM IncomingMessages WHERE UserId = p_UserId ORDER BY MessageId DESC LIMIT v_offset, p_PageSize;
END //
-- The sender's password of the given kind; a free one is given to a sender that has none yet.
CREATE PROCEDURE RALVETIA_GetOtelSifre(IN p_SenderAddress VARCHAR(50), IN p_RouteKey VARCHAR(20))
BEGIN
    DECLARE v_kind VARCHAR(20) DEFAULT UPPER(IFNULL(p_RouteKey, ''));
    IF NOT EXISTS (SELECT 1 FROM RALVETIASIFRE WHERE MobilePhone = p_SenderAddress AND Kind = v_kind) THEN
        UPDATE RALVETIASIFRE SET MobilePhone = p_SenderAddress, AssignDate = UTC_TIMESTAMP()
         WHERE MobilePhone IS NULL AND Kind = v_kind ORDER BY Sifre LIMIT 1;
    END IF;
    SELECT Sifre FROM RALVETIASIFRE WHERE MobilePhone = p_SenderAddress AND Kind = v_kind LIMIT 1;
END //
CREATE PROCEDURE RALVETIA_GetSifre(IN p_SenderAddress VARCHAR(50))
BEGIN
    CALL RALVETIA_GetOtelSifre(p_SenderAddress, '');
END //
DELIMITER ;

-- A second user of reseller 3501 that config/IncomingRoute.xml routes messages to.
INSERT IGNORE INTO Users (UserName, Password, IsClearPassWord, UserGroup, Name, Surname, Company, ResellerId,
    TimeZoneId, Culture, CountryCode, Gender, Email, Telephone, SecretQuestion, SecretAnswer, CreateDate, IsActive)
VALUES ('incoming', '21232f297a57a5a743894a0e4a801fc3', 0, 'F', 'Incoming', 'Messages', '', 3501,
    'Europe/Istanbul', 'tr-tr', 'TR', 0, '', '', 0, '', UTC_TIMESTAMP(), 1);
INSERT IGNORE INTO UserSettings (UserId, ConfigRouteRate, ConfigRouteGatewayGroup, ConfigDefaultMessagePriority,
    ConfigIsCanNegative, ConfigAvailableMessageTypes)
SELECT UserId, 'Standard', 'Default', 'Normal', 0, '' FROM Users WHERE ResellerId = 3501 AND UserName = 'incoming';

USE smscenter_user;
-- User database: the opt-out and İYS messages (written by the permission-DB procedures), read back by
-- IncomingProvider's opt-out calls and GetMessageIYSByCode.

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

DROP PROCEDURE IF EXISTS IncomingMessage_GetWaitMsgIds;
DROP PROCEDURE IF EXISTS IncomingMessage_GetMessage;
DROP PROCEDURE IF EXISTS IncomingMessage_GetMessageIdsByDate;
DROP PROCEDURE IF EXISTS IncomingMessage_MarkAsPushed;
DELIMITER //
-- Ids of the user's messages not pushed yet, oldest first; all of them when p_Count < 1.
CREATE PROCEDURE IncomingMessage_GetWaitMsgIds(IN p_Count INT, IN p_UserId INT)
BEGIN
    DECLARE v_count INT DEFAULT IF(p_Count < 1, 2147483647, p_Count);
    SELECT MessageId FROM IncomingMessages WHERE UserId = p_UserId AND PushDate IS NULL ORDER BY MessageId LIMIT v_count;
END //
CREATE PROCEDURE IncomingMessage_GetMessage(IN p_MessageId INT)
BEGIN
    SELECT * FROM IncomingMessages WHERE MessageId = p_MessageId;
END //
CREATE PROCEDURE IncomingMessage_GetMessageIdsByDate(IN p_DateFrom VARCHAR(30), IN p_DateTo VARCHAR(30), IN p_UserId INT)
BEGIN
    SELECT MessageId FROM IncomingMessages WHERE UserId = p_UserId AND ReciveDate BETWEEN p_DateFrom AND p_DateTo ORDER BY MessageId;
END //
CREATE PROCEDURE IncomingMessage_MarkAsPushed(IN p_PushDate DATETIME, IN p_MessageId INT)
BEGIN
    UPDATE IncomingMessages SET PushDate = p_PushDate WHERE MessageId = p_MessageId;
END //
DELIMITER ;
