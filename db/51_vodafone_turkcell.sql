USE route;
-- Vodafone gateways and the Turkcell MMS gateway: each is reached by the users of its own gateway group on the
-- Turkish mobile route '/tr/gsm/5' (the group "Default" keeps the Smpp gateway). VodafoneHTTP also takes TCKN
-- messages (vodafonetckimliksms), routed by the TCKN itself: 11 digits, the first not 0 ('/tckn/1'..'/tckn/9').
INSERT IGNORE INTO GatewaySetGroups (GatewaySetGroupId, GatewaySetGroupName) VALUES
    (51, 'Http-Vodafone'), (52, 'Http-VodafoneHTTP'), (53, 'Soap-VodafoneVFTR'), (54, 'Mm7-Turkcell');
INSERT IGNORE INTO GatewaySets (GatewaySetId, GatewaySetName) VALUES
    (51, 'Vodafone'), (52, 'VodafoneHTTP'), (53, 'VodafoneSoapVFTR'), (54, 'TurkcellMMS');
INSERT IGNORE INTO GatewaySetMembers (GatewaySetId, GatewayName, MessageType, MinPriority, MaxPriority) VALUES
    (51, 'Vodafone', 0, 1, 5), (52, 'VodafoneHTTP', 0, 1, 5), (52, 'VodafoneHTTP', 17, 1, 5),
    (53, 'VodafoneSoapVFTR', 0, 1, 5), (54, 'TurkcellMMS', 6, 1, 5);
INSERT IGNORE INTO Routes (RoutePath, RouteKey, MinLength, MaxLength) VALUES
    ('/tckn/1', '1', 11, 11), ('/tckn/2', '2', 11, 11), ('/tckn/3', '3', 11, 11), ('/tckn/4', '4', 11, 11), ('/tckn/5', '5', 11, 11),
    ('/tckn/6', '6', 11, 11), ('/tckn/7', '7', 11, 11), ('/tckn/8', '8', 11, 11), ('/tckn/9', '9', 11, 11);
INSERT IGNORE INTO RouteGatewaySets (RoutePath, GatewaySetGroupId, GatewaySetId) VALUES
    ('/tr/gsm/5', 51, 51), ('/tr/gsm/5', 52, 52), ('/tr/gsm/5', 53, 53), ('/tr/gsm/5', 54, 54),
    ('/tckn/1', 52, 52), ('/tckn/2', 52, 52), ('/tckn/3', 52, 52), ('/tckn/4', 52, 52), ('/tckn/5', 52, 52),
    ('/tckn/6', 52, 52), ('/tckn/7', 52, 52), ('/tckn/8', 52, 52), ('/tckn/9', 52, 52);
