USE smscenter;
-- SMPP PDU log (SMSCenter.SmppLog.SmppDbLog, written while the smppLog logger is at INFO). ProcessDate is UTC.
CREATE TABLE IF NOT EXISTS SmppLog (
  SmppLogId BIGINT AUTO_INCREMENT PRIMARY KEY,
  Sequence VARCHAR(50), Status VARCHAR(100), RemoteMsgId VARCHAR(100), Operation VARCHAR(50),
  Gateway VARCHAR(100), ConnectionId INT, Destination VARCHAR(255), Originator VARCHAR(255),
  Description VARCHAR(1000), MessageId INT, OrderId INT, ProcessDate DATETIME NOT NULL,
  KEY ix_smpplog_message (MessageId), KEY ix_smpplog_remote (RemoteMsgId)
);

DROP PROCEDURE IF EXISTS SmppLog_Insert;
DELIMITER //
CREATE PROCEDURE SmppLog_Insert(p_Sequence VARCHAR(50), p_Status VARCHAR(100), p_RemoteMsgId VARCHAR(100),
  p_Operation VARCHAR(50), p_Gateway VARCHAR(100), p_ConnectionId INT, p_Destination VARCHAR(255),
  p_Originator VARCHAR(255), p_Description VARCHAR(1000), p_MessageId INT, p_OrderId INT, p_ProcessDate DATETIME)
BEGIN
  INSERT INTO SmppLog (Sequence, Status, RemoteMsgId, Operation, Gateway, ConnectionId, Destination, Originator,
    Description, MessageId, OrderId, ProcessDate)
  VALUES (p_Sequence, p_Status, p_RemoteMsgId, p_Operation, p_Gateway, p_ConnectionId, p_Destination, p_Originator,
    p_Description, p_MessageId, p_OrderId, p_ProcessDate);
END //
DELIMITER ;

USE route;
-- Users of the gateway group "SmppTransmitter" send sms to Turkish mobiles through the gateway SmppTx
-- (transmitter bind, asynchronous submits; system/config/gateways.xml).
INSERT IGNORE INTO GatewaySetGroups (GatewaySetGroupId, GatewaySetGroupName) VALUES (10, 'SmppTransmitter');
INSERT IGNORE INTO GatewaySets (GatewaySetId, GatewaySetName) VALUES (10, 'SmppTx');
INSERT IGNORE INTO GatewaySetMembers (GatewaySetId, GatewayName, MessageType, MinPriority, MaxPriority) VALUES
    (10, 'SmppTx', 0, 1, 5), (10, 'SmppTx', 1, 1, 5), (10, 'SmppTx', 12, 1, 5);
INSERT IGNORE INTO RouteGatewaySets (RoutePath, GatewaySetGroupId, GatewaySetId) VALUES ('/tr/gsm/5', 10, 10);
