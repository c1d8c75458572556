USE smscenter_addressbook;
-- İYS (the consent registry): the consents queued for it, the temp tables IYSOrgManagement bulk-copies its results
-- into and the procedures that merge them, the status reports, retailers and their lists, cities and towns
-- (src/IYSOrg, AddressListRecipient's İYS reports). A recipient's consent is one channel flag of AddressListRecipient
-- (ConsentType 1 MESAJ: IsActiveSms, 2 EPOSTA: IsActiveMail, 3 ARAMA: IsActiveCallCenter); a change of a flag of a
-- user whose İYS brand settings are active (smscenter.UserSettingsIYSOrgBrands) is queued here by the triggers below.
-- The queue procedures first merge what the job wrote back (IYSOrgActivationDetails_Merge), so one run of
-- IYSOrgManagement.DoWork (push, read statuses, read changes) leaves every result merged.

-- One consent on its way to İYS. Status: EAddressListRecipientIYSOrgActivationDetailStatus (99 Draft, 100 Wait,
-- 200 OnRemote, 206 Completed). ConsentApplicationStatus A accepted, E rejected (ConsentApplicationResponse: the code).
CREATE TABLE IF NOT EXISTS AddressListRecipientIYSOrgActivationDetails (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL,
    ListRecipientId INT NOT NULL,
    Status INT NOT NULL DEFAULT 99,
    ConsentType VARCHAR(1) NOT NULL,
    ContactDetail VARCHAR(255) NOT NULL,
    ConsentRequest VARCHAR(1) NOT NULL,
    ConsentSource TINYINT UNSIGNED NOT NULL DEFAULT 20,
    ConsentTimestamp DATETIME NULL,
    TransactionId VARCHAR(100) NULL,
    RequestId VARCHAR(36) NULL,
    SubRequestId VARCHAR(36) NULL,
    RequestStatus VARCHAR(20) NULL,
    CreationDate DATETIME NULL,
    ConsentApplicationStatus VARCHAR(1) NULL,
    ConsentApplicationResponse VARCHAR(255) NULL,
    Description VARCHAR(250) NULL,
    IYSOrgActivationDate DATETIME NULL,
    KEY IX_IYSOrgActivationDetails_Status (Status, UserId),
    KEY IX_IYSOrgActivationDetails_RequestId (RequestId),
    KEY IX_IYSOrgActivationDetails_SubRequestId (SubRequestId),
    KEY IX_IYSOrgActivationDetails_Contact (UserId, ContactDetail)
);

-- One row per request İYS took (AddressListRecipient.GetIYSOrgActivationHistoryDetail joins its day to the details').
CREATE TABLE IF NOT EXISTS AddressListRecipientIYSOrgActivationHistory (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL,
    RequestId VARCHAR(36) NULL,
    RecipientCount INT NOT NULL DEFAULT 0,
    ProcessDate DATETIME NOT NULL
);

-- IYSOrgManagement._writeResultToSQL's rows (push results, then request statuses). CreationDate comes as the job's
-- culture writes a date (iys_date reads it).
CREATE TABLE IF NOT EXISTS IYSOrgActivationDetail_TempPushed (
    TempId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    DetailId INT NULL,
    Status INT NULL,
    TransactionId VARCHAR(100) NULL,
    RequestId VARCHAR(36) NULL,
    SubRequestId VARCHAR(36) NULL,
    RequestStatus VARCHAR(20) NULL,
    CreationDate VARCHAR(50) NULL,
    ListRecipientId INT NULL,
    ConsentApplicationStatus VARCHAR(1) NULL,
    ConsentApplicationResponse VARCHAR(255) NULL
);
CREATE TABLE IF NOT EXISTS IYSOrgActivationDetail_TempQueried LIKE IYSOrgActivationDetail_TempPushed;

-- The change lists read from İYS, as received (IYSOrgActivationDetails_InsertTempJson); the latest "after" of a
-- user is where the next read starts.
CREATE TABLE IF NOT EXISTS IYSOrgActivationDetail_TempJson (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    usr INT NOT NULL,
    json LONGTEXT NULL,
    CreateDate DATETIME NOT NULL,
    KEY IX_IYSOrgActivationDetail_TempJson_usr (usr)
);

CREATE TABLE IF NOT EXISTS IYSOrgCities (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    IYSCode INT NOT NULL,
    Name VARCHAR(100) NULL
);

CREATE TABLE IF NOT EXISTS IYSOrgTowns (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    IYSCode INT NOT NULL,
    IYSCityCode INT NOT NULL,
    Name VARCHAR(100) NULL,
    KEY IX_IYSOrgTowns_City (IYSCityCode)
);

-- A user's retailers (kept here only) and the lists each one serves.
CREATE TABLE IF NOT EXISTS IYSOrgRetailer (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserId INT NOT NULL,
    RetailerCode INT NULL,
    Title VARCHAR(255) NULL,
    CRSNumber VARCHAR(50) NULL,
    Alias VARCHAR(100) NULL,
    Name VARCHAR(100) NULL,
    TRIN VARCHAR(20) NULL,
    MobilePhone VARCHAR(50) NULL,
    CityId INT NULL,
    TownId INT NULL,
    Status INT NOT NULL DEFAULT 0,
    CreateDate DATETIME NULL,
    UpdateDate DATETIME NULL,
    KEY IX_IYSOrgRetailer_User (UserId)
);

CREATE TABLE IF NOT EXISTS IYSOrgRetailer_Rel (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ListId INT NOT NULL,
    RetailerId INT NOT NULL,
    KEY IX_IYSOrgRetailer_Rel_List (ListId)
);

-- ---------------------------------------------------------------------------------------------
-- Queue
-- ---------------------------------------------------------------------------------------------

-- A date as the job's DataTable wrote it (yyyy-MM-dd, MM/dd/yyyy [AM/PM] or dd.MM.yyyy), or NULL.
DROP FUNCTION IF EXISTS iys_date;
DELIMITER //
CREATE FUNCTION iys_date(p_Text VARCHAR(50)) RETURNS DATETIME DETERMINISTIC
BEGIN
    RETURN CASE
        WHEN p_Text REGEXP '^[0-9]{4}-' THEN STR_TO_DATE(LEFT(p_Text, 19), '%Y-%m-%d %H:%i:%s')
        WHEN p_Text REGEXP '^[0-9]{1,2}/.*[AP]M$' THEN STR_TO_DATE(p_Text, '%m/%d/%Y %h:%i:%s %p')
        WHEN p_Text REGEXP '^[0-9]{1,2}/' THEN STR_TO_DATE(p_Text, '%m/%d/%Y %H:%i:%s')
        WHEN p_Text REGEXP '^[0-9]{1,2}\\.' THEN STR_TO_DATE(p_Text, '%d.%m.%Y %H:%i:%s')
        ELSE NULL END;
END //
DELIMITER ;

-- Queues one consent of a recipient for İYS when its user's İYS brand settings are active and it has the contact.
-- Sources İYS has no code for (IYSOrgManagement._sourceMapping) go as MANUAL (20).
DROP PROCEDURE IF EXISTS IYSOrgActivationDetails_Enqueue;
DELIMITER //
CREATE PROCEDURE IYSOrgActivationDetails_Enqueue(IN p_ListRecipientId INT, IN p_UserId INT, IN p_ConsentType VARCHAR(1),
    IN p_ContactDetail VARCHAR(255), IN p_Consent TINYINT(1), IN p_Source TINYINT UNSIGNED)
BEGIN
    IF p_ContactDetail IS NOT NULL AND p_ContactDetail NOT IN ('', '+')
        AND EXISTS (SELECT 1 FROM smscenter.UserSettingsIYSOrgBrands WHERE UserId = p_UserId AND IsActive = 1) THEN
        INSERT INTO AddressListRecipientIYSOrgActivationDetails (UserId, ListRecipientId, Status, ConsentType,
            ContactDetail, ConsentRequest, ConsentSource, ConsentTimestamp)
        VALUES (p_UserId, p_ListRecipientId, 99, p_ConsentType, p_ContactDetail, IF(p_Consent = 1, 'Y', 'N'),
            IF(p_Source IN (6, 8, 10, 11, 14, 16, 17, 18, 20, 21, 22, 23, 24, 25), p_Source, 20), NOW());
    END IF;
END //
DELIMITER ;

-- A new recipient's given consents and every later change of a flag are queued (a given one also when its number
-- or address arrives later, as AddressListRecipient_Create's fixed number does); changes read from İYS
-- (@iys_change set by IYSOrgActivationDetails_InsertTempJson) are not sent back.
DROP TRIGGER IF EXISTS AddressListRecipient_IYSOrgInsert;
DELIMITER //
CREATE TRIGGER AddressListRecipient_IYSOrgInsert AFTER INSERT ON AddressListRecipient FOR EACH ROW
BEGIN
    IF @iys_change IS NULL THEN
        IF NEW.IsActiveSms = 1 THEN
            CALL IYSOrgActivationDetails_Enqueue(NEW.ListRecipientId, NEW.UserId, '1', CONCAT('+', NEW.FixedMobilePhone), 1, NEW.PermissionSource);
        END IF;
        IF NEW.IsActiveMail = 1 THEN
            CALL IYSOrgActivationDetails_Enqueue(NEW.ListRecipientId, NEW.UserId, '2', NEW.Email, 1, NEW.PermissionSource);
        END IF;
        IF NEW.IsActiveCallCenter = 1 THEN
            CALL IYSOrgActivationDetails_Enqueue(NEW.ListRecipientId, NEW.UserId, '3', CONCAT('+', NEW.FixedMobilePhone), 1, NEW.PermissionSource);
        END IF;
    END IF;
END //
DELIMITER ;

DROP TRIGGER IF EXISTS AddressListRecipient_IYSOrgUpdate;
DELIMITER //
CREATE TRIGGER AddressListRecipient_IYSOrgUpdate AFTER UPDATE ON AddressListRecipient FOR EACH ROW
BEGIN
    IF @iys_change IS NULL THEN
        IF IFNULL(OLD.IsActiveSms, 0) <> IFNULL(NEW.IsActiveSms, 0) OR (NEW.IsActiveSms = 1 AND IFNULL(OLD.FixedMobilePhone, '') = '' AND IFNULL(NEW.FixedMobilePhone, '') <> '') THEN
            CALL IYSOrgActivationDetails_Enqueue(NEW.ListRecipientId, NEW.UserId, '1', CONCAT('+', NEW.FixedMobilePhone), IFNULL(NEW.IsActiveSms, 0), NEW.PermissionSource);
        END IF;
        IF IFNULL(OLD.IsActiveMail, 0) <> IFNULL(NEW.IsActiveMail, 0) OR (NEW.IsActiveMail = 1 AND IFNULL(OLD.Email, '') = '' AND IFNULL(NEW.Email, '') <> '') THEN
            CALL IYSOrgActivationDetails_Enqueue(NEW.ListRecipientId, NEW.UserId, '2', NEW.Email, IFNULL(NEW.IsActiveMail, 0), NEW.PermissionSource);
        END IF;
        IF IFNULL(OLD.IsActiveCallCenter, 0) <> IFNULL(NEW.IsActiveCallCenter, 0) OR (NEW.IsActiveCallCenter = 1 AND IFNULL(OLD.FixedMobilePhone, '') = '' AND IFNULL(NEW.FixedMobilePhone, '') <> '') THEN
            CALL IYSOrgActivationDetails_Enqueue(NEW.ListRecipientId, NEW.UserId, '3', CONCAT('+', NEW.FixedMobilePhone), IFNULL(NEW.IsActiveCallCenter, 0), NEW.PermissionSource);
        END IF;
    END IF;
END //
DELIMITER ;

-- Lands the details listed in the temporary table iys_land on their recipients: per channel, the latest one's İYS
-- creation date, and with p_SetFlags its consent as the channel flag.
DROP PROCEDURE IF EXISTS IYSOrgActivationDetails_Land;
DELIMITER //
CREATE PROCEDURE IYSOrgActivationDetails_Land(IN p_SetFlags TINYINT(1))
BEGIN
    UPDATE AddressListRecipient R JOIN (
        SELECT D.ListRecipientId,
            SUBSTRING_INDEX(GROUP_CONCAT(IF(D.ConsentType = '1', CONCAT(D.ConsentRequest, IFNULL(D.CreationDate, '')), NULL) ORDER BY D.Id DESC), ',', 1) AS Msg,
            SUBSTRING_INDEX(GROUP_CONCAT(IF(D.ConsentType = '2', CONCAT(D.ConsentRequest, IFNULL(D.CreationDate, '')), NULL) ORDER BY D.Id DESC), ',', 1) AS Email,
            SUBSTRING_INDEX(GROUP_CONCAT(IF(D.ConsentType = '3', CONCAT(D.ConsentRequest, IFNULL(D.CreationDate, '')), NULL) ORDER BY D.Id DESC), ',', 1) AS Calls
        FROM AddressListRecipientIYSOrgActivationDetails D JOIN iys_land L ON L.Id = D.Id GROUP BY D.ListRecipientId) X
        ON X.ListRecipientId = R.ListRecipientId
    SET R.IsActiveSms = IF(p_SetFlags = 1 AND X.Msg IS NOT NULL, LEFT(X.Msg, 1) = 'Y', R.IsActiveSms),
        R.IsActiveMail = IF(p_SetFlags = 1 AND X.Email IS NOT NULL, LEFT(X.Email, 1) = 'Y', R.IsActiveMail),
        R.IsActiveCallCenter = IF(p_SetFlags = 1 AND X.Calls IS NOT NULL, LEFT(X.Calls, 1) = 'Y', R.IsActiveCallCenter),
        R.IysMsgCreationDate = IF(X.Msg IS NULL, R.IysMsgCreationDate, NULLIF(SUBSTRING(X.Msg, 2), '')),
        R.IysEmailCreationDate = IF(X.Email IS NULL, R.IysEmailCreationDate, NULLIF(SUBSTRING(X.Email, 2), '')),
        R.IysCallCreationDate = IF(X.Calls IS NULL, R.IysCallCreationDate, NULLIF(SUBSTRING(X.Calls, 2), ''));
END //
DELIMITER ;

-- Merges the job's temp tables into the details: a push result (202: OnRemote with the request and sub-request
-- ids, and a history row per request; 422: the rejected ones Completed/E; the rest Wait, to be sent again), then the
-- request statuses (matched by sub-request id), whose İYS creation date lands on the recipient's channel.
DROP PROCEDURE IF EXISTS IYSOrgActivationDetails_Merge;
DELIMITER //
CREATE PROCEDURE IYSOrgActivationDetails_Merge()
BEGIN
    DECLARE v_Last INT;
    SELECT MAX(TempId) INTO v_Last FROM IYSOrgActivationDetail_TempPushed;
    IF v_Last IS NOT NULL THEN
        INSERT INTO AddressListRecipientIYSOrgActivationHistory (UserId, RequestId, RecipientCount, ProcessDate)
        SELECT D.UserId, T.RequestId, COUNT(*), NOW()
        FROM IYSOrgActivationDetail_TempPushed T JOIN AddressListRecipientIYSOrgActivationDetails D ON D.Id = T.DetailId
        WHERE T.TempId <= v_Last AND T.Status = 200 GROUP BY D.UserId, T.RequestId;
        UPDATE AddressListRecipientIYSOrgActivationDetails D
        JOIN IYSOrgActivationDetail_TempPushed T ON D.Id = T.DetailId
        SET D.Status = T.Status, D.RequestId = T.RequestId, D.SubRequestId = T.SubRequestId,
            D.RequestStatus = T.RequestStatus, D.CreationDate = iys_date(T.CreationDate), D.TransactionId = T.TransactionId,
            D.ConsentApplicationStatus = T.ConsentApplicationStatus, D.ConsentApplicationResponse = T.ConsentApplicationResponse,
            D.IYSOrgActivationDate = IF(T.Status = 200, NOW(), D.IYSOrgActivationDate)
        WHERE T.TempId <= v_Last;
        DELETE FROM IYSOrgActivationDetail_TempPushed WHERE TempId <= v_Last;
    END IF;

    SET v_Last = NULL;
    SELECT MAX(TempId) INTO v_Last FROM IYSOrgActivationDetail_TempQueried;
    IF v_Last IS NOT NULL THEN
        UPDATE AddressListRecipientIYSOrgActivationDetails D
        JOIN IYSOrgActivationDetail_TempQueried T ON D.SubRequestId = T.SubRequestId
        SET D.Status = T.Status, D.RequestStatus = T.RequestStatus, D.TransactionId = IFNULL(T.TransactionId, D.TransactionId),
            D.CreationDate = IFNULL(iys_date(T.CreationDate), D.CreationDate),
            D.ConsentApplicationStatus = T.ConsentApplicationStatus, D.ConsentApplicationResponse = T.ConsentApplicationResponse
        WHERE T.TempId <= v_Last;
        CREATE TEMPORARY TABLE IF NOT EXISTS iys_land (Id INT NOT NULL PRIMARY KEY);
        DELETE FROM iys_land;
        INSERT IGNORE INTO iys_land SELECT D.Id FROM AddressListRecipientIYSOrgActivationDetails D
        JOIN IYSOrgActivationDetail_TempQueried T ON D.SubRequestId = T.SubRequestId
        WHERE T.TempId <= v_Last AND T.ConsentApplicationStatus = 'A';
        CALL IYSOrgActivationDetails_Land(0);
        DELETE FROM IYSOrgActivationDetail_TempQueried WHERE TempId <= v_Last;
    END IF;
END //
DELIMITER ;

-- The consents to send: the oldest waiting user's Draft and Wait ones (IYSOrgManagement sends a batch under its first
-- row's user).
DROP PROCEDURE IF EXISTS IYSOrgActivationDetails_GetPushQueue;
DELIMITER //
CREATE PROCEDURE IYSOrgActivationDetails_GetPushQueue()
BEGIN
    DECLARE v_UserId INT;
    CALL IYSOrgActivationDetails_Merge();
    SELECT UserId INTO v_UserId FROM AddressListRecipientIYSOrgActivationDetails
    WHERE Status IN (99, 100) ORDER BY Id LIMIT 1;
    SELECT Id, UserId, Status, ConsentType, ContactDetail, ConsentRequest, ConsentSource, ConsentTimestamp, TransactionId,
        RequestId, SubRequestId, RequestStatus, CAST(CreationDate AS CHAR) AS CreationDate, ListRecipientId,
        ConsentApplicationStatus, ConsentApplicationResponse
    FROM AddressListRecipientIYSOrgActivationDetails
    WHERE UserId = v_UserId AND Status IN (99, 100) ORDER BY Id;
END //
DELIMITER ;

-- The requests İYS has not finished yet.
DROP PROCEDURE IF EXISTS IYSOrgActivationDetails_GetReadQueue;
DELIMITER //
CREATE PROCEDURE IYSOrgActivationDetails_GetReadQueue()
BEGIN
    CALL IYSOrgActivationDetails_Merge();
    SELECT RequestId, MIN(UserId) AS UserId FROM AddressListRecipientIYSOrgActivationDetails
    WHERE Status = 200 AND RequestId IS NOT NULL GROUP BY RequestId ORDER BY MIN(Id);
END //
DELIMITER ;

-- Keeps a change list read from İYS and applies it: each change sets the channel flag and İYS creation date of the
-- user's recipients with that contact and is kept as a Completed detail (so the reports list it).
DROP PROCEDURE IF EXISTS IYSOrgActivationDetails_InsertTempJson;
DELIMITER //
CREATE PROCEDURE IYSOrgActivationDetails_InsertTempJson(INOUT p_id INT, IN p_usr INT, IN p_json LONGTEXT)
BEGIN
    DECLARE v_Before INT;
    SELECT IFNULL(MAX(Id), 0) INTO v_Before FROM AddressListRecipientIYSOrgActivationDetails;
    INSERT INTO IYSOrgActivationDetail_TempJson (usr, json, CreateDate) VALUES (p_usr, p_json, NOW());
    SET p_id = LAST_INSERT_ID();
    SET @iys_change = 1;
    INSERT INTO AddressListRecipientIYSOrgActivationDetails (UserId, ListRecipientId, Status, ConsentType, ContactDetail,
        ConsentRequest, ConsentSource, ConsentTimestamp, TransactionId, RequestStatus, CreationDate,
        ConsentApplicationStatus, Description, IYSOrgActivationDate)
    SELECT R.UserId, R.ListRecipientId, 206, CASE C.type WHEN 'MESAJ' THEN '1' WHEN 'EPOSTA' THEN '2' ELSE '3' END,
        C.recipient, IF(C.status = 'ONAY', 'Y', 'N'), IF(C.source = 'IYS_TACIR', 25, 24), iys_date(C.consentDate),
        C.transactionId, 'success', iys_date(C.creationDate), 'A', 'IYS', NOW()
    FROM JSON_TABLE(p_json, '$.list[*]' COLUMNS (recipient VARCHAR(255) PATH '$.recipient', type VARCHAR(10) PATH '$.type',
        status VARCHAR(10) PATH '$.status', source VARCHAR(50) PATH '$.source', consentDate VARCHAR(50) PATH '$.consentDate',
        creationDate VARCHAR(50) PATH '$.creationDate', transactionId VARCHAR(100) PATH '$.transactionId')) C
    JOIN AddressListRecipient R ON R.UserId = p_usr
        AND IF(C.type = 'EPOSTA', R.Email, CONCAT('+', R.FixedMobilePhone)) = C.recipient;
    CREATE TEMPORARY TABLE IF NOT EXISTS iys_land (Id INT NOT NULL PRIMARY KEY);
    DELETE FROM iys_land;
    INSERT INTO iys_land SELECT Id FROM AddressListRecipientIYSOrgActivationDetails WHERE Id > v_Before;
    CALL IYSOrgActivationDetails_Land(1);
    SET @iys_change = NULL;
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Reports (AddressListRecipient.GetIYSOrgActivationDetail, GetIYSLogHistory, GetIYSLogHistoryBetweenDate)
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS iys_rpt_status;
DELIMITER //
CREATE PROCEDURE iys_rpt_status(IN p_UserId INT, IN p_ContactDetail VARCHAR(255))
BEGIN
    SELECT Id, UserId, ConsentType, ConsentRequest, RequestStatus, ConsentApplicationResponse, ConsentApplicationStatus,
        ConsentSource, ConsentTimestamp, ContactDetail, CreationDate, ListRecipientId, RequestId, Status, SubRequestId,
        Description
    FROM AddressListRecipientIYSOrgActivationDetails WHERE UserId = p_UserId AND ContactDetail = p_ContactDetail
    ORDER BY Id DESC;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS iys_rpt_status_BetweenDate;
DELIMITER //
CREATE PROCEDURE iys_rpt_status_BetweenDate(IN p_UserId INT, IN p_StartDate DATETIME, IN p_EndDate DATETIME)
BEGIN
    SELECT Id, UserId, ConsentType, ConsentRequest, RequestStatus, ConsentApplicationResponse, ConsentApplicationStatus,
        ConsentSource, ConsentTimestamp, ContactDetail, CreationDate, ListRecipientId, RequestId, Status, SubRequestId,
        Description
    FROM AddressListRecipientIYSOrgActivationDetails
    WHERE UserId = p_UserId AND ConsentTimestamp BETWEEN p_StartDate AND p_EndDate ORDER BY Id DESC;
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Cities and towns (IYSOrgCityTownProvider)
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS usp_IYSOrgCities_Create;
DELIMITER //
CREATE PROCEDURE usp_IYSOrgCities_Create(OUT p_Id INT, IN p_IYSCode INT, IN p_Name VARCHAR(100))
BEGIN
    INSERT INTO IYSOrgCities (IYSCode, Name) VALUES (p_IYSCode, p_Name);
    SET p_Id = LAST_INSERT_ID();
END //
DELIMITER ;

-- No id: every city.
DROP PROCEDURE IF EXISTS usp_IYSOrgCities_Read;
DELIMITER //
CREATE PROCEDURE usp_IYSOrgCities_Read(IN p_Id INT)
BEGIN
    SELECT Id, IYSCode, Name FROM IYSOrgCities WHERE p_Id IS NULL OR Id = p_Id ORDER BY Name;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS usp_IYSOrgCities_Update;
DELIMITER //
CREATE PROCEDURE usp_IYSOrgCities_Update(IN p_Id INT, IN p_IYSCode INT, IN p_Name VARCHAR(100))
BEGIN
    UPDATE IYSOrgCities SET IYSCode = p_IYSCode, Name = p_Name WHERE Id = p_Id;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS usp_IYSOrgCities_Delete;
DELIMITER //
CREATE PROCEDURE usp_IYSOrgCities_Delete(IN p_Id INT)
BEGIN
    DELETE FROM IYSOrgCities WHERE Id = p_Id;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS usp_IYSOrgTowns_Create;
DELIMITER //
CREATE PROCEDURE usp_IYSOrgTowns_Create(OUT p_Id INT, IN p_IYSCode INT, IN p_IYSCityCode INT, IN p_Name VARCHAR(100))
BEGIN
    INSERT INTO IYSOrgTowns (IYSCode, IYSCityCode, Name) VALUES (p_IYSCode, p_IYSCityCode, p_Name);
    SET p_Id = LAST_INSERT_ID();
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS usp_IYSOrgTowns_Read;
DELIMITER //
CREATE PROCEDURE usp_IYSOrgTowns_Read(IN p_Id INT)
BEGIN
    SELECT Id, IYSCode, IYSCityCode, Name FROM IYSOrgTowns WHERE Id = p_Id;
END //
DELIMITER ;

-- The towns of a city, by the city's İYS code.
DROP PROCEDURE IF EXISTS usp_IYSOrgTowns_ReadByCityId;
DELIMITER //
CREATE PROCEDURE usp_IYSOrgTowns_ReadByCityId(IN p_IYSCityCode INT)
BEGIN
    SELECT Id, IYSCode, IYSCityCode, Name FROM IYSOrgTowns WHERE IYSCityCode = p_IYSCityCode ORDER BY Name;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS usp_IYSOrgTowns_Update;
DELIMITER //
CREATE PROCEDURE usp_IYSOrgTowns_Update(IN p_Id INT, IN p_IYSCode INT, IN p_IYSCityCode INT, IN p_Name VARCHAR(100))
BEGIN
    UPDATE IYSOrgTowns SET IYSCode = p_IYSCode, IYSCityCode = p_IYSCityCode, Name = p_Name WHERE Id = p_Id;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS usp_IYSOrgTowns_Delete;
DELIMITER //
CREATE PROCEDURE usp_IYSOrgTowns_Delete(IN p_Id INT)
BEGIN
    DELETE FROM IYSOrgTowns WHERE Id = p_Id;
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- Retailers and their lists (IYSOrgRetailer, IYSOrgRetailer_Rel)
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS usp_IYSOrgRetailer_Create;
DELIMITER //
CREATE PROCEDURE usp_IYSOrgRetailer_Create(OUT p_Id INT, IN p_UserId INT, IN p_RetailerCode INT, IN p_Title VARCHAR(255),
    IN p_CRSNumber VARCHAR(50), IN p_Alias VARCHAR(100), IN p_Name VARCHAR(100), IN p_TRIN VARCHAR(20),
    IN p_MobilePhone VARCHAR(50), IN p_CityId INT, IN p_TownId INT, IN p_Status INT, IN p_CreateDate DATETIME,
    IN p_UpdateDate DATETIME)
BEGIN
    INSERT INTO IYSOrgRetailer (UserId, RetailerCode, Title, CRSNumber, Alias, Name, TRIN, MobilePhone, CityId, TownId,
        Status, CreateDate, UpdateDate)
    VALUES (p_UserId, p_RetailerCode, p_Title, p_CRSNumber, p_Alias, p_Name, p_TRIN, p_MobilePhone, p_CityId, p_TownId,
        IFNULL(p_Status, 0), IFNULL(p_CreateDate, NOW()), p_UpdateDate);
    SET p_Id = LAST_INSERT_ID();
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS usp_IYSOrgRetailer_Read;
DELIMITER //
CREATE PROCEDURE usp_IYSOrgRetailer_Read(IN p_Id INT)
BEGIN
    SELECT * FROM IYSOrgRetailer WHERE Id = p_Id;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS usp_IYSOrgRetailer_ReadByUserId;
DELIMITER //
CREATE PROCEDURE usp_IYSOrgRetailer_ReadByUserId(IN p_UserId INT)
BEGIN
    SELECT * FROM IYSOrgRetailer WHERE UserId = p_UserId ORDER BY Id;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS usp_IYSOrgRetailer_Update;
DELIMITER //
CREATE PROCEDURE usp_IYSOrgRetailer_Update(IN p_Id INT, IN p_UserId INT, IN p_RetailerCode INT, IN p_Title VARCHAR(255),
    IN p_CRSNumber VARCHAR(50), IN p_Alias VARCHAR(100), IN p_Name VARCHAR(100), IN p_TRIN VARCHAR(20),
    IN p_MobilePhone VARCHAR(50), IN p_CityId INT, IN p_TownId INT, IN p_Status INT, IN p_CreateDate DATETIME,
    IN p_UpdateDate DATETIME)
BEGIN
    UPDATE IYSOrgRetailer SET UserId = p_UserId, RetailerCode = p_RetailerCode, Title = p_Title, CRSNumber = p_CRSNumber,
        Alias = p_Alias, Name = p_Name, TRIN = p_TRIN, MobilePhone = p_MobilePhone, CityId = p_CityId, TownId = p_TownId,
        Status = IFNULL(p_Status, 0), CreateDate = IFNULL(p_CreateDate, CreateDate), UpdateDate = IFNULL(p_UpdateDate, NOW())
    WHERE Id = p_Id;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS usp_IYSOrgRetailer_Delete;
DELIMITER //
CREATE PROCEDURE usp_IYSOrgRetailer_Delete(IN p_Id INT)
BEGIN
    DELETE FROM IYSOrgRetailer_Rel WHERE RetailerId = p_Id;
    DELETE FROM IYSOrgRetailer WHERE Id = p_Id;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS usp_IYSOrgRetailer_Rel_Create;
DELIMITER //
CREATE PROCEDURE usp_IYSOrgRetailer_Rel_Create(OUT p_Id INT, IN p_ListId INT, IN p_RetailerId INT)
BEGIN
    INSERT INTO IYSOrgRetailer_Rel (ListId, RetailerId) VALUES (p_ListId, p_RetailerId);
    SET p_Id = LAST_INSERT_ID();
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS usp_IYSOrgRetailer_Rel_Read;
DELIMITER //
CREATE PROCEDURE usp_IYSOrgRetailer_Rel_Read(IN p_Id INT)
BEGIN
    SELECT Id, ListId, RetailerId FROM IYSOrgRetailer_Rel WHERE Id = p_Id;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS usp_IYSOrgRetailer_Rel_ReadByListId;
DELIMITER //
CREATE PROCEDURE usp_IYSOrgRetailer_Rel_ReadByListId(IN p_ListId INT)
BEGIN
    SELECT Id, ListId, RetailerId FROM IYSOrgRetailer_Rel WHERE ListId = p_ListId ORDER BY Id;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS usp_IYSOrgRetailer_Rel_Update;
DELIMITER //
CREATE PROCEDURE usp_IYSOrgRetailer_Rel_Update(IN p_Id INT, IN p_ListId INT, IN p_RetailerId INT)
BEGIN
    UPDATE IYSOrgRetailer_Rel SET ListId = p_ListId, RetailerId = p_RetailerId WHERE Id = p_Id;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS usp_IYSOrgRetailer_Rel_Delete;
DELIMITER //
CREATE PROCEDURE usp_IYSOrgRetailer_Rel_Delete(IN p_Id INT)
BEGIN
    DELETE FROM IYSOrgRetailer_Rel WHERE Id = p_Id;
END //
DELIMITER ;

-- ---------------------------------------------------------------------------------------------
-- master: the users whose İYS changes are read, each with where its last read ended
-- (IYSOrgManagement._getChangeQueue calls it as master.dbo.IYSOrgActivationDetails_GetChangeQueue).
-- ---------------------------------------------------------------------------------------------

USE master;

DROP PROCEDURE IF EXISTS IYSOrgActivationDetails_GetChangeQueue;
DELIMITER //
CREATE PROCEDURE IYSOrgActivationDetails_GetChangeQueue()
BEGIN
    CALL smscenter_addressbook.IYSOrgActivationDetails_Merge();
    SELECT B.UserId AS usr,
        (SELECT JSON_VALUE(J.json, '$.after') FROM smscenter_addressbook.IYSOrgActivationDetail_TempJson J
         WHERE J.usr = B.UserId AND JSON_VALUE(J.json, '$.after') IS NOT NULL ORDER BY J.Id DESC LIMIT 1) AS `after`
    FROM smscenter.UserSettingsIYSOrgBrands B WHERE B.IsActive = 1 ORDER BY B.UserId;
END //
DELIMITER ;
