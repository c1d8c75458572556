USE route;
-- Users area: CreditProvider.GetTurkcellCredit asks Router.FindValidGateways for the fixed route
-- "/tr/gsm/532" in the user's gateway group. The route exists for that query only: its lengths
-- (0..0) match no address, so message routing (route '/tr/gsm/5') is unchanged.
INSERT IGNORE INTO Routes (RoutePath, RouteKey, MinLength, MaxLength) VALUES ('/tr/gsm/532', '90532', 0, 0);
INSERT IGNORE INTO RouteGatewaySets (RoutePath, GatewaySetGroupId, GatewaySetId) VALUES ('/tr/gsm/532', 1, 1);
