USE smscenter;
-- Turkcell services (System database): location-based SMS campaigns (LocationSmsHelper), interactive SIM
-- messages (InteractiveMessageHelper) and mobile-info surveys (MobileInfoHelper and its entity classes), from
-- the parameters the callers send and the columns they read. The TCKN query and voice project tables are in
-- 60_dbjob.sql.

CREATE TABLE IF NOT EXISTS TcellLocationSms (
    MessageId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL, CampaignId VARCHAR(50) NULL, MsisdnListId INT NULL,
    MsisdnCount VARCHAR(20) NULL, MaxMsisdnCount VARCHAR(20) NULL, SenderName VARCHAR(50) NULL, SmsText TEXT NULL,
    DayHourInterval VARCHAR(255) NULL, StartDate DATETIME NULL, StopDate DATETIME NULL,
    CampaignType INT NULL, AreaType INT NULL, ErrorCode VARCHAR(20) NULL, ErrorDescription TEXT NULL,
    CreateDate DATETIME NOT NULL
);

CREATE TABLE IF NOT EXISTS TcellLocationSmsArea (
    AreaRowId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    MessageId INT NOT NULL, Area TEXT NOT NULL,
    KEY IX_TcellLocationSmsArea_Message (MessageId)
);

-- The operator MSISDN lists a user's campaigns upload their numbers to, one per campaign.
CREATE TABLE IF NOT EXISTS TcellLocationSmsMsisdnList (
    MsisdnListId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL, MsisdnId INT NOT NULL, MsisdnListName VARCHAR(100) NULL
);

CREATE TABLE IF NOT EXISTS TcellLocationSmsRecipients (
    MsisdnListId INT NOT NULL, Recipient VARCHAR(20) NOT NULL,
    KEY IX_TcellLocationSmsRecipients_List (MsisdnListId)
);

CREATE TABLE IF NOT EXISTS InteractiveMessage (
    InteractiveMessageId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL, TurkcellId VARCHAR(50) NULL, TcellMetod INT NULL, TcellStatusCode VARCHAR(50) NULL,
    TcellErrorCode VARCHAR(50) NULL, TcellErrorDescription TEXT NULL, MessageStatus INT NULL,
    CreateDate DATETIME NULL, UpdateDate DATETIME NULL,
    KEY IX_InteractiveMessage_User (UserId, CreateDate)
);

CREATE TABLE IF NOT EXISTS InteractiveMessageDetail (
    InteractiveDetailId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    InteractiveMessageId INT NOT NULL, InteractiveMessageDetail TEXT NOT NULL,
    KEY IX_InteractiveMessageDetail_Message (InteractiveMessageId)
);

CREATE TABLE IF NOT EXISTS InteractiveMessageRecipient (
    InteractiveRecipientId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    InteractiveMessageId INT NOT NULL, FixedNumber VARCHAR(20) NOT NULL DEFAULT '', TransactionId VARCHAR(100) NOT NULL DEFAULT '',
    MessageStatus VARCHAR(50) NOT NULL DEFAULT '', Answer1 TEXT NOT NULL, Answer2 TEXT NOT NULL, Answer3 TEXT NOT NULL,
    Answer4 TEXT NOT NULL,
    KEY IX_InteractiveMessageRecipient_Message (InteractiveMessageId, FixedNumber),
    KEY IX_InteractiveMessageRecipient_Transaction (TransactionId)
);

CREATE TABLE IF NOT EXISTS TcellMobileInfo (
    InfoId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL, ReportMessageId INT NULL, InfoTitle VARCHAR(255) NULL, MessageText TEXT NULL,
    IsEditable TINYINT(1) NOT NULL DEFAULT 0, ValidStartDate DATETIME NULL, ValidEndDate DATETIME NULL,
    CreateDate DATETIME NULL, DeleteDate DATETIME NULL, IsVideo TINYINT(1) NOT NULL DEFAULT 0,
    KEY IX_TcellMobileInfo_User (UserId)
);

CREATE TABLE IF NOT EXISTS TcellMobileInfoPage (
    PageId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    InfoId INT NOT NULL, ContentType TINYINT UNSIGNED NOT NULL DEFAULT 1, Header TEXT NULL, Content TEXT NULL,
    ContentPath VARCHAR(1000) NULL, ContentOrder INT NOT NULL DEFAULT 0,
    KEY IX_TcellMobileInfoPage_Info (InfoId)
);

CREATE TABLE IF NOT EXISTS TcellMobileInfoPageItem (
    PageItemId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PageId INT NOT NULL, ItemType TINYINT UNSIGNED NOT NULL DEFAULT 1, ItemContent TEXT NULL, Properties TEXT NULL,
    HasEdit TINYINT(1) NOT NULL DEFAULT 0, IsChecked TINYINT(1) NOT NULL DEFAULT 0, ItemOrder INT NOT NULL DEFAULT 0,
    CheckedCount INT NOT NULL DEFAULT 0, UncheckedCount INT NOT NULL DEFAULT 0,
    MinInputLength INT NOT NULL DEFAULT 0, MaxInputLength INT NOT NULL DEFAULT 0, InputValueType INT NOT NULL DEFAULT 1,
    KEY IX_TcellMobileInfoPageItem_Page (PageId)
);

CREATE TABLE IF NOT EXISTS TcellMobileInfoPost (
    PostId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    MessageId INT NULL, RecipientId INT NULL, InfoId INT NOT NULL, UserId INT NOT NULL, MSISDN VARCHAR(20) NULL,
    SendDate DATETIME NULL, CompleteDate DATETIME NULL,
    KEY IX_TcellMobileInfoPost_Info (InfoId, MSISDN)
);

CREATE TABLE IF NOT EXISTS TcellMobileInfoPostItem (
    PostItemId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PostId INT NULL, UserId INT NULL, InfoId INT NULL, PageId INT NULL, PageItemId INT NOT NULL,
    MSISDN VARCHAR(20) NULL, PostText TEXT NULL, PostValue TINYINT UNSIGNED NULL, PostDate DATETIME NULL,
    KEY IX_TcellMobileInfoPostItem_PageItem (PageItemId, MSISDN)
);

DELIMITER //

-- Location SMS ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS TcellLocationSms_Create//
CREATE PROCEDURE TcellLocationSms_Create(p_UserId INT, p_MsisdnListId INT, p_CreateDate DATETIME)
BEGIN
  INSERT INTO TcellLocationSms (UserId, MsisdnListId, CreateDate) VALUES (p_UserId, p_MsisdnListId, p_CreateDate);
  SELECT LAST_INSERT_ID();
END//

DROP PROCEDURE IF EXISTS TcellLocationSms_Read//
CREATE PROCEDURE TcellLocationSms_Read(p_MessageId INT)
BEGIN
  SELECT * FROM TcellLocationSms WHERE MessageId = p_MessageId;
END//

DROP PROCEDURE IF EXISTS TcellLocaionSms_Update//
CREATE PROCEDURE TcellLocaionSms_Update(p_MessageId INT, p_CampaignId VARCHAR(50), p_MsisdnListId INT, p_MsisdnCount VARCHAR(20),
  p_MaxMsisdnCount VARCHAR(20), p_SenderName VARCHAR(50), p_SmsText TEXT, p_DayHourInterval VARCHAR(255), p_StartDate DATETIME,
  p_StopDate DATETIME, p_CampaignType INT, p_AreaType INT, p_ErrorCode VARCHAR(20), p_ErrorDescription TEXT)
BEGIN
  UPDATE TcellLocationSms SET CampaignId = p_CampaignId, MsisdnListId = p_MsisdnListId, MsisdnCount = p_MsisdnCount,
    MaxMsisdnCount = p_MaxMsisdnCount, SenderName = p_SenderName, SmsText = p_SmsText, DayHourInterval = p_DayHourInterval,
    StartDate = p_StartDate, StopDate = p_StopDate, CampaignType = p_CampaignType, AreaType = p_AreaType,
    ErrorCode = p_ErrorCode, ErrorDescription = p_ErrorDescription
  WHERE MessageId = p_MessageId;
END//

DROP PROCEDURE IF EXISTS TcellLocationSms_InsertArea//
CREATE PROCEDURE TcellLocationSms_InsertArea(p_MessageId INT, p_Area TEXT)
BEGIN
  INSERT INTO TcellLocationSmsArea (MessageId, Area) VALUES (p_MessageId, p_Area);
END//

DROP PROCEDURE IF EXISTS TcellLocationSms_ReadArea//
CREATE PROCEDURE TcellLocationSms_ReadArea(p_MessageId INT)
BEGIN
  SELECT Area FROM TcellLocationSmsArea WHERE MessageId = p_MessageId ORDER BY AreaRowId;
END//

-- A new MSISDN list for the user's next campaign; its operator list id is the list's own id.
DROP PROCEDURE IF EXISTS TcellLocationSms_NextMsisdnListId//
CREATE PROCEDURE TcellLocationSms_NextMsisdnListId(p_UserId INT)
BEGIN
  DECLARE v_id INT;
  INSERT INTO TcellLocationSmsMsisdnList (UserId, MsisdnId) VALUES (p_UserId, 0);
  SET v_id = LAST_INSERT_ID();
  UPDATE TcellLocationSmsMsisdnList SET MsisdnId = v_id, MsisdnListName = CONCAT('LBS-', p_UserId, '-', v_id) WHERE MsisdnListId = v_id;
  SELECT * FROM TcellLocationSmsMsisdnList WHERE MsisdnListId = v_id;
END//

-- Interactive messages -------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS InteractiveMessage_Create//
CREATE PROCEDURE InteractiveMessage_Create(p_UserId INT, p_TurkcellId VARCHAR(50), p_TcellMetod INT, p_TcellStatusCode VARCHAR(50),
  p_TcellErrorCode VARCHAR(50), p_TcellErrorDescription TEXT, p_MessageStatus INT, p_CreateDate DATETIME, p_UpdateDate DATETIME)
BEGIN
  INSERT INTO InteractiveMessage (UserId, TurkcellId, TcellMetod, TcellStatusCode, TcellErrorCode, TcellErrorDescription,
    MessageStatus, CreateDate, UpdateDate)
  VALUES (p_UserId, p_TurkcellId, p_TcellMetod, p_TcellStatusCode, p_TcellErrorCode, p_TcellErrorDescription,
    p_MessageStatus, p_CreateDate, p_UpdateDate);
  SELECT LAST_INSERT_ID();
END//

DROP PROCEDURE IF EXISTS InteractiveMessage_Read//
CREATE PROCEDURE InteractiveMessage_Read(p_InteractiveMessageId INT)
BEGIN
  SELECT * FROM InteractiveMessage WHERE InteractiveMessageId = p_InteractiveMessageId;
END//

DROP PROCEDURE IF EXISTS InteractiveMessageList_Read//
CREATE PROCEDURE InteractiveMessageList_Read(p_UserId INT, p_StartDate DATETIME, p_EndDate DATETIME, INOUT p_TotalCount INT,
  p_PageIndex INT, p_PageSize INT)
BEGIN
  DECLARE v_skip INT DEFAULT GREATEST(COALESCE(p_PageIndex, 1) - 1, 0) * COALESCE(p_PageSize, 10);
  SELECT COUNT(*) INTO p_TotalCount FROM InteractiveMessage
  WHERE UserId = p_UserId AND CreateDate BETWEEN p_StartDate AND p_EndDate;
  SELECT * FROM InteractiveMessage WHERE UserId = p_UserId AND CreateDate BETWEEN p_StartDate AND p_EndDate
  ORDER BY InteractiveMessageId DESC LIMIT v_skip, p_PageSize;
END//

DROP PROCEDURE IF EXISTS InteractiveMessage_Update//
CREATE PROCEDURE InteractiveMessage_Update(p_TurkcellId VARCHAR(50), p_TcellMetod INT, p_TcellStatusCode VARCHAR(50),
  p_TcellErrorDescription TEXT, p_MessageStatus INT, p_UpdateDate DATETIME, p_InteractiveMessageId INT, p_UserId INT)
BEGIN
  UPDATE InteractiveMessage SET TurkcellId = p_TurkcellId, TcellMetod = p_TcellMetod, TcellStatusCode = p_TcellStatusCode,
    TcellErrorDescription = p_TcellErrorDescription, MessageStatus = p_MessageStatus, UpdateDate = p_UpdateDate
  WHERE InteractiveMessageId = p_InteractiveMessageId AND UserId = p_UserId;
END//

DROP PROCEDURE IF EXISTS InteractiveMessageDetail_Create//
CREATE PROCEDURE InteractiveMessageDetail_Create(p_InteractiveMessageId INT, p_InteractiveMessageDetail TEXT)
BEGIN
  INSERT INTO InteractiveMessageDetail (InteractiveMessageId, InteractiveMessageDetail) VALUES (p_InteractiveMessageId, p_InteractiveMessageDetail);
END//

DROP PROCEDURE IF EXISTS InteractiveMessageDetail_Read//
CREATE PROCEDURE InteractiveMessageDetail_Read(p_InteractiveMessageId INT)
BEGIN
  SELECT * FROM InteractiveMessageDetail WHERE InteractiveMessageId = p_InteractiveMessageId ORDER BY InteractiveDetailId;
END//

DROP PROCEDURE IF EXISTS InteractiveMessageRecipient_Create//
CREATE PROCEDURE InteractiveMessageRecipient_Create(p_InteractiveMessageId INT, p_FixedNumber VARCHAR(20), p_Answer1 TEXT,
  p_Answer2 TEXT, p_Answer3 TEXT, p_Answer4 TEXT, p_MessageStatus VARCHAR(50), p_TransactionId VARCHAR(100))
BEGIN
  INSERT INTO InteractiveMessageRecipient (InteractiveMessageId, FixedNumber, Answer1, Answer2, Answer3, Answer4, MessageStatus, TransactionId)
  VALUES (p_InteractiveMessageId, COALESCE(p_FixedNumber, ''), COALESCE(p_Answer1, ''), COALESCE(p_Answer2, ''),
    COALESCE(p_Answer3, ''), COALESCE(p_Answer4, ''), COALESCE(p_MessageStatus, ''), COALESCE(p_TransactionId, ''));
END//

DROP PROCEDURE IF EXISTS InteractiveMessageRecipient_Update//
CREATE PROCEDURE InteractiveMessageRecipient_Update(p_InteractiveMessageId INT, p_FixedNumber VARCHAR(20), p_Answer1 TEXT,
  p_Answer2 TEXT, p_Answer3 TEXT, p_Answer4 TEXT, p_MessageStatus VARCHAR(50), p_InteractiveRecipientId INT, p_TransactionId VARCHAR(100))
BEGIN
  UPDATE InteractiveMessageRecipient SET InteractiveMessageId = p_InteractiveMessageId, FixedNumber = COALESCE(p_FixedNumber, ''),
    Answer1 = COALESCE(p_Answer1, ''), Answer2 = COALESCE(p_Answer2, ''), Answer3 = COALESCE(p_Answer3, ''),
    Answer4 = COALESCE(p_Answer4, ''), MessageStatus = COALESCE(p_MessageStatus, ''), TransactionId = COALESCE(p_TransactionId, '')
  WHERE InteractiveRecipientId = p_InteractiveRecipientId;
END//

DROP PROCEDURE IF EXISTS InteractiveMessageRecipient_Read//
CREATE PROCEDURE InteractiveMessageRecipient_Read(p_InteractiveMessageId INT, p_FixedNumber VARCHAR(20))
BEGIN
  SELECT * FROM InteractiveMessageRecipient WHERE InteractiveMessageId = p_InteractiveMessageId AND FixedNumber = p_FixedNumber;
END//

DROP PROCEDURE IF EXISTS InteractiveMessageRecipient_ReadByTransactionId//
CREATE PROCEDURE InteractiveMessageRecipient_ReadByTransactionId(p_TransactionId VARCHAR(100), p_FixedNumber VARCHAR(20))
BEGIN
  SELECT * FROM InteractiveMessageRecipient
  WHERE TransactionId = p_TransactionId AND (COALESCE(p_FixedNumber, '') = '' OR FixedNumber = p_FixedNumber);
END//

DROP PROCEDURE IF EXISTS InteractiveMessageRecipient_ReadList//
CREATE PROCEDURE InteractiveMessageRecipient_ReadList(p_InteractiveMessageId INT)
BEGIN
  SELECT * FROM InteractiveMessageRecipient WHERE InteractiveMessageId = p_InteractiveMessageId ORDER BY InteractiveRecipientId;
END//

-- Mobile info surveys ---------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS TcellMobileInfo_Create//
CREATE PROCEDURE TcellMobileInfo_Create(INOUT p_InfoId INT, p_UserId INT, p_InfoTitle VARCHAR(255), p_MessageText TEXT,
  p_IsEditable TINYINT(1), p_ValidStartDate DATETIME, p_ValidEndDate DATETIME, p_CreateDate DATETIME, p_DeleteDate DATETIME,
  p_IsVideo TINYINT(1))
BEGIN
  INSERT INTO TcellMobileInfo (UserId, InfoTitle, MessageText, IsEditable, ValidStartDate, ValidEndDate, CreateDate, DeleteDate, IsVideo)
  VALUES (p_UserId, p_InfoTitle, p_MessageText, COALESCE(p_IsEditable, 0), p_ValidStartDate, p_ValidEndDate, p_CreateDate,
    p_DeleteDate, COALESCE(p_IsVideo, 0));
  SET p_InfoId = LAST_INSERT_ID();
END//

DROP PROCEDURE IF EXISTS TcellMobileInfo_Read//
CREATE PROCEDURE TcellMobileInfo_Read(p_InfoId INT)
BEGIN
  SELECT * FROM TcellMobileInfo WHERE InfoId = p_InfoId;
END//

DROP PROCEDURE IF EXISTS TcellMobileInfo_Update//
CREATE PROCEDURE TcellMobileInfo_Update(p_InfoId INT, p_UserId INT, p_InfoTitle VARCHAR(255), p_MessageText TEXT,
  p_IsEditable TINYINT(1), p_ValidStartDate DATETIME, p_ValidEndDate DATETIME, p_CreateDate DATETIME, p_DeleteDate DATETIME,
  p_IsVideo TINYINT(1))
BEGIN
  UPDATE TcellMobileInfo SET UserId = p_UserId, InfoTitle = p_InfoTitle, MessageText = p_MessageText,
    IsEditable = COALESCE(p_IsEditable, 0), ValidStartDate = p_ValidStartDate, ValidEndDate = p_ValidEndDate,
    CreateDate = p_CreateDate, DeleteDate = p_DeleteDate, IsVideo = COALESCE(p_IsVideo, 0)
  WHERE InfoId = p_InfoId;
END//

DROP PROCEDURE IF EXISTS TcellMobileInfo_GetList_ByUser//
CREATE PROCEDURE TcellMobileInfo_GetList_ByUser(p_UserId INT)
BEGIN
  SELECT * FROM TcellMobileInfo WHERE UserId = p_UserId AND DeleteDate IS NULL ORDER BY InfoId DESC;
END//

-- Templates: the surveys that are kept editable for everyone to start from.
DROP PROCEDURE IF EXISTS TcellMobileInfo_GetList_Template//
CREATE PROCEDURE TcellMobileInfo_GetList_Template()
BEGIN
  SELECT * FROM TcellMobileInfo WHERE IsEditable = 1 AND DeleteDate IS NULL ORDER BY InfoId;
END//

DROP PROCEDURE IF EXISTS TcellMobileInfo_GetList_ByUser_Pageable//
CREATE PROCEDURE TcellMobileInfo_GetList_ByUser_Pageable(p_UserId INT, p_StartDate DATETIME, p_EndDate DATETIME, p_PageIndex INT,
  p_PageSize INT, OUT p_TotalCount INT)
BEGIN
  DECLARE v_skip INT DEFAULT GREATEST(COALESCE(p_PageIndex, 1) - 1, 0) * COALESCE(p_PageSize, 10);
  SELECT COUNT(*) INTO p_TotalCount FROM TcellMobileInfo i
  WHERE i.UserId = p_UserId AND i.DeleteDate IS NULL AND i.CreateDate BETWEEN p_StartDate AND p_EndDate
    AND i.InfoId IN (SELECT InfoId FROM TcellMobileInfoPost WHERE UserId = p_UserId);
  SELECT i.* FROM TcellMobileInfo i
  WHERE i.UserId = p_UserId AND i.DeleteDate IS NULL AND i.CreateDate BETWEEN p_StartDate AND p_EndDate
    AND i.InfoId IN (SELECT InfoId FROM TcellMobileInfoPost WHERE UserId = p_UserId)
  ORDER BY i.InfoId DESC LIMIT v_skip, p_PageSize;
END//

DROP PROCEDURE IF EXISTS TcellMobileInfoPage_Create//
CREATE PROCEDURE TcellMobileInfoPage_Create(INOUT p_PageId INT, p_InfoId INT, p_ContentType TINYINT UNSIGNED, p_Header TEXT,
  p_Content TEXT, p_ContentPath VARCHAR(1000), p_ContentOrder INT)
BEGIN
  INSERT INTO TcellMobileInfoPage (InfoId, ContentType, Header, Content, ContentPath, ContentOrder)
  VALUES (p_InfoId, COALESCE(p_ContentType, 1), p_Header, p_Content, p_ContentPath, COALESCE(p_ContentOrder, 0));
  SET p_PageId = LAST_INSERT_ID();
END//

DROP PROCEDURE IF EXISTS TcellMobileInfoPage_Read//
CREATE PROCEDURE TcellMobileInfoPage_Read(p_PageId INT)
BEGIN
  SELECT * FROM TcellMobileInfoPage WHERE PageId = p_PageId;
END//

DROP PROCEDURE IF EXISTS TcellMobileInfoPage_Update//
CREATE PROCEDURE TcellMobileInfoPage_Update(p_PageId INT, p_InfoId INT, p_ContentType TINYINT UNSIGNED, p_Header TEXT,
  p_Content TEXT, p_ContentPath VARCHAR(1000), p_ContentOrder INT)
BEGIN
  UPDATE TcellMobileInfoPage SET InfoId = p_InfoId, ContentType = COALESCE(p_ContentType, 1), Header = p_Header, Content = p_Content,
    ContentPath = p_ContentPath, ContentOrder = COALESCE(p_ContentOrder, 0)
  WHERE PageId = p_PageId;
END//

DROP PROCEDURE IF EXISTS TcellMobileInfoPage_Delete//
CREATE PROCEDURE TcellMobileInfoPage_Delete(p_PageId INT)
BEGIN
  DELETE FROM TcellMobileInfoPageItem WHERE PageId = p_PageId;
  DELETE FROM TcellMobileInfoPage WHERE PageId = p_PageId;
END//

DROP PROCEDURE IF EXISTS TcellMobileInfoPage_Delete_AllItems//
CREATE PROCEDURE TcellMobileInfoPage_Delete_AllItems(p_PageId INT)
BEGIN
  DELETE FROM TcellMobileInfoPageItem WHERE PageId = p_PageId;
END//

DROP PROCEDURE IF EXISTS TcellMobileInfoPage_GetList_ByInfoId//
CREATE PROCEDURE TcellMobileInfoPage_GetList_ByInfoId(p_InfoId INT)
BEGIN
  SELECT * FROM TcellMobileInfoPage WHERE InfoId = p_InfoId ORDER BY ContentOrder, PageId;
END//

DROP PROCEDURE IF EXISTS TcellMobileInfoPageItem_Create//
CREATE PROCEDURE TcellMobileInfoPageItem_Create(INOUT p_PageItemId INT, p_PageId INT, p_ItemType TINYINT UNSIGNED, p_ItemContent TEXT,
  p_Properties TEXT, p_HasEdit TINYINT(1), p_IsChecked TINYINT(1), p_ItemOrder INT, p_CheckedCount INT, p_UncheckedCount INT,
  p_MinInputLength INT, p_MaxInputLength INT, p_InputValueType INT)
BEGIN
  INSERT INTO TcellMobileInfoPageItem (PageId, ItemType, ItemContent, Properties, HasEdit, IsChecked, ItemOrder, CheckedCount,
    UncheckedCount, MinInputLength, MaxInputLength, InputValueType)
  VALUES (p_PageId, COALESCE(p_ItemType, 1), p_ItemContent, p_Properties, COALESCE(p_HasEdit, 0), COALESCE(p_IsChecked, 0),
    COALESCE(p_ItemOrder, 0), COALESCE(p_CheckedCount, 0), COALESCE(p_UncheckedCount, 0), COALESCE(p_MinInputLength, 0),
    COALESCE(p_MaxInputLength, 0), COALESCE(p_InputValueType, 1));
  SET p_PageItemId = LAST_INSERT_ID();
END//

DROP PROCEDURE IF EXISTS TcellMobileInfoPageItem_Read//
CREATE PROCEDURE TcellMobileInfoPageItem_Read(p_PageItemId INT)
BEGIN
  SELECT * FROM TcellMobileInfoPageItem WHERE PageItemId = p_PageItemId;
END//

-- The item with its checked and unchecked counts taken from the answers posted to it.
DROP PROCEDURE IF EXISTS TcellMobileInfoPageItem_Read_ResultCount//
CREATE PROCEDURE TcellMobileInfoPageItem_Read_ResultCount(p_PageItemId INT)
BEGIN
  SELECT i.PageItemId, i.PageId, i.ItemType, i.ItemContent, i.Properties, i.HasEdit, i.IsChecked, i.ItemOrder,
    (SELECT COUNT(*) FROM TcellMobileInfoPostItem p WHERE p.PageItemId = i.PageItemId AND p.PostValue = 1) AS CheckedCount,
    (SELECT COUNT(*) FROM TcellMobileInfoPostItem p WHERE p.PageItemId = i.PageItemId AND p.PostValue = 2) AS UncheckedCount,
    i.MinInputLength, i.MaxInputLength, i.InputValueType
  FROM TcellMobileInfoPageItem i WHERE i.PageItemId = p_PageItemId;
END//

DROP PROCEDURE IF EXISTS TcellMobileInfoPageItem_Update//
CREATE PROCEDURE TcellMobileInfoPageItem_Update(p_PageItemId INT, p_PageId INT, p_ItemType TINYINT UNSIGNED, p_ItemContent TEXT,
  p_Properties TEXT, p_HasEdit TINYINT(1), p_IsChecked TINYINT(1), p_ItemOrder INT, p_CheckedCount INT, p_UncheckedCount INT,
  p_MinInputLength INT, p_MaxInputLength INT, p_InputValueType INT)
BEGIN
  UPDATE TcellMobileInfoPageItem SET PageId = p_PageId, ItemType = COALESCE(p_ItemType, 1), ItemContent = p_ItemContent,
    Properties = p_Properties, HasEdit = COALESCE(p_HasEdit, 0), IsChecked = COALESCE(p_IsChecked, 0), ItemOrder = COALESCE(p_ItemOrder, 0),
    CheckedCount = COALESCE(p_CheckedCount, 0), UncheckedCount = COALESCE(p_UncheckedCount, 0),
    MinInputLength = COALESCE(p_MinInputLength, 0), MaxInputLength = COALESCE(p_MaxInputLength, 0),
    InputValueType = COALESCE(p_InputValueType, 1)
  WHERE PageItemId = p_PageItemId;
END//

DROP PROCEDURE IF EXISTS TcellMobileInfoPageItem_Delete//
CREATE PROCEDURE TcellMobileInfoPageItem_Delete(p_PageItemId INT)
BEGIN
  DELETE FROM TcellMobileInfoPageItem WHERE PageItemId = p_PageItemId;
END//

DROP PROCEDURE IF EXISTS TcellMobileInfoPageItem_GetList_ByPageId//
CREATE PROCEDURE TcellMobileInfoPageItem_GetList_ByPageId(p_PageId INT)
BEGIN
  SELECT * FROM TcellMobileInfoPageItem WHERE PageId = p_PageId ORDER BY ItemOrder, PageItemId;
END//

DROP PROCEDURE IF EXISTS TcellMobileInfoPost_Create//
CREATE PROCEDURE TcellMobileInfoPost_Create(INOUT p_PostId INT, p_MessageId INT, p_RecipientId INT, p_InfoId INT, p_UserId INT,
  p_MSISDN VARCHAR(20), p_SendDate DATETIME, p_CompleteDate DATETIME)
BEGIN
  INSERT INTO TcellMobileInfoPost (MessageId, RecipientId, InfoId, UserId, MSISDN, SendDate, CompleteDate)
  VALUES (p_MessageId, p_RecipientId, p_InfoId, p_UserId, p_MSISDN, p_SendDate, p_CompleteDate);
  SET p_PostId = LAST_INSERT_ID();
END//

-- One post for each recipient of the address list (group) with a mobile number.
DROP PROCEDURE IF EXISTS TcellMobileInfoPost_CreateForGroup//
CREATE PROCEDURE TcellMobileInfoPost_CreateForGroup(p_PostId INT, p_MessageId INT, p_RecipientId INT, p_InfoId INT, p_UserId INT,
  p_MSISDN VARCHAR(20), p_SendDate DATETIME, p_CompleteDate DATETIME, p_GroupId INT)
BEGIN
  INSERT INTO TcellMobileInfoPost (MessageId, RecipientId, InfoId, UserId, MSISDN, SendDate, CompleteDate)
  SELECT p_MessageId, r.ListRecipientId, p_InfoId, p_UserId, r.MobilePhone, p_SendDate, p_CompleteDate
  FROM smscenter_addressbook.AddressListRecipient r
  JOIN smscenter_addressbook.RecipientList l ON l.ListRecipientId = r.ListRecipientId
  WHERE l.ListId = p_GroupId AND COALESCE(r.MobilePhone, '') <> '';
END//

DROP PROCEDURE IF EXISTS TcellMobileInfoPost_Read//
CREATE PROCEDURE TcellMobileInfoPost_Read(p_PostId INT)
BEGIN
  SELECT * FROM TcellMobileInfoPost WHERE PostId = p_PostId;
END//

DROP PROCEDURE IF EXISTS TcellMobileInfoPost_Update//
CREATE PROCEDURE TcellMobileInfoPost_Update(p_PostId INT, p_MessageId INT, p_RecipientId INT, p_InfoId INT, p_UserId INT,
  p_MSISDN VARCHAR(20), p_SendDate DATETIME, p_CompleteDate DATETIME)
BEGIN
  UPDATE TcellMobileInfoPost SET MessageId = p_MessageId, RecipientId = p_RecipientId, InfoId = p_InfoId, UserId = p_UserId,
    MSISDN = p_MSISDN, SendDate = p_SendDate, CompleteDate = p_CompleteDate
  WHERE PostId = p_PostId;
END//

DROP PROCEDURE IF EXISTS TcellMobileInfoPost_Update_CompleteDate//
CREATE PROCEDURE TcellMobileInfoPost_Update_CompleteDate(p_InfoId INT, p_MSISDN VARCHAR(20), p_PostDate DATETIME)
BEGIN
  UPDATE TcellMobileInfoPost SET CompleteDate = p_PostDate WHERE InfoId = p_InfoId AND MSISDN = p_MSISDN;
END//

DROP PROCEDURE IF EXISTS TcellMobileInfoPost_GetList_ByInfoId//
CREATE PROCEDURE TcellMobileInfoPost_GetList_ByInfoId(p_InfoId INT)
BEGIN
  SELECT * FROM TcellMobileInfoPost WHERE InfoId = p_InfoId ORDER BY PostId;
END//

DROP PROCEDURE IF EXISTS TcellMobileInfoPostItem_Create//
CREATE PROCEDURE TcellMobileInfoPostItem_Create(INOUT p_PostItemId INT, p_PostId INT, p_UserId INT, p_InfoId INT, p_PageId INT,
  p_PageItemId INT, p_MSISDN VARCHAR(20), p_PostText TEXT, p_PostValue TINYINT UNSIGNED, p_PostDate DATETIME)
BEGIN
  INSERT INTO TcellMobileInfoPostItem (PostId, UserId, InfoId, PageId, PageItemId, MSISDN, PostText, PostValue, PostDate)
  VALUES (p_PostId, p_UserId, p_InfoId, p_PageId, p_PageItemId, p_MSISDN, p_PostText, p_PostValue, p_PostDate);
  SET p_PostItemId = LAST_INSERT_ID();
END//

DROP PROCEDURE IF EXISTS TcellMobileInfoPostItem_Read//
CREATE PROCEDURE TcellMobileInfoPostItem_Read(p_PostItemId INT)
BEGIN
  SELECT * FROM TcellMobileInfoPostItem WHERE PostItemId = p_PostItemId;
END//

DROP PROCEDURE IF EXISTS TcellMobileInfoPostItem_Update//
CREATE PROCEDURE TcellMobileInfoPostItem_Update(p_PostItemId INT, p_PostId INT, p_UserId INT, p_InfoId INT, p_PageId INT,
  p_PageItemId INT, p_MSISDN VARCHAR(20), p_PostText TEXT, p_PostValue TINYINT UNSIGNED, p_PostDate DATETIME)
BEGIN
  UPDATE TcellMobileInfoPostItem SET PostId = p_PostId, UserId = p_UserId, InfoId = p_InfoId, PageId = p_PageId,
    PageItemId = p_PageItemId, MSISDN = p_MSISDN, PostText = p_PostText, PostValue = p_PostValue, PostDate = p_PostDate
  WHERE PostItemId = p_PostItemId;
END//

-- The answer of a number to a page item: updated when it has one, else added.
DROP PROCEDURE IF EXISTS TcellMobileInfoPostItem_Upsert//
CREATE PROCEDURE TcellMobileInfoPostItem_Upsert(INOUT p_PostItemId INT, p_PostId INT, p_UserId INT, p_InfoId INT, p_PageId INT,
  p_PageItemId INT, p_MSISDN VARCHAR(20), p_PostText TEXT, p_PostValue TINYINT UNSIGNED, p_PostDate DATETIME)
BEGIN
  DECLARE v_id INT;
  SELECT PostItemId INTO v_id FROM TcellMobileInfoPostItem
  WHERE PageItemId = p_PageItemId AND MSISDN <=> p_MSISDN ORDER BY PostItemId LIMIT 1;
  IF v_id IS NULL THEN
    CALL TcellMobileInfoPostItem_Create(p_PostItemId, p_PostId, p_UserId, p_InfoId, p_PageId, p_PageItemId, p_MSISDN, p_PostText,
      p_PostValue, p_PostDate);
  ELSE
    CALL TcellMobileInfoPostItem_Update(v_id, p_PostId, p_UserId, p_InfoId, p_PageId, p_PageItemId, p_MSISDN, p_PostText,
      p_PostValue, p_PostDate);
    SET p_PostItemId = v_id;
  END IF;
END//

DROP PROCEDURE IF EXISTS TcellMobileInfoPostItem_GetList_ByPageItemId//
CREATE PROCEDURE TcellMobileInfoPostItem_GetList_ByPageItemId(p_PageItemId INT)
BEGIN
  SELECT * FROM TcellMobileInfoPostItem WHERE PageItemId = p_PageItemId ORDER BY PostItemId;
END//

DROP PROCEDURE IF EXISTS TcellMobileInfoPostItem_GetList_ByPageItemIdAndMsisdn//
CREATE PROCEDURE TcellMobileInfoPostItem_GetList_ByPageItemIdAndMsisdn(p_PageItemId INT, p_MSISDN VARCHAR(20))
BEGIN
  SELECT * FROM TcellMobileInfoPostItem WHERE PageItemId = p_PageItemId AND MSISDN = p_MSISDN ORDER BY PostItemId;
END//

-- Posted: the survey's posts; replied: those completed; waiting: the others; delivered and error: by the
-- status of the post's number in its message (MessageRecipients).
DROP PROCEDURE IF EXISTS TcellMobileInfoResult_ReadByMessageId//
CREATE PROCEDURE TcellMobileInfoResult_ReadByMessageId(p_InfoId INT, p_MessageId INT)
BEGIN
  SELECT COUNT(*) AS PostedCount, COUNT(p.CompleteDate) AS RepliedCount, COUNT(*) - COUNT(p.CompleteDate) AS WaitCount,
    CAST(COALESCE(SUM(EXISTS(SELECT 1 FROM MessageRecipients r WHERE r.MessageId = p.MessageId AND r.Address = p.MSISDN AND r.StatusId IN (103, 105, 203, 205, 207))), 0) AS SIGNED) AS ErrorCount,
    CAST(COALESCE(SUM(EXISTS(SELECT 1 FROM MessageRecipients r WHERE r.MessageId = p.MessageId AND r.Address = p.MSISDN AND r.StatusId = 206)), 0) AS SIGNED) AS DeliveredCount
  FROM TcellMobileInfoPost p WHERE p.InfoId = p_InfoId AND (p_MessageId IS NULL OR p.MessageId = p_MessageId);
END//

DROP PROCEDURE IF EXISTS TcellMobileInfoResult_Read//
CREATE PROCEDURE TcellMobileInfoResult_Read(p_InfoId INT)
BEGIN
  CALL TcellMobileInfoResult_ReadByMessageId(p_InfoId, NULL);
END//

-- Answers of a page, one row per answer: its text (or the chosen option), the post's send date and the number.
DROP PROCEDURE IF EXISTS MobileSurvey_Answers//
CREATE PROCEDURE MobileSurvey_Answers(p_PageId INT, p_ItemType INT, p_Chosen TINYINT(1))
BEGIN
  SELECT IF(p_Chosen, i.ItemContent, a.PostText) AS Answer, p.SendDate, a.MSISDN AS Phone
  FROM TcellMobileInfoPostItem a
  JOIN TcellMobileInfoPageItem i ON i.PageItemId = a.PageItemId
  LEFT JOIN TcellMobileInfoPost p ON p.PostId = a.PostId
  WHERE i.PageId = p_PageId AND i.ItemType = p_ItemType AND (NOT p_Chosen OR a.PostValue = 1)
  ORDER BY a.PostItemId;
END//

DROP PROCEDURE IF EXISTS MobileSurveyForDataTable_Ratings//
CREATE PROCEDURE MobileSurveyForDataTable_Ratings(p_PageId INT) BEGIN CALL MobileSurvey_Answers(p_PageId, 5, 0); END//
DROP PROCEDURE IF EXISTS MobileSurveyForDataTable_Demography//
CREATE PROCEDURE MobileSurveyForDataTable_Demography(p_PageId INT) BEGIN CALL MobileSurvey_Answers(p_PageId, 6, 0); END//
DROP PROCEDURE IF EXISTS MobileSurveyForDataTable_Text//
CREATE PROCEDURE MobileSurveyForDataTable_Text(p_PageId INT) BEGIN CALL MobileSurvey_Answers(p_PageId, 1, 0); END//
DROP PROCEDURE IF EXISTS TcellMobileInfoPostItem_GetAnswersForMultiSelect//
CREATE PROCEDURE TcellMobileInfoPostItem_GetAnswersForMultiSelect(p_PageId INT) BEGIN CALL MobileSurvey_Answers(p_PageId, 3, 1); END//
DROP PROCEDURE IF EXISTS TcellMobileInfoPostItem_GetAnswersForRadioSelect//
CREATE PROCEDURE TcellMobileInfoPostItem_GetAnswersForRadioSelect(p_PageId INT) BEGIN CALL MobileSurvey_Answers(p_PageId, 2, 1); END//

-- Option chart: each option (radio or check item) of the page with the number of answers that chose it.
DROP PROCEDURE IF EXISTS TcellMobileInfoPostItem_ChartResult//
CREATE PROCEDURE TcellMobileInfoPostItem_ChartResult(p_PageId INT)
BEGIN
  SELECT i.ItemContent AS Content,
    (SELECT COUNT(*) FROM TcellMobileInfoPostItem a WHERE a.PageItemId = i.PageItemId AND a.PostValue = 1) AS ItemCount
  FROM TcellMobileInfoPageItem i WHERE i.PageId = p_PageId AND i.ItemType IN (2, 3)
  ORDER BY i.ItemOrder, i.PageItemId;
END//

-- Rating chart: each rating given on the page with the number of answers that gave it.
DROP PROCEDURE IF EXISTS MobileSurveyForChart_Ratings//
CREATE PROCEDURE MobileSurveyForChart_Ratings(p_PageId INT)
BEGIN
  SELECT a.PostText AS Content, COUNT(*) AS ItemCount
  FROM TcellMobileInfoPostItem a JOIN TcellMobileInfoPageItem i ON i.PageItemId = a.PageItemId
  WHERE i.PageId = p_PageId AND i.ItemType = 5 AND COALESCE(a.PostText, '') <> ''
  GROUP BY a.PostText ORDER BY a.PostText;
END//

DELIMITER ;
