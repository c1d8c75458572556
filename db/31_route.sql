USE route;

-- Address prefixes mapped to route paths; RouteProvider loads the active ones at start.
CREATE TABLE IF NOT EXISTS Routes (
    RoutePath VARCHAR(100) NOT NULL PRIMARY KEY,
    RouteKey VARCHAR(20) NOT NULL,
    MinLength TINYINT UNSIGNED NOT NULL,
    MaxLength TINYINT UNSIGNED NOT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    IsChached TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS Rates (
    RateId TINYINT UNSIGNED NOT NULL PRIMARY KEY,
    RateName VARCHAR(50) NOT NULL
);

-- Price of one message part of a type on a route under a rate.
CREATE TABLE IF NOT EXISTS RouteRates (
    RoutePath VARCHAR(100) NOT NULL,
    RateId TINYINT UNSIGNED NOT NULL,
    MessageType TINYINT UNSIGNED NOT NULL,
    Price DECIMAL(18,4) NOT NULL,
    PRIMARY KEY (RoutePath, RateId, MessageType)
);

CREATE TABLE IF NOT EXISTS GatewaySetGroups (
    GatewaySetGroupId TINYINT UNSIGNED NOT NULL PRIMARY KEY,
    GatewaySetGroupName VARCHAR(50) NOT NULL
);

CREATE TABLE IF NOT EXISTS GatewaySets (
    GatewaySetId TINYINT UNSIGNED NOT NULL PRIMARY KEY,
    GatewaySetName VARCHAR(50) NOT NULL
);

CREATE TABLE IF NOT EXISTS GatewaySetMembers (
    GatewaySetId TINYINT UNSIGNED NOT NULL,
    GatewayName VARCHAR(50) NOT NULL,
    MessageType TINYINT UNSIGNED NOT NULL,
    MinPriority TINYINT UNSIGNED NOT NULL,
    MaxPriority TINYINT UNSIGNED NOT NULL,
    PRIMARY KEY (GatewaySetId, GatewayName, MessageType)
);

-- Which gateway set a gateway group uses on a route.
CREATE TABLE IF NOT EXISTS RouteGatewaySets (
    RoutePath VARCHAR(100) NOT NULL,
    GatewaySetGroupId TINYINT UNSIGNED NOT NULL,
    GatewaySetId TINYINT UNSIGNED NOT NULL,
    PRIMARY KEY (RoutePath, GatewaySetGroupId)
);

DROP PROCEDURE IF EXISTS GetRouteRate;
DROP PROCEDURE IF EXISTS GetRouteGatewaySet;
DELIMITER //
CREATE PROCEDURE GetRouteRate(IN p_RoutePath VARCHAR(100), IN p_RateId TINYINT UNSIGNED, IN p_MessageType TINYINT UNSIGNED)
BEGIN
    SELECT Price FROM RouteRates WHERE RoutePath = p_RoutePath AND RateId = p_RateId AND MessageType = p_MessageType;
END //
CREATE PROCEDURE GetRouteGatewaySet(IN p_RoutePath VARCHAR(100), IN p_GatewaySetGroupId TINYINT UNSIGNED)
BEGIN
    SELECT GatewaySetId FROM RouteGatewaySets WHERE RoutePath = p_RoutePath AND GatewaySetGroupId = p_GatewaySetGroupId;
END //
DELIMITER ;

-- Turkish mobile numbers (90 5xx xxx xx xx) go through the SMPP gateway for the group "Default".
INSERT IGNORE INTO Routes (RoutePath, RouteKey, MinLength, MaxLength) VALUES ('/tr/gsm/5', '905', 12, 12);
INSERT IGNORE INTO Rates (RateId, RateName) VALUES (1, 'Standard');
INSERT IGNORE INTO RouteRates (RoutePath, RateId, MessageType, Price) VALUES
    ('/tr/gsm/5', 1, 0, 0.0100), ('/tr/gsm/5', 1, 12, 0.0100);
INSERT IGNORE INTO GatewaySetGroups (GatewaySetGroupId, GatewaySetGroupName) VALUES (1, 'Default');
INSERT IGNORE INTO GatewaySets (GatewaySetId, GatewaySetName) VALUES (1, 'Smpp');
INSERT IGNORE INTO GatewaySetMembers (GatewaySetId, GatewayName, MessageType, MinPriority, MaxPriority) VALUES
    (1, 'Smpp', 0, 1, 5), (1, 'Smpp', 1, 1, 5), (1, 'Smpp', 12, 1, 5);
INSERT IGNORE INTO RouteGatewaySets (RoutePath, GatewaySetGroupId, GatewaySetId) VALUES ('/tr/gsm/5', 1, 1);
