-- Stand-in for the bulk-mail provider's MySQL database `clients` (an outside system; entry "kreamail" in
-- system/config/databases.xml), loaded by db/start.sh: only the tables and columns the mail gateway writes.
-- A message the gateway creates is a row of 1395_messages (RefID = the local MailMessageId); each address it hands
-- over, test addresses included, is a row of 1395_outbox.
USE clients;

CREATE TABLE IF NOT EXISTS 1395_messages (
  MessageID INT AUTO_INCREMENT PRIMARY KEY,
  AccountId INT NOT NULL, RefID VARCHAR(50) NOT NULL,
  MsgFrom VARCHAR(255), MsgSubject VARCHAR(1000), HTMLLink VARCHAR(1000),
  CreateDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY ix_messages_ref (RefID)
);

CREATE TABLE IF NOT EXISTS 1395_outbox (
  OutboxID INT AUTO_INCREMENT PRIMARY KEY,
  MessageID INT NOT NULL, EMail VARCHAR(255) NOT NULL,
  ThisIsATest VARCHAR(3) NOT NULL DEFAULT 'OFF', JobTypeIndex INT NOT NULL DEFAULT 0,
  Parameters TEXT, UniqueID VARCHAR(50), JobTime DATETIME,
  KEY ix_outbox_message (MessageID)
);
