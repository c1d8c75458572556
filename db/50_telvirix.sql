USE route;
-- Telvirix gateways: Turkish mobiles (route '/tr/gsm/5') of a user whose ConfigRouteGatewayGroup names one
-- of these groups go to that group's gateway (group and set ids 81..86). The OTP gateways send
-- single-shot only (their bulk send is empty), so they take VeryHigh (5) messages only.
INSERT IGNORE INTO GatewaySetGroups (GatewaySetGroupId, GatewaySetGroupName) VALUES
    (81, 'Telvirix'), (82, 'Http-TelvirixCorp'), (83, 'Telvirix-VIP'), (84, 'Telvirix-HizliOTP'),
    (85, 'Telvirix-SSG'), (86, 'Telvirix-SSGOTP');
INSERT IGNORE INTO GatewaySets (GatewaySetId, GatewaySetName) VALUES
    (81, 'TelvirixPims'), (82, 'TelvirixCorp'), (83, 'TelvirixVIP'), (84, 'TelvirixHizliOTP'),
    (85, 'TelvirixSSG'), (86, 'TelvirixSSGOTP');
-- message types: 0 sms, 6 mms, 12 turkcesms
INSERT IGNORE INTO GatewaySetMembers (GatewaySetId, GatewayName, MessageType, MinPriority, MaxPriority) VALUES
    (81, 'TelvirixPims', 0, 1, 5),
    (82, 'TelvirixCorp', 6, 1, 5),
    (83, 'TelvirixVIP', 0, 1, 5), (83, 'TelvirixVIP', 12, 1, 5),
    (84, 'TelvirixHizliOTP', 0, 5, 5), (84, 'TelvirixHizliOTP', 12, 5, 5),
    (85, 'TelvirixSSG', 0, 1, 5), (85, 'TelvirixSSG', 12, 1, 5),
    (86, 'TelvirixSSGOTP', 0, 5, 5), (86, 'TelvirixSSGOTP', 12, 5, 5);
INSERT IGNORE INTO RouteGatewaySets (RoutePath, GatewaySetGroupId, GatewaySetId) VALUES
    ('/tr/gsm/5', 81, 81), ('/tr/gsm/5', 82, 82), ('/tr/gsm/5', 83, 83), ('/tr/gsm/5', 84, 84),
    ('/tr/gsm/5', 85, 85), ('/tr/gsm/5', 86, 86);
