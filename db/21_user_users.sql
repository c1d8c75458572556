USE smscenter_user;
-- Users area, User database (Databases.User): what UserProvider's own jobs need, i.e. the
-- permission-DB settings read behind User.SettingsPermissionDb (PermissionDbProvider.UserPermissionSettings_Read).
-- The table carries every column UserPermissionSettings reads or sends.

CREATE TABLE IF NOT EXISTS UserPermissionSettings (
    UserId INT NOT NULL PRIMARY KEY,
    PermissionTariffId TINYINT UNSIGNED NULL,
    PermissionTariffRenewType VARCHAR(20) NULL,
    IsPermissionManagementSystemActive TINYINT(1) NULL,
    IsTabletAppActive TINYINT(1) NULL,
    IsFacebookAppActive TINYINT(1) NULL,
    IsOptOutShortLinkActive TINYINT(1) NULL,
    IsAddressbookWizardActive TINYINT(1) NULL,
    IsShortNumberServiceActive TINYINT(1) NULL,
    IsOptInServiceActive TINYINT(1) NULL,
    ShortNumberIncomingLimit INT NULL,
    ShortNumberThisMonthIncomingCount INT NULL,
    ShortNumberThisYearIncomingCount INT NULL,
    ShortNumberLastIncomingDate DATETIME NULL,
    ShortNumberKeyword VARCHAR(50) NULL,
    OptInKeyword VARCHAR(50) NULL,
    OverIncoming INT NULL,
    OverIncomingAllowed TINYINT(1) NULL,
    OverIncomingPrice DECIMAL(18,4) NULL,
    ShortLinkPrefix VARCHAR(100) NULL,
    ShortNumberPrefix VARCHAR(100) NULL,
    OptInPrefix VARCHAR(100) NULL,
    OptInAutoReplyText VARCHAR(1000) NULL,
    OptOutAutoReplyText VARCHAR(1000) NULL,
    OptInEmailRequired TINYINT(1) NULL,
    Orginator VARCHAR(50) NULL,
    TariffActivationDate DATETIME NULL,
    TariffExpireDate DATETIME NULL,
    EmergencyKeyword VARCHAR(50) NULL,
    IsMobileAppActive TINYINT(1) NULL,
    KEY IX_UserPermissionSettings_ShortNumberKeyword (ShortNumberKeyword)
);

-- UserPermissionSettings.Read (User.SettingsPermissionDb)
DROP PROCEDURE IF EXISTS UserPermissionSettings_Read;
DELIMITER //
CREATE PROCEDURE UserPermissionSettings_Read(IN p_UserId INT)
BEGIN
    SELECT UserId, PermissionTariffId, PermissionTariffRenewType, IsPermissionManagementSystemActive, IsTabletAppActive,
           IsFacebookAppActive, IsOptOutShortLinkActive, IsAddressbookWizardActive, IsShortNumberServiceActive,
           IsOptInServiceActive, ShortNumberIncomingLimit, ShortNumberThisMonthIncomingCount, ShortNumberThisYearIncomingCount,
           ShortNumberLastIncomingDate, ShortNumberKeyword, OptInKeyword, OverIncoming, OverIncomingAllowed, OverIncomingPrice,
           ShortLinkPrefix, ShortNumberPrefix, OptInPrefix, OptInAutoReplyText, OptOutAutoReplyText, OptInEmailRequired,
           Orginator, TariffActivationDate, TariffExpireDate, EmergencyKeyword, IsMobileAppActive
      FROM UserPermissionSettings WHERE UserId = p_UserId;
END //
DELIMITER ;
